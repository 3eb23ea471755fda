/*
 * A stage object that a player picks up by touching it and later drops at a stored point, driven
 * by four states: Idle, Wait, Carryed and Lose. ChangeState is the only shown path that swaps
 * StateContext together with currentStateId, apart from the coop packet handler. The state objects
 * call back into OnPlayerEnter when carried and OnLoseObjectImpl when dropped. In coop, the room
 * owner's ORIGINAL copy or a STANDALONE copy enters Carryed directly, while a MIRROR copy sends a
 * position packet and waits. A drop runs SetRemovedPosRot, then OnLoseObject, which places the
 * object on the ground and plays a fall animation that may apply damage. Update returns the object
 * to Idle once the carrier has stepped away.
 */
using UnityEngine;
//*******************************************************
// 
//     [移動]できる石、リフトで落ちてくる木の岩など
// 
//     MoveTransformPosition手動で設定：置くタイミング
// 
//*******************************************************
public class CarryableObjectBase : BreakableObjectBase
{
	public enum StateID
	{
		/// <summary>
		/// The values start at 3. The state classes return them from GetID.
		/// </summary>
		Idle = 3,
		Wait = 4,
		Carryed = 5,
		Lose = 6,
	}
	// どのターゲットに触れて運搬される対象になりうるか
	public enum EnableTouchType
	{
		Player = 1,
		Friend = 2,
		DefenceTarget = 3,
	}
	/// <summary>
	/// This holds the id of the last player who touched the object. OnPlayerEnter copies it into
	/// m_carryPlayerId on pickup, and entering Idle clears both ids.
	/// </summary>
	private int			m_touchPlayerId = 0;
	protected int		m_carryPlayerId = 0;

	public virtual void OnPickedUpObject() {
        // The object is hidden and untouchable while carried. OnLoseAnimationEnd re-enables the
        // collider.
        SetRendererEnable(false);
		collider.enabled = false;
	}
    protected void SetRendererEnable(bool enable)
    {
        if (renderer != null)
        {
            renderer.enabled = enable;
        }
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        foreach (var v in renderers)
        {
            v.enabled = enable;
        }
    }
    protected void SetColliderEnable(bool enable)
    {
        if (collider != null)
		{
			collider.enabled = enable;
		}
        Collider[] colliders = this.GetComponentsInChildren<Collider>();
        foreach (var v in colliders)
        {
            v.enabled = enable;
        }
    }
	private UnityEngine.Vector3 moveTransformPosition = new UnityEngine.Vector3();
	public UnityEngine.Vector3 MoveTransformPosition{
		get{ return this.moveTransformPosition; }
		set{ this.moveTransformPosition = value; }
	}
	public virtual void OnLoseObject() {
		this.ChangeState(StateID.Lose);
	}
    public virtual void OnLoseObjectImpl()
    {
		// The object is reparented to the stage root, its scale restored, and it is placed at the
		// stored x/z with y set to 0.
		this.myTransform.parent = StageManager.I.gameObject.transform;
		this.myTransform.localScale = this.defaultScale;
		Vector3 pos;
		pos = new Vector3(MoveTransformPosition.x, 0, MoveTransformPosition.z);
       
        this.myTransform.position = pos;
		SetRendererEnable( true );
		this.OnLoseObjectAnimation();
	}
	public virtual void OnLoseObjectAnimation() {
		// This animates from y = 1 down to the placed position, and OnLoseAnimationEnd runs when
		// it finishes.
		iTween.MoveFrom(gameObject, iTween.Hash("y", 1, "time", 1.0f, "oncomplete", "OnLoseAnimationEnd", "oncompletetarget", gameObject));
	}
	public virtual void OnLoseAnimationEnd() {
		// Damage applies only when forceDamage is set and the configured damage is at least 1. In
		// coop, MIRROR copies skip it. forceDamage is cleared in every case.
		if(this.forceDamage && 1 <= this.m_loseDamage ){
			// 置いたダメージを与える
            bool isDamage = false;
            // マルチなら サーバ/スタンドアロン
            if (Singleton<CoopManager>.IsValid() && CoopManager.I.IsCoop)
            {
                if (CoopMode == StageObject.CoopModeType.ORIGINAL || CoopMode == StageObject.CoopModeType.STANDALONE) {
                    isDamage = true;
                }
            }
            else
            {
                isDamage = true;
            }
            if (isDamage)
            {
                Damage(CreateDamageData());
            }
		}
		this.forceDamage = false;
		collider.enabled = true;
	}
	protected virtual DamageData CreateDamageData() {
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.AttackValue = m_loseDamage;
		DamageData damageData = new DamageData();
		// The damage uses m_loseDamage as its attack value.
		damageData.Setup(attack, null, -1, defence, null, false, true, false, DamageFontBase.ColorType.ToUser, true, null);
		return damageData;
	}
	public virtual void SetRemovedPosRot(Vector3 in_pos, Quaternion in_rot) {
		MoveTransformPosition = in_pos;
		transform.rotation = in_rot;
		// The stored rotation is turned 180 degrees around the y axis after being applied.
		transform.Rotate(new Vector3(0, 1, 0), 180);
	}

	private StateID currentStateId = StateID.Idle;
	public StateID CurrentStateId{
		get{ return this.currentStateId; }
	}
    // 運ばれている最中のStateならtrue
    private bool IsCarryed
    {
        get { return CurrentStateId == StateID.Carryed; }
    }
    private bool isPickUpCheckDirection = true;
    public bool IsPickUpCheckDirection {
        get { return this.isPickUpCheckDirection; }
        set { this.isPickUpCheckDirection = value; }
    }

	private AttackTable.Data attackData = null;
	public AttackTable.Data AttackData{
		get{ return attackData; }
	}
	private bool forceDamage = false;
	public bool ForceDamage{
		get{ return forceDamage; }
		set{ forceDamage = value; }
	}
	private int	m_loseDamage = 0;
    float			idleDistance = 1.0f;
	private int		m_enableTouchType = (int)EnableTouchType.Player;
	float			m_distance = 0;

    public override void PlayBreakEffect()
    {
    }

    public override void PlayBreakSE()
    {
    }
	protected override void Awake() {
		base.Awake();
		// The default pose is captured in Awake, before any carrying moves the object.
		// ResetPosRotScale and Disappear restore it.
		this.defaultPos = this.myTransform.localPosition;
		this.defaultRotation = this.myTransform.rotation;
	}
	protected override void Start () {
		base.Start();
		this.StateContext = new CarryingStateContext();

        // Outside coop, CoopMode is left as set by the base class.
        bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
        if (isCoop)
        {
            // ローカルプレイヤーのstageArrangementに配置されているため
            if (CoopManager.I.IsRoomOwner())
            {
                CoopMode = CoopModeType.ORIGINAL;
            }
            else
            {
                CoopMode = CoopModeType.MIRROR;
            }
        }

        // The idle distance is half the collider's width; for example, a bounds width of 2 gives
        // 1.
        this.idleDistance = GetComponent<Collider>().bounds.size.x / 2.0f;
        defaultScale = myTransform.localScale;
	}
    protected override void Update()
    {
		base.Update();
		// A dropped object returns to Idle once its collider is re-enabled (after the drop
		// animation) and the carrier is at least idleDistance away on the ground plane. A missing
		// or dead carrier sends it to Idle at once.
		if ( this.currentStateId == StateID.Lose ) {
			// 待機状態に戻す(離れている、範囲外亜にいるはず）
			Player player = (Player)StageManager.I.GetStageObject( m_carryPlayerId );
			if(player != null && player.IsDead() == false ){
				Vector3 pos1 = this.myTransform.position;
				Vector3 pos2 = player.myTransform.position;
				pos1.y = 0;
				pos2.y = 0;
				m_distance = Vector3.Distance( pos1, pos2 );
				if( this.collider.enabled && m_distance >= this.idleDistance) {
					this.ChangeState(StateID.Idle);
				}
            }
            else
            {
                ChangeState(StateID.Idle);
            }

        }
        else if (currentStateId == StateID.Wait && CoopMode == CoopModeType.STANDALONE) 
        {
            // コープじゃないのにWait状態は強制Idleへ
            ChangeState(StateID.Idle);
        }
    }


	public void ResetCarryingUser(){
		m_touchPlayerId = 0;
		m_carryPlayerId = 0;
	}
	protected Vector3 defaultScale = new Vector3();
	Vector3 defaultPos = new Vector3();
	Quaternion defaultRotation = new Quaternion();
	public void ResetPosRotScale(){
		this.myTransform.localPosition = this.defaultPos;
		this.myTransform.rotation = this.defaultRotation;
		this.myTransform.localScale = this.defaultScale;
	}
	/// <summary>
	/// When the object is carried, the player is released first: false uses the player's own
	/// removal, while true drops it at defaultPos and restores rotation and scale. The object then
	/// enters Lose before being deactivated.
	/// </summary>
	public void Disappear(bool isResetTransform){
		if( this.currentStateId == StateID.Carryed ){
			Player player = StageManager.I.GetStageObject(m_carryPlayerId) as Player;
			if ( player != null ) {
                if (!isResetTransform)
                {
                    player.RemoveCarrying();
                    player.RemoveCarryingStyleChange();
                }
                else
                {
                    CharacterStatusCarrying status = player.GetStatus( Refer.Status.Carrying ) as CharacterStatusCarrying;
                    if (status != null)
                    {
                        player.RemoveCarrying(this.defaultPos, status);
                    }

                    CharacterStatusCarryingStyleChange carryingStyleChange = player.GetStatus(Refer.Status.CarryingStyleChange) as CharacterStatusCarryingStyleChange;
                    if (carryingStyleChange != null)
                    {
                        player.RemoveCarryingStyleChange(this.defaultPos, carryingStyleChange);
                    }
                    this.myTransform.rotation = this.defaultRotation;
                    this.myTransform.localScale = this.defaultScale;
                }

                UserController userController = player.controller as UserController;
                if (null != userController) {
                    userController.ResetCharge();
                }

                player.PlayMotionIdle();
			}
			this.ChangeState(StateID.Lose);
		}
		// The ids are cleared whether or not the object was carried.
		this.ResetCarryingUser();
		gameObject.SetActive(false);
	}
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        var d = baseData as InGameManager.PlacementObject;
        if (d == null)
        {
            return;
        }
        if (d.generateData == null)
        {
            return;
        }
        int id = d.generateData.atkId;
        if (!AttackTable.Datas.ContainsKey(id))
        {
            return;
        }
        attackData = AttackTable.Datas[id];

        // Both values are applied only when positive. Otherwise damage stays 0 and the touch type
        // stays Player.
        if (attackData.hitDatas[0].num1 > 0)
        {
			m_loseDamage = (int)attackData.hitDatas[0].num1;
		}
		if (attackData.hitDatas[0].statVal1 > 0)
		{
			m_enableTouchType = (int)attackData.hitDatas[0].statVal1;
		}
    }

    public virtual void OnTriggerEnter_Impl(Collider collider)
    {
        // A different player touching a dropped object first returns it to Idle, so the same
        // contact can then pass IsValidCarrying and pick it up.
        CheckLoseToIdle(collider);
        if (IsValidCarrying(collider))
        {
			CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
			Player player = pushListener.parentChara.gameObject.GetComponent<Player>();
            m_touchPlayerId = StageManager.I.GetStageObjectId(player);

            if (CoopManager.IsValid() && CoopManager.I.IsCoop)
            {
                if (CoopMode == CoopModeType.ORIGINAL || CoopMode == CoopModeType.STANDALONE)
                {
                    // An ORIGINAL copy that is already in Wait stays in Wait instead of being
                    // carried.
                    if (currentStateId == StateID.Wait && CoopMode == CoopModeType.ORIGINAL) {
                        // StateID.Waitのまま待つ
                        return;
                    }
                    ChangeState(StateID.Carryed);
                }
                else {
                    // A MIRROR copy reports the contact and waits, since it never enters Carryed
                    // from the touch itself.
                    SendOnTouchEventPacket(collider);
                    ChangeState(StateID.Wait);
                }
            }
            else
            {
                ChangeState(StateID.Carryed);
            }
		}else{
			base.OnTriggerEnter(collider);
		}
    }
	protected override void OnTriggerEnter(Collider collider){
        if (!gameObject.activeSelf)
        {
            return;
        }

        // This subclass bypasses the carrying logic and uses only the base trigger handling.
        var popMonster = this as PushableCarryableObjectPopMonster;
        if (popMonster != null)
        {
            base.OnTriggerEnter(collider);
        }
        else
        {
            OnTriggerEnter_Impl(collider);
        }
	}
    void CheckLoseToIdle(Collider collider)
    {
        CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
        if (pushListener != null)
        {
            if (currentStateId == StateID.Lose)
            {
                Player player = pushListener.parentChara.gameObject.GetComponent<Player>();
                int stageObjectId = StageManager.I.GetStageObjectId(player);
                // The player who dropped it does not reset it here. Update handles that case by
                // distance.
                if (m_touchPlayerId != stageObjectId)
                {
                    ChangeState(StateID.Idle);
                }
            }
        }
    }
	bool IsValidCarrying(Collider collider){
		bool ret = true;
		// Every check must pass: Idle state, a contact matching the configured touch type, the
		// player allowing carrying, Hp not 0, and an active object.
		if(this.currentStateId != StateID.Idle){
			ret = false;
		}
		
		CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
		bool isValid = false;
		switch( (EnableTouchType)m_enableTouchType ){
			case EnableTouchType.Player:
				if( (pushListener != null) && (pushListener.parentChara.gameObject.layer == LayerMask.NameToLayer( "Player" )) ){
					isValid = true;
				}
				break;
			case EnableTouchType.Friend:
				if( (pushListener != null) && (pushListener.parentChara.gameObject.layer == LayerMask.NameToLayer( "Friend" )) ){
					isValid = true;
				}
				break;
			case EnableTouchType.DefenceTarget:
				if( pushListener != null ){
					Character sender = pushListener.parentChara;
					// This compares the sender's TargetId with 1.
					if( (sender != null) && (sender.TargetId == 1) ){
						isValid = true;
					}
				}
				break;
		}
		if( isValid ){
			Player player = pushListener.parentChara.gameObject.GetComponent<Player>();
			if( player.IsValidCarrying() == false ){
				ret = false;
			}
		} else {
			ret = false;
		}
		
		if( Hp  == 0 ){
			ret = false;
		}
        if (!gameObject.activeSelf)
        {
            ret = false;
        }
		return ret;
	}
	protected virtual void OnPlayerEnter(){
		this.m_carryPlayerId = m_touchPlayerId;
		Player player = (Player)StageManager.I.GetStageObject( m_touchPlayerId );
		// The object attaches 1.3 units above the player's origin only if the player is not
		// already carrying something. The carrier id is set either way.
		if( player.isCarrying() == false && player.IsCarryingStyleChange() == false){
			this.myTransform.parent = player.myTransform; 
			this.myTransform.localPosition = new Vector3( 0, 1.3f,0 );
			player.PickUpCarryableObject(this);
		}
    }
    private void ForcePlayerLoseEnter()
    {
        Player player = (Player)StageManager.I.GetStageObject(m_carryPlayerId);
        if (player != null)
        {
            if (player.isCarrying())
            {
                // This forces the carrier to let go so a destroyed object does not stay attached.
                player.setCarryingLoseFoceIdele(true);
                player.RemoveCarrying();
            }
            else if (player.IsCarryingStyleChange())
            {
                player.setCarryingLoseFoceIdele(true);
                player.RemoveCarryingStyleChange();
            }
        }

    }
    public override void Death()
    {
        ForcePlayerLoseEnter();
        base.Death();
    }
    protected override bool IsFallDeath()
    {
        if (IsCarryed)
        {   // 運ばれている時は穴に落ちない
            return false;
        }
        return base.IsFallDeath(); 
    }

    protected virtual void ChangeState( StateID nextStateId ) {
        switch (nextStateId)
        {
            case StateID.Idle:
                {
                    var state = new CarryableObjectIdle(this);
                    StateContext.SetState(state, true);
                    currentStateId = nextStateId;
                }
                break;
            case StateID.Wait:
                // Wait and Carryed can only be entered from Idle and are ignored otherwise. Idle
                // and Lose can be entered from any state.
                if (currentStateId != StateID.Idle) { return; }
                {                 
                    var state = new CarryableObjectWait(this);
                    StateContext.SetState(state, true);
                    currentStateId = nextStateId;
                }
                break;
            case StateID.Carryed:
                if (currentStateId != StateID.Idle) { return; }
                {
                    var state = new CarryableObjectCarried(this);
                    state.touchPlayerId = m_touchPlayerId;
                    StateContext.SetState(state, true);
                    currentStateId = nextStateId;
                }
                break;
            case StateID.Lose:
                {
                    var state = new CarryableObjectLose(this);
                    StateContext.SetState(state, true);
                    currentStateId = nextStateId;
                }
                break;
        }
	}
		
    public class CarryableObjectIdle : PlacementObject.PlacementObjectStateIdle
    {
		public Vector3 myPosition;
		public Quaternion myRotation;
        public CarryableObjectIdle(CarryableObjectBase p)
            : base(p)
        {
        }
        public override int GetID() { return (int)StateID.Idle; }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            CarryableObjectBase o = owner as CarryableObjectBase;
			// Entering Idle clears both player ids, so the next touch starts fresh.
			o.ResetCarryingUser();
        }
		public override void OnExit(IState next_state)
		{
		}
	}
    public class CarryableObjectWait : PlacementObject.PlacementObjectStateIdle
    {
        public CarryableObjectWait(CarryableObjectBase p)
            : base(p)
        {
        }
        public override int GetID() { return (int)StateID.Wait; }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
        }
		public override void OnExit(IState next_state)
		{
		}
	}
    public class CarryableObjectCarried : PlacementObject.PlacementObjectStateIdle
    {
		public int touchPlayerId;
        public CarryableObjectCarried(CarryableObjectBase p)
            : base(p)
        {
        }
        public override int GetID() { return (int)StateID.Carryed; }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            CarryableObjectBase o = owner as CarryableObjectBase;
			// Entering Carried attaches the object to the touching player through OnPlayerEnter.
			o.OnPlayerEnter();
        }
		public override void OnExit(IState next_state)
		{
		}
	}
    public class CarryableObjectLose : PlacementObject.PlacementObjectStateIdle
    {
        public CarryableObjectLose(CarryableObjectBase p)
            : base(p)
        {
        }
        public override int GetID() { return (int)StateID.Lose; }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            CarryableObjectBase o = owner as CarryableObjectBase;
			o.OnLoseObjectImpl();
        }
		public override void OnExit(IState next_state)
		{
		}
	}
	public override bool HandleCoopEvent( Coop_Model_Base model ) 
	{
		switch( model.packet_type )
		{
		case PACKET_TYPE.CARRYABLE_OBJECT_CARRIED:
                {
                    var m = model as Coop_Model_CarryableObjectCarried;
                    var state = m.ToState();
                    m_touchPlayerId = m.touchPlayerId;
                    // The packet's state is set directly, so the Idle-only rule in ChangeState
                    // does not apply here.
                    StateContext.SetState(state, false);
                    currentStateId = StateID.Carryed;
                }
			break;
		default:
			return base.HandleCoopEvent( model );
		}

		return true;
	}

    /// <summary>
    /// マルチ用 持ち運ばれた物との接触通知パケット送信
    /// </summary>
    /// <param name="collider"></param>
    private void SendOnTouchEventPacket(Collider collider)
    {
        // The packet is sent only by a non-owner that is connected in coop and touched by its own
        // local character.
        if (CoopManager.I.IsCoop == false) { return; }// コープ中じゃない時は送信しない
        if (CoopManager.I.IsRoomOwner() == true) { return; }// ルームオーナーなら送信しない
        if (ValnetixWebSocket.I.IsConnected() == false) { return; }// WebSocket未接続なら送信しない
        StageObject target = collider.gameObject.GetComponent<StageObject>();
        if (target == null) { return; }// 当たった先がStageObjectじゃない時は送信しない
        if (CharacterManager.I.myChara != target) { return; }//ローカルプレイヤー以外に当たった時は送信しない

        // The packet carries the local character's position, yaw and stage object id. Any
        // exception from sending is caught and dropped.
        var model = new Coop_Model_Position();
        
        model.position = target.myTransform.position;
        model.direction = target.myTransform.rotation.eulerAngles.y;
        model.dest_object_id = StageManager.I.GetStageObjectId(target);
        try
        {
            CoopManager.I.SendInGameEventPacketBroadcast( model, model.GetType());
        }
        catch (System.Exception)
        {
        }
    }
}
