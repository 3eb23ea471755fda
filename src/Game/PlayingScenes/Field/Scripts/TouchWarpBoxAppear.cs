/*
 * Warp box that stays hidden, with its collider off and its child effect scaled to zero, until a
 * condition from its generated warp data is met. Each Update while hidden adds 3D delta time to a
 * timer and runs JudgeAppear. JudgeAppear checks enemy-group defeat, switch counts, elapsed time
 * or a touched stage event, depending on the appear type. Appear records the boxId in the current
 * stage's appearedWarpIds so Start restores it as visible, enables the collider, grows the effect
 * and shows a message. Switch and event lists are looked up lazily and cached.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 出現機能付き接触ワープボックス
/// </summary>
public class TouchWarpBoxAppear : TouchWarpBox
{
	/// <summary>
	/// 出現タイプ
	/// </summary>
	public enum AppearType
	{
		None = 0,
		
		/// <summary>
		/// 敵グループ全滅
		/// </summary>
		EnemyGroupCrush,
		
		/// <summary>
		/// ギミックスイッチの有効
		/// </summary>
		SwitchValid,
		
		/// <summary>
		/// 時間で出現
		/// </summary>
		Time,
		
		/// <summary>
		/// ギミックスイッチの無効
		/// </summary>
		SwitchInvalid,
		
		/// <summary>
		/// ギミック
		/// </summary>
		Event,
	}
	
	/// <summary>
	/// Seconds of 3D time spent hidden; only the Time appear type reads it.
	/// </summary>
	private float m_Timer;
	private bool m_IsAppear;
	
	// 敵全滅
	private List<InGameManager.Enemy> m_CheckEnemyList;
	
	// エフェクト
	private GameObject m_AppearEffectObj;

	// スイッチ
	private List<SwitchBase> switches = null;

	// ギミック
	private List<StageEvent> events = null;
	
	/// <summary>
	/// 出現状態（データ反映）
	/// </summary>
	private bool IsAppearIngame
	{
		get
		{
			// Reads and writes the current stage's appearedWarpIds list; the setter adds or
			// removes boxId only when needed, so the list never holds it twice.
			return Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].appearedWarpIds.Contains(boxId);
		}
		set
		{
			if (value && !Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].appearedWarpIds.Contains(boxId))
			{
				Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].appearedWarpIds.Add(boxId);
			}
			else if (!value && Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].appearedWarpIds.Contains(boxId))
			{
				Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].appearedWarpIds.Remove(boxId);
			}
		}
	}


	// WarpPointのエフェクトはAppear時に発生させるので、初期時は作らない
	public override void SetupWarpPointEffect()
	{
	}

    //------------------------------------------------------  		
    protected override void Start()
    {
        base.Start();
        m_IsAppear = this.IsAppearIngame;
        this.collider.enabled = m_IsAppear;

        Transform effect_root = this.gameObject.transform.FindChild("eff");
        if (effect_root != null)
        {
            m_AppearEffectObj = effect_root.gameObject;
            m_AppearEffectObj.transform.localScale = (!m_IsAppear) ? Vector3.zero : Vector3.one;
        }
    }

    //------------------------------------------------------  		
    protected override void Update()
    {
        base.Update();

        if (!m_IsAppear)
        {
            m_Timer += Singleton<TimeManager>.I.DeltaTime3D;
            this.JudgeAppear();
        }
    }

	/// <summary>
	/// 出現判定
	/// </summary>
	private void JudgeAppear()
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		
		if (this.generateWarpDate == null)
		{
			return;
		}
		
		if (this.generateWarpDate.appear == (int)AppearType.None)
		{
			return;
		}
		
		// 敵全滅判定
		if (this.generateWarpDate.appear == (int)AppearType.EnemyGroupCrush)
		{
			if (this.m_CheckEnemyList == null)
			{
				List<InGameManager.Enemy> inGameEnemyList = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(Singleton<StageManager>.I.CurrentStage.data.stageId, this.generateWarpDate.val1);
				// Cache the group's enemies once, leaving out those spawned from other enemies;
				// val1 is the group id.
				this.m_CheckEnemyList = inGameEnemyList.FindAll(o => (int)Refer.SpawnTrigger.SpawnFromEnemy != o.data.appear);
			}
			
			if (this.m_CheckEnemyList == null)
			{
				return;
			}
			
			int deadCount = 0;
			foreach (var checkEnemy in this.m_CheckEnemyList)
			{
				if (!checkEnemy.IsAlive)
				{
					++deadCount;
				}
			}
			
			// 指定敵全滅
			if (this.generateWarpDate.val2 == -1)
			{
				// With val2 of -1, every cached enemy must be dead, and an empty list appears at
				// once. Otherwise val2 is the kill count, e.g. val2 = 2 of 4 enemies appears after
				// two die.
				if (this.m_CheckEnemyList.Count <= deadCount)
				{
					this.Appear();
				}
			}
			// 指定敵撃破数で出現
			else
			{
				if (this.generateWarpDate.val2 <= deadCount)
				{
					this.Appear();
				}
			}
		}
		// スイッチ有効判定
		else if (this.generateWarpDate.appear == (int)AppearType.SwitchValid)
		{
			List<SwitchBase> switches = Switches;
			if (switches == null)
			{
				return;
			}
			// val2 is the required count, with -1 meaning all switches of group val1. Here the
			// count must match exactly, e.g. val2 = 2 with three switches appears only while
			// exactly two are valid.
			int reqNum = this.generateWarpDate.val2;
			if (reqNum == -1)
			{
				// 全てのスイッチ
				reqNum = switches.Count;
			}
			int validCount = 0;
			for (int i = 0; i < switches.Count; ++i)
			{
				if (switches[i].IsValid)
				{
					++validCount;
				}
			}
			
			if (validCount == reqNum)
			{
				this.Appear();
			}
		}
		// タイム
		else if (this.generateWarpDate.appear == (int)AppearType.Time)
		{
			// val1 is the delay in seconds of 3D time.
			if (this.m_Timer > this.generateWarpDate.val1)
			{
				this.Appear();
			}
		}
		// スイッチ無効判定
		else if (this.generateWarpDate.appear == (int)AppearType.SwitchInvalid)
		{
			List<SwitchBase> switches = Switches;
			if (switches == null)
			{
				return;
			}
			int reqNum = this.generateWarpDate.val2;
			if (reqNum == -1)
			{
				// 全てのスイッチ
				reqNum = switches.Count;
			}
			int invalidCount = 0;
			for (int i = 0; i < switches.Count; ++i)
			{
				if (!switches[i].IsValid)
				{
					++invalidCount;
				}
			}
			
			// Unlike the valid-switch case, any count at or above the requirement suffices.
			if (invalidCount >= reqNum)
			{
				this.Appear();
			}
		}
		else if( this.generateWarpDate.appear == (int)AppearType.Event ) {
			// Appears as soon as any stage event sharing EventID val1 reports IsTouchTrigger.
			if( this.Events != null ) {
				var trigger = false;

				for(var i = 0; i < Events.Count; ++i ) {
					if( Events[i].IsTouchTrigger ) {
						trigger = true;
						break;
					}
				}

				if( trigger ) {
					Appear();
				}
			}
		}
	}

    
	/// <summary>
	/// 出現
	/// </summary>
	private void Appear()
	{
		this.m_IsAppear = true;
		// Persisted so Start restores the box as visible the next time it is created.
		this.IsAppearIngame = true;
		
		this.collider.enabled = this.m_IsAppear;
		
		if (this.m_AppearEffectObj != null) 
		{
			// Grows the effect from the zero scale set in Start to full size over one second.
			iTween.ScaleTo(this.m_AppearEffectObj, iTween.Hash(
				"scale"			, Vector3.one,
				"time"			, 1.0f,
				"islocal"		, true,
				"easetype"		, iTween.EaseType.easeInBack));
		}
		
		Singleton<UIManager>.I.CommonUI.OpenLineDialog( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARP_APPEAR) );
	}
	
	private List<SwitchBase> Switches
	{
		get
		{
			// A null result from GetSwitchs is not cached, so the lookup repeats on later frames.
			if( switches != null ) {
				return switches;
			}
			
			if (this.generateWarpDate == null)
			{
				return null;
			}
			
			this.switches = Singleton<StageManager>.I.GetSwitchs(this.generateWarpDate.val1);
			return switches;
		}
	}

	private List<StageEvent> Events {
		get {
			if( events != null ) {
				return events;
			}

			if( generateWarpDate == null ) {
				return null;
			}

			int eventId = generateWarpDate.val1;

			// Collects every stage object that is a StageEvent with EventID equal to val1.
			events = new List<StageEvent>(50);

			//eventIdと同一のイベントをリストに登録
			List<StageObject> sObjs = Singleton<StageManager>.I.stageObjects;
			for( int cnt = 0; cnt < sObjs.Count; ++cnt ) {
				StageEvent stageEvent = sObjs[cnt] as StageEvent;

				if( stageEvent == null ) {
					continue;
				}

				if( stageEvent.EventID != eventId ) {
					continue;
				}

				events.Add(stageEvent);
			}

			// An empty match is stored as null, so the scan reruns on the next call.
			if( events.Count < 1 ){
				events = null;
			}

			return events;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Stops any tween still running on this object, such as the appear scale.
		iTween.Stop(this.gameObject);
	}
}
