/*
 * Shows a time-attack countdown as six digit sprites (minutes, seconds, hundredths) that Setup
 * builds under the objNums anchors, and that Update refreshes each frame from the values passed in
 * through SetTime. AddTime and SubTime start a short green or red tint plus a scale or shake tween
 * on objNumsRoot, and Update fades those tints in and out. Below WarningTime seconds the digits
 * turn toward red and four edge sprites fade in red, sized from the panel. Setup records the rest
 * position that AddTime and SubTime restore, and Close destroys the digits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_InGameTimeAttackRemainTime : MonoBehaviour
{
	public enum PushedButton
	{
		Close,
		Option,
		Retire,
	};

	private const float WARNING_TIME = 5f;

	//	parts
	[SerializeField] private GameObject rootObj;
	[SerializeField]
	public GameObject objNumsRoot;
	/// <summary>
	/// One anchor per digit, in order: minute tens, minute ones, second tens, second ones,
	/// hundredth tens, hundredth ones; Update writes digits only when exactly six exist.
	/// </summary>
	[SerializeField] List<GameObject> objNums;
	[SerializeField] exSprite spriteNumColon;
	[SerializeField] exSprite spriteNumPeriod;
	[SerializeField] exSprite spriteWaveTop;
	[SerializeField] exSprite spriteWaveLeft;
	[SerializeField] exSprite spriteWaveRight;
	[SerializeField] exSprite spriteWaveBottom;

	//	member
	[HideInInspector]
	public Action onComplete;
	private float m_leastTime;
	/// <summary>
	/// Remaining time from the previous frame; Update compares it with m_leastTime to detect when a
	/// display step is crossed.
	/// </summary>
	private float m_prevRemainingTimeF;
	/// <summary>
	/// Seconds left of the green "time added" tint; while above zero it also suppresses the
	/// countdown pulses.
	/// </summary>
	private float m_extendTimerAdd;
	private float m_extendTimerSub;
	/// <summary>
	/// Tint strengths from 0 to 1, ramped by Update toward full while their timers run and back to
	/// zero afterwards.
	/// </summary>
	private float m_extendGreenLevel;
	private float m_extendRedLevel;
	/// <summary>
	/// Threshold for the red warning; at zero or below the warning tint and edge waves never show.
	/// </summary>
	private float WarningTime = 5f;
	private Vector3 objNumsRoot_pos = Vector3.zero;

	//	input
	private static Action hri;

	List<UI_InGameTimeAttackRemainTimeNum> m_timeNums = new List<UI_InGameTimeAttackRemainTimeNum>();
	Color numColor = new Color (1f, 1f, 1f, 1f);
	Color waveColor = new Color (1f, 1f, 1f, 1f);


	//============================================================================================
	//	Init
	//============================================================================================
	public void Open(Action inOnComplete)
	{
		onComplete = inOnComplete;
		Setup();
	}
	public void Setup()
	{
		m_leastTime = 0f;
		m_prevRemainingTimeF = 0f;
		m_extendTimerAdd = 0f;
		m_extendTimerSub = 0f;
		m_extendGreenLevel = 0f;
		m_extendRedLevel = 0f;
		numColor = new Color (1f, 1f, 1f, 1f);
		waveColor = new Color (1f, 1f, 1f, 1f);

		// Captured here so AddTime, SubTime and the shake's completion can put the root back after
		// a shake has moved it.
		objNumsRoot_pos = objNumsRoot.transform.localPosition;

		m_timeNums.Clear ();
		foreach (var objNum in objNums) {
			// Each anchor gets its own digit instance with zeroed position and unit scale, so the
			// anchors alone decide the layout.
			GameObject timeNum = Instantiate( Resources.Load( "UI/Prefabs/UI_InGameTimeAttackRemainTimeNum" ) ) as GameObject;
			timeNum.transform.parent = objNum.transform;
			timeNum.transform.localPosition = Vector3.zero;
			timeNum.transform.localScale = Vector3.one;

			var compTimeNum = timeNum.GetComponent<UI_InGameTimeAttackRemainTimeNum> ();
			compTimeNum.Open (()=>{
			});

			m_timeNums.Add (compTimeNum);
		}
	}


	//============================================================================================
	//	Lifecycle
	//============================================================================================
	void Update ()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// In coop the timer stays visible even while a dialog is open.
		if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCoop )	//オートロードで追加されたダイアログが邪魔するので明示的に非表示
		{
			rootObj.SetActive (false);
		}
		else
		{
			// Once the mission is finished, the timer stays hidden and all digit and colour
			// updates are skipped.
			if (Singleton<InGameManager>.I.IsMissionFinished())
			{
				rootObj.SetActive (false);

				return;
			}

			//	時間延長中でないならば
			if (m_extendTimerAdd <= 0f) {
				//	残り3秒未満
				if (m_leastTime <= 3f) {
					//	前回の残り時間の表示 :: 0.2秒間隔
					if ( ((int)(m_prevRemainingTimeF*5f)) != ((int)(m_leastTime*5f)) ){
						// Times five makes the truncated value change every 0.2 s: previous 2.81
						// and current 2.79 give 14 and 13, so a pulse fires; stopping the named
						// tween first keeps pulses from overlapping.
						iTween.StopByName(objNumsRoot, "RemainingScale");
						objNumsRoot.transform.localScale = Vector3.one * 1.1f;
						iTween.ScaleTo( objNumsRoot.gameObject, iTween.Hash(
							"name", "RemainingScale",
							"scale", Vector3.one,
							"time", 0.5f
						));
					}
				}
				//	残りWarningTime秒以下
				else if( m_leastTime <= WarningTime ) {
					//	前回の残り時間の表示 :: ワンテンポ遅い＝余韻的に
					if( ((int)(m_prevRemainingTimeF*3f)) != ((int)(m_leastTime*3f)) ) {
						// Times three changes every third of a second: 4.70 gives 14 and 4.60
						// gives 13.
						iTween.StopByName(objNumsRoot, "RemainingScale");
						objNumsRoot.transform.localScale = Vector3.one * 1.05f;
						iTween.ScaleTo( objNumsRoot.gameObject, iTween.Hash(
							"name", "RemainingScale",
							"scale", Vector3.one,
							"time", 0.5f
						));
					}
				}
				else {
					//	前回の残り時間の表示 :: 通常1秒間隔
					if( (int)m_prevRemainingTimeF != (int)m_leastTime ) {
						// Above the warning range the pulse fires once per whole second crossed.
						iTween.StopByName(objNumsRoot, "RemainingScale");
						objNumsRoot.transform.localScale = Vector3.one * 1.05f;
						iTween.ScaleTo( objNumsRoot.gameObject, iTween.Hash(
							"name", "RemainingScale",
							"scale", Vector3.one,
							"time", 0.5f
						));
					}
				}
			}

			//	最大分 最大秒 ミリ秒 を計算
			if( m_timeNums.Count == 6 ) {
				// Example: 83.456 s gives min 1, sec 23, mil 45, shown as 0 1 2 3 4 5; from 100
				// minutes on, SetNum keeps only the last digit of min / 10.
				var min = (int)(m_leastTime / 60f);
				var sec = ((int)m_leastTime) % 60;
				var mil = ((int)(m_leastTime * 100f)) % 100;
				m_timeNums[0].SetNum( min / 10 );
				m_timeNums[1].SetNum( min % 10 );
				m_timeNums[2].SetNum( sec / 10 );
				m_timeNums[3].SetNum( sec % 10 );
				m_timeNums[4].SetNum( mil / 10 );
				m_timeNums[5].SetNum( mil % 10 );
			}

			//	加算時間減衰
			if( m_extendTimerAdd > 0f ) {
				m_extendTimerAdd -= Singleton<TimeManager>.I.DeltaTimeUI;
				// Rising at 4 per second, the level reaches full 0.25 s after AddTime, stays there
				// until its one-second timer ends, and is back to zero by 1.25 s.
				m_extendGreenLevel += Singleton<TimeManager>.I.DeltaTimeUI * (1f/0.25f);
			}
			else {
				m_extendTimerAdd = 0f;
				m_extendGreenLevel -= Singleton<TimeManager>.I.DeltaTimeUI * (1f/0.25f);
			}
			if( m_extendGreenLevel > 1f ) {
				m_extendGreenLevel = 1f;
			}
			if( m_extendGreenLevel < 0f ) {
				m_extendGreenLevel = 0f;
			}

			//	除去時間減衰
			if( m_extendTimerSub > 0f ) {
				// SubTime's 0.3 s timer lets red reach full at 0.25 s, hold briefly, and fade out
				// by about 0.55 s.
				m_extendTimerSub -= Singleton<TimeManager>.I.DeltaTimeUI;
				m_extendRedLevel += Singleton<TimeManager>.I.DeltaTimeUI * (1f/0.25f);
			}
			else {
				m_extendTimerSub = 0f;
				m_extendRedLevel -= Singleton<TimeManager>.I.DeltaTimeUI * (1f/0.25f);
			}
			if( m_extendRedLevel > 1f ) {
				m_extendRedLevel = 1f;
			}
			if( m_extendRedLevel < 0f ) {
				m_extendRedLevel = 0f;
			}

			//	残り時間のエフェクト
			float warningLevel = -1f;
			// A level of -1 means no warning; otherwise it ramps linearly, e.g. WarningTime 5 with
			// 2 s left gives 0.6, and reaches 1 at zero.
			if( m_leastTime <= 0f ) {
				warningLevel = 1f;
			}
			else if( WarningTime > 0f && m_leastTime < WarningTime ) {
				warningLevel = 1f - (m_leastTime / WarningTime);
			}

			// The green tint takes priority over red, and red over the warning; green keeps only
			// the green channel full, the other two keep only red.
			numColor = new Color (1f, 1f, 1f, 1f);
			if( m_extendGreenLevel > 0f ) {
				numColor.r = numColor.b = 1f - m_extendGreenLevel;
			}
			else if( m_extendRedLevel > 0f ) {
				numColor.g = numColor.b = 1f - m_extendRedLevel;
			}
			else if( warningLevel > 0f ) {
				numColor.b = numColor.g = 1f - warningLevel;
			}
			foreach (var timeNum in m_timeNums) {
				timeNum.SetColor( numColor );
			}
			spriteNumColon.color = numColor;
			spriteNumPeriod.color = numColor;
			// Reactivated every frame, undoing the hide done while a dialog was shown.
			rootObj.SetActive (true);

			float winWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
			float winHeight = Singleton<InGameManager>.I.InGameUI.panelHeight;

			//	危険表示
			if( warningLevel > 0f && WarningTime > 0f ) {
				spriteWaveTop.gameObject.SetActive( true );
				spriteWaveLeft.gameObject.SetActive( true );
				spriteWaveRight.gameObject.SetActive( true );
				spriteWaveBottom.gameObject.SetActive( true );
				waveColor = new Color (1f, 0f, 0f, 1f);
				// Alpha follows the same ramp as warningLevel, so the edges are most opaque as
				// time runs out.
				waveColor.a = 1f - (m_leastTime / WarningTime);
				if( spriteWaveTop != null ) {
					spriteWaveTop.height = (int)winWidth;
					spriteWaveTop.color = waveColor;
				}
				if( spriteWaveBottom != null ) {
					spriteWaveBottom.height = (int)winWidth;
					var pos = spriteWaveBottom.transform.localPosition;
					// The bottom strip sits one full panel height down, and the side strips at
					// plus or minus half the panel width, e.g. ±640 for a width of 1280.
					pos.y = (float)(winHeight * -1f);
					spriteWaveBottom.transform.localPosition = pos;
					spriteWaveBottom.color = waveColor;
				}
				if( spriteWaveLeft != null ) {
					spriteWaveLeft.height = (int)winHeight;
					var pos = spriteWaveLeft.transform.localPosition;
					pos.x = (int)(winWidth * -0.5f);
					spriteWaveLeft.transform.localPosition = pos;
					spriteWaveLeft.color = waveColor;
				}
				if( spriteWaveRight != null ) {
					spriteWaveRight.height = (int)winHeight;
					var pos = spriteWaveRight.transform.localPosition;
					pos.x = (int)(winWidth * 0.5f);
					spriteWaveRight.transform.localPosition = pos;
					spriteWaveRight.color = waveColor;
				}
			}
			else {
				spriteWaveTop.gameObject.SetActive( false );
				spriteWaveLeft.gameObject.SetActive( false );
				spriteWaveRight.gameObject.SetActive( false );
				spriteWaveBottom.gameObject.SetActive( false );
			}
		}
	}
	/// <summary>
	/// Both values must be supplied together; passing the same value twice suppresses the step
	/// pulses in Update.
	/// </summary>
	public void SetTime(float leastTime, float prevRemainingTime)
	{
		m_leastTime = leastTime;
		m_prevRemainingTimeF = prevRemainingTime;
	}


	/// <summary>
	/// Scale grows 0.1 per added second: 3 s gives 1.4, and 9 s or more is capped at 2; the other
	/// named tweens are stopped so they don't fight this one.
	/// </summary>
	public void AddTime(float addTime)
	{
		m_extendTimerAdd = 1f;

		iTween.StopByName(objNumsRoot, "TimeSubShake");
		iTween.StopByName(objNumsRoot, "RemainingScale");
		iTween.StopByName(objNumsRoot, "TimeExtendScale");
		var scale = 1.1f + addTime * 0.1f;
		if( scale > 2f ) {
			scale = 2f;
		}
		objNumsRoot.transform.localScale = Vector3.one * scale;
		objNumsRoot.transform.localPosition = objNumsRoot_pos;
		iTween.ScaleTo( objNumsRoot.gameObject, iTween.Hash(
			"name", "TimeExtendScale",
			"scale", Vector3.one,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeInOutBack
		));
	}
	/// <summary>
	/// Shake width is 0.05 per removed second, capped at 0.2 from 4 s on, with half that
	/// vertically; unlike AddTime, this does not suppress the countdown pulses.
	/// </summary>
	public void SubTime( float subTime )
	{
		m_extendTimerSub = 0.3f;

		var size = subTime * 0.05f;
		if( size > 0.2f ) {
			size = 0.2f;
		}

		iTween.StopByName(objNumsRoot, "TimeSubShake");
		iTween.StopByName(objNumsRoot, "RemainingScale");
		iTween.StopByName(objNumsRoot, "TimeExtendScale");
		objNumsRoot.transform.localScale = Vector3.one;
		objNumsRoot.transform.localPosition = objNumsRoot_pos;
		iTween.ShakePosition( objNumsRoot.gameObject, iTween.Hash(
			"name", "TimeSubShake",
			"x", size, "y", size * 0.5f,
			"time", 0.2f,
			"oncomplete", (Action)(()=>{
				// Returns the root to its rest position when the shake ends.
				objNumsRoot.transform.localPosition = objNumsRoot_pos;
			}),
			"ignoretimescale", true
		));
	}

	/// <summary>
	/// With the list emptied, Update no longer writes digits because its count check fails; the
	/// callback runs at once.
	/// </summary>
	public void Close(Action onComplete)
	{
		foreach(var tma in m_timeNums) {
			Destroy (tma.gameObject);
		}
		m_timeNums.Clear ();

		if (onComplete != null)
			onComplete ();
	}

	public void SetWarningTime(float time) {
		WarningTime = time;
	}
}
