/*
 * Base for stage switches whose valid, color and unlock values live on the InGameManager.Switch
 * placement data, with defaults when that data is absent. State changes go through a state
 * context. Entering validate or invalidate writes IsValid, sets the animator's isValid flag, and
 * runs OnLogicChange and the valid callbacks when the state actually changed. It then pushes the
 * same state onto every other switch sharing this objectId. In mirror co-op Validate and
 * Invalidate do nothing, so the state comes only from packets handled in HandleCoopEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchBase : PlacementObject
{
	public enum ColorType
	{
		Red = 0,
		Blue,
		White,
	}

	public enum StateID
	{
		/// <summary>
		/// Values start at 3, so VALIDATE is 3, INVALIDATE 4, PRESSING 5 and Max 6; the nested
		/// states return these from GetID.
		/// </summary>
		VALIDATE = 3  ,
		INVALIDATE    ,
		PRESSING      ,
		Max           ,
	}

	[System.Serializable]
	public class QuestData : StageObject.QuestData
	{
		public ColorType colorType = ColorType.Red;
		public bool      isValid   = false;
	}

	protected Animator fwk = null;
	private   List<System.Action<bool>> switchValidCallback =  new List<System.Action<bool>>();

	/// <summary>
	/// Reads and writes go straight to the placement data. Without InGameManager.Switch data, reads
	/// give false and writes are dropped; Color and IsUnlock behave the same, defaulting to Red and
	/// false.
	/// </summary>
	public bool IsValid
	{
		get
		{
			InGameManager.Switch  switchObject = baseData as InGameManager.Switch;
			if(null == switchObject) {return false;}
			
			return switchObject.isValid;
		}
		set
		{
			InGameManager.Switch switchObject = baseData as InGameManager.Switch;
			if (null == switchObject){ return; }
			
			switchObject.isValid = value;
		}
	}

	public ColorType Color
	{
		get
		{
			InGameManager.Switch switchObject = baseData as InGameManager.Switch;
			if(null == switchObject) { return ColorType.Red; }
			
			return switchObject.colorType;
		}
		set
		{
			InGameManager.Switch switchObject = baseData as InGameManager.Switch;
			if(null == switchObject) { return; }
			
			switchObject.colorType = value;
		}
	}

	public bool IsUnlock
	{
		get
		{
			InGameManager.Switch switchObject = baseData as InGameManager.Switch;
			if(null == switchObject) { return false; }
			
			return switchObject.isUnlock;
		}
		set
		{
			InGameManager.Switch switchObject = baseData as InGameManager.Switch;
			if(null == switchObject) { return; }
			
			switchObject.isUnlock = value;
		}
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		//絶対に倒されない処理：プレイヤーの攻撃HIT時にスイッチを倒しきってしまったら、
		//プレイヤーの攻撃がもう一回同じスイッチにHITし、二回スイッチを開けることになってしまう
		baseData.questData.hp = baseData.questData.maxHp = int.MaxValue;
	}
	
	protected override void Awake()
	{
		base.Awake();
		// The state context is created here, before Start makes its first Validate or Invalidate
		// call on it.
		this.StateContext = new SwitchStateContext();

		fwk = GetComponent<Animator>();
		
		// 座標設定されたものをバトルUIに直接置いた際のエラー対策
		if(!Singleton<InGameManager>.IsValid() || !Singleton<StageManager>.IsValid())
		{
			// Without both managers the animator is disabled, so a switch placed outside a stage
			// does not animate.
			fwk.enabled = false;
		}
	}
	
	protected override void Start()
	{
		base.Start();
		// フィーバー後のキー出現頻度を上げたことによるスイッチ同期の不具合を解決する処理
		// Update内に置くと、IsValid()の値がUpdate内で上書きされるため
		if(IsValid){Validate();} else {Invalidate();}

		// CO-OPのモードを設定
		bool isCoop = Singleton<CoopManager>.IsValid() ? Singleton<CoopManager>.I.IsCoop : false;
		// The room owner runs as ORIGINAL and every other member as MIRROR. This runs after the
		// initial Validate or Invalidate above, so that first state entry is not blocked by the
		// mirror check unless CoopMode was already MIRROR.
		if(isCoop){if(Singleton<CoopManager>.I.IsRoomOwner()){CoopMode=CoopModeType.ORIGINAL;}else{CoopMode=CoopModeType.MIRROR;}}

		if(Singleton<InGameManager>.IsValid())
		{
			// ゲージ位置指定スイッチに値が入ってなかったら入れてとく
			AddValidCallback((valid)=>
			{
				// Adds the generateData id to the result's validSwitchObjectIds the first time
				// this switch becomes valid. Invalid calls, missing data and ids already present
				// are ignored.
				if(!valid){return;}
				if(null == baseData){return;}
				InGameManager.PlacementObject generateData = baseData as InGameManager.PlacementObject;
				if(null == generateData){return;}
				if(null == generateData.generateData){return;}
				
				if(Singleton<InGameManager>.I.result.validSwitchObjectIds.Contains(generateData.generateData.id))
				{
					return;
				}
				
				Singleton<InGameManager>.I.result.validSwitchObjectIds.Add(generateData.generateData.id);
			});

			if(null != Singleton<InGameManager>.I.QuestTypeEventController)
			{
				AddValidCallback((valid)=>
				{
					// Notifies the quest event controller on every change, valid or not; whether
					// the controller exists is checked only when this callback is registered.
					Singleton<InGameManager>.I.QuestTypeEventController.OnSwitchReaction(this);
				});
			}
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	protected virtual void Validate()
	{
		// ミラーモードでは同期される情報のみで制御される
		if(CoopMode == CoopModeType.MIRROR){return;}

		// isUnlock is copied onto the new state from the placement data at the moment of the call.
		SwitchBaseStateValidate state = new SwitchBaseStateValidate(this);
		state.isUnlock = IsUnlock;
		StateContext.SetState(state);
	}

	protected virtual void Invalidate()
	{
		// ミラーモードでは同期される情報のみで制御される
		if(CoopMode == CoopModeType.MIRROR){return;}

		SwitchBaseStateInvalidate state = new SwitchBaseStateInvalidate(this);
		state.isUnlock = IsUnlock;
		StateContext.SetState(state);
	}

	/// <summary>
	/// Hook run only on a real validity change; the base does nothing, and SwitchBeltConveyor
	/// overrides it.
	/// </summary>
	protected virtual void OnLogicChange()
	{
		return;
	}

	public virtual void OnSwitchEffected(bool valid)
	{
	}

	public virtual void OnPressed()
	{
	}

	// フィーバー同期用
	public virtual string GetOpenDoorSound()
	{
		return null;
	}

	public class SwitchBaseStateValidate : PlacementObjectStateIdle
	{
		public bool isUnlock = false;

		public SwitchBaseStateValidate(SwitchBase p) : base(p)
		{
		}

		public override int  GetID() { return (int)StateID.VALIDATE ; }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			SwitchBase owner_ = owner as SwitchBase;
			if(null == owner_) {
				return;
			}

			owner_.IsValid = true;
			if(owner_.fwk != null) { owner_.fwk.SetBool("isValid", true); }
			// Only entry from a non-validate state runs OnLogicChange and the callbacks;
			// re-entering validate just refreshes the flag and the animator.
			if(!(prev_state is SwitchBaseStateValidate))
			{
				owner_.OnLogicChange();
				owner_.ValidCallback(owner_.IsValid);
			}

			// Spreads the state through the group by validating each other switch with this
			// objectId that is still invalid. Their own OnEnter finds this switch already valid,
			// so the spread stops after one pass.
			List<SwitchBase> group = Singleton<StageManager>.I.GetSwitchs(owner_.objectId);
			foreach(SwitchBase @switch in group)
			{
				if(@switch == owner_){continue;}
				if(!@switch.IsValid)
				{
					@switch.Validate();
				}
			}
		}
	}

	public class SwitchBaseStateInvalidate : PlacementObjectStateIdle
	{
		public bool isUnlock = false;

		public SwitchBaseStateInvalidate(SwitchBase p) : base(p)
		{
		}

		public override int  GetID() { return (int)StateID.INVALIDATE ; }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			SwitchBase owner_ = owner as SwitchBase;
			if(null == owner_) { return; }

			owner_.IsValid = false;
			if(owner_.fwk != null) { owner_.fwk.SetBool("isValid", false); }
			if(!(prev_state is SwitchBaseStateInvalidate))
			{
				owner_.OnLogicChange();
				owner_.ValidCallback(owner_.IsValid);
			}

			// Same spread as validate: only members that are still valid get invalidated, so each
			// switch is visited once.
			List<SwitchBase> group = Singleton<StageManager>.I.GetSwitchs(owner_.objectId);
			foreach(SwitchBase @switch in group)
			{
				if(@switch == owner_){continue;}
				if(@switch.IsValid)
				{
					@switch.Invalidate();
				}
			}
		}
	}

	public class SwitchBaseStatePressing : PlacementObjectStateIdle
	{
		public SwitchBaseStatePressing(SwitchBase p) : base(p)
		{
		}

		public override int  GetID() { return (int)StateID.PRESSING ; }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			SwitchBase owner_ = owner as SwitchBase;
			if(null == owner_) { return; }

			// isPressing is set on entry and cleared in OnExit, so the animator flag lasts exactly
			// as long as this state.
			if(owner_.fwk != null) { owner_.fwk.SetBool("isPressing", true); }
			owner_.OnPressed();
		}

		public override void OnExit(IState next_state)
		{
			base.OnExit(next_state);
			SwitchBase owner_ = owner as SwitchBase;
			if(null == owner_) { return; }

			if(owner_.fwk != null) { owner_.fwk.SetBool("isPressing", false); }
		}
	}

	public void AddValidCallback(System.Action<bool> callback)
	{
		// Duplicates are matched by delegate equality, so the same method added twice registers
		// once; each new lambda, as in Start, is a separate entry.
		if(!switchValidCallback.Contains(callback))
		{
			switchValidCallback.Add(callback);
		}
	}

	public void RemoveValidCallback(System.Action<bool> callback)
	{
		if(switchValidCallback.Contains(callback))
		{
			switchValidCallback.Remove(callback);
		}
	}

	public void ValidCallback(bool valid)
	{
		// The loop reads Count on each pass, so a callback added during the call also runs in the
		// same pass.
		for(int i=0; i<switchValidCallback.Count; ++i)
		{
			System.Action<bool> callback = switchValidCallback[i];
			callback(valid);
		}
	}

	/*
     * CO-OP関連
     * 各スイッチ生成用のモデルを使って変更通知を受ける
     * */
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch(model.packet_type)
		{
			//activated
			case PACKET_TYPE.SWITCHBASE_VALIDATE:
			{
				Coop_Model_SwitchBaseValidate	pacet	= model as Coop_Model_SwitchBaseValidate;
				IState							state	= pacet.ToState();
				// The unlock flag is written before the state is entered, so anything reading
				// IsUnlock during the transition sees the synced value.
				IsUnlock = pacet.IsUnlock;
				StateContext.SetState(state, false);
				break;
			}
			//deactivated
			case PACKET_TYPE.SWITCHBASE_INVALIDATE:
			{
				Coop_Model_SwitchBaseInvalidate pacet	= model as Coop_Model_SwitchBaseInvalidate;
				IState							state	= pacet.ToState();
				IsUnlock = pacet.IsUnlock;
				StateContext.SetState(state, false);
				break;
			}
			case PACKET_TYPE.SWITCHBASE_PRESSING:
			{
				Coop_Model_SwitchBasePressing	pacet	= model as Coop_Model_SwitchBasePressing;
				IState							state	= pacet.ToState();
				StateContext.SetState(state, false);
				break;
			}
			default:
			{
				return base.HandleCoopEvent(model);
			}
		}

		// Handled packet types return true; any other type returns the base handler's result.
		return true;
	}
}
