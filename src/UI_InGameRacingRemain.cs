/*
 * Drives the racing-mode HUD: a remaining-time readout built from digit prefabs, a current-lap /
 * total-lap counter, and red edge waves that fade in as time runs out. Open or Setup must run
 * first to spawn the digit objects. After that, Update runs every frame to lay out the roots,
 * advance the timer animation, draw the lap digits and recolor the digits and waves. Outside
 * callers feed state through SetTime, AddTime, SubTime and SetLap, which only store values or
 * start iTween effects that Update and updateTimer then read. Close destroys the spawned digits,
 * and GetPreLoadPaths lists the assets this HUD and its lap and start popups load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_InGameRacingRemain : MonoBehaviour
{
    /// <summary>
    /// Seconds of remaining time below which the edge waves and the red digit tint appear; at 2 s
    /// left the wave alpha is 1 - 2/5 = 0.6.
    /// </summary>
    const float WarningTime = 5.0f;

	public enum MyResourceType {
		icon,
	};

	static string[] MyResourceTypeFilePaths = {
		"TexturesDL/Quest/GameTypeRacing/icn_val.png",
	};

	/// <summary>
	/// Returns this HUD's icon path, then the lap popup's paths, then the start popup's paths, then
	/// the goal logo prefab, as one list in that order.
	/// </summary>
	public static List<string> GetPreLoadPaths() {
		List<string> paths = new List<string>();
		for (int i = 0; i < MyResourceTypeFilePaths.Count (); i++) {
			paths.Add (MyResourceTypeFilePaths [i]);
		}
        paths.AddRange(UI_InGameRacingRemainLap.GetPreLoadPaths());
        paths.AddRange(UI_InGameRacingRemainStart.GetPreLoadPaths());
		// 終了
        paths.Add("Logo/Prefabs/Racing/logo_goal.prefab");
		return paths;
	}

	public enum PushedButton
	{
		Close,
		Option,
		Retire,
	};

	[SerializeField]
	GameObject
	rootObj;

	[SerializeField]
	public GameObject
		objTimerRoot;
	[SerializeField]
	public GameObject
		objTimerNumsRoot;
	[SerializeField]
	List<GameObject>
		objTimerNums;
	Color
		numColor = new Color (1f, 1f, 1f, 1f);
	[SerializeField]
	exSprite
		spriteTimerNumColon;
	[SerializeField]
	exSprite
		spriteTimerNumPeriod;

	[SerializeField]
	public GameObject
		objLapRoot;
	[SerializeField]
	public GameObject
		objLapNums;
	[SerializeField]
	exSprite
		spriteLapSlash;
	[SerializeField]
	exSprite
		spriteWaveTop;
	[SerializeField]
	exSprite
		spriteWaveLeft;
	[SerializeField]
	exSprite
		spriteWaveRight;
	[SerializeField]
	exSprite
		spriteWaveBottom;
	Color
		waveColor = new Color (1f, 1f, 1f, 1f);

	public UITexture
		texIcon;
	/// <summary>
	/// Base scale that the timer pulse in updateTimer returns the digit root to; nothing in this
	/// class changes it from 1.
	/// </summary>
	float
		m_timeBaseScale = 1.0f;//タイムの基本大きさ
	/// <summary>
	/// Local position of the timer digit root, captured in Setup; AddTime and SubTime put the root
	/// back here before and after their tweens so a shake does not leave it displaced.
	/// </summary>
	private Vector3
		objTimerNums_pos = Vector3.zero;
	List<UI_InGameTimeAttackRemainTimeNum>
		m_timeNums = new List<UI_InGameTimeAttackRemainTimeNum> ();
	List<UI_InGameTimeAttackRemainTimeNum>
		m_nowLapNums = new List<UI_InGameTimeAttackRemainTimeNum> ();
	List<UI_InGameTimeAttackRemainTimeNum>
		m_totalLapNums = new List<UI_InGameTimeAttackRemainTimeNum> ();

	[HideInInspector]
	public System.Action
		onComplete;

	/// <summary>
	/// Remaining time and the previous remaining time, both set only through SetTime; updateTimer
	/// compares them to decide when to pulse.
	/// </summary>
	float m_leastTime;
	float m_prevRemainingTimeF;
	int
		m_leastLap = 1;
	/// <summary>
	/// Seconds left in the green flash started by AddTime (1 s) and in the red flash started by
	/// SubTime (0.3 s); updateTimer counts them down.
	/// </summary>
	float
		m_extendTimeAdd;
	float
		m_extendTimeSub;
	/// <summary>
	/// Tint strengths from 0 to 1. updateTimer raises them at 4 per second while the matching flash
	/// timer is positive and lowers them at 4 per second afterwards, so a flash reaches full
	/// strength after 0.25 s.
	/// </summary>
	float
		m_extendTimeGreenLevel;
	float
		m_extendTimeRedLevel;

	/// <summary>
	/// Makes the first Update spawn the start popup; Setup does not set it back, so the popup
	/// appears once per component instance.
	/// </summary>
	bool isReqStartDisp = true;

	/// <summary>
	/// Stores the completion callback, which this class never invokes itself, and builds the
	/// display through Setup.
	/// </summary>
	public void Open (System.Action inOnComplete)
	{
		this.onComplete = inOnComplete;

		Setup ();

		return;
	}

	/// <summary>
	/// Resets colors and time state, then instantiates one digit prefab under each objTimerNums
	/// root, plus two hidden digits each for the current and total lap counts. Setup only empties
	/// the lists before refilling them; Close is what destroys the digit objects.
	/// </summary>
	public void Setup ()
	{
		numColor = new Color (1f, 1f, 1f, 1f);

		waveColor = new Color (1f, 1f, 1f, 1f);

		m_leastTime = 0f;
		m_prevRemainingTimeF = 0f;
		m_extendTimeAdd = 0f;
		m_extendTimeSub = 0f;
		m_extendTimeGreenLevel = 0f;
		m_extendTimeRedLevel = 0f;

		// Must run before AddTime or SubTime, which restore the root to this position.
		this.objTimerNums_pos = this.objTimerNumsRoot.transform.localPosition;

		this.m_timeNums.Clear ();
		// Digit order follows objTimerNums; updateTimer writes six slots as minute tens, minute
		// ones, second tens, second ones and two hundredths digits.
		foreach (GameObject root in this.objTimerNums) {
			GameObject goTimeNum = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
			goTimeNum.transform.parent = root.transform;
			goTimeNum.transform.localPosition = Vector3.zero;
			goTimeNum.transform.localScale = Vector3.one;

			UI_InGameTimeAttackRemainTimeNum uiTimeNum = goTimeNum.GetComponent<UI_InGameTimeAttackRemainTimeNum> ();
			uiTimeNum.Open (() => {
			});

			this.m_timeNums.Add (uiTimeNum);
		}

		m_leastLap = 1;

		Texture tex = null;

		// The icon keeps its previous texture if the load does not yield a Texture2D.
		Texture2D texIconLap = Singleton<ResourceManager>.I.Load (MyResourceTypeFilePaths [(int)MyResourceType.icon]) as Texture2D;
		tex = texIconLap;
		if (null != texIconLap) {
			this.texIcon.mainTexture = tex;
		}


		this.m_nowLapNums.Clear ();
		// Two slots each allow lap counts of up to two digits; updateLap activates and positions
		// them.
		for (int i = 0; i < 2; i++) {
			GameObject goLapNum = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
			goLapNum.transform.parent = objLapNums.transform;
			goLapNum.transform.localPosition = Vector3.zero;
			goLapNum.transform.localScale = Vector3.one;

			UI_InGameTimeAttackRemainTimeNum uiLapNum = goLapNum.GetComponent<UI_InGameTimeAttackRemainTimeNum> ();
			uiLapNum.Open (() => {
			});
			uiLapNum.gameObject.SetActive (false);
			this.m_nowLapNums.Add (uiLapNum);
		}

		this.m_totalLapNums.Clear ();
		for (int i = 0; i < 2; i++) {
			GameObject goLapNum = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
			goLapNum.transform.parent = objLapNums.transform;
			goLapNum.transform.localPosition = Vector3.zero;
			goLapNum.transform.localScale = Vector3.one;

			UI_InGameTimeAttackRemainTimeNum uiLapNum = goLapNum.GetComponent<UI_InGameTimeAttackRemainTimeNum> ();
			uiLapNum.Open (() => {
			});
			uiLapNum.gameObject.SetActive (false);
			this.m_totalLapNums.Add (uiLapNum);
		}
	}

	/// <summary>
	/// Hides the whole HUD while a common dialog is open outside co-op play, or once the mission
	/// has finished. Otherwise it positions the roots and updates the timer, the start popup and
	/// the lap counter. It then derives the digit and edge colors from the remaining time and the
	/// flash levels.
	/// </summary>
	void Update ()
	{
        var width = Singleton<InGameManager>.I.InGameUI.panelWidth;
        var height = Singleton<InGameManager>.I.InGameUI.panelHeight;

        // CoopManager is checked with IsValid before its instance is read, so a missing manager
        // counts as not co-op.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        
		//ダイアログ表示中か
		if( Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCoop  )
		{
			//表示しない
			this.rootObj.gameObject.SetActive( false );
		}
		//ゴールにたどり着いたか
		else if(Singleton<InGameManager>.I.IsMissionFinished()) {
			//表示しない
			this.rootObj.gameObject.SetActive( false );
		}
		else {
			this.rootObj.gameObject.SetActive (true);

            // NOTE：対人戦モードでは設計上、「時間制限が無い」ので、
            // 時間制限が無い場合、周回の方も左右に平行移動させる.
            if (!Singleton<InGameManager>.I.HasRacingTimeLimit)
            {
                // Without a time limit only the lap counter is shown, so it is centered at x = 0
                // and the timer root is hidden further down.
                var pos = objLapRoot.transform.localPosition;
                pos.x = 0;

                objLapRoot.transform.localPosition = pos;
            }
            else if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
            {
                // With the friend icon on the left, the timer sits at x = -30 and the lap counter
                // at x = 115; the else branch uses 20 and -275 instead.
                var pos = objTimerRoot.transform.localPosition;

                pos.x = -30.0f;

                objTimerRoot.transform.localPosition = pos;

                pos = objLapRoot.transform.localPosition;
                pos.x = 115f;

                objLapRoot.transform.localPosition = pos;
            }
            else
            {
                var pos = objTimerRoot.transform.localPosition;

                pos.x = 20.0f;

                objTimerRoot.transform.localPosition = pos;

                pos = objLapRoot.transform.localPosition;
                pos.x = -275f;

                objLapRoot.transform.localPosition = pos;
            }



            
			// updateTimer also advances the green and red flash levels, so without a time limit
			// those levels are not advanced.
			if (Singleton<InGameManager>.I.HasRacingTimeLimit) {
				updateTimer ();
			} else {
				objTimerRoot.SetActive( false );
			}
			updateStart ();
			updateLap ();

			//周囲の色
			float scaleTop = -1f;
			// -1 means no warning; both scales become positive only when a time limit exists and
			// fewer than WarningTime seconds remain.
			float scaleBottom = -1f;
			// At or below zero the alpha formula gives 1 or more (t = -1 yields 1.2), and the
			// scale is pinned at 1, so the warning stays at full strength.
			if (m_leastTime <= 0f && Singleton<InGameManager>.I.HasRacingTimeLimit) {
				this.waveColor = new Color (1f, 0f, 0f, 1f);
                this.waveColor.a = 1.0f - (this.m_leastTime / WarningTime);

                scaleTop = scaleBottom = 1.0f;
			} else if (m_leastTime < WarningTime && Singleton<InGameManager>.I.HasRacingTimeLimit) {
                // Between 0 and 5 seconds, alpha and scale both grow as time drops: at 4 s they
                // are 0.2, at 1 s they are 0.8.
                this.waveColor = new Color(1f, 0f, 0f, 1f);
                this.waveColor.a = 1.0f - (this.m_leastTime / WarningTime);

                scaleTop = scaleBottom = 1.0f - m_leastTime / WarningTime;
			}


			// The color is rebuilt from white each frame, so only one tint below applies, checked
			// in order: green flash, then red flash, then the low-time warning.
			this.numColor = new Color (1f, 1f, 1f, 1f);

			//残り時間が増減したときの時間表示の色を変更する
			if (this.m_extendTimeGreenLevel > 0f) {
				// Lowering red and blue leaves green, so level 0.5 gives (0.5, 1, 0.5). The next
				// branch lowers green and blue for red. The warning branch at 2 s left gives (1,
				// 0.4, 0.4).
				this.numColor.r = this.numColor.b = 1f - this.m_extendTimeGreenLevel;
			} else if (this.m_extendTimeRedLevel > 0f) {
				this.numColor.g = this.numColor.b = 1f - this.m_extendTimeRedLevel;
			} else if (scaleTop > 0f) {
				this.numColor.b = this.numColor.g = 1f - scaleTop;
			}

			foreach (UI_InGameTimeAttackRemainTimeNum num in this.m_timeNums) {
				num.SetColor (this.numColor);
			}
			this.spriteTimerNumColon.color = this.numColor;
			this.spriteTimerNumPeriod.color = this.numColor;

			//周囲のウェーブ描画
			if (scaleBottom > 0f) {
				// The waves are laid along the panel edges using the panel size read at the top of
				// Update.
				this.spriteWaveTop.gameObject.SetActive (true);
				this.spriteWaveLeft.gameObject.SetActive (true);
				this.spriteWaveRight.gameObject.SetActive (true);
				this.spriteWaveBottom.gameObject.SetActive (true);
				if (null != this.spriteWaveTop) {
					this.spriteWaveTop.height = ( int )width;
					this.spriteWaveTop.color = this.waveColor;
				}
				if (null != this.spriteWaveBottom) {
					this.spriteWaveBottom.height = ( int )width;
                    var pos = this.spriteWaveBottom.transform.localPosition;
                    // The bottom wave moves down by the full panel height, and the side waves move
                    // to minus and plus half the panel width; width 1136 puts them at x = -568 and
                    // 568.
                    pos.y = height * -1.0f;
                    this.spriteWaveBottom.transform.localPosition = pos;
                    this.spriteWaveBottom.color = this.waveColor;
				}
				if (null != this.spriteWaveLeft) {
					this.spriteWaveLeft.height = ( int )height;
                    var pos = this.spriteWaveLeft.transform.localPosition;
					pos.x = ( int )(width * -0.5f);
                    this.spriteWaveLeft.transform.localPosition = pos;
					this.spriteWaveLeft.color = this.waveColor;
				}
				if (null != this.spriteWaveRight) {
					this.spriteWaveRight.height = ( int )height;
                    var pos = this.spriteWaveRight.transform.localPosition;
                    pos.x = ( int )(width * 0.5f);
                    this.spriteWaveRight.transform.localPosition = pos;
					this.spriteWaveRight.color = this.waveColor;
				}
			} else {
				this.spriteWaveTop.gameObject.SetActive (false);
				this.spriteWaveLeft.gameObject.SetActive (false);
				this.spriteWaveRight.gameObject.SetActive (false);
				this.spriteWaveBottom.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Spawns the start popup under this object on the first Update, then clears the request flag.
	/// </summary>
	void updateStart ()
	{
		if (isReqStartDisp) {
			GameObject goStart = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_InGameRacingRemainStart")) as GameObject;
			goStart.transform.parent = this.transform;
			goStart.transform.localPosition = Vector3.zero;
			goStart.transform.localScale = Vector3.one;

			UI_InGameRacingRemainStart uiStart = goStart.GetComponent<UI_InGameRacingRemainStart> ();
			uiStart.Open (null);

			isReqStartDisp = false;
		}
	}

	/// <summary>
	/// Draws the current lap (m_leastLap) at scale 1.25 next to the icon, moves the slash just past
	/// its ones digit, then draws RacingLapTotal at scale 0.5 after the slash.
	/// </summary>
	void updateLap ()
	{
		Color color = new Color (1f, 1f, 1f, 1f);
		int digitCount = 0;
		int digitTotalCount = 0;
		Vector3 pos = new Vector3 (0, 0, 0);
		pos.x += this.texIcon.transform.localPosition.x + 30f;

		int number = m_leastLap;
		int digit = 0;
		int wk = 1;
		//桁数を取得する
		for (var i = 0; i < this.m_nowLapNums.Count; i++) {
			// Counts digits: each pass divides by the next power of ten and stops at zero, capped
			// by the slot count, so 5 gives 1 and 12 gives 2. A value of 0 still counts as one
			// digit through the clamp below.
			int numWk = number;
			if (digitCount > 0) {
				numWk /= wk;
			}
			if (numWk <= 0) {
				break;
			}
			wk *= 10;
			digitCount++;
		}
		if (digitCount < 1) {
			digitCount = 1;
		}

		float scale = 1.25f;
		wk = 1;
		// Digit index 0 is the ones place; each slot shows (number / 10^digit) % 10, and slots
		// beyond the digit count are hidden.
		for (var i = 0; i < this.m_nowLapNums.Count; i++) {
			UI_InGameTimeAttackRemainTimeNum uiLapNum = this.m_nowLapNums [i];
			if (digitCount > digit) {
				int numWk = number;
				if (digit > 0) {
					numWk /= wk;
				}
				numWk = numWk % 10;

				uiLapNum.SetNum (numWk);
				uiLapNum.gameObject.SetActive (true);
				uiLapNum.SetColor (color);
				uiLapNum.transform.localScale = new Vector3 (scale, scale, 1f);
				// With one digit and the icon at x = 100, pos.x is 130, so the ones digit lands at
				// 130 + 30 = 160 and pos.x then becomes 185 for the slash.
				uiLapNum.transform.localPosition = new Vector3 (pos.x + 30f * (digitCount - digit), 3f, 0f);
				if (digit == 0) {
					var currentPos = uiLapNum.transform.localPosition;
					pos.x = currentPos.x + 25f;
				}
			} else {
				uiLapNum.gameObject.SetActive (false);
			}
			wk *= 10;
			digit++;
		}

		// The slash keeps its y and z and takes the x left after the current-lap digits; the total
		// then starts 10 further right.
		var spriteSlashPosition = this.spriteLapSlash.transform.localPosition;
		this.spriteLapSlash.transform.localPosition = new Vector3 (pos.x, spriteSlashPosition.y, spriteSlashPosition.z);
		pos.x += 10f;

		number = Singleton<InGameManager>.I.RacingLapTotal;
		digit = 0;
		wk = 1;
		for (var i = 0; i < this.m_totalLapNums.Count; i++) {
			int numWk = number;
			if (digitTotalCount > 0) {
				numWk /= wk;
			}
			if (numWk <= 0) {
				break;
			}
			wk *= 10;
			digitTotalCount++;
		}
		if (digitTotalCount < 1) {
			digitTotalCount = 1;
		}

		// Total laps use a smaller scale, 20-unit steps and a y of -12, so they sit lower than the
		// current lap; in the one-digit example above the ones digit goes to 195 + 20 = 215.
		scale = 0.5f;
		wk = 1;
		for (var i = 0; i < this.m_totalLapNums.Count; i++) {
			UI_InGameTimeAttackRemainTimeNum uiLapNum = this.m_totalLapNums [i];
			if (digitTotalCount > digit) {
				int numWk = number;
				if (digit > 0) {
					numWk /= wk;
				}
				numWk = numWk % 10;

				uiLapNum.SetNum (numWk);
				uiLapNum.gameObject.SetActive (true);
				uiLapNum.SetColor (color);
				uiLapNum.transform.localScale = new Vector3 (scale, scale, 1f);
				uiLapNum.transform.localPosition = new Vector3 (pos.x + 20f * (digitTotalCount - digit), -12f, 0f);
				if (digit == 0) {
					pos.x = uiLapNum.transform.localPosition.x + 10f;
				}
			} else {
				uiLapNum.gameObject.SetActive (false);
			}
			wk *= 10;
			digit++;
		}
	}

	/// <summary>
	/// Pulses the timer digits, writes the remaining time into the six digit slots, and advances
	/// the green and red flash levels using the UI delta time.
	/// </summary>
	void updateTimer ()
	{
		//時計のアニメーション
		if (this.m_extendTimeAdd <= 0f) {
			// The pulse rate rises as time runs low. In the last 3 s a 1.1 pulse fires whenever
			// the integer part of t * 5 changes, which is every 0.2 s. Up to 5 s a 1.05 pulse
			// fires every third of a second, and otherwise one fires per whole second. No pulse
			// starts while AddTime's green flash is running.
			if (this.m_leastTime <= 3f) {
				if (( int )(this.m_prevRemainingTimeF * 5f) != ( int )(this.m_leastTime * 5f)) {
					// Stopping the named tween first lets each pulse restart from the enlarged
					// scale instead of overlapping the previous one.
					iTween.StopByName (this.objTimerNumsRoot, "RemainingScale");

					this.objTimerNumsRoot.transform.localScale = Vector3.one * this.m_timeBaseScale * 1.1f;

					iTween.ScaleTo (this.objTimerNumsRoot.gameObject, iTween.Hash (
					                                               "name", "RemainingScale",
					                                               "scale", Vector3.one * this.m_timeBaseScale,
					                                               "time", 0.5f));
				}
			} else if (this.m_leastTime <= 5f) {
				if (( int )(this.m_prevRemainingTimeF * 3f) != ( int )(this.m_leastTime * 3f)) {
					iTween.StopByName (this.objTimerNumsRoot, "RemainingScale");

					this.objTimerNumsRoot.transform.localScale = Vector3.one * this.m_timeBaseScale * 1.05f;

					iTween.ScaleTo (this.objTimerNumsRoot.gameObject, iTween.Hash (
					                                               "name", "RemainingScale",
					                                               "scale", Vector3.one * this.m_timeBaseScale,
					                                               "time", 0.5f));
				}
			} else if (( int )this.m_prevRemainingTimeF != ( int )this.m_leastTime) {
				iTween.StopByName (this.objTimerNumsRoot, "RemainingScale");

				this.objTimerNumsRoot.transform.localScale = Vector3.one * this.m_timeBaseScale * 1.05f;

				iTween.ScaleTo (this.objTimerNumsRoot.gameObject, iTween.Hash (
				                                               "name", "RemainingScale",
				                                               "scale", Vector3.one * this.m_timeBaseScale,
				                                               "time", 0.5f));
			}
		}

		//時間表示
		if (this.m_timeNums.Count == 6) {
			// For t = 75.25 this yields 1 minute, 15 seconds and 25 hundredths; the minute-tens
			// slot is hidden when it would show 0.
			int min = Util.Ftoi (this.m_leastTime / 60f);
			int sec = Util.Ftoi (this.m_leastTime) % 60;
			int millisec = Util.Ftoi (this.m_leastTime * 100.0f) % 100;
			this.m_timeNums [0].gameObject.SetActive (min / 10 > 0);
			this.m_timeNums [0].SetNum (min / 10);
			this.m_timeNums [1].SetNum (min % 10);
			this.m_timeNums [2].SetNum (sec / 10);
			this.m_timeNums [3].SetNum (sec % 10);
			this.m_timeNums [4].SetNum (millisec / 10);
			this.m_timeNums [5].SetNum (millisec % 10);
		}


		//文字と周囲の色
		if (this.m_extendTimeAdd > 0f) {
			// AddTime's 1 s countdown keeps the green level rising; once it runs out the level
			// falls, and the clamps below keep both levels within 0 to 1.
			this.m_extendTimeAdd -= 1f * Singleton<TimeManager>.I.DeltaTimeUI;
			this.m_extendTimeGreenLevel += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;
		} else {
			this.m_extendTimeAdd = 0f;
			this.m_extendTimeGreenLevel -= 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;
		}
		if (this.m_extendTimeGreenLevel > 1f) {
			this.m_extendTimeGreenLevel = 1f;
		}
		if (this.m_extendTimeGreenLevel < 0f) {
			this.m_extendTimeGreenLevel = 0f;
		}

		if (this.m_extendTimeSub > 0f) {
			this.m_extendTimeSub -= 1f * Singleton<TimeManager>.I.DeltaTimeUI;
			this.m_extendTimeRedLevel += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;
		} else {
			this.m_extendTimeSub = 0f;
			this.m_extendTimeRedLevel -= 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;
		}
		if (this.m_extendTimeRedLevel > 1f) {
			this.m_extendTimeRedLevel = 1f;
		}
		if (this.m_extendTimeRedLevel < 0f) {
			this.m_extendTimeRedLevel = 0f;
		}
	}

	//外部からのセット処理
	public void SetTime (float leastTime, float prevRemainingTime)
	{
		// Both values are only stored here; the next Update reads them for the digits, the pulse
		// timing and the warning colors.
		this.m_leastTime = leastTime;
		this.m_prevRemainingTimeF = prevRemainingTime;
	}

	//残り時間に加算
	public void AddTime (float addTime)
	{
		// Starts a 1 s green flash and pops the timer digits up to a scale of 1.1 plus 0.1 per
		// added second, capped at 2. Adding 5 s gives 1.6, and adding 10 s gives 2.0.
		this.m_extendTimeAdd = 1.0f;

		// iTween.Stop halts every tween on the root, including a running pulse or shake, before
		// the scale and position are reset.
		iTween.Stop (this.objTimerNumsRoot.gameObject);
		float scale = 1.1f + addTime * 0.1f;
		if (scale > 2.0f) {
			scale = 2.0f;
		}
		this.objTimerNumsRoot.transform.localScale = Vector3.one * scale;
		this.objTimerNumsRoot.transform.localPosition = this.objTimerNums_pos;

		// Eases the root back to scale 1 over 0.3 s; the completion callback restores position and
		// scale once more.
		iTween.ScaleTo (this.objTimerNumsRoot.gameObject, iTween.Hash (
		                                               "name", "iTweenAddTime",
		                                               "scale", Vector3.one,
		                                               "time", 0.3f,
		                                               "easetype", iTween.EaseType.easeInOutBack,
		                                               "oncomplete", (System.Action)(() => {
			this.objTimerNumsRoot.transform.localPosition = this.objTimerNums_pos;
			this.objTimerNumsRoot.transform.localScale = Vector3.one;
		})));
	}

	//残り時間に減算
	public void SubTime (float subTime)
	{
		// Starts a 0.3 s red flash and shakes the digits by 0.05 per removed second, capped at 0.2
		// horizontally, with half that vertically. Removing 3 s shakes by 0.15 and 0.075.
		this.m_extendTimeSub = 0.3f;

		float val = subTime * 0.05f;
		if (val > 0.2f) {
			val = 0.2f;
		}

		iTween.Stop (this.objTimerNumsRoot.gameObject);
		this.objTimerNumsRoot.transform.localScale = Vector3.one;
		this.objTimerNumsRoot.transform.localPosition = this.objTimerNums_pos;

		// The shake ignores time scale, and its completion callback returns the root to the
		// recorded position.
		iTween.ShakePosition (this.objTimerNumsRoot.gameObject, iTween.Hash (
		                                                        "name", "iTweenSubTime",
		                                                        "x", val,
		                                                        "y", val * 0.5f,
		                                                        "time", 0.2f,
		                                                        "oncomplete", (System.Action)(() => {
			this.objTimerNumsRoot.transform.localPosition = this.objTimerNums_pos;
			this.objTimerNumsRoot.transform.localScale = Vector3.one;
		}),
		                                                        "ignoretimescale", true));
	}

	//周回の残り数
	public void SetLap (int least)
	{
		// A lap value above RacingLapTotal is clamped to the total without a popup. An in-range
		// value that differs from the stored one spawns the lap popup before being stored. Because
		// m_leastLap starts at 1, reporting lap 1 first shows nothing.
		if (least <= Singleton<InGameManager>.I.RacingLapTotal) {
			if (least != this.m_leastLap) {
				GameObject goLapDirecting = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_InGameRacingRemainLap")) as GameObject;
				goLapDirecting.transform.parent = this.transform;
				goLapDirecting.transform.localPosition = Vector3.zero;
				goLapDirecting.transform.localScale = Vector3.one;

				UI_InGameRacingRemainLap uiLapDirecting = goLapDirecting.GetComponent<UI_InGameRacingRemainLap> ();
				uiLapDirecting.Open (null);
			}
			this.m_leastLap = least;
		} else {
			this.m_leastLap = Singleton<InGameManager>.I.RacingLapTotal;
		}
	}

	/// <summary>
	/// Destroys every spawned digit object and empties the three lists, then calls the given
	/// callback if there is one; this object itself is left in place.
	/// </summary>
	public void Close (System.Action onComplete)
	{
		foreach (UI_InGameTimeAttackRemainTimeNum num in this.m_timeNums) {
			GameObject.Destroy (num.gameObject);
		}
		this.m_timeNums.Clear ();
		foreach (UI_InGameTimeAttackRemainTimeNum num in this.m_nowLapNums) {
			GameObject.Destroy (num.gameObject);
		}
		this.m_nowLapNums.Clear ();
		foreach (UI_InGameTimeAttackRemainTimeNum num in this.m_totalLapNums) {
			GameObject.Destroy (num.gameObject);
		}
		this.m_totalLapNums.Clear ();
		if (null != onComplete) {
			onComplete ();
		}

		return;
	}
}
