/*
 * Drives a placed object that watches a fan-shaped area and, once it detects the local player,
 * stops watching and spawns enemies. The current state id is kept in the object's quest data as
 * stateId. ChangeState installs a McoStateMonitoring or McoStateStop in the StateContext. Entering
 * those states calls back into StartMonitoring, which builds the ScalableAngleArea, or
 * StopMonitoring, which destroys the area, plays a sound, spawns enemies and plays the spawn
 * animation. Update advances a timer and, while monitoring, lets subclasses move the area through
 * UpdateAngleArea before checking for a detection. Co-op packets install the same states without
 * resyncing them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class MonitoringCameraObjectBase : PlacementObject
{
    // 監視カメラオブジェクトの状態管理ID.
    public enum StateID
    {
        /// <summary>
        /// Values are stored as int in the quest data's stateId and cast back in CurrentStateId,
        /// and HandleCoopEvent casts GetID() results back to this enum.
        /// </summary>
        MONITORING = 3,
        STOP_MONITORING = 4,
        Max = 5
    }

    /// <summary>
    /// 監視カメラの状態.
    /// </summary>
    public class McoStateMonitoring : PlacementObjectStateIdle
    {
        public McoStateMonitoring(MonitoringCameraObjectBase m) : base(m)
        {

        }

        /// <summary>
        /// ステートIDを返す.
        /// </summary>
        /// <returns></returns>
        public override int GetID()
        {
            return (int)StateID.MONITORING;
        }

        /// <summary>
        /// ステートに入る.
        /// </summary>
        /// <param name="prev_state"></param>
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            // auto casting.
            var mco = owner as MonitoringCameraObjectBase;
            // Entering this state builds the detection area through StartMonitoring.
            mco.StartMonitoring();
        }

        /// <summary>
        /// ステートを更新する.
        /// </summary>
        /// <returns></returns>
        public override IState Update()
        {
            var ret = base.Update();
            return ret;
        }
    }

    /// <summary>
    /// 監視停止の状態.
    /// </summary>
    public class McoStateStop : PlacementObjectStateIdle
    {
        public McoStateStop(MonitoringCameraObjectBase m) : base(m)
        {

        }
        /// <summary>
        /// ステートIDを返す.
        /// </summary>
        /// <returns></returns>
        public override int GetID()
        {
            return (int)StateID.STOP_MONITORING;
        }

        /// <summary>
        /// ステートに入る.
        /// </summary>
        /// <param name="prev_state"></param>
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            // auto casting.
            var mco = owner as MonitoringCameraObjectBase;
            // Entering this state removes the area and starts the spawn sequence in
            // StopMonitoring.
            mco.StopMonitoring();
        }

        /// <summary>
        /// ステートを更新する.
        /// </summary>
        /// <returns></returns>
        public override IState Update()
        {
            var ret = base.Update();
            return ret;
        }
    }

    /// <summary>
    /// Animator bool that PlaySpawnAnim sets true and clears after ANIMATOR_LENGTH_SPAWN seconds.
    /// </summary>
    private const string ANIMATOR_PARAM_SPAWN = "Spawn";
    private const float ANIMATOR_LENGTH_SPAWN = 2.083f;

    /// <summary>
    /// Inclusive spawnId range used by SpawnEnemy and by GetNearestSpawnPointId in the move
    /// variant; SetupQuestData overwrites it from generateData.atk and def.
    /// </summary>
    [SerializeField]
    protected int minSpawnId;
    [SerializeField]
    protected int maxSpawnId;
    /// <summary>
    /// Created by SetAngleArea when monitoring starts; StopMonitoring destroys it and sets it to
    /// null, and a null area means no detection runs.
    /// </summary>
    [SerializeField]
    protected ScalableAngleArea angleArea;

    protected Animator animator;

    /// <summary>
    /// Captured in Start after InitState; the fan subclass replaces it with a half-angle offset and
    /// rotates relative to it.
    /// </summary>
    protected Quaternion startRotation;

    // ステートID.
    protected StateID CurrentStateId
    {
        // アクセサ.
        get {
            // nullの場合は初期化(待機).
            if (monitoringCameraObjectData == null)
            {
                // Without monitoring data the object reports MONITORING and the setter drops
                // writes, so Update keeps dispatching to detection.
                return StateID.MONITORING;
            }
            return (StateID)monitoringCameraObjectData.stateId;
        }
        // 値を設定.
        set
        {
            if (monitoringCameraObjectData == null)
            {
                return;
            }
            monitoringCameraObjectData.stateId = (int)value;
        }
    }

    // MonitoringCameraObjectData型にキャストして返す.
    private InGameManager.MonitoringCameraObjectData monitoringCameraObjectData
    {
        get
        {
            // Null when baseData is unset or holds another data type.
            return baseData as InGameManager.MonitoringCameraObjectData;
        }
    }

    [SerializeField]
    private float _timer = 0f;
    /// <summary>
    /// Seconds accumulated from DeltaTime3D in every Update since the last ResetTimer; subclasses
    /// can read it but only reset it.
    /// </summary>
    protected float timer
    {
        get { return _timer; }
    }

    [SerializeField]
    private float degree = 60;
    [SerializeField]
    private float radius = 5;
    [SerializeField]
    protected float speed = 3.5f;

    protected Color angleColor = Color.red;

    protected void ResetTimer()
    {
        _timer = 0f;
    }

    protected override void Awake()
    {
        base.Awake();
        // The context must exist before Start calls InitState, which installs the first state.
        StateContext = new MonitoringCameraObjectStateContext();
        // First Animator among the children; PlaySpawnAnim drives it, and the move variant passes
        // it to its move component.
        animator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// データの設定.
    /// </summary>
    /// <param name="data"></param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        var po = baseData as InGameManager.PlacementObject;
        if (po == null)
        {
            return;
        }
        if (po.generateData == null)
        {
            return;
        }

        // Generate data fields are reused. atk and def give the spawn id range, while hp, di and
        // lv replace speed, radius and degree only when positive, so lv 0 keeps the serialized
        // degree of 60.
        minSpawnId = po.generateData.atk;
        maxSpawnId = po.generateData.def;
        if (po.generateData.hp > 0)
        {
            speed = po.generateData.hp;
        }
        if (po.generateData.di > 0)
        {
            radius = po.generateData.di;
        }
        if (po.generateData.lv > 0)
        {
            degree = po.generateData.lv;
        }
    }

    /// <summary>
    /// Runs PlacementObject's setup directly and skips this class's generate-data parsing.
    /// </summary>
    protected void BaseSetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
    }

    protected override void Start()
    {
        base.Start();
        // InitState runs after base.Start, which enters MONITORING and builds the area.
        // startRotation is captured afterwards.
        InitState();

        startRotation = myTransform.rotation;
    }

    /// <summary>
    /// 状態の初期化.
    /// </summary>
    protected virtual void InitState()
    {
        // false skips co-op sync for the initial state.
        ChangeState(StateID.MONITORING, false);
    }

    protected override void Update()
    {
        // The timer advances before the state dispatch, so it also runs while stopped.
        _timer += Singleton<TimeManager>.I.DeltaTime3D;
        base.Update();
        switch (CurrentStateId)
        {
            case StateID.MONITORING:
                UpdateStateMonitoring();
                break;
            case StateID.STOP_MONITORING:
                UpdateStateStopMonitoring();
                break;
        }
    }

    private void UpdateStateMonitoring()
    {
        // Subclass motion runs every monitoring frame, even when the area is missing or the stage
        // is not playing.
        UpdateAngleArea();

        // 監視エリアは初期化されているか.
        if (angleArea == null)
        {
            return;
        }

        // ゲームプレイ中か.
        if (Singleton<StageManager>.I.IsPlaying() == false)
        {
            return;
        }

        // Considers only the characters the area reports inside, filtered with its
        // FilterOtherTeamId.
        var list = angleArea.GetCharactersInside(angleArea.FilterOtherTeamId);
        foreach (var item in list)
        {
            // The cast through object gives null for non-Player characters, which are skipped.
            var player = (object)item as Player;
            if (player == null)
            {
                continue;
            }
            // タグがチーム(自分)...ダメージ判定.
            if (player != Singleton<CharacterManager>.I.myChara)
            {
                continue;
            }
            // ターゲット当たり判定が無効な状態ならば検索ダメージしない.
            if (player.IsTargetable == false)
            {
                continue;
            }
            // 帰還中/登場中は検知しない.
            if (player.IsReturning || player.IsAppearing)
            {
                continue;
            }
            // 回避行動中は検知しない.
            {
                // A character whose current state is a CharacterStateAction with IsRolling set is
                // not detected.
                var state = item.StateContext.CurrentState as CharacterStateAction;
                if(state != null)
                {
                    if (state.IsRolling == true)
                    {
                        continue;
                    }
                }
            }

            // The first qualifying player adds one to the placement-object damage count. The
            // object then switches to STOP_MONITORING, synced by default, and the loop ends.
            ++Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject;

            ChangeState(StateID.STOP_MONITORING);
            break;
        }
    }

    protected virtual void UpdateAngleArea() { }

    private void UpdateStateStopMonitoring()
    {
    }

    /// <summary>
    /// 状態を変更する.
    /// </summary>
    /// <param name="stateId"></param>
    /// <param name="isRequiredSync"></param>
    protected void ChangeState(StateID stateId, bool isRequiredSync = true)
    {
        // stateIdからIState型のインスタンスを生成.
        switch (stateId)
        {
            // Each call builds a fresh state object. CurrentStateId is written after SetState, and
            // ids outside these two cases, such as Max, change nothing.
            case StateID.MONITORING:
                {
                    var s = new McoStateMonitoring(this);
                    StateContext.SetState(s, isRequiredSync);
                    CurrentStateId = stateId;
                }
                break;
            case StateID.STOP_MONITORING:
                {
                    var s = new McoStateStop(this);
                    StateContext.SetState(s, isRequiredSync);
                    CurrentStateId = stateId;
                }
                break;
            default:
                break;
        }
    }

    public virtual void StartMonitoring()
    {
        // The time of 1 selects SetAngleArea's timed branch; below 360 degrees that branch still
        // sets the final size at once.
        SetAngleArea(degree, radius, 1, angleColor);
    }

    protected virtual void StopMonitoring()
    {
        if (angleArea != null)
        {
            // Destroying and nulling the area makes UpdateStateMonitoring return before detecting.
            Destroy(angleArea.gameObject);
            angleArea = null;
        }

        // SE.
        Singleton<SoundManager>.I.PlaySE(SoundManager.SE.MonitoringCameraSpawn.ToString());

        // The coroutines are started by name, so these strings must match the private method names
        // below.
        StartCoroutine("ChangeTrigger");
        SpawnEnemy();
        StartCoroutine("PlaySpawnAnim");
    }

    private IEnumerator PlaySpawnAnim()
    {
        animator.SetBool(ANIMATOR_PARAM_SPAWN, true);
        yield return new WaitForSeconds(ANIMATOR_LENGTH_SPAWN);
        animator.SetBool(ANIMATOR_PARAM_SPAWN, false);
    }

    private IEnumerator ChangeTrigger()
    {
        yield return new WaitForEndOfFrame();
        IsTouchTrigger = true;
    }

    protected virtual void SpawnEnemy()
    {
        Dictionary<int, List<InGameManager.Enemy>> dic = new Dictionary<int, List<InGameManager.Enemy>>();

        // Picks stage enemies with spawnId in [minSpawnId, maxSpawnId] and appear equal to 7,
        // restores them to max hp and groups them by spawnId. With a range of 10..12 and enemies
        // at 10, 10 and 12, the code makes two groups and passes each to SpawnEnemies with false.
        var enemies = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => minSpawnId <= p.data.spawnId && p.data.spawnId <= maxSpawnId && p.data.appear == 7).ToArray();
        foreach (var enemy in enemies)
        {
            enemy.questData.hp = enemy.questData.maxHp;
            if (!dic.ContainsKey(enemy.data.spawnId))
                dic.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
            dic[enemy.data.spawnId].Add(enemy);
        }

        foreach (var pair in dic)
        {
            Singleton<StageManager>.I.SpawnEnemies(pair, false);
        }
    }

    protected virtual void SetAngleArea(float degree, float radius, float time, Color color)
    {
        // Loads the area prefab from Resources and parents the instance at this object's origin
        // with no local rotation.
        angleArea = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/ScalableAngleArea"))).GetComponent<ScalableAngleArea>();
        angleArea.owner = this;
        angleArea.color = color;
        angleArea.renderer.enabled = true;
        angleArea.transform.parent = myTransform;
        angleArea.transform.localPosition = Vector3.zero;
        angleArea.transform.localRotation = Quaternion.identity;

        // With time <= 0, or with degree < 360, radius and degree are set immediately. Only a full
        // circle with time > 0 starts at radius 0 and has iTween drive a 0-to-1 value into
        // OnUpdateCreateRadius over time seconds, with endValue set to the radius.
        if (time <= 0)
        {
            angleArea.radius = radius;
            angleArea.degree = degree;
        }
        else {
            if (degree < 360)
            {
                angleArea.radius = radius;
                angleArea.degree = degree;
                angleArea.endValue = degree;
            }
            else {
                angleArea.radius = 0;
                angleArea.degree = 360;
                angleArea.endValue = radius;
                iTween.ValueTo(angleArea.gameObject, iTween.Hash(
                    "from", (0f), "to", (1f), "time", time,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnUpdateCreateRadius"
                    ));
            }
        }
        // Scale is the diameter from the current radius, so radius 5 gives scale 10 and a tweened
        // full circle starts at zero scale.
        angleArea.transform.localScale = Vector3.one * angleArea.radius * 2;
        angleArea.renderer.material.color = color;

        Shader shader = Shader.Find("Custom/Stage/SearchLight/AreaFan");
        angleArea.renderer.material.shader = shader;
        // The shader receives the opening angle through _Angle.
        angleArea.renderer.material.SetFloat("_Angle", angleArea.degree);
    }


    // 通信を受け、MonitoringCameraObjectのステートに反映する.
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        // The state object comes from the packet model and is installed with false, so it is not
        // sent again; its id is mirrored into the quest data. Other packet types go to the base
        // handler.
        switch (model.packet_type)
        {
            case PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING:
                {
                    var info = model as Coop_Model_MonitoringCameraObjectMonitoring;
                    var monitoring = info.ToState();
                    StateContext.SetState(monitoring, false);
                    CurrentStateId = (StateID)monitoring.GetID();
                }
                break;
            case PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP:
                {
                    var info = model as Coop_Model_MonitoringCameraObjectStop;
                    var stop = info.ToState();
                    StateContext.SetState(stop, false);
                    CurrentStateId = (StateID)stop.GetID();
                }
                break;
            default:
                return base.HandleCoopEvent(model);
        }
        return true;
    }

    /// <summary>
    /// The empty override keeps base death handling from running for this object.
    /// </summary>
    public override void Death()
    {

    }
}
