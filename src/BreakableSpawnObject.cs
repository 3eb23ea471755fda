/*
 * Spawns enemies at an interval from a breakable placement object, using a state machine that
 * switches between waiting and spawning. SetupQuestData reads the spawn id, group id, spawn cap
 * and interval from the placement's generate data. Update advances a timer while the stage is in
 * its playing state. The waiting step moves to spawning once the group holds fewer enemies than
 * the cap and the interval has passed. The spawning step switches straight back to waiting, spawns
 * one enemy, resets the timer and plays an effect and sound. In co-op only the room owner spawns
 * and syncs state, and other peers take their state from packets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class BreakableSpawnObjectBase : BreakableObjectBase
{
    [SerializeField]
    private int spawnId;        // スポーンさせる情報のid

    [SerializeField]
    private int groupId;        // スポーンさせた敵のグループID

    /// <summary>
    /// Seconds since the last spawn. It keeps growing while the group is full, so once a slot frees
    /// up a spawn can start on the next frame if perTime has already passed.
    /// </summary>
    [SerializeField]
    private float _timer = 0.0f;

    [SerializeField]
    private float perTime = 5.0f;    // このオブジェクトの敵出現インターバル

    /// <summary>
    /// A spawn is allowed only while the group's enemy count is below this value, so 0 or less
    /// blocks spawning entirely.
    /// </summary>
    [SerializeField]
    private int maxSpawnNum;         // 配置箇所複数時、許容最大スポーン数

    protected Animator Animator;

    private StateID CurrentStateID = StateID.WATING;    // 現在の状態

    /// <summary>
    /// Effect created on each spawn. SetupQuestData may replace the default of 1 based on the
    /// object's name, and a value of 0 or less skips the effect.
    /// </summary>
    private int EffectId = 1;

    /// <summary>
    /// The nested states return these values from GetID, and HandleCoopEvent casts them back.
    /// ChangeState acts only on WATING and SPAWN.
    /// </summary>
    public enum StateID
    {
        MONITORING = 3,
        WATING = 4,
        SPAWN = 5,
        Max = 6,
    }

    protected override void Awake()
    {
        base.Awake();

        this.StateContext = new BreakableSpawnObjectStateContext();

        Animator = this.GetComponent<Animator>();
    }
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        InGameManager.PlacementObject placementObject = this.baseData as InGameManager.PlacementObject;
        if (placementObject == null) return;

        // Without generate data the serialized values stay in place and the name-based effect
        // choice below is skipped.
        if (placementObject.generateData == null)
        {
            string errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_BREAKABLE_SPAWN_NOT_FOUND_ID);
            return;
        }

        // The same atk value serves as both the enemy spawn id and the group whose count is
        // checked. def becomes the cap, and lv becomes the interval compared with the timer.
        spawnId = placementObject.generateData.atk;
        groupId = placementObject.generateData.atk;
        maxSpawnNum = placementObject.generateData.def;
        perTime = placementObject.generateData.lv;

        // Picks a spawn effect by exact GameObject name; any other name keeps the current
        // EffectId.
        switch (this.name)
        {
            default: break;
            case "obj_00130028":
                this.EffectId = 1657;
                break;
            case "obj_00130029":
                this.EffectId = 1658;
                break;
            case "obj_00130030":
                this.EffectId = 1659;
                break;
        }
    }

    /// <summary>
    /// Builds a new state object for SPAWN or WATING, installs it in the state context and records
    /// the id; other ids are ignored. Sync is forced off for a co-op peer that is not the room
    /// owner, so only the owner sends state changes.
    /// </summary>
    private void ChangeState(StateID stateID, bool isRequiredSync = true)
    {
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        var isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();

        if (isCoop && isRoomOwner == false)
        {
            isRequiredSync = false;
        }

        switch (stateID)
        {
            case StateID.SPAWN:
                BreakableSpawnObjectSpawn objectState = new BreakableSpawnObjectSpawn(this);
                this.StateContext.SetState(objectState, isRequiredSync);
                this.CurrentStateID = stateID;
                break;
            case StateID.WATING:
                BreakableSpawnObjectWating waiting = new BreakableSpawnObjectWating(this);
                this.StateContext.SetState(waiting, isRequiredSync);
                this.CurrentStateID = stateID;
                break;
        }
    }

    protected override void Start()
    {
        base.Start();

        // Passing false installs the initial WATING state locally without sending it.
        ChangeState(CurrentStateID, false);     // 状態マシンにステートを設定
    }

    /// <summary>
    /// Hook for subclasses: returning false freezes the timer and both state steps, though the base
    /// update still runs.
    /// </summary>
    protected virtual bool IsEnableSpawn()
    {
        return true;
    }
    protected override void Update()
    {
        // Nothing runs, including the base update, unless the stage manager's current state is
        // StageManagerStatePlaying.
        var state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
        if (state == null)
            return;

        base.Update();

        if(IsEnableSpawn() == false)
            return;

        this._timer += Singleton<TimeManager>.I.DeltaTime3D;

        // One step runs per frame, so a spawn happens on the frame after the waiting step switches
        // to SPAWN.
        switch (this.CurrentStateID)
        {
            case StateID.SPAWN:
                UpdateSpawn();
                break;
            case StateID.WATING:
                UpdateWating();
                break;
        }
    }


    // インターバルスポーン状態の更新処理
    protected void UpdateSpawn()
    {
        // Returning to WATING first means each entry into SPAWN produces a single spawn.
        ChangeState(StateID.WATING);

        // SpawnEnemy does nothing on a non-owner co-op peer, but the timer reset, effect and sound
        // below still run there.
        SpawnEnemy();
        this._timer = 0f;

        // スポーン時のエフェクトサウンド
        if (EffectId > 0) Singleton<EffectManager>.I.Create(EffectId, myTransform);
        Singleton<SoundManager>.I.PlaySE(SoundManager.SE.wall_close.ToString());
    }

    // インターバル待機状態の更新処理
    protected void UpdateWating()
    {
        // True while the group's count is below maxSpawnNum, not only when it is empty. For
        // example, with a cap of 2 and one enemy left, 1 < 2 lets the timer check go ahead.
        var allDeathFlag = Singleton<CharacterManager>.I.GetEnemiesFromGroup(groupId).Count() < maxSpawnNum;
        if(allDeathFlag == false) 
            return;

        // Strictly greater: with perTime 5 the switch comes on the first frame the timer exceeds
        // 5.
        if (this._timer > this.perTime)
        {
            ChangeState(StateID.SPAWN);
        }
    }
    /// <summary>
    /// Spawns one enemy chosen from the stage definitions whose spawnId matches and whose appear is
    /// 8, picking at random when several match. The new Enemy gets full HP and isItemDroped before
    /// being handed to StageManager.SpawnEnemies in a one-entry dictionary.
    /// </summary>
    private void SpawnEnemy()
    {
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        var isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();

        if (isCoop && !isRoomOwner)
        {
            return;
        }

        // スポーンさせる敵情報を取得
        var enemyArray = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => this.spawnId == p.data.spawnId && p.data.appear == 8).ToArray();

        // With no matching definition it returns without spawning, and the state machine keeps
        // cycling.
        if (enemyArray.Any() == false)
        {
            string errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_BREAKABLE_SPAWN_NOT_SET_ENEMY);
            return;
        }

        var length = enemyArray.Length;
        var selectIndex = 0;

        // 複数あったら設定された敵の中からランダムで選出
        if (length > 1) selectIndex = UnityEngine.Random.Range(0, length);

        Dictionary<int, List<InGameManager.Enemy>> enemies = new Dictionary<int, List<InGameManager.Enemy>>();

        var spawnEnemy = new InGameManager.Enemy(enemyArray[selectIndex].param, enemyArray[selectIndex].data);
        spawnEnemy.questData.hp = spawnEnemy.questData.maxHp;
        spawnEnemy.isItemDroped = true;

        enemies.Add(spawnEnemy.data.spawnId, new List<InGameManager.Enemy>());
        enemies[spawnEnemy.data.spawnId].Add(spawnEnemy);

        foreach (var spawnSetting in enemies)
        {
            Singleton<StageManager>.I.SpawnEnemies(spawnSetting, false, false);
        }
    }
    /// <summary>
    /// The room owner acknowledges both spawner packets without applying them, since it drives the
    /// state itself. Other peers install the packet's state without re-sending it and record its id
    /// so Update's switch follows it. Any other packet type goes to the base handler.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        var isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();

        switch (model.packet_type)
        {
            case PACKET_TYPE.BREAKABLE_SPAWN:
                {
                    if (isRoomOwner) return true;
                    var moneyModel = model as Coop_Model_BreakableSpawnObjectSpawn;
                    var castState = moneyModel.ToState();
                    this.StateContext.SetState(castState, false);
                    this.CurrentStateID = (StateID)castState.GetID();
                    return true;
                }
            case PACKET_TYPE.BREAKABLE_WAITING:
                {
                    if (isRoomOwner) return true;
                    var castModel = model as Coop_Model_BrekableSpawnObjectWaiting;
                    var castState = castModel.ToState();
                    this.StateContext.SetState(castState, false);
                    this.CurrentStateID = (StateID)castState.GetID();
                    return true;
                }
        }
        return base.HandleCoopEvent(model);
    }
    #region オーバーライド
    /// <summary>
    /// Left empty, so breaking this spawner plays no effect or sound of its own.
    /// </summary>
    public override void PlayBreakEffect()
    {
    }
    public override void PlayBreakSE()
    {
    }

    #endregion オーバーライド


    #region ステート
    /// <summary>
    /// Both nested states exist only to carry an id for the state context and co-op packets. Their
    /// entry and update defer to the idle placement state, and the spawning work stays in the
    /// owner's Update.
    /// </summary>
    public class BreakableSpawnObjectWating : PlacementObject.PlacementObjectStateIdle
    {
        public BreakableSpawnObjectWating(BreakableSpawnObjectBase s) : base(s) { }

        public override int GetID()
        {
            return (int)BreakableSpawnObjectBase.StateID.WATING;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
        }

        public override IState Update()
        {
            var newState = base.Update();
            return newState;
        }
    }

    public class BreakableSpawnObjectSpawn : PlacementObject.PlacementObjectStateIdle
    {
        public BreakableSpawnObjectSpawn(BreakableSpawnObjectBase s) : base(s) { }

        public override int GetID()
        {
            return (int)BreakableSpawnObjectBase.StateID.SPAWN;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
        }

        public override IState Update()
        {
            var newState = base.Update();
            return newState;
        }
    }
    #endregion ステート
}
