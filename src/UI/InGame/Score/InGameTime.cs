/*
 * Shows a time value as MM:SS.cc digit sprites. CreateTimeNums builds one digit per slot object
 * and decides from the slot count which groups appear. SetTime clamps and stores the value while
 * keeping the previous one, and Update writes the digits. CreateTimeNums must run before Update or
 * DestroyTimeNums, because m_timeNums is null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGameTime
{
	/// <summary>
	/// 99 minutes 59.99 seconds, the largest value two minute digits can show.
	/// </summary>
	static float COUNT_TIME_MAX = 5999.99f;
	
	protected List<UI_InGameScoreAttackNum> m_timeNums;
	protected GameObject m_timeObjRoot;
	protected UISprite m_spriteNumColon;
	protected UISprite m_spriteNumPeriod;
	protected float m_leastTime;
	/// <summary>
	/// The value before the latest SetTime, kept so subclasses can detect boundary crossings.
	/// </summary>
	protected float m_prevRemainingTimeF;

	/// <summary>
	/// 桁数に応じて有効・無効表示を切り替えるためのフラグ
	/// </summary>
	protected bool m_isDispTimer;
	protected bool m_isDispMinTime;
	protected bool m_isDispSecTime;
	protected bool m_isDispMSecTime;

	#region Create Time Num
	public void CreateTimeNums(
		GameObject numRoot, List<GameObject> objNums,
		UISprite spriteNumColon, UISprite spriteNumPeriod,
		string timeNumResourceName
	) {
		m_timeObjRoot = numRoot;

		//Create Number Objects.
		m_timeNums = new List<UI_InGameScoreAttackNum>(objNums.Count);
		foreach (var obj in objNums) {
			var num = CreateNumberObject(obj.transform, timeNumResourceName);
			m_timeNums.Add(num);
		}

		// Slots are read in order as minute tens, minute ones, second tens, second ones,
		// hundredths tens and hundredths ones; with 3 slots only the minutes are shown and the
		// third slot is never written.
		m_isDispMinTime = m_timeNums.Count >= 2;
		m_isDispSecTime = m_timeNums.Count >= 4;
		m_isDispMSecTime = m_timeNums.Count >= 6;
		m_isDispTimer = m_isDispMinTime | m_isDispSecTime | m_isDispMSecTime;

		m_spriteNumColon = spriteNumColon;
		m_spriteNumPeriod = spriteNumPeriod;
	}

	protected UI_InGameScoreAttackNum CreateNumberObject(Transform parent, string resourceName) {
		var obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/" + resourceName)) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		var num = obj.GetComponent<UI_InGameScoreAttackNum>();
		// An empty callback is passed because nothing waits on the digit opening.
		num.Open(() => {});

		return num;
	}

	public void DestroyTimeNums() {
		foreach (var num in m_timeNums) {
			// Entries whose objects were already destroyed are skipped.
			if (num == null) {
				continue;
			}
			GameObject.Destroy(num.gameObject);
		}
		m_timeNums.Clear();
	}

	#endregion

	public virtual void Update() {
		UpdateTimeNums();
	}

	#region Update
	protected void UpdateTimeNums() {
		if( !m_isDispTimer ) return;

		if( m_isDispMinTime ) {
			// For 125.37 the minutes are 2 (shown "02"), the seconds are 125 % 60 = 5 (shown "05")
			// and the hundredths are 12537 % 100 = 37.
			int minuteTotalInt = (int)( m_leastTime / 60f );
			m_timeNums[0].SetNum( minuteTotalInt / 10 );
			m_timeNums[1].SetNum( minuteTotalInt % 10 );
		}

		if( m_isDispSecTime ) {
			int secondTotalInt = (int)m_leastTime % 60;
			m_timeNums[2].SetNum( secondTotalInt / 10 );
			m_timeNums[3].SetNum( secondTotalInt % 10 );
		}

		if( m_isDispMSecTime ) {
			int mSecondInt = (int)( m_leastTime * 100 ) % 100;
			m_timeNums[4].SetNum( mSecondInt / 10 );
			m_timeNums[5].SetNum( mSecondInt % 10 );
		}
	}
	#endregion

	public void SetTime( float leastTime ) {
		if( leastTime > COUNT_TIME_MAX ) {
			leastTime = COUNT_TIME_MAX;
		}
		m_prevRemainingTimeF = m_leastTime;
		m_leastTime = leastTime;
	}
}
