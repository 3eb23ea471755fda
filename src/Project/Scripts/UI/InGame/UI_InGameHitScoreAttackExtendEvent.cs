/*
 * Runs the hit score attack gauge as a two-state machine. The normal state fills the gauge over
 * time and switches to the fever state once it reaches gaugeMax; the fever state drains it and
 * switches back at zero. Only a non-synchronized session or the room owner changes state locally:
 * the owner broadcasts a true Boolean packet from StartFever, and other members follow through
 * HandleCoopEvent. Objects implementing IGaugeExtendEventListner are told when fever starts; they
 * are gathered from stage objects at stage creation and from enemies as they appear.
 */
using System.Collections.Generic;
using UnityEngine;
using Message;

public class UI_InGameHitScoreAttackExtendEvent : UI_InGameHitScoreAttack
{
	public class EventListnerData
	{
		public IGaugeExtendEventListner EventListner {get;set;}
	}
	/// <summary>
	/// Base for both states. It keeps the owner typed as this class so the states can reach its
	/// listener list and fever methods, while the base owner field supplies Info and Gauge.
	/// </summary>
	public abstract class HitScoreAttackExtendState : UI_InGameHitScoreAttack.HitScoreAttackState
	{
		protected UI_InGameHitScoreAttackExtendEvent extendOwner;
		protected HitScoreAttackExtendState(UI_InGameHitScoreAttackExtendEvent owner) : base(owner)
		{
			this.extendOwner = owner;
		}
	}
	public class HitScoreAttackExtendNormalState : UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendState
	{
		public HitScoreAttackExtendNormalState(UI_InGameHitScoreAttackExtendEvent owner) : base(owner)
		{
		}
		
		public override bool IsFever()
		{
			return false;
		}
		
		public override IState Update()
		{
			// A gaugeMax of zero or less turns off the switch to fever, so the gauge only keeps
			// filling.
			if(this.owner.Info.gaugeMax > 0 && this.owner.Gauge >= this.owner.Info.gaugeMax)
			{
				// On synchronized non-owners the switch is left to HandleCoopEvent, so this check
				// falls through and the gauge keeps filling.
				if(!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
				{
					return new UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendFeaverState(this.extendOwner);
				}
			}
			
			// A per-second rate scaled by frame time and divided by 1000; e.g. gaugePerSec 500 on
			// a 0.02 s frame adds 0.01.
			float add_gauge = Singleton<TimeManager>.I.DeltaTime3D * this.owner.Info.gaugePerSec / 1000f;
			this.extendOwner.AddGauge(add_gauge);

			return this;
		}
	}
	public class HitScoreAttackExtendFeaverState : UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendState
	{
		public HitScoreAttackExtendFeaverState(UI_InGameHitScoreAttackExtendEvent owner) : base(owner)
		{
		}
		
		public override bool IsFever()
		{
			return true;
		}

		public override void OnExit(IState next_state)
		{
			this.extendOwner.EndFever();
		}
		
		/// <summary>
		/// StartFever runs first, so listeners are notified after the gauge is set to max and the
		/// fever object exists; null listeners are skipped.
		/// </summary>
		public override void OnEnter(IState prev)
		{
			this.extendOwner.StartFever();
			for (int i = 0; i < extendOwner.m_EventListnerData.Count; ++i)
			{
				IGaugeExtendEventListner itf = extendOwner.m_EventListnerData[i].EventListner;
				if (null == itf)
				{
					continue;
				}
				itf.OnGaugeFilledAction(extendOwner.gameObject);
			}
		}
		
		public override IState Update()
		{
			float reduce_gauge = Singleton<TimeManager>.I.DeltaTime3D * this.owner.Info.gaugeFeverReducePerSec / 1000f;
			this.extendOwner.AddGauge(-reduce_gauge);
			
			// Uses the same owner gate as the normal state: non-owners stay in fever at zero until
			// a packet moves them.
			if(this.owner.Gauge <= 0.0f)
			{
				if(!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
				{
					return new UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendNormalState(this.extendOwner);
				}
			}
			
			return this;
		}
	}
	/// <summary>
	/// Created in Setup and only appended to here, so a listener registered twice is notified
	/// twice.
	/// </summary>
	private List<EventListnerData> m_EventListnerData;

	public void SetGaugeEventListner(IGaugeExtendEventListner listner)
	{
		EventListnerData param = new EventListnerData();
		param.EventListner =  listner;
		m_EventListnerData.Add(param);
	}

	/// <summary>
	/// Order matters here. The list must exist before stage or enemy callbacks register listeners,
	/// and the drop asset name is written into generate before base.Setup receives it.
	/// </summary>
	public override void Setup(QuestGenerateModel.Param generate)
	{
		CreateEventList();
		SetMonsterDropAsset(generate);
		base.Setup(generate);
	}

	protected override void SetupStateContext()
	{
		this.StateContext.SetState(new UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendNormalState(this));
	}
	
	private void CreateEventList()
	{
		m_EventListnerData = new List<EventListnerData>();
	}
	protected virtual void SetMonsterDropAsset(QuestGenerateModel.Param generate)
	{
		// Overwrites any drop asset given in the quest data; subclasses can supply another value.
		generate.hitScoreAttackInfo.monsterDropAsset = "EndPoint2Soul";
	}

	public override void OnPopedEnemy(Character enemy)
	{
		IGaugeExtendEventListner itf = enemy as IGaugeExtendEventListner;
		if (null != itf)
		{
			SetGaugeEventListner(itf);
		}
	}
	
	public override void OnStageCreate()
	{
		List<StageObject> stage_object_list = Singleton<StageManager>.I.stageObjects;
		for (int i = 0; i < stage_object_list.Count; ++i)
		{
			IGaugeExtendEventListner itf = stage_object_list[i] as IGaugeExtendEventListner;
			if (null != itf)
			{
				SetGaugeEventListner(itf);
			}
		}
	}

	/// <summary>
	/// Clears and redraws the gauge on every member, but only the owner or a non-synchronized
	/// session forces the normal state.
	/// </summary>
	public override void ResetGauge()
	{
		this.Gauge = 0.0f;
		this.DrawGauge();
		
		if(!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
		{
			this.StateContext.SetState(new UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendNormalState(this));
		}
	}

	/// <summary>
	/// Left empty so no base damage handling runs in this mode.
	/// </summary>
	public override void OnCharacterDamaged(Character chara, DamageData damage, int damageValue)
	{
	}
	public override void OnCharacterDeath(Character chara)
	{
		// Deaths are ignored while this UI object is inactive.
		if(!this.gameObject.activeSelf) return;
		base.OnCharacterDeath(chara);
	}
	/// <summary>
	/// Enemy deaths go through the same inactive check as other characters.
	/// </summary>
	public override void OnEnemyDeath(Character character)
	{
		this.OnCharacterDeath(character);
	}

	public override void StartFever()
	{
		// Fever begins from a full gauge, which the fever state then drains.
		this.Gauge = this.Info.gaugeMax;
		
		// Any earlier fever object is destroyed, so repeated starts leave only one instance.
		if(null != m_feverObj)
		{
			UnityEngine.GameObject.Destroy(m_feverObj);
		}

		m_feverObj = UnityEngine.GameObject.Instantiate(this.feverObj) as GameObject;
		m_feverObj.transform.parent = this.feverRoot;
		m_feverObj.transform.localScale = Vector3.one;
		m_feverObj.transform.localPosition = Vector3.zero;
		

		if(!string.IsNullOrEmpty(m_info.feverSound))
		{
			m_lastSoundTime = Time.time;
			Singleton<SoundManager>.I.PlaySplitSE(m_info.feverSound);
		}

		if(!string.IsNullOrEmpty(this.Info.feverBgm))
		{
			m_bgm = Singleton<StageManager>.I.ChangeBGM(this.Info.feverBgm, StageManager.BgmObject.Priority.StageEvent, true);
		}
		// Only a synchronized room owner broadcasts; the true value tells the other members to
		// enter fever.
		if ( CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner() )
		{
			Coop_Model_Bool model;
			
			var sendData				= new Coop_Model_Bool();
			sendData.Value				= true;
			sendData.dest_object_id		= (int)Coop_Model_Base.DEST_OBJECT_ID.STAGE_QUEST_TYPE_EVENT_ID;
			model = sendData;
			
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);	
		}
	}

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
		//ルームオーナーであれば、何もしない
		if(!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
		{
			// Sessions that are not synchronized return here too; every path returns true.
			return true;
		}

		switch (model.packet_type)
		{
		case PACKET_TYPE.BOOLEAN:
			Coop_Model_Bool recv = (Coop_Model_Bool)model;

			//ゲージ発動(フィーバー発動)
			if(recv.Value)
			{
				this.StateContext.SetState(new UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendFeaverState(this));
			}
			//ゲージ破壊(フィーバー終了)
			else
			{
				this.StateContext.SetState(new UI_InGameHitScoreAttackExtendEvent.HitScoreAttackExtendNormalState(this));
			}
			break;
		}

		return true;
    }
}
