/*
 * Holds the state of the quest in progress for the in-game singleton and provides its rules. Awake
 * reads the generated quest (`generate`) from GlobalDataManager and sets the unit count, the
 * operation gauge, mode timers and floor totals, then pre-caches objects. Most quest-mode
 * properties read `generate.questGameType` or a flag on it, and return false while `generate` is
 * null. The Decision* methods copy the remaining time (in milliseconds) and floor counts into
 * `result` once a mode ends. Enemy element changes, all-target invulnerability and regen heals are
 * request-based: callers register and release requests, and the shared counters or lists decide
 * when the effect starts and stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// InGameで必要なマネージャー
/// </summary>
public partial class InGameManager : Singleton<InGameManager>
{
    /// <summary>カメラ指定なしの場合の演出用カメラのPrefab.</summary>
    public const string StageInCameraPath = "Stage/Camera/anim_cam_mapin.prefab";

    const int subMissionMax = 3;

    public const int HandUnitsMax = 4;

    /// <summary>ヘルパースロット番号.</summary>
    public const int HelperSlotNo = 4;

    /// <summary>ヘルパー最大数(5体)</summary>
    public const int MaxHelperNum = 5;

    /// <summary>プレイヤーの最大数(8人)<para>フレンド1+ヘルパー5+プレイヤーのデッキ最大数(本人+手持ちキャラ(4人))</para></summary>
    public const int MaxPlayerNum = 8;

    const float ChainTime = 5.0f;    // チェイン維持時間[s]

    /// <summary>倉庫再出現時演出(前)</summary>
    public const int RebornBeforeEffectId = 11529;
    /// <summary>倉庫再出現時演出(後)</summary>
    public const int RebornAfterEffectId = 11529;
    /// <summary>倉庫再出現効果音</summary>
    public const string RebornSE = "dl_reborn_action";
    /// <summary>倉庫再出現時演出(前)の表示時間</summary>
    public const float RebornBeforeEffectTime = 2f;

    public VirtualStick virtualStick;
    public CutIn cutin;

    public GameObject objectRoot;

    /// <summary>ステージID</summary>
    public int currentStageId = -1;
    /// <summary> クエスト詳細 </summary>
    public string currentQuestDescription;
    /// <summary>生成したクエスト情報</summary>
    public QuestGenerateModel.Param generate;

    /// <summary>ステージIDとステージ情報.</summary>
    private Dictionary<int, StageData> stageMaps = new Dictionary<int, StageData>();
    public Dictionary<int, StageData> StageMaps { get { return stageMaps; } }

    public UI_InGame InGameUI { get; private set; }

    public Player[] players;
    public List<Character> friends = new List<Character>();
    public List<Player> partyMembers = new List<Player>();  //一番目が自分
    public List<Player> buddyMembers = new List<Player>();  //0番目にヘルパー
    /// <summary>最後に操作していたPlayer</summary>
    public Player LastOperatedPlayer;
    /// <summary>最後に操作していたバディーのPlayer</summary>
    public Player LastOperatedBaddyPlayer;

    /// <summary>NPCが思考しているか</summary>
    public bool isNpcThinking = true;

    public Action OnCompleteMission;

    /// <summary>プレイヤーが操作可能か</summary>
    private bool isValidOperation;
    /// <summary>プレイヤーが操作可能か</summary>
    public bool IsValidOperation {
        get { return isValidOperation; }
        // Setting operation also overwrites IsValidCharaChange with the same value, so enabling
        // operation re-enables character change; assign IsValidCharaChange afterwards if the two
        // must differ.
        set { isValidOperation = value; IsValidCharaChange = value; }
    }

    /// <summary>現在選択中のキャラ番号（ヘルパーを含む）</summary>
    public int CurrentCharacterSlotNo { get; set; }

    /// <summary>攻撃・被ダメージによる行動力ゲージの現在値</summary>
    public int CharacterChangePower { get; set; }
    /// <summary>攻撃・被ダメージによる行動力ゲージの最大値</summary>
    int CharacterChangeMaxPower { get; set; }

    /// <summary>
    /// Awake starts this at -1 rather than 0.
    /// </summary>
    public int ChainCount { get; set; }
    /// <summary>キャラ変面の有効フラグ</summary>
    public bool IsValidCharaChange = false;

    /// <summary>キャラ変面の準備中カウント</summary>
    float recoverMpTimer;

    /// <summary>エフェクトパス</summary>
    EffectController charaChangeEffect;

    public Func<Player, Player, bool> onCharaChange;

    public QuickTimeEventManager QuickTimeEventManager { get { return quickTimeEventManager; } }
    public FieldCamera FieldCamera { get { return fieldCamera; } }

    /// <summary>カウンター</summary>
    float chainTimer;

    /// <summary>クエスト画面を表示しているかどうか</summary>
    public int dialogWindowType = 0;

    private GameObject stageManagerObj;
    private GameObject characterManagerObj;
    private GameObject uiManagerObj;
    private GameObject cameraManagerObj;
    private GameObject effectManagerObj;
    private GameObject pathFindingManagerObj;
    private GameObject transitionManagerObj;
    private GameObject charaIconManagerObj;
    private QuickTimeEventManager quickTimeEventManager;
    [SerializeField]
    private GameObject fieldRoot;
    [SerializeField]
    private FieldCamera fieldCamera;
    /// <summary> 戦闘中の演出で入った時の減速、ズーム、効果音音量を再生済みかどうか </summary>
    public bool isPlayedSlowCamera = false;

    private bool isUpdate;

    /// <summary>キャラ変面用の特殊エフェクト</summary>
    [SerializeField]
    private GameObject charaChangeSphere;

    /// <summary>参加人数</summary>
    public int UnitNum { get; private set; }


    /// <summary>リーダースキル演出予約情報</summary>
    public InGameLeaderSkill InGameLeaderSkill { get; private set; }

    /// <summary>パーティースキル演出予約情報</summary>
    public Dictionary<int, InGameLeaderSkill> InGamePartySkills { get; private set; }

    /// <summary>最後に攻撃したプレイヤー</summary>
    public Player LastPlayingPlayer { get; set; }

    /// <summary>最後にヘルパーにしたプレイヤーのスロット番号(ランダム対応の為) </summary>
    private int latestPushedCharacterSlotNo;

    public int UserTeamId { get { return userTeamId; } }

    /// <summary>
    /// A null target counts as an enemy, and so does any object whose TeamID differs from
    /// userTeamId; only objects on the user's team return false.
    /// </summary>
    public bool IsEnemy(StageObject target)
    {
        if (target == null) return true;
        return userTeamId != target.TeamID;
    }

    public List<Color> TeamColors { get { return teamColors; } }

    /// <summary>
    /// Starts at 0, so IsEnemy treats team 0 as the user's team.
    /// </summary>
    private int userTeamId = 0;

    private List<Color> teamColors = new List<Color>();

    /// <summary> UI表示操作中のフラグ </summary>
    public bool isDescriptionDialogOpened = false;
    /// <summary> UI表示操作中のフラグ(イベント用) </summary>
    public bool isDescriptionDialogOpenedEvent = false;

    /// <summary> クエスト進行中に追加されたHスキルがガード追加効果を持つ場合の一時配列 </summary>
    public List<Player> HasShieldGuardPlayers = new List<Player>(MaxPlayerNum);

    /// <summary> クエスト進行中に追加されたHスキルが領域回復持つ場合の一時配列 </summary>
    public List<Player> HasAutoSupportPlayers = null;

    /// <summary> クエスト開始時に支配されていたEnemy </summary>
    public Character DominatedEnemy = null;

    /// <summary> シナリオモードかどうか </summary>
    [HideInInspector]
    public bool IsScenario { get; private set; }

    /// <summary> 制限時間で強制終了かどうか </summary>
    public bool IsEnableContinue { get; set; }

    /// <summary> 自動でスタートするまでの残り時間 </summary>
    public float QuestGameRestTime { get; set; }

    /// <summary>
    /// 自動回復スキルある場合にPlayerを追加する
    /// </summary>
    public void AddAutoSupportPlayers(Player addPlayer)
    {
        // The list is created lazily on the first registration, so it stays null in quests with no
        // auto-support skill; readers must check for null.
        if (HasAutoSupportPlayers == null)
        {
            // The capacity of MaxPlayerNum (8) is only an initial size, and the list grows if more
            // players are added.
            HasAutoSupportPlayers = new List<Player>(MaxPlayerNum);
        }
        // Duplicates are not checked, so a player added twice appears twice.
        HasAutoSupportPlayers.Add(addPlayer);
    }

    public bool IsDuringPause { get; set; }

    /// <summary>プレイ時間(秒)</summary>
    public float playingTimer;

    /// <summary>最後に記録したx秒毎の強制アンロードする時間</summary>
    public float lastForceUnloadTime;

    /// <summary>強制アンロードするx秒</summary>
    public static readonly float forceUnloadInterval = 60.0f;

    /// <summary>扉を開くまで強制アンロードするx秒</summary>
    public static readonly float forceUnloadOnOpenDoorInterval = 5.0f;

    /// <summary> クエストの開始から終了までの時間の計測 </summary>
    public float timeCounter = 0.0f;

    /// <summary> 共闘戦のリーダースキルID </summary>
    public int CoopLeaderSkillId = 0;
    /// <summary> 共闘戦のリーダースキルを持っているカードのID </summary>
    public int CoopLeaderSkillCardId = 0;
    // プレイヤーNo, 共闘戦PartyNo を格納するKeyValue
    public Dictionary<int, int> coopPartyIds = new Dictionary<int, int>();

    public bool IsTimeAttack
    {
        get
        {
            // Racing wins over the time-attack flag: a racing quest with timeAttackFlag 1 still
            // reports false here, and Awake then does not take timeAttackVal as the rest time.
            if (generate == null) return false;
            if (IsRacing) return false;
            return generate.timeAttackFlag == 1;
        }
    }

    public bool IsRelay
    {
        get
        {
            if (generate == null) return false;
            return generate.relayFlag == 1;
        }
    }

    public bool IsTournament
    {
        get
        {
            if (generate == null) return false;
            return generate.rankingFlag == 1;
        }
    }

    public bool IsReborn
    {
        get
        {
            if (generate == null) return false;
            // Only a strictly positive respawnTime turns respawn on; 0 or a negative value means
            // no respawn.
            return 0 < generate.respawnTime;
        }
    }

    public bool JudgeQuestGameType(Refer.QuestGameType type)
    {
        if (generate == null) return false;
        // Compares the enum's integer value with the raw questGameType, so it only matches when
        // the enum values line up with the numbers the quest data uses.
        return generate.questGameType == (int)type;
    }

    /// <summary>クエスト条件：スコアアタック</summary>
    public bool IsScoreAttack
    {
        get
        {
            if (generate == null) return false;
            // Type 12 is also matched by IsDestroyNum, so a type 12 quest reports true for both
            // properties.
            return (generate.questGameType == 2 || generate.questGameType == 12);
        }
    }

    /// <summary>クエスト条件：ヒットスコアアタック</summary>
    public bool IsHitScoreAttack
    {
        get
        {
            if (generate == null) return false;
            return generate.questGameType == 9 ||
                   generate.questGameType == 16;
        }
    }

    /// <summary>クエスト条件：スコアアタック(壊した数)</summary>
    public bool IsDestroyNum
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 12 || generate.questGameType == 14);
        }
    }

    /// <summary>タワークエストフラグ</summary>
    public bool IsTowerAttack
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 3);
        }
    }

    /// <summary>タワークエストフラグ(タイムアタック)</summary>
    public bool IsTowerTimeAttack
    {
        get
        {
            if (generate == null) return false;
            // A type 6 quest that is also a ranking (tournament) quest reports false here.
            return (generate.questGameType == 6) && !IsTournament;
        }
    }

    /// <summary>
    /// タワークエストの現在フロア表示を更新する<para>再読み込みをした場合にカウントが増えない対策</para>
    /// </summary>
    public void UpdateTowerAttackFloor(int floor)
    {
        // Acts only the first time a given stage id arrives, so reloading the same stage does not
        // count a floor again. Example: cleared 2, call with floor 4 on a new stage, the UI shows
        // 4 and cleared becomes 3; a second call on the same stage does nothing.
        if (TowerAttackStageId != currentStageId)
        {
            TowerAttackStageId = currentStageId;
            TowerAttackFloorLevel = floor;
            InGameUI.DrawRemaining_TowerAttackFloor(TowerAttackFloorLevel);
            // Cleared advances by at most one per new stage, and only while it is more than one
            // floor behind the current floor.
            if (TowerAttackFloorLevelCleared < (TowerAttackFloorLevel - 1))
            {
                ++TowerAttackFloorLevelCleared;
            }
        }
    }

    /// <summary>タワークエストフラグ(地下塔)</summary>
    public bool IsTowerAttackBasementMode
    {
        get
        {
            if (generate == null) return false;
            // Needs both a tower mode (type 3 or 6) and questGameVal2 equal to 1.
            return ((IsTowerAttack || IsTowerTimeAttack) && (generate.questGameVal2 == 1));
        }
    }

    /// <summary>タワークエストの制限時間有無(タイムアタックを除く)</summary>
    public bool HasTowerAttackTimeLimit { get; set; }

    /// <summary>タワークエストの現在到達フロア数</summary>
    public int TowerAttackFloorLevel { get; set; }

    /// <summary>タワークエスト/ニーノエストの最終クリアフロア格納</summary>
    public int TowerAttackFloorLevelCleared { get; set; }

    /// <summary>タワークエスト/ニーノエストの合計フロア数</summary>
    public int TowerAttackFloorLevelTotal { get; set; }

    /// <summary>マップ切り替えが発生した時に比較する用(最終クリアの参照エラー対策)</summary>
    public int TowerAttackStageId { get; set; }

    /// <summary>レーシングフラグ</summary>
    public bool IsRacing
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 4);
        }
    }

    /// <summary>レーシング制限時間フラグ</summary>
    public bool HasRacingTimeLimit { get; set; }
    public int RacingLap { get; set; }
    public int RacingLapTotal { get; set; }

    /// <summary>イベント共通ギミック文言の残り時間</summary>
    public float RuleRestTime { get; set; }

    /// <summary>無限回廊フラグ</summary>
    public bool IsInfinite
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 5);
        }
    }

    /// <summary>無限回廊の現在階層</summary>
    public int InfiniteFloorLevel { get; set; }

    /// <summary>トライアルバトルフラグ</summary>
    public bool IsTrialQuest
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 8);
        }
    }

    /// <summary>レイドフラグ</summary>
    public bool IsRaid
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 10);
        }
    }

    /// <summary>マンスリー協力戦フラグ</summary>
    public bool IsMonthlyBoss
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 13);
        }
    }

    // <summary>クエスト条件:マンスリー協力戦</summary>
    public bool IsMonthlySeriesBoss
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 15);
        }
    }

    // <summary>クエスト条件:隠密クエスト</summary>
    public bool IsSneaking
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 11);
        }
    }

    /// <summary> クエスト条件:イベントタワー系 </summary>
    public bool IsEventTower
    {
        get
        {
            if (generate == null) return false;
            return (generate.questGameType == 18);
        }
    }

    /// <summary> クエスト条件:DPSクエストかどうか </summary>
    public bool IsDamageAttack
    {
        get
        {
            if (generate == null) return false;
            return generate.questGameType == 20;
        }
    }

    /// <summary> クエストタイプ対況イベント </summary>
    private QuestTypeEventController questTypeEventController = null;
    public QuestTypeEventController QuestTypeEventController { get { return questTypeEventController; } }

    /// <summary> クエスト中に出現 </summary>
    private AllPlayableController m_allPlayableController = null;

    public AllPlayableController GetAllPlayableController()
    {
        return m_allPlayableController;
    }

    /// <summary> パーティー継続回復 </summary>
    private HealData RegenHeal { get; set; }
    private float RegenRestTime { get; set; }
    private float RegenSpaceTimer { get; set; }
    private float RegenTimer { get; set; }

    /// <summary>
    /// パーティー継続回復を設定する(回復量が大きい方を優先)
    /// </summary>
    public void SetupPartyRegenHeal(HealData heal, float restTime, float spaceTime)
    {
        // A new heal replaces the current one when none is set or when its HealValue is greater
        // than or equal to the current one. The replacement resets the timer, so an equal heal
        // restarts the cycle. Example: current 50, new 50 is taken with the timer back at 0; new
        // 40 is ignored.
        if (RegenHeal == null || RegenHeal.HealValue <= heal.HealValue)
        {
            RegenHeal = heal;
            RegenRestTime = restTime;
            RegenSpaceTimer = spaceTime;
            RegenTimer = 0f;
        }
    }

    /// <summary> パーティーSP継続回復 </summary>
    private SpHealData SpRegenHeal { get; set; }
    private float SpRegenTimer { get; set; }
    private float SpRegenRestTime { get; set; }
    private float SpRegenSpaceTimer { get; set; }

    /// <summary>
    /// パーティーSP継続回復を設定する(回復量が大きい方を優先)
    /// </summary>
    public void SetupPartySpRegenHeal(SpHealData heal, float restTime, float spaceTime)
    {
        // Same rule as the HP regen: an equal or larger SP heal replaces the current one and
        // restarts its timer from 0.
        if (SpRegenHeal == null || SpRegenHeal.HealValue <= heal.HealValue)
        {
            SpRegenHeal = heal;
            SpRegenRestTime = restTime;
            SpRegenSpaceTimer = spaceTime;
            SpRegenTimer = 0f;
        }
    }

    /// <summary> クルセイドかどうか </summary>
    public bool IsCrusade
    {
        get
        {
            if (generate == null) return false;
            return generate.crusade.flag == 1;
        }
    }

    /// <summary> クルセイドポイント(設定値は加算される) </summary>
    public int CrusadePoint
    {
        get
        {
            // Reads the XorInt-wrapped value in result as a plain int.
            return (int)result.crusadePoint;
        }
        // Assignment adds rather than replaces: with 30 stored, `CrusadePoint = 10` leaves 40, and
        // `CrusadePoint = 0` changes nothing.
        set
        {
            result.crusadePoint = (XorInt)((int)result.crusadePoint + value);
        }
    }

    /// <summary> 地形効果 </summary>
    public TerrainEffectData terrainEffectData = new TerrainEffectData();

    /// <summary>全異常状態配列</summary>
    public Refer.AbnormalState[] AbnormalStateArray = (Refer.AbnormalState[])Enum.GetValues(typeof(Refer.AbnormalState));
    /// <summary>
    /// -1 marks the count as not yet computed; GetBadStateCount fills it in on the first call.
    /// </summary>
    private int badStateCount = -1;

    /// <summary>
    /// 弱体異常状態までの異常状態数を取得する
    /// </summary>
    public int GetBadStateCount()
    {
        // Returns the cached value once computed. The array is built once from Enum.GetValues, so
        // the count cannot change afterwards.
        if (badStateCount > 0) return badStateCount;

        int count = 0;
        // Enum.GetValues returns the values sorted by their numeric value, so the count covers
        // every state up to and including WeakAbnormalState. Example: if it is the third value,
        // the result is 3. If it is absent, the result is the full array length.
        for (int i = 0; i < AbnormalStateArray.Length; i++)
        {
            count++;
            if (AbnormalStateArray[i] == Refer.AbnormalState.WeakAbnormalState) break;
        }
        badStateCount = count;
        return badStateCount;
    }

    private List<string> showDialogMessages = new List<string>();
    private bool isShowDialogOpened = false;
    private bool isWaitCharacterMessageDialog;

    private List<string> showDialogMessagesEvent = new List<string>();
    private bool isShowDialogOpenedEvent = false;
    private bool isWaitCharacterMessageDialogEvent;

    private List<string> showTextureDialogAssetPassList = new List<string>();
    string showTextureDialogTitle;
    bool isShowTextureDialogOpened = false;

    /// <summary> MonsterAdvice </summary>
    public MonsterAdvice monsterAdvice = new MonsterAdvice();

    /// <summary>キャノンワープが有効かどうか</summary>
    public bool existCannonWarp = false;

    /// <summary>ジェットキャノンワープが有効かどうか</summary>
    public bool existJetCannon = false;

    /// <summary>ジャンプワープが有効かどうか</summary>
    public bool existJumpWarp = false;

    /// <summary>ホットスプリングが有効かどうか</summary>
    public bool existHotSprings = false;

    /// <summary> 運搬中かどうか </summary>
    public bool existCarrying = false;

    /// <summary> 乗車バリスタが有効かどうか </summary>
    public bool existMountableBallista = false;

    /// <summary> ルールに準じる地形オブジェクトが有効かどうか </summary>
    public bool existRuleFloorObject = false;

    /// <summary> 乗車可能な車両があるかどうか </summary>
    public bool existMountableCar = false;

    /// <summary> 乗車可能な浮き輪があるかどうか </summary>
    public bool existMountableFloatRing = false;

    /// <summary> 乗車可能なボートがあるかどうか </summary>
    public bool existMountableBoat = false;

    /// <summary> ロッドを持つキャラクターがいるかどうか </summary>
    public bool existRodCharacter = false;

    /// <summary> 運搬の武器変更演出に必要なアセット id </summary>
    public List<int> CarryingStyleChangeIds = new List<int>();

    /// <summary>
    /// 運搬の武器変更演出に必要なアセット idを取得する
    /// </summary>
    public int GetCarryingStyleChangeIds(int index, Refer.WeaponType type)
    {
        // The index must be within CarryingStyleChangeIds, or the list indexer throws.
        int id = CarryingStyleChangeIds[index];
        if (type == Refer.WeaponType.RiderLance)
        {
            // RiderLance uses a separate asset id offset by 1000: a stored 205 becomes 1205.
            id += 1000;
        }
        return id;
    }

    /// <summary> プレイ中の自分の蘇生パラメタ </summary>
    private CharacterRevivalField.Param myCharaRevivalParam;
    /// <summary> キャラクターの属性を変更する属性数 </summary>
    private int m_changeBlockTypeCharacterNum;
    /// <summary> 変更する属性 </summary>
    private Refer.BlockType m_changeBlockType;
    /// <summary> 属性を変更したキャラクターのリスト </summary>
    private List<Character> m_changedBlockTypeCharacters = new List<Character>();

    /// <summary>
    /// 敵の属性を変更する
    /// </summary>
    public void ChangeBlockType(Refer.BlockType blockType)
    {
        // The type is stored on every call, but only the first request (counter 0) recolours the
        // existing enemies and subscribes to OnPopEnemy, so enemies spawned later get the type
        // too. Later calls only raise the counter, and enemies already changed keep their earlier
        // type because SetBlockType skips any enemy whose type is no longer None.
        m_changeBlockType = blockType;
        if (m_changeBlockTypeCharacterNum == 0)
        {
            List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
            for (int i = 0; i < enemies.Count; i++)
            {
                Character enemy = enemies[i];
                SetBlockType(enemy);
            }
            Singleton<StageManager>.I.OnPopEnemy += SetBlockType;
        }
        // Each call must be matched by one OnDeadChangeBlockTypeEnemy call before the change is
        // reverted.
        m_changeBlockTypeCharacterNum++;
    }

    /// <summary>
    /// 属性なしの敵に変更する属性を設定する
    /// </summary>
    public void SetBlockType(Character enemy)
    {
        // Only enemies with no element and no equipped weapon are changed; all others keep their
        // own setup.
        if (enemy.blockType.Type != Refer.BlockType.None) return;
        if (enemy.EquipWeapon != null) return;

        // The new type is created for this enemy, then Setup runs, then its effect is attached;
        // the effect setup comes after the type is in place.
        enemy.blockType = BlockType.Create(m_changeBlockType, enemy);
        enemy.blockType.Setup();
        enemy.SetupBlockTypeEffect();
        // Kept so that OnDeadChangeBlockTypeEnemy can undo the change on exactly these characters.
        m_changedBlockTypeCharacters.Add(enemy);
    }

    /// <summary>
    /// 属性を変更した敵が倒された時の処理
    /// </summary>
    public void OnDeadChangeBlockTypeEnemy()
    {
        // The revert waits for the counter to fall to zero. Example: two ChangeBlockType calls
        // give 2; the first death leaves 1 and returns; the second reaches 0 and reverts every
        // tracked enemy.
        m_changeBlockTypeCharacterNum--;
        if (m_changeBlockTypeCharacterNum > 0) return;

        for (int i = 0; i < m_changedBlockTypeCharacters.Count; i++)
        {
            Character chara = m_changedBlockTypeCharacters[i];
            // Destroyed Unity objects compare equal to null, so enemies already removed from the
            // scene are skipped.
            if (chara == null) continue;
            chara.StopBlockTypeEffect();
            chara.blockType = BlockType.BlockTypeNone;
        }
        // Clears the counter and the tracking list, and unsubscribes from spawns so new enemies
        // keep their own element.
        ResetBlockType();
    }

    /// <summary>
    /// 属性変更状態をリセットする
    /// </summary>
    public void ResetBlockType()
    {
        m_changeBlockTypeCharacterNum = 0;
        m_changeBlockType = Refer.BlockType.None;
        m_changedBlockTypeCharacters.Clear();
        // Removing a handler that is not subscribed is a no-op for C# events, so calling this with
        // no active change is harmless.
        Singleton<StageManager>.I.OnPopEnemy -= SetBlockType;
    }

    /// <summary> クエストプレイ中データ </summary>
    public QuestPlayingDataController QuestPlayingDataCtrl { get; private set; }

    /// <summary> トーナメント状態格納 </summary>
    public TournamentInfo tornamentInfo = new TournamentInfo();

    /// <summary> サブ弾の発射情報 </summary>
    protected List<ShootSubBulletInfo> subBulletInfos = new List<ShootSubBulletInfo>();

    /// <summary>
    /// Result
    /// </summary>
    public Result result = new Result();

    /// <summary> 無敵リクエストのオーナーリスト </summary>
    private List<StageObject> m_allNoDamageRequestOwners = new List<StageObject>();
    /// <summary>プレイヤーに捕捉されたEnemyID配列</summary>
    private List<int> gettingCaughtCount = new List<int>();

    /// <summary>
    /// 全体無敵のリクエストを登録・解除する
    /// </summary>
    public void RequestAllNoDamage(bool isActive, StageObject obj)
    {
        // Each owner is registered at most once, and a deactivate call removes it completely, so
        // repeated activations by one owner need only one release.
        if (isActive && !m_allNoDamageRequestOwners.Contains(obj))
        {
            m_allNoDamageRequestOwners.Add(obj);
        }
        else if (!isActive)
        {
            m_allNoDamageRequestOwners.Remove(obj);
        }
    }

    /// <summary>
    /// 全体無敵が有効かどうか
    /// </summary>
    public bool IsAllNoDamageActive()
    {
        // Invulnerability stays on while any owner remains registered, and turns off only after
        // every owner has released its request.
        return !Util.Empty(m_allNoDamageRequestOwners);
    }

    /// <summary>
    /// 敵に見つかった回数を記録する(同じ敵は1回のみ)
    /// </summary>
    public void CheckGettingCaught(Character chara)
    {
        // Outside a live stage there is no object id to key on, so the sighting is not counted.
        if (!Singleton<StageManager>.IsValid()) return;

        int id = Singleton<StageManager>.I.GetStageObjectId(chara);
        // Keyed by stage object id, so each enemy adds at most one to TotalFoundByEnemyCount per
        // quest, however often it spots the player.
        if (gettingCaughtCount.Contains(id)) return;

        gettingCaughtCount.Add(id);
        result.TotalFoundByEnemyCount++;
    }

    /// <summary>アドベンチャースキルの追加演出用最終発動時刻</summary>
    public float AdventureSkillStartTime;
    /// <summary>各スキルの最終発動時刻リスト</summary>
    public Dictionary<int, float> AdventureSkillStartTimes = new Dictionary<int, float>();

    /// <summary>
    /// スキルの最終発動時刻を取得する
    /// </summary>
    public float GetAdventureSkillStartTime(int skillId)
    {
        // Returns 0 for a skill that has never fired, which reads as fired at game start.
        float time = 0f;
        if (AdventureSkillStartTimes.ContainsKey(skillId))
        {
            time = AdventureSkillStartTimes[skillId];
        }
        return time;
    }

    /// <summary>
    /// スキルの最終発動時刻を記録する
    /// </summary>
    public void SetAdventureSkillStartTime(int skillId)
    {
        // Time.time is the scaled game clock since start-up, so a paused time scale also holds the
        // recorded times back.
        float time = Time.time;
        if (AdventureSkillStartTimes.ContainsKey(skillId))
        {
            AdventureSkillStartTimes[skillId] = time;
        }
        else
        {
            AdventureSkillStartTimes.Add(skillId, time);
        }
    }

    /// <summary>ヘルパーモンスター関連のコントローラ</summary>
    private HelperMonsterController m_HelperMonsterController;

    /// <summary> 共闘の初期配置オフセット </summary>
    List<Vector3> coopPlayerPopOffsets = new List<Vector3>()
    {
        new Vector3(0.5f, 0f, 0f),
        new Vector3(-0.5f, 0f, 0f),
        new Vector3(1.5f, 0f, 0f),
        new Vector3(-1.5f, 0f, 0f),
    };
    List<Vector3> coop2pPlayerPopOffsets = new List<Vector3>()
    {
        new Vector3(0.4f, 0f, 0f),
        new Vector3(-0.4f, 0f, 0f),
    };

    private float currentRequestPing = 0;
    private readonly float requestSpan = 60.0f;

    /// <summary> 自動回復パッシブ判定のインターバル用 </summary>
    private float m_autoSupportValidateCheckTimer;

    /// <summary>自動回復パッシブ判定のインターバル(秒)</summary>
    private const float AUTO_SUPPORT_CHECK_INTERVAL = 0.1f;

    /// <summary> HPゲージ </summary>
    protected GameObject m_hpGaugeObject = null;

    // クルセイド
    public List<string> crusadeUserCardIds = new List<string>();
    public List<int> crusadeCardHps = new List<int>();
    public List<int> crusadeCardSps = new List<int>();

    /// <summary> クエスト開始演出クエストリングExternal参照フラグ </summary>
    static bool[] logoExternalRes = { false, false, false, false, false, false, true, true, true };

    /// <summary>
    /// Index-aligned with logoExternalRes: both hold nine entries, and the three names with a
    /// folder prefix are the ones flagged true there.
    /// </summary>
    static public string[] logoNames = {
        "logo_start",
        "logo_missioncomplete",
        "logo_missionfaild",
        "logo_boss",
        "logo_victory",
        "logo_finish",
        "Racing/logo_goal",
        "Dungeon/logo_dungeon_next",
        "Quest/Tournament/logo_tower_strat",
    };

    /// <summary>クエストロゴID</summary>
    private QuestLogoID questLogoId;

    private Dictionary<int, String> questLogoDictionary = new Dictionary<int, String>();

    /// <summary> ロゴ </summary>
    private Logo logo = null;
    /// <summary> ロゴオブジェクト </summary>
    private GameObject logoObject = null;
    /// <summary> ロゴアニメーション </summary>
    private Animation logoObjectAnimation = null;


    /// <summary>
    /// プレイヤーのステージ情報
    /// </summary>
    public List<Data> playerDatas = new List<Data>();

    public Dictionary<int, Stage> stages = new Dictionary<int, Stage>();

    /// <summary>
    /// 共有データ
    /// </summary>
    public Dictionary<int, Data> shareDatas = new Dictionary<int, Data>();

    /// <summary>
    /// テレポブーツ等；クエスト跨ぎ制限時間の残り秒数を予約(bom.csv要参照)
    /// </summary>
    private Queue<float> carryoverStageLimitTime;

    /// <summary>
    /// 属性変更状態に変更したキャラの数
    /// </summary>
    public int ChangedBlockTypeCharacterNum { get { return m_changeBlockTypeCharacterNum; } }

    public HelperMonsterController GetHelperMonsterController()
    {
        return m_HelperMonsterController;
    }

    /// <summary>
    /// True once a helper monster controller has been assigned; GetHelperMonsterController returns
    /// null otherwise.
    /// </summary>
    public bool IsHelperMonsterValid
    {
        get
        {
            return (m_HelperMonsterController != null);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // `generate` is read only when GlobalDataManager exists. currentStageId falls back to 0
        // when the quest lists no stages, so the -1 initial value survives only without
        // GlobalDataManager.
        if (Singleton<GlobalDataManager>.IsValid())
        {
            generate = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
            currentStageId = (0 < generate.stageDatas.Count) ? generate.stageDatas[0].stageId : 0;
        }

        // Through the property setter, this also turns character change on.
        IsValidOperation = true;

        // The change gauge starts full, with current and max both at 100.
        int chMax = 100;
        CharacterChangePower = chMax;
        CharacterChangeMaxPower = chMax;
        ChainCount = -1;

        isUpdate = false;

        playingTimer = 0.0f;
        lastForceUnloadTime = 0.0f;

        // In co-op the unit count is the number of valid clients and scenario mode is always off.
        // Solo counts the deck's hand units plus one: four hand units give 5.
        if (Singleton<CoopManager>.I.IsCoop)
        {
            UnitNum = Singleton<CoopManager>.I.GetValidClientCount();
            IsScenario = false;
        }
        else
        {
            UnitNum = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count + 1);
            // Any non-zero scenarioFlag counts as scenario mode.
            IsScenario = (generate.scenarioFlag != 0);
        }

        //TimeAttack
        if (IsTimeAttack)
        {
            QuestGameRestTime = generate.timeAttackVal;
        }

        //経過時間初期化
        timeCounter = 0.0f;

        // This block runs after the time-attack one, so a tower quest with timeAttackFlag set ends
        // up using questGameVal as its rest time. A value of 0 or less means the tower has no time
        // limit.
        if (IsTowerAttack || IsTowerTimeAttack)
        {
            QuestGameRestTime = generate.questGameVal;
            if (QuestGameRestTime > 0f) { HasTowerAttackTimeLimit = true; }
            else { HasTowerAttackTimeLimit = false; }
            TowerAttackFloorLevelTotal = generate.totalFloor;
        }
        // Tournament quests also take their floor total from totalFloor, even when they are not
        // tower quests.
        if (IsTournament)
        {
            TowerAttackFloorLevelTotal = generate.totalFloor;
        }

        if (IsRacing)
        {
            QuestGameRestTime = generate.questGameVal;
            // A positive questGameVal gives racing a time limit. Laps count from 1 up to
            // questGameVal2, and the race holds until the start signal.
            HasRacingTimeLimit = (QuestGameRestTime > 0f) ? true : false;
            RacingLap = 1;
            RacingLapTotal = generate.questGameVal2;
            RacingStartSignalWait = true;
        }

        // Damage-attack quests reuse timeAttackVal as their remaining time. Because this comes
        // last, it overrides any value set above.
        if (IsDamageAttack)
        {
            QuestGameRestTime = generate.timeAttackVal;
        }

        // 全body_lightmapを0に
        LightmapSettings.lightmaps = new LightmapData[0];

        // A fresh leader skill holder and party skill map for each quest, so no reservations carry
        // over.
        InGameLeaderSkill = new InGameLeaderSkill();
        InGamePartySkills = new Dictionary<int, InGameLeaderSkill>();
        LastPlayingPlayer = null;
        IsEnableContinue = true;

        // ここで予めcsvをcacheしておかないと協力戦でのステージ読み込みが同時刻になり、
        // 読み込みが終了したと判定されてしまう為、先に全部loadしておく
        // 登場予定のMob,BossのIDが全部入っているI_DATA_HEADER_ListIDを作成しておく
        PreCacheObjects();

        //Pause
        IsDuringPause = false;

        if (IsCrusade)
        {
            // The crusade floor and event id are copied into the result at start, ready for the
            // result step.
            result.crusadeFloor = generate.crusade.floor;
            result.crusadeEventId = (XorInt)generate.crusade.eventId;
        }

        m_autoSupportValidateCheckTimer = AUTO_SUPPORT_CHECK_INTERVAL;
    }

    /// <summary>モンスとラーボスの残り時間確定</summary>
    public void DecisionMonthlyBossRestTime()
    {
        // Remaining seconds are stored as whole milliseconds, rounded up: 12.3456 s gives 12346.
        if (IsMonthlyBoss)
        {
            result.QuestGameType = (XorInt)((int)Refer.QuestGameType.MonthlyBoss);
            result.RestTime = (XorInt)Mathf.CeilToInt(QuestGameRestTime * 1000.0f);
        }
    }

    /// <summary>タイムアタックレストタイム確定</summary>
    public void DecisionTimeAttackRestTime()
    {
        if (IsTimeAttack)
        {
            result.QuestGameType = (XorInt)((int)Refer.QuestGameType.TimeAttack);
            result.RestTime = (XorInt)Mathf.CeilToInt(QuestGameRestTime * 1000.0f);
        }
    }

    // タワークリア階層確定
    public void DecisionTowerAttack()
    {
        // Types 3 and 6 cannot both hold, so at most one of these two blocks writes the result.
        if (IsTowerAttack)
        {
            result.QuestGameType = (XorInt)((int)Refer.QuestGameType.Tower);
            result.RestTime = (XorInt)Mathf.CeilToInt(QuestGameRestTime * 1000.0f);
            result.ClearFloorNum = (XorInt)TowerAttackFloorLevelCleared;
        }
        if (IsTowerTimeAttack)
        {
            result.QuestGameType = (XorInt)((int)Refer.QuestGameType.TowerTimeAttack);
            result.RestTime = (XorInt)Mathf.CeilToInt(QuestGameRestTime * 1000.0f);
            result.ClearFloorNum = (XorInt)TowerAttackFloorLevelCleared;
        }

        // 武器強化の階層確定はクエストタイプに関わらないため、フラグの外側で行います。
        if (JudgeQuestGameType(Refer.QuestGameType.WeaponEnhance))
        {
            // Only the floor count is written here; the quest type and rest time stay as they
            // were.
            result.ClearFloorNum = (XorInt)TowerAttackFloorLevelCleared;
        }
    }

    //レーシング結果確定
    public void DecisionRacing()
    {
        if (IsRacing)
        {
            result.QuestGameType = (XorInt)((int)Refer.QuestGameType.Racing);
            result.RestTime = (XorInt)Mathf.CeilToInt(QuestGameRestTime * 1000.0f);
        }
    }

    //走行クエストのラップ発動 スタートゴール線を通過したことがあるか
    public bool IsEnableRacingLapCheck;
    /// <summary>
    /// A lap is counted once per arming. Example: after RacingLapCheckON, crossing the line makes
    /// RacingLap 2 and disarms the check; crossing again adds nothing until RacingLapCheckON is
    /// called again.
    /// </summary>
    public void RacingLapCheck()
    {
        if (IsRacing && IsEnableRacingLapCheck)
        {
            IsEnableRacingLapCheck = false;
            RacingLap++;
        }
    }

    //周回を数えるチェックをON
    public void RacingLapCheckON()
    {
        if (IsRacing)
        {
            IsEnableRacingLapCheck = true;
        }
    }

    /// <summary>レーシングスタート</summary>
    public bool RacingStartSignalWait = true;

    /// <summary>
    /// Unity calls this when the app is suspended or resumed. Only suspension opens the pause
    /// dialog, but the stage's FPS log is told about both.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            AutoPause();
        }

        InGameManager.Stage stage = GetCurrentStageData();
        if (stage != null)
        {
            stage.fpsLog.OnPause(pauseStatus);
        }
    }

    /// <summary>
    /// Losing focus, for example to a system overlay, pauses the game just like suspension.
    /// </summary>
    private void OnApplicationFocus(bool isFocus)
    {
        if (!isFocus)
        {
            AutoPause();
        }
    }

    private void AutoPause()
    {
        // Each guard skips the dialog when pausing makes no sense: time already stopped, no stage,
        // a stage not in the playing state, the UI hidden behind another dialog, the pause dialog
        // already open, or the dream tutorial quest.
        if (Singleton<TimeManager>.I.TimeScale <= 0.0f) return;
        if (!Singleton<StageManager>.IsValid()) return;
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) return;
        if (!InGameUI.gameObject.activeInHierarchy) return; //ダイアログ表示中
        if (InGameUI.IsOpenPauseDialog) return;

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream()) return;  // 夢クエスト内で起きるイベントの処理をスキップ

        InGameUI.OpenPauseDialog();
    }

    public void LoadResultAssets(Action onComplete, bool preload)
    {
        // The coroutine runs on this manager, so it stops if the manager is destroyed before it
        // finishes.
        this.StartCoroutine(_LoadResultAssets(onComplete, preload));
    }

    IEnumerator _LoadResultAssets(Action onComplete, bool preload)
    {
        // Validity is checked again before the racing branch, after the tower load has yielded, so
        // the second load is skipped if the manager has gone invalid meanwhile.
        if (Singleton<InGameManager>.IsValid())
        {
            if (IsTowerAttack)
            {
                var paths = UI_ResultTowerAttack.GetPreLoadPaths();
                yield return this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, !preload, preload));
            }
        }

        if (Singleton<InGameManager>.IsValid())
        {
            if (IsRacing)
            {
                var paths = UI_ResultRacing.GetPreLoadPaths();
                yield return this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, !preload, preload));
            }
        }
        // Reached even when neither mode applies, so the caller gets its callback whether or not
        // anything was loaded.
        onComplete.SafeInvoke();
    }

    /// <summary>
    /// アクションスキルで使用するキャメラモーションを取得するためにPathのリストを取得する.
    /// </summary>
    /// <returns>キャメラスクリプトで参照するもののPath.</returns>
    private List<string> GetActionSkillCameraAnimation(QuestGenerateModel.Param quest)
    {
        // The starting capacity of 4 is only a size hint, and the list grows as paths are added.
        var paths = new List<string>(4);    // 決め打ち

        int num = quest.actionSkills.Count;
        for (int i = 0; i < num; i++)
        {
            QuestGenerateModel.ActionSkill actionSkill = quest.actionSkills[i];
            // Three sources are collected for each skill, in order: a forced camera motion, manual
            // skill camera keys, and per-tap camera keys. Paths are not de-duplicated, so skills
            // that share a camera add it twice.
            if (actionSkill.IsForceCameraMotion)
            {
                paths.Add(AssetModel.SkillCamera.GetAssetPath(actionSkill.cameraMotionName));
            }

            // skillId must exist in ActionSkillTable.Datas for every action skill in the quest, or
            // this lookup fails.
            if (ActionSkillTable.Datas[actionSkill.skillId].HasManualSkillCameraKey == true)
            {
                paths.AddRange(AssetModel.SkillCamera.GetAssetPaths(ActionSkillTable.Datas[actionSkill.skillId].ManualSkillCameraKeys));
            }

            if (ActionSkillTable.Datas[actionSkill.skillId].HasManualTapSkillCameraKey == true)
            {
                foreach (var item in ActionSkillTable.Datas[actionSkill.skillId].ManualTapSkillCameraKeys)
                {
                    paths.AddRange(AssetModel.SkillCamera.GetAssetPaths(item.Value));
                }
            }
        }
        // MonsterをMonsterアクションスキルでスポーンさせるアクションスキルで使用
        var monsterPathList = Monster.GetCameraNameList(quest);
        // Camera names used by monster-spawning skills are appended after every action skill's
        // paths.
        if (monsterPathList.Count > 0)
        {
            paths.AddRange(AssetModel.SkillCamera.GetAssetPaths(monsterPathList));
        }
        return paths;
    }

    /// <summary>
    /// 配置されるプレイヤーのUnitModel.Paramのリストを取得する.
    /// </summary>
    /// <returns></returns>
    public System.Collections.Generic.List<UnitModel.Param> GetPlayerUnits()
    {
        var ret = new System.Collections.Generic.List<UnitModel.Param>();
        // Four-player co-op takes a single UnitParam from each client, while two-player co-op
        // takes every UnitParam each client holds. Null client slots are skipped in both cases.
        if (Singleton<CoopManager>.I.IsCoop4)
        {
            foreach (var info in Singleton<CoopManager>.I.ClientList)
            {
                if (info == null) { continue; }
                ret.Add(info.UnitParam);
            }
        }
        else if (Singleton<CoopManager>.I.IsCoop2p)
        {
            foreach (var info in Singleton<CoopManager>.I.ClientList)
            {
                if (info == null) { continue; }
                ret.AddRange(info.UnitParams);
            }
        }
        else
        {
            // Solo play lists the deck's hand units first. In all-NPC mode, every helper follows;
            // otherwise only the single helper is added, and only when one is set.
            ret.AddRange(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits);
            if (IsAllNpcMode())
            {
                foreach (var n in Singleton<GlobalDataManager>.I.m_HelperInfos)
                {
                    ret.Add(n.Unit);
                }
            }
            else
            {
                if (Singleton<GlobalDataManager>.I.m_Helper != null)
                {
                    ret.Add(Singleton<GlobalDataManager>.I.m_Helper);
                }
            }
        }

        return ret;
    }
}
