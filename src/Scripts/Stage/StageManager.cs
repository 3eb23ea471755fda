/*
 * Holds one stage's live state: registered stage objects, lookup caches for enemy spawn points,
 * treasure-box spawn points and route points, per-client sequence numbers and a time reference.
 * Awake resets the flags and installs the first-setting state. Each Update, once IsUpdate is set
 * and an InGameManager exists, advances the state machine, rebuilds the targetable list, then
 * refreshes the environment, minimap, skill ambient colour and camera obliqueness.
 * UpdateEventTrigger groups the enemies due to pop by spawn id and passes each group to
 * SpawnEnemies. There the room owner or a solo player spawns the group and the owner broadcasts
 * the assigned ids, which other clients replay through SpawnEnemiesSyncIds. CurrentStage must be
 * set before the pop and alive checks run, because they read its enemy and treasure-box lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class StageManager : Singleton<StageManager>
{
    /// <summary>
    /// Stays -1 until something assigns it through StartEventId.
    /// </summary>
    int startEventId = -1;

    // 落下死まわり.
    const float RESET_POSITION_MOVE_DISTANCE_BASE = 0.42f;
    static Vector3 _tmp_vec = new Vector3();
    /// <summary>
    /// Applies the 0.42 base on both x and z and leaves y alone, so the offset is diagonal on the
    /// ground plane, about 0.594 long (0.42 × √2).
    /// </summary>
    static readonly Vector3 RESET_HELPER_POSITION_VECTOR = new Vector3(RESET_POSITION_MOVE_DISTANCE_BASE, 0.0f, RESET_POSITION_MOVE_DISTANCE_BASE);
    /// <summary>
    /// Four offsets along x only (+0.5, -0.5, +1.5, -1.5), alternating sides so that successive
    /// entries spread outward from a centre point.
    /// </summary>
    static readonly Vector3[] RESET_COOP_POSITION_MOVE_DISTNACE_BASES = new Vector3[] { new Vector3(0.5f, 0.0f, 0.0f), new Vector3(-0.5f, 0.0f, 0.0f), new Vector3(1.5f, 0.0f, 0.0f), new Vector3(-1.5f, 0.0f, 0.0f) };
    /// <summary>
    /// Two-entry variant with the tighter ±0.4 x offsets.
    /// </summary>
    static readonly Vector3[] RESET_COOP2P_POSITION_MOVE_DISTNACE_BASES = new Vector3[] { new Vector3(0.4f, 0.0f, 0.0f), new Vector3(-0.4f, 0.0f, 0.0f) };

    // Statemachine
    public StateContext<StageManager> StateContext = new StageManagerStateContext();

    CharacterManager characterManager;
    public GameObject fieldRoot;
    public FieldCamera mainCamera;
    public List<StageObject> stageObjects = new List<StageObject>(50);
    /// <summary>
    /// Rebuilt from scratch on every Update. It holds only non-null objects that are active in the
    /// hierarchy and report IsTargetable. The 30 is only an initial capacity.
    /// </summary>
    public List<StageObject> targetableObjects = new List<StageObject>(30); // ターゲットロック可能なオブジェクト.

    /// <summary>
    /// Keyed by SpawnId and filled lazily by GetEnemySpawnPoint. Any miss clears it and rescans
    /// stageObjects.
    /// </summary>
    Dictionary<int, EnemySpawnPoint> enemySpawnPoint = new Dictionary<int, EnemySpawnPoint>();

    Dictionary<int, TreasureBoxSpawnPoint> tresureBoxSpawnPoint = new Dictionary<int, TreasureBoxSpawnPoint>();

    /// <summary>
    /// Caches the PlacementObjects for each event id, sorted by objectId. Once an id is filled,
    /// GetRoutesPoints never rescans it, so placement objects added later are not picked up for
    /// that id.
    /// </summary>
    Dictionary<int, PlacementObject[]> routePoints = new Dictionary<int, PlacementObject[]>();

    int maxStageObjextsId = 100000; // blockやdrop_itemなどのstage_object

    int maxStandaloneStageObjectId = -1; // door,switch,treasube_box
    Dictionary<int, StageObject> idMapForStageObjects = new Dictionary<int, StageObject>();
    /// <summary>
    /// Returns the dictionary field itself, so callers read and change the live map, not a copy.
    /// </summary>
    public Dictionary<int, StageObject> IdMapForStageObjects { get { return idMapForStageObjects; } }

    List<int> stageMapChipIndexes = new List<int>();

    /// <summary>
    /// A value of -1 means no reference time is held. KeepTime stores Time.time here, and
    /// GetNowTime measures elapsed time from it.
    /// </summary>
    float keepTime = -1.0f;
    public float StageRemainingAddTime = -1.0f; //ステージ時間追加 終了アニメーション待ち用
    public float StageRemainingTime = -1.0f;

    public InGameManager.Stage CurrentStage
    {
        get;
        private set;
    }

    List<string> m_ResourcePaths = new List<string>();

    public StageData Map
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns false while no map is loaded.
    /// </summary>
    public bool IsBossMap()
    {
        return Map != null && Map.IsBoss;
    }

    public List<Door> doors = new List<Door>();
    public List<SwitchBase> switchs = new List<SwitchBase>();
    public List<PuzzleSwitchBase> puzzleswitchs = new List<PuzzleSwitchBase>();
    public List<FlowerSpRecovery> flowerSpRecoveries = new List<FlowerSpRecovery>();
    public List<MonitoringCameraObjectBase> monitoringCameraObjects = new List<MonitoringCameraObjectBase>();
    public List<QuickSand> quickSands = new List<QuickSand>();
    public List<MoveObject> moveObjects = new List<MoveObject>();
    public List<RecoverCapsule> recoverCapsules = new List<RecoverCapsule>();
    public List<AttackableObjRoulette> attackableObjRoulettes = new List<AttackableObjRoulette>();
    public List<RotatingObject> rotatingObjects = new List<RotatingObject>();
    public List<GameObject> exitCursors = new List<GameObject>();

    private Color defaultMulColor = Color.white;
    private Color backGroundMulColor = Color.white;
    private Color skillMulColor = Color.white;

    public const string DefaultMulColorName = "_DefaultMulColor";
    public const string BackGroundMulColorName = "_BackGroundMulColor";
    public const string SkillMulColorName = "_SkillMulColor";

    public const string SkyTopColorName = "_SkyTopColor";
    public const string HorizontalColorName = "_HorizontalColor";

    GameObject stoppers;
    GameObject cloudDome;
    GameObject skyDome;
    PlayerStart playerStart;

    bool isAmbientUpdate = false;
    bool isAmbientSkillColor = false;

    public Dictionary<string, UnityEngine.Object> chips = new Dictionary<string, UnityEngine.Object>();

    [HideInInspector]
    public List<DropItem> dropItems = new List<DropItem>();

    public List<IEnumerator> warpCoroutines = new List<IEnumerator>();

    public Dictionary<int, bool> CasheExtDropEffectCheck = new Dictionary<int, bool>();

    /// <summary>
    /// Raised once for each enemy spawned by either spawn path, after its id is registered and its
    /// pop flags are set.
    /// </summary>
    public event EnemyPopEventHandler OnPopEnemy;
    public event TakeReviveHandler TakeRevive;

    bool m_isPlayingBGM;

    public float HpBarScale
    {
        get;
        set;
    }

    public FieldModel FieldModel
    {
        get
        {
            return fieldModel;
        }
        set
        {
            fieldModel = value;
        }
    }

    public int StartEventId { get { return startEventId; } set { startEventId = value; } }
    public bool IsWhileStageChange { get; set; }
    public bool IsFirstStage { get; set; }

    public int MaxStageObjectsId
    {
        get
        {
            return maxStageObjextsId;
        }
    }

    public int MaxStandaloneStageObjectId
    {
        get
        {
            return maxStandaloneStageObjectId;
        }
    }

    public StageEventListener StageEventListener
    {
        get
        {
            return stageEventListener;
        }
    }

    StageEventListener stageEventListener;

    FieldModel fieldModel;

    public bool IsUpdate
    {
        get;
        set;
    }

    public bool IsDuringWarp { get; set; } // 幻魔獣ワープ中フラグ.

    public bool IsFailed { get; private set; } // 失敗してたら true.

    // ステージで利用するエフェクトのコントロール
    EffectController environmentEffect = null;

    GameObject environmentScreenEffect = null;


    public Vector3 m_LightDirection = new Vector3(-0.45f, 0.25f, -1.0f);



    /// <summary>
    /// Holds the last accepted send number per client id. IsValidSequenceNo reads it, SetSequenceNo
    /// writes it, and Awake clears it.
    /// </summary>
    IntKeyDictionary<XorInt> currentSequenceIds = new IntKeyDictionary<XorInt>(4);

    /// <summary>
    /// Accepts a number only if it is strictly greater than the stored one for that client, and a
    /// client with no entry always passes. Example: with 5 stored, a sendNo of 5 or 3 is rejected
    /// and 6 is accepted.
    /// </summary>
    public bool IsValidSequenceNo(int clientId, int sendNo)
    {
        XorInt value = -1;

        if (currentSequenceIds.TryGetValue(clientId, out value))
        {
            if (value.value >= sendNo)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Stores the number without comparing it to the stored value, even if it is smaller. Ordering
    /// is enforced only where IsValidSequenceNo is consulted.
    /// </summary>
    public void SetSequenceNo(int clientId, int sendNo)
    {
        if (currentSequenceIds.ContainsKey(clientId))
        {
            // Changes the existing entry in place rather than adding a new one.
            currentSequenceIds[clientId].value = sendNo;
        }
        else
        {
            XorInt x = new XorInt();
            x.value = sendNo;
            currentSequenceIds.Add(clientId, x);
        }
    }

    // レスポーン類 -----------------------------
    Dictionary<int, List<StageEvent>> keepEvents = new Dictionary<int, List<StageEvent>>();

    List<StageObject> m_temporaryPassable = new List<StageObject>(32);

    readonly List<BgmObject> m_bgmObjects = new List<BgmObject>();

    BGMStopRequestCoordinator m_BGMRequestCoordinator = new BGMStopRequestCoordinator();


    protected override void Awake()
    {
        base.Awake();

        // The reference is taken only if that singleton already exists during Awake; otherwise the
        // field stays unset.
        if (Singleton<CharacterManager>.I != null)
        {
            characterManager = Singleton<CharacterManager>.I;
        }

        IsFirstStage = true;
        IsUpdate = false;
        CurrentStage = null;
        IsDuringWarp = false;
        IsFailed = false;

        // Installs the first-setting state. Update still does nothing until IsUpdate is also set.
        StateContext.SetState(new StageManagerStateFirstSetting(this), true);

        this.HpBarScale = 1;

        // After this, any send number from any client passes IsValidSequenceNo.
        currentSequenceIds.Clear();
    }

    public void SetBackGroundColor(Color col)
    {
        // The same colour goes to the 3D camera's clear colour and to the fog, and to the sky dome
        // horizon when a sky dome exists, so these three stay matched.
        Singleton<CameraManager>.I.root3D.backgroundColor = col;
        RenderSettings.fogColor = col;

        if (skyDome != null)
        {
            skyDome.GetComponent<SkyDome>().SetHorizontalColor(col);
        }
    }

    public void ClearKeepTime()
    {
        keepTime = -1;
    }

    public void KeepTime()
    {
        keepTime = Time.time;
    }

    /// <summary>
    /// Returns the seconds elapsed since KeepTime, or 0 while no time is kept. Example: KeepTime at
    /// 12.0 and a call at 15.5 returns 3.5.
    /// </summary>
    public float GetNowTime()
    {
        if (keepTime >= 0)
        {
            return Time.time - keepTime;
        }
        else
        {
            return 0.0f;
        }
    }

    void Update()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        if (!IsUpdate)
        {
            return;
        }

        if (this.StateContext == null)
            return;
        if (this.StateContext.CurrentState == null)
            return;

        // The state step runs before the targetable list is rebuilt, so the list reflects any
        // activation changes that step makes in the same frame.
        this.StateContext.Update();

        // Clearing and refilling the list keeps its identity, so anything holding a reference to
        // it sees the new contents.
        targetableObjects.Clear();

        for (int i = 0; i < stageObjects.Count; i++)
        {
            StageObject iter = stageObjects[i];
            if (iter != null && iter.gameObject.activeInHierarchy && iter.IsTargetable)
            {
                targetableObjects.Add(iter);
            }
        }

        UpdateEnvironment();

        UpdateMiniMap();         //ミニマップ位置更新

        ControllSkillEffect();

        UpdateCameraObliqueness();

        UpdateExitPositionCursors();
    }

    void UpdateMiniMap()
    {
        // Runs only once the camera, the field model and the camera's target all exist. It passes
        // the minimap the camera's yaw and the target's position.
        if (mainCamera != null && FieldModel != null && mainCamera.TargetCharacter != null)
        {
            Singleton<InGameManager>.I.InGameUI.MiniMap.SamplingRotation = mainCamera.transform.rotation.eulerAngles.y;
            Singleton<InGameManager>.I.InGameUI.MiniMap.TargetPosition = mainCamera.TargetCharacter.transform.position;
        }
    }

    void UpdateExitPositionCursors()
    {
    }

    /// <summary>
    /// Keeps the skill ambient colour while the local character is alive, playing a skill and
    /// flagged to change the ambient colour. When that stops and no tween is running, it tweens
    /// back to the stage colour once.
    /// </summary>
    void ControllSkillEffect()
    {
        bool isSkillColor = false;
        if (Singleton<CharacterManager>.I.myChara != null && Singleton<CharacterManager>.I.myChara.IsAlive() && Singleton<CharacterManager>.I.myChara.IsSkillPlaying &&
            Singleton<CharacterManager>.I.myChara.IsChangeAmbientColor)
        {
            isSkillColor = true;
        }
        if (isSkillColor)
        {
            ChangeAmbientSkillColor();
        }
        else
        {
            // isAmbientSkillColor is cleared here, so the return tween starts only once.
            // isAmbientUpdate stays set afterwards, so another tween in either direction waits
            // until something clears it.
            if (isAmbientSkillColor && !isAmbientUpdate)
            {
                iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.5f, "onupdate", "OnUpdateAmbientStageColor", "oncomplete", "OnCompleteAmbientStageColor"));
                isAmbientUpdate = true;
                isAmbientSkillColor = false;
            }
        }
    }

    /// <summary>
    /// Tweens a value from 0 to 1 over time seconds and calls the named handlers on this object. It
    /// does nothing if the skill colour is already applied or a tween is in progress, so the
    /// per-frame calls from ControllSkillEffect start it only once.
    /// </summary>
    public void ChangeAmbientSkillColor(float time = 0.5f)
    {
        if (!isAmbientSkillColor && !isAmbientUpdate)
        {
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", time, "onupdate", "OnUpdateAmbientSkillColor", "oncomplete", "OnCompleteAmbientSkillColor"));
            isAmbientUpdate = true;
            isAmbientSkillColor = true;
        }
    }

    void UpdateCameraObliqueness()
    {
        if (mainCamera != null)
        {
            // Outside snipe mode the obliqueness is reset to baseObliqueness every frame, which
            // overrides any value set on the camera in between.
            if (!mainCamera.IsSnipeMode)
            {
                // セミソリッドカメラ用値
                mainCamera.obliqueness = baseObliqueness;
            }
        }
    }


    public Vector2 baseObliqueness;

    // 呼び直しの可能性もあるからResetメソッドではない
    public void PreCreateAllMonsters(Action callback)
    {
        // With an empty enemy list the coroutine finishes inside StartCoroutine and the callback
        // runs before this returns. Otherwise it yields on the first enemy, so the callback runs
        // in a later frame.
        StartCoroutine(_PreCreateAllMonsters(callback));
    }

    IEnumerator _PreCreateAllMonsters(Action callback)
    {
        DestroyAllReserveMonsters();

        List<InGameManager.Enemy> enemies = CurrentStage.enemies;

        for (int i = 0; i < enemies.Count; i++)
        {
            var enemy = enemies[i];
            if (enemy.param.IsHuman)
            {
                Singleton<CharacterManager>.I.PreCreateHumanMonster(enemy);
            }
            else
            {
                Singleton<CharacterManager>.I.PreCreateMonster(enemy, true);
            }
            // FrameDrop軽減対策
            if (i % 50 == 0)
            {
                yield return null;
            }
        }
        Util.SafeInvoke(callback);
    }

    // itemのdropとかでも使うので、public
    public void DestroyAllReserveMonsters()
    {
        Singleton<CharacterManager>.I.DestroyAllReserveMonsters();
    }

    /// <summary>
    /// Works in three passes. It regroups StageEvents by EventID into keepEvents, then collects
    /// enemies passing IsPopEnemy into lists keyed by spawn id and spawns each list, then pops each
    /// treasure box that is neither opened nor already popped. Enemies sharing a spawnId spawn as
    /// one group, so the spawn point gets the group size and each enemy's index.
    /// </summary>
    public void UpdateEventTrigger(bool isSetup)
    {
        Dictionary<int, List<InGameManager.Enemy>> pops = new Dictionary<int, List<InGameManager.Enemy>>();

        List<InGameManager.Enemy> enemies = CurrentStage.enemies;

        keepEvents.Clear();
        for (int i = 0; i < stageObjects.Count; i++)
        {
            StageObject iter = stageObjects[i];
            if (iter == null)
            {
                continue;
            }

            if (!(iter is StageEvent))
            {
                continue;
            }

            StageEvent evt = (StageEvent)iter;

            if (keepEvents.ContainsKey(evt.EventID))
            {
                keepEvents[evt.EventID].Add(evt);
            }
            else
            {
                keepEvents.Add(evt.EventID, new List<StageEvent>(40));

                keepEvents[evt.EventID].Add(evt);
            }
        }

        for (int i = 0; i < enemies.Count; i++)
        {
            InGameManager.Enemy enemy = enemies[i];
            if (enemy == null)
            {
                continue;
            }
            if (IsPopEnemy(enemy))
            {
                if (!pops.ContainsKey(enemy.data.spawnId))
                {
                    pops.Add(enemy.data.spawnId, new List<InGameManager.Enemy>(40));
                }

                pops[enemy.data.spawnId].Add(enemy);
            }
        }

        foreach (KeyValuePair<int, List<InGameManager.Enemy>> pop in pops)
        {
            SpawnEnemies(pop, isSetup);
        }

        List<InGameManager.TreasureBox> treasureBoxs = CurrentStage.treasureBoxs;

        for (int i = 0; i < treasureBoxs.Count; i++)
        {
            InGameManager.TreasureBox tbox = treasureBoxs[i];
            if (tbox == null)
            {
                continue;
            }

            // Skipping opened and already-popped boxes keeps repeated calls from popping the same
            // box twice.
            if (tbox.isOpened)
            {
                continue;
            }

            if (tbox.isPopComplete)
            {
                continue;
            }

            TreasureBoxSpawnPoint spawnPoint = GetTreasureBoxSpawnPoint(tbox.data.spawnId);

            // If no spawn point matches or PopTreasureBox returns null, isPopComplete stays false
            // and the box is tried again on the next call.
            if (spawnPoint != null)
            {
                TreasureBox box = spawnPoint.PopTreasureBox(tbox);

                if (box != null)
                {
                    box.inGameTreasureBox.isPopComplete = true;
                }
            }

        }
    }

    /// <summary>
    /// During setup every client spawns locally. After setup, in a synchronised session only the
    /// room owner spawns, and a solo player spawns locally. Only the owner broadcasts, and only
    /// after setup when a spawn point was found. The return is null for a non-owner client after
    /// setup or when the spawn point is missing.
    /// </summary>
    public int[] SpawnEnemies(KeyValuePair<int, List<InGameManager.Enemy>> pop, bool isSetup, bool isSyncHp = false)
    {
        int[] stageObjectIds = null;
        bool bHost = false;
        bool isCoop = CoopManager.IsSynchronize;
        bool isRoomOwner = false;
        
        if (isCoop)
        {
            isRoomOwner = Singleton<CoopManager>.I.IsRoomOwner();
            if (isRoomOwner)
            {
                bHost = true;
            }
        }
        
        // ホストの場合はHostがポップする
        // ホスト以外、ソロの場合はそれぞれがポップする
        if( isSetup || isCoop == false || bHost )
        {
            stageObjectIds = SpawnEnemiesImpl(pop, isSetup);
        }

        if (isSetup == false)
        {
            // ポップしたホストのみが通知する
            if (isRoomOwner)
            {
                if (stageObjectIds != null)
                {
                    Coop_Model_SpawnEnemies pkt = new Coop_Model_SpawnEnemies();
                    pkt.IsSyncHp = isSyncHp;
                    pkt.Key = pop.Key;
                    pkt.Enemies = pop.Value;
                    pkt.StageObjectIds = stageObjectIds;

                    pkt.dest_object_id = 1001;
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(pkt, true, null);
                }
            }
        }
        return stageObjectIds;
    }

    /// <summary>
    /// Receives the owner's broadcast. Only a coop client that is not the room owner spawns here,
    /// reusing the owner's ids so both sides refer to each enemy by the same stage object id.
    /// </summary>
    public void SpawnEnemiesSyncIds(KeyValuePair<int, List<InGameManager.Enemy>> pop, int[] stageObjectIds)
    {
        bool bHost = false;
        bool isCoop =  Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop)
        {
            bHost = Singleton<CoopManager>.I.IsRoomOwner();
        }

        if (isCoop && bHost == false)
        {
            SpawnEnemiesImplSyncIds(pop, stageObjectIds);
        }
    }

    /// <summary>
    /// Returns the ids in spawn order, which is the order SpawnEnemiesImplSyncIds uses to pair ids
    /// with enemies. The last SpawnEnemy argument is true outside setup and false during setup.
    /// </summary>
    public int[] SpawnEnemiesImpl(KeyValuePair<int, List<InGameManager.Enemy>> pop, bool isSetup)
    {
        EnemySpawnPoint spawnPoint = GetEnemySpawnPoint(pop.Key);

        if (spawnPoint == null)
        {
            return null;
        }

        List<int> instanceIds = new List<int>();

        int i = 0;
        foreach (InGameManager.Enemy iter in pop.Value)
        {
            Character chr = spawnPoint.SpawnEnemy(pop.Value.Count, i, iter, isSetup == false ? true : false);
            int id = AddStageObjectToIdMap(chr);

            iter.isPopComplete = true;
            // With isNeedPop set, IsAliveEnemyGroup judges this enemy only by isOnceDead from now
            // on.
            iter.isNeedPop = true;
            iter.deadTime = -1;
            instanceIds.Add(id);
            ++i;
            if (OnPopEnemy != null)
            {
                OnPopEnemy(chr);
            }
        }

        return instanceIds.ToArray();
    }

    public void SpawnEnemiesImplSyncIds(KeyValuePair<int, List<InGameManager.Enemy>> pop, int[] stageObjectIds)
    {
        EnemySpawnPoint spawnPoint = GetEnemySpawnPoint(pop.Key);

        if (spawnPoint == null)
        {
            return;
        }

        int i = 0;

        foreach (InGameManager.Enemy iter in pop.Value)
        {
            Character chr = spawnPoint.SpawnEnemy(pop.Value.Count, i, iter, true);
            // Ids are paired with enemies by index. If the owner sent fewer ids than enemies, the
            // extra enemies get locally assigned ids, which need not match the owner's.
            if (stageObjectIds != null && stageObjectIds.Length > i)
            {
                SetStageObjectToIdMap(chr, stageObjectIds[i]);
            }
            else
            {
                AddStageObjectToIdMap(chr); // fallback
            }

            iter.isPopComplete = true;
            iter.isNeedPop = true;
            iter.deadTime = -1;
            ++i;
            if (OnPopEnemy != null)
            {
                OnPopEnemy(chr);
            }
        }
    }

    public List<SwitchBase> GetSwitchs(int obj_id)
    {
        // An obj_id of -1 turns the filter off and returns every SwitchBase in stageObjects.
        bool isValidFilterObjectId = obj_id != -1;
        List<SwitchBase> result = new List<SwitchBase>();

        for (int i = 0; i < stageObjects.Count; i++)
        {
            SwitchBase iter = stageObjects[i] as SwitchBase;
            if (iter == null)
                continue;
            if (isValidFilterObjectId && iter.objectId != obj_id)
                continue;
            result.Add(iter);
        }
        return result;
    }

    /// <summary>
    /// The range is inclusive at both ends, and a min greater than max gives an empty list.
    /// </summary>
    public List<SwitchBase> GetSwitchs(int minId, int maxId)
    {
        List<SwitchBase> result = new List<SwitchBase>();

        for (int i = 0; i < stageObjects.Count; i++)
        {
            SwitchBase iter = stageObjects[i] as SwitchBase;
            if (iter == null)
                continue;
            if (minId <= iter.objectId && iter.objectId <= maxId)
            {
                result.Add(iter);
            }
        }
        return result;
    }

    public List<PuzzleSwitchBase> GetPuzzleSwitches(int obj_id)
    {
        // Uses -1 as "no filter", the same way GetSwitchs does.
        bool isValidFilterObjectId = obj_id != -1;
        List<PuzzleSwitchBase> result = new List<PuzzleSwitchBase>();

        foreach (StageObject iter in stageObjects)
        {
            PuzzleSwitchBase psw = iter as PuzzleSwitchBase;
            if (psw == null)
                continue;
            if (isValidFilterObjectId && psw.objectId != obj_id)
                continue;
            result.Add(psw);
        }
        return result;
    }

    public List<PuzzleSwitchBase> GetPuzzleSwitches(int minId, int maxId)
    {
        List<PuzzleSwitchBase> result = new List<PuzzleSwitchBase>();

        foreach (StageObject iter in stageObjects)
        {
            PuzzleSwitchBase psw = iter as PuzzleSwitchBase;
            if (psw == null)
                continue;
            if (minId <= psw.objectId && psw.objectId <= maxId)
            {
                result.Add(psw);
            }
        }
        return result;
    }


    /// <summary>
    /// Scans the whole list without stopping, so if several objects share an objectId the last one
    /// in stageObjects is returned. Returns null when none match.
    /// </summary>
    public CarryableObjectBase GetCarryableObject(int objectId)
    {
        CarryableObjectBase result = null;

        foreach (StageObject iter in stageObjects)
        {
            CarryableObjectBase co = iter as CarryableObjectBase;
            if (co == null)
                continue;
            if (co.objectId == objectId)
            {
                result = co;
            }
        }
        return result;
    }


    public List<CarryableObjectBase> GetCarryableObjectList()
    {
        List<CarryableObjectBase> result = new List<CarryableObjectBase>();

        foreach (StageObject iter in stageObjects)
        {
            CarryableObjectBase co = iter as CarryableObjectBase;
            if (co == null)
                continue;
            result.Add(co);
        }
        return result;
    }

    /// <summary>
    /// Returns true when any switch with this id reports IsValid. Passing -1 checks every switch,
    /// because GetSwitchs treats -1 as no filter.
    /// </summary>
    bool IsValidSwitch(int switchId)
    {
        List<SwitchBase> targetSwitches = GetSwitchs(switchId);

        foreach (SwitchBase sw in targetSwitches)
        {
            if (sw.IsValid)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts the puzzle switches in the range that show symbolType and compares the count with the
    /// range width, so every id must match. Example: ids 3..6 give maxNum 4, and three matches
    /// return false. Reads puzzleswitchs, not stageObjects, and switches sharing an id each count.
    /// </summary>
    bool IsMatchPuzzleSwitch(PuzzleSwitchBase.SymbolType symbolType, int switchIdMIN, int switchIdMAX)
    {
        int maxNum = switchIdMAX - switchIdMIN + 1;
        int matchNum = 0;
        foreach (PuzzleSwitchBase sw in puzzleswitchs)
        {
            if (switchIdMIN <= sw.objectId && sw.objectId <= switchIdMAX && sw.Symbol == symbolType)
            {
                matchNum++;
            }
        }

        if (maxNum == matchNum)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 生きている or 生き返る敵がいるかどうか
    /// </summary>
    bool IsAliveEnemyGroup(int groupId)
    {
        List<InGameManager.Enemy> enemies = CurrentStage.enemies; // ステージスポーンも加味し、現在のステージの敵状況のみ

        for (int i = 0; i < enemies.Count; i++)
        {
            InGameManager.Enemy enemy = enemies[i];

            // A groupId of -1 turns the group filter off.
            if (groupId != -1 && enemy.data.group != groupId)
                continue;

            // 初期出現条件が他の敵を倒した場合を無視する
            if (enemy.data.appear == 6)
                continue;

            // An enemy counts as alive if it is not yet marked for pop or has never died. So the
            // result is false only when every enemy considered has been popped and has died once,
            // or when no enemy is considered.
            if (!enemy.isNeedPop)
            {
                return true;
            }

            // 出現前frameも含めて生きていると判定したいから、isOnceDeadのみの判定だけしてはいけない
            if (!enemy.isOnceDead)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by spawnId and ignores isNeedPop, so an enemy that has not popped and never died
    /// counts as alive. An id with no enemies returns false.
    /// </summary>
    bool IsAliveStageEnemy(int stageEnemyId)
    {
        List<InGameManager.Enemy> enemies = CurrentStage.enemies;

        for (int i = 0; i < Util.Size(enemies); i++)
        {
            InGameManager.Enemy enemy = enemies[i];

            if (enemy.data.spawnId != stageEnemyId)
                continue;

            if (!enemy.isOnceDead)
            {
                return true;
            }
        }
        return false;
    }

    public EnemySpawnPoint GetEnemySpawnPoint(int id)
    {
        // A miss rebuilds the whole cache, so spawn points added since the last build are found.
        // When several share a SpawnId, the first in stageObjects wins. An id with no spawn point
        // triggers a full rescan on every call and then returns null.
        if (!enemySpawnPoint.ContainsKey(id))
        {
            enemySpawnPoint.Clear();
            for (int i = 0; i < stageObjects.Count; i++)
            {
                StageObject iter = stageObjects[i];
                EnemySpawnPoint esp = iter as EnemySpawnPoint;

                if (esp == null)
                {
                    continue;
                }

                if (enemySpawnPoint.ContainsKey(esp.SpawnId))
                {
                    continue;
                }

                enemySpawnPoint.Add(esp.SpawnId, esp);
            }
        }

        if (!enemySpawnPoint.ContainsKey(id))
        {
            return null;
        }

        return enemySpawnPoint[id];
    }

    public PlacementObject[] GetRoutesPoints(int id)
    {
        PlacementObject[] litc;
        // A result is cached even when it is empty, so later calls for that id skip the scan.
        if (!routePoints.TryGetValue(id, out litc))
        {
            routePoints[id] = (from o in stageObjects
                               let po = o as PlacementObject
                               where
                               po != null &&
                               po.EventID == id
                               orderby po.objectId
                               select po).ToArray();
        }

        return routePoints[id];
    }
    
    public TreasureBoxSpawnPoint GetTreasureBoxSpawnPoint(int id)
    {
        // Uses the same rebuild-on-miss cache as GetEnemySpawnPoint, keyed by treasureId.
        if (!tresureBoxSpawnPoint.ContainsKey(id))
        {
            tresureBoxSpawnPoint.Clear();
            foreach (StageObject iter in stageObjects)
            {
                TreasureBoxSpawnPoint tbsp = iter as TreasureBoxSpawnPoint;

                if (tbsp == null)
                {
                    continue;
                }


                tresureBoxSpawnPoint.Add(tbsp.treasureId, tbsp);
            }
        }

        if (!tresureBoxSpawnPoint.ContainsKey(id))
        {
            return null;
        }

        return tresureBoxSpawnPoint[id];
    }



    /// <summary>
    /// Returns the first StageEvent in stageObjects order with this EventID, or null. Other events
    /// sharing the id are only reachable through keepEvents.
    /// </summary>
    public StageEvent GetEvent(int eventId)
    {
        foreach (StageObject obj in stageObjects)
        {
            StageEvent evt = obj as StageEvent;
            if (evt == null)
            {
                continue;
            }

            if (evt.EventID == eventId)
            {
                return evt;
            }
        }

        return null;
    }


    // 落下死亡後のリスポーン地点を決定する.
    public Vector3 RestartPoint = Vector3.zero;

}
