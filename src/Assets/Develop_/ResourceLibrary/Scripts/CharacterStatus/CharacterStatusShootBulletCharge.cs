/*
 * Turns the owner into a charge-shot ship that breaks after a set number of hits. Setup reads
 * timings, effect ids and sound ids from the hit data, hides a Player owner, creates a looping
 * ship effect and subscribes to the touch callbacks. Each Update measures how long a touch is
 * held: charging starts after chargeStartTapTime if the stick stays near centre, and the charge
 * completes after needChargeTime. Releasing after a full charge hands control to the player
 * state's ChargeAttack tap action. Damage is counted in OnDamageProcess, and reaching
 * releaseDamageNum triggers the ForceEnd action instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using AttackData = AttackTable.HitData;

public class CharacterStatusShootBulletCharge : CharacterStatus
{
	/// <summary>
	/// Runs one action object table at a time from the list given to Initialize. Play only records
	/// a request, which Update applies later: if something is already running, one Update ends it,
	/// and the following Update starts the request. A switch while busy therefore takes two frames.
	/// </summary>
	protected class CurrentActionObjectTable
	{
		public enum Type
		{
			/// <summary>
			/// GetIndex subtracts one, so None maps to -1 and never resolves to a table, while
			/// ChargeAttack through ForceEnd map to list indices 0 to 4 in declaration order.
			/// </summary>
			None,
			ChargeAttack,
			NoCharge,
			Charging,
			ChargeEnd,
			ForceEnd,
		}
		
		private Type currentType;
		private List<CharacterStateAction.Action> actions;
		private ActionObjectTable aot;
		private float timer;
		private Action onActionEnd;
		
		/// <summary>
		/// Pending request; a later Play before the next Update overwrites both it and its
		/// callback.
		/// </summary>
		private Type requestType;
		private Action requestOnActionEnd;
		
		public CurrentActionObjectTable()
		{
			this.aot = null;
			this.currentType = Type.None;
			this.timer = 0f;
			this.actions = null;
			this.onActionEnd = null;
			
			this.requestType = Type.None;
			this.requestOnActionEnd = null;
		}
		
		public void Initialize( List<CharacterStateAction.Action> actions )
		{
			this.actions = actions;
		}
		/// <summary>
		/// Ends the running table and drops any pending request and the list, so GetAOT returns
		/// null until Initialize is called again.
		/// </summary>
		public void DoFinalize( Character owner )
		{
			this.End( owner );
			
			this.requestType = Type.None;
			this.requestOnActionEnd = null;
			
			this.actions = null;
		}
		
		/// <summary>
		/// Always returns true without checking the type; an unresolvable type is cleared in Update
		/// when Start fails.
		/// </summary>
		public bool Play( Type type, Action OnActionEnd = null )
		{
			this.requestType = type;
			this.requestOnActionEnd = OnActionEnd;
			return true;
		}
		
		/// <summary>
		/// Subscribes End to the table's own OnActionEnd, so a table that finishes by itself also
		/// resets currentType. If the index is outside the list, the current state is left
		/// untouched.
		/// </summary>
		private bool Start( Type type, Action OnActionEnd = null )
		{
			this.aot = this.GetAOT( type );
			if (null == this.aot) {
				return false;
			}
			
			this.currentType = type;
			this.aot.EffectMode = true;
			this.aot.OnActionEnd += this.End;
			this.timer = 0f;
			this.onActionEnd = OnActionEnd;
			return true;
		}
		
		/// <summary>
		/// Unsubscribes before dropping the reference so a later Start does not stack handlers. The
		/// completion callback fires at most once, and calling this with nothing running does
		/// nothing.
		/// </summary>
		private void End( Character owner )
		{
			this.currentType = Type.None;
			
			if (null != this.aot) {
				this.aot.DestroyAllEffects( owner );
				this.aot.OnActionEnd -= this.End;
				this.aot = null;
			}
			
			if( null != this.onActionEnd )
			{
				this.onActionEnd();
				this.onActionEnd = null;
			}
		}
		
		/// <summary>
		/// Example: while Charging runs, Play(ChargeEnd) makes this frame call End, and the next
		/// frame sees None and starts ChargeEnd.
		/// </summary>
		public void Update( Character owner )
		{
			if( Type.None == this.currentType )
			{
				if( Type.None != this.requestType )
				{
					this.Start( this.requestType, this.requestOnActionEnd );
					this.requestType = Type.None;
					this.requestOnActionEnd = null;
				}
			}
			else
			{
				if( Type.None != this.requestType )
				{
					this.End( owner );
				}
			}
			
			if( null != this.aot )
			{
				// The returned elapsed time is fed back in, so the table advances from where the
				// previous frame left it.
				this.timer = this.aot.UpdateActionObject( owner, null, this.timer, false, null );
			}
		}
		
		public int GetIndex( Type type )
		{
			return (int)type - 1;
		}
		
		public ActionObjectTable GetAOT( Type type )
		{
			if( null == this.actions ) return null;
			int idx = this.GetIndex( type );
			if( idx < 0 ) return null;
			if( this.actions.Count <= idx ) return null;
			return this.actions[ idx ].aot;
		}
		
	}
	
	/// <summary>
	/// Setup replaces this with num0 / 100 when num0 is positive, so 150 becomes 1.5 seconds.
	/// </summary>
	[SerializeField] float needChargeTime = 1f; // 単位秒
	[SerializeField] float chargeStartTapTime = 0.18f; // タップからこの時間が過ぎたらチャージ開始
	[SerializeField] int chargeEndEffectId = 0;
	[SerializeField] int damageEffectId = 0;
	[SerializeField] int dyingEffectId = 0;
	[SerializeField] int shipEffectId = 0;
	// SE IDを直接記入か、パラメーター値として入力するか
	[SerializeField] string chargeEndSE = null;
	[SerializeField] string damageSE = null;
	[SerializeField] int releaseDamageNum = 1;

	/// <summary>
	/// Tracks whether the three touch handlers are subscribed, so Start/EndUserInput never add or
	/// remove them twice.
	/// </summary>
	bool userInputHundling = false;
	float longTapTimer = 0f;
	float chargeTimer = 0f;
	bool isTapping = false;
	bool isCharging = false;
	bool isChargeEnd = false;
	bool isInChargeAttack = false;
	/// <summary>
	/// Counts hits with positive damage; compared against releaseDamageNum in Update and
	/// OnDamageProcess.
	/// </summary>
	int  damageNum = 0;
	bool forceEnd = false;
	bool forceChargeAttack = false;
	CurrentActionObjectTable currentActionObjectTable = new CurrentActionObjectTable();
	UserController userController = null;
	Dictionary<int, EffectController> effectControllers = new Dictionary<int, EffectController>();
	
	/// <summary>
	/// Hit values of zero or less keep the serialized defaults. The NoCharge table only plays when
	/// the current state is a CharacterStateAction.
	/// </summary>
	public override void Setup( Character owner, AttackData hit )
	{
		base.Setup( owner, hit );
		
		this.statusId = (int)Refer.Status.ChargeShootBullet;
		
		if ( 0 < hit.num0 ) { this.needChargeTime = (float)hit.num0 / 100f; }
		if ( 0 < hit.num1 ) { this.chargeStartTapTime = (float)hit.num1 / 100f; }
		if ( 0 < hit.num2 ) { this.releaseDamageNum = hit.num2; }
		// statVal1 is the base of four consecutive effect ids; for example, 100 gives charge end
		// 100, damage 101, dying 102 and ship 103.
		if ( 0 < hit.statVal1 ) {
			this.chargeEndEffectId = hit.statVal1;
			this.damageEffectId = hit.statVal1 + 1;
			this.dyingEffectId = hit.statVal1 + 2;
			this.shipEffectId = hit.statVal1 + 3;
		}
		// statVal2 is the base of two consecutive sound ids: charge end, then damage.
		if ( 0 < hit.statVal2 ) {
			this.chargeEndSE = GetSeIdFromSettingData( hit.statVal2 );
			this.damageSE = GetSeIdFromSettingData( hit.statVal2 + 1 );
		}
		
		this.userController = owner.controller as UserController;
		if( null != this.userController )
		{
			this.userController.NormalAttackIndex = 0;
		}
		
		this.StartUserInput();

		CharacterStateAction action = owner.StateContext.CurrentState as CharacterStateAction;
		if( null != action )
		{
			this.currentActionObjectTable.Initialize( action.touch_actions );
			this.currentActionObjectTable.Play( CurrentActionObjectTable.Type.NoCharge );
		}
		
		Player player = owner as Player;
		if (null != player) {
			player.SetVisible( false );
		}
		
		// Created as looping, so it is stored in effectControllers and Update keeps it on the
		// owner.
		this.CreateEffect( this.shipEffectId, true );
	}
	
	protected void StartUserInput()
	{
		if (userInputHundling) {
			return;
		}
		if( null != this.userController )
		{
			this.userController.OnTouchDownDelegate += this.OnTouchDown;
			this.userController.OnTouchUpDelegate   += this.OnTouchUp;
			this.userController.OnTouchDelegate     += this.OnTouch;
			userInputHundling = true;
		}
	}
	
	protected void EndUserInput()
	{
		if (!userInputHundling) {
			return;
		}
		if( null != this.userController )
		{
			this.userController.OnTouchDownDelegate -= this.OnTouchDown;
			this.userController.OnTouchUpDelegate   -= this.OnTouchUp;
			this.userController.OnTouchDelegate     -= this.OnTouch;
			userInputHundling = false;
		}
	}
	
	/// <summary>
	/// A new press restarts both timers and clears charging; isChargeEnd is not changed here.
	/// </summary>
	protected void OnTouchDown( Vector2 pos )
	{
		this.isTapping = true;
		this.isCharging = false;
		this.longTapTimer = 0f;
		this.chargeTimer = 0f;
	}
	
	protected void OnTouchUp( Vector2 pos )
	{
		this.isTapping = false;
	}
	
	/// <summary>
	/// Starts a press when a held touch is reported while isTapping is false, with the same resets
	/// as OnTouchDown.
	/// </summary>
	protected void OnTouch( Vector2 pos ) // called by UpdateTouch()
	{
		if( false == this.isTapping )
		{
			this.isTapping = true;
			this.isCharging = false;
			longTapTimer = 0f;
			chargeTimer = 0f;
		}
	}
	
	/// <summary>
	/// Asks the player state to play the tap action at this type's index. Only when that starts is
	/// the local table finalized. All of this status's effects, including the ship, are destroyed
	/// either way.
	/// </summary>
	private void ChangeAction( CurrentActionObjectTable.Type action )
	{
		PlayerStateAction stateAction = this.owner.StateContext.CurrentState as PlayerStateAction;
		if( null != stateAction )
		{
			stateAction.ActionObjectTable.DestroyAllEffects( this.owner );
			if( stateAction.PlayTapActionObject( this.currentActionObjectTable.GetIndex( action ) ) )
			{
				this.currentActionObjectTable.DoFinalize( this.owner );
			}
		}
		this.DestroyAllEffect();
	}
	
	/// <summary>
	/// Guarded by forceEnd, so the ForceEnd action is requested once even though the damage limit
	/// stays reached.
	/// </summary>
	private void ForceEnd()
	{
		if( this.forceEnd ) return;
		ChangeAction( CurrentActionObjectTable.Type.ForceEnd );
		this.forceEnd = true;
	}
	
	protected bool IsValid()
	{
		// UserControllerが設定されている場合はスキルが実行されているか否かを確認（プレイヤー）
		// スキルが実行されていなければ終了
		if( null != this.userController )
		{	
			if( false == this.owner.IsSkillPlaying ) return false;
		}
		// プレイヤー以外で、スタンドアロンでの実行ならば終了
		else if( this.owner.IsStandalone )
		{
			return false;
		}

		// クエストシーン以外なら終了
		if( StageManager.IsValid() && StageManager.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing ) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Validity, base update, the table and effect following run every frame. The input logic below
	/// stops once a charge attack or forced end has been issued, so each is requested only once.
	/// </summary>
	protected override void Update()
	{
		if( !this.IsValid() )
		{
			this.End();
			return;
		}

		base.Update();
		
		this.currentActionObjectTable.Update( this.owner );
		if( this.effectControllers.ContainsKey( this.shipEffectId ) )
		{
			EffectController eff = this.effectControllers[ this.shipEffectId ];
			if( null != eff ) {
				eff.myTransform.position = this.owner.myTransform.position;
				eff.myTransform.rotation = this.owner.myTransform.rotation;
			}
		}
		if( this.effectControllers.ContainsKey( this.dyingEffectId ) )
		{
			EffectController eff = this.effectControllers[ this.dyingEffectId ];
			if( null != eff ) {
				eff.myTransform.position = this.owner.myTransform.position;
				eff.myTransform.rotation = this.owner.myTransform.rotation;
			}
		}
		
		if( this.isInChargeAttack ) return;
		

		if( this.forceEnd ) return;
		
		// With releaseDamageNum 3, the third counted hit ends the ship.
		if( this.releaseDamageNum <= this.damageNum )
		{
			this.ForceEnd();
			return;
		}
		
		// Set by ChangeTapActionObject; fires the charge attack without any charge.
		if( this.forceChargeAttack )
		{
			ChangeAction( CurrentActionObjectTable.Type.ChargeAttack );
			this.isInChargeAttack = true;
			return;
		}
		
		// RuneDriveメニューを触ったかどうか
		if( false == this.isCharging && null != userController && userController.IsTouchingRuneDriveMenu() ) {
			
			this.isTapping = false;

			return;
		}
		
		if( this.isTapping )
		{
			if( false == this.isCharging )
			{
				if( null != this.userController )
				{
					// A stick offset under 20 counts as holding still; any larger offset restarts
					// the wait. Without a UserController, charging never starts.
					if( this.userController.virtualStick.StickDirection.magnitude < 20f )
					{
						this.longTapTimer += TimeManager.I.DeltaTime3D;
						if( this.chargeStartTapTime <= this.longTapTimer )
						{
							this.currentActionObjectTable.Play( CurrentActionObjectTable.Type.Charging );
							this.isCharging = true;
						}
					}
					else
					{
						this.longTapTimer = 0f;
					}
				}
			}
			else
			{
				if( false == this.isChargeEnd )
				{
					this.chargeTimer += TimeManager.I.DeltaTime3D;
					if( this.needChargeTime <= this.chargeTimer )
					{
						this.isChargeEnd = true;
						
						this.currentActionObjectTable.Play( CurrentActionObjectTable.Type.ChargeEnd );
						this.CreateChargeEndEffect();
					}
				}
			}
		}
		else
		{
			// On release, a completed charge fires ChargeAttack. Otherwise an interrupted charge
			// returns to NoCharge and all charge state resets.
			if( this.isChargeEnd )
			{
				ChangeAction( CurrentActionObjectTable.Type.ChargeAttack );
				this.isInChargeAttack = true;
			}
			else
			{
				if( this.isCharging )
				{
					this.currentActionObjectTable.Play( CurrentActionObjectTable.Type.NoCharge );
				}

				this.chargeTimer = 0f;
				this.isCharging = false;
				this.isChargeEnd = false;
				this.longTapTimer = 0f;
			}
		}
	}
	
	/// <summary>
	/// Left empty so the base timer step is skipped; this status ends through the IsValid check in
	/// Update.
	/// </summary>
	protected override void UpdateTimer()
	{
		// do nothing
	}
	
	/// <summary>
	/// Undoes Setup: removes effects, makes a Player visible again, finalizes the table and
	/// unsubscribes input before the base cleanup.
	/// </summary>
	protected override void OnDestroy()
	{
		this.DestroyAllEffect();
			
		Player player = owner as Player;
		if (null != player) {
			player.SetVisible( true );
		}
		
		this.currentActionObjectTable.DoFinalize( this.owner );
		
		this.EndUserInput();
		
		base.OnDestroy();
	}
	
	public override bool IsCancel()
	{
		return false;
	}
	
	// 毎フレーム or 一定間隔でCheckIsDisposable()、IsAllDeathOfObject()、SetupHitInfo;を実行しない
	public override bool IsForceDamageInSkill()
	{
		return true;
	}
	
	// 自身がダメージを受けた際に呼び出される
	public override bool OnDamageProcess( GameObject hitObj, StageObject attacker, AttackData hit, StatusData status, DamageData damage )
	{
		if( 0 < damage.DamageValue )
		{
			++this.damageNum;
			
			this.CreateEffect( this.damageEffectId, false );
			this.PlaySE( this.damageSE );
			
			if( this.releaseDamageNum == (this.damageNum + 1) )
			{
				// あと一発被弾したら壊れる
				this.CreateEffect( this.dyingEffectId, true );
			}
		}
		return false;
	}
	
	public override bool ChangeTapActionObject()
	{
		this.forceChargeAttack = true;
		return true;
	}
	
	/// <summary>
	/// Ids of zero or less and ids already tracked are skipped. Only looping effects are stored, so
	/// one-shot effects can be created repeatedly. The effect is placed under the owner's parent at
	/// the owner's local position.
	/// </summary>
	private bool CreateEffect( int id, bool loop )
	{
		if( id <= 0 ) return false;
		if( this.effectControllers.ContainsKey( id ) ) return false;
		EffectController eff = EffectManager.I.Create( id, this.owner.transform );
		if( null == eff ) return false;
		eff.isManaged = false;
		eff.myTransform.parent        = this.owner.myTransform.parent;
		eff.myTransform.localPosition = this.owner.myTransform.localPosition;
		eff.myTransform.localRotation = Quaternion.identity;

		if( loop )
		{
			this.effectControllers[ id ] = eff;
		}

		return true;
	}
	
	private bool DestroyEffect( int id )
	{
		if( id <= 0 ) return false;
		if( false == this.effectControllers.ContainsKey( id ) ) return false;
		if( null == this.effectControllers[ id ] ) return false;
		if (EffectManager.IsValid()) {
			EffectManager.I.Destroy( this.effectControllers[ id ], true );
		} else {
			UnityEngine.Object.Destroy( this.effectControllers[ id ].gameObject );
		}
		this.effectControllers.Remove( id );
		return true;
	}
	
	/// <summary>
	/// Uses EffectManager when it exists, otherwise destroys the GameObject directly, then empties
	/// the dictionary so the same ids can be created again.
	/// </summary>
	private bool DestroyAllEffect()
	{
		foreach( var pair in this.effectControllers )
		{
			if( null == pair.Value ) continue;
			if (EffectManager.IsValid()) {
				EffectManager.I.Destroy( pair.Value, true );
			} else {
				UnityEngine.Object.Destroy( pair.Value.gameObject );
			}
		}
		this.effectControllers.Clear();
		return true;
	}
	
	private bool PlaySE( string se )
	{
		if( string.IsNullOrEmpty( se ) ) return false;
		return SoundManager.I.PlaySplitSE( se );
	}
	
	/// <summary>
	/// The charge-end sound plays only if the effect was created, so a zero chargeEndEffectId also
	/// silences it.
	/// </summary>
	private bool CreateChargeEndEffect()
	{
		bool result = false;
		result = this.CreateEffect( this.chargeEndEffectId, false );
		if( !result ) return false;
		this.PlaySE( this.chargeEndSE );
		return true;
	}
	
	public override bool IsBad()
	{
		return false;
	}

	/// <summary>
	/// Returns an empty string for ids of zero or less, which PlaySE treats as no sound.
	/// </summary>
	public static string GetSeIdFromSettingData( int se )
	{
		if( se <= 0 ) return string.Empty;
		return SoundManager.GetSeName( se );
	}

	/// <summary>
	/// Lists the same four ids that Setup derives from statVal1.
	/// </summary>
	public static void GetEffectIds( QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids )
	{
		if( 0 < hitInfo.statVal1 )
		{
			for( int i=0; i<4; ++i )
			{
				ids.Add( hitInfo.statVal1 + i );
			}
		}
	}

	/// <summary>
	/// Lists the two sound names Setup derives from statVal2, leaving out empty results.
	/// </summary>
	public static void GetSeNameList( QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList )
	{
		if( 0 < hitInfo.statVal2 )
		{
			for( int i=0; i<2; ++i )
			{
				var seName = GetSeIdFromSettingData( hitInfo.statVal2 + i );
				if( string.IsNullOrEmpty( seName ) ) continue;
				o_seNameList.Add( seName );
			}
		}
	}
}
