/*
 * Holds one quest's server-supplied data in QuestModel.Param and derives its display and progress
 * state from raw integer flags and strings. Most properties cast or compare those fields on each
 * read: status codes become enums, nonzero flags become booleans, and talk-event names plus read
 * flags decide whether a quest is complete or still has something new. ExistsNewQuestOrTalk scans
 * the quests of one location with IsNewQuestOrTalk, and checks a new quest's appear prerequisite
 * in the same list. Image paths, colours and offsets are built from stored names, and the three
 * flat sub-mission field groups are repacked into SubMission objects on every read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class QuestModel : BaseModel
{
    public Param result = new Param();

    /// <summary>
    /// Returns true as soon as one quest at locationId reports IsNewQuestOrTalk, and false if none
    /// does or none match. Locked-event quests (eventCode -1) are dropped unless
    /// containsLockedQuest is set. allQuests is enumerated again for each new, unopened quest, so
    /// the cost grows with list size times the number of such quests.
    /// </summary>
    public static bool ExistsNewQuestOrTalk(IEnumerable<Param> allQuests, int locationId, bool containsLockedQuest, IEnumerable<int> openedQuestIds)
    {
        var questParams = allQuests.Where(q => q.locationId == locationId && (containsLockedQuest || q.IsLockedEvent() == false));
        foreach (var quest in questParams)
        {
            // Only a quest with status New that is not in openedQuestIds has its prerequisite
            // checked. An opened New quest goes straight to IsNewQuestOrTalk, which returns true
            // for it unless it is disabled.
            if (quest.IsNew && openedQuestIds.Contains(quest.questId) == false)
            {
                // FirstOrDefault yields null when no quest has the appear id, and in that case the
                // quest is not skipped. Only a prerequisite that exists but is not IsComplete
                // hides it.
                var appearFalg = allQuests.FirstOrDefault(q => q.questId == quest.appear);
                if (appearFalg != null && !appearFalg.IsComplete)
                {
                    continue;
                }
            }

            // Reached for non-new quests, for opened new quests, and for new quests whose
            // prerequisite is complete or absent.
            if (quest.IsNewQuestOrTalk())
            {
                return true;
            }
        }

        return false;
    }

    [Serializable]
    public partial class Param
    {
        //任意イベント
        public enum EventCode
        {
            LOCKED          = -1,  // 任意クエ 対象外（非表示）
            NORMAL          = 0,      // 通常クエ   （ふつうの任意クエ）
            FOUR_STAR       = 1,      // ★4プロジェ
            RESERVED        = 2,       // 予備
            SPECIAL_DECK_BATTLE = 3,     // 特殊編成
            /// <summary>
            /// MAX follows SPECIAL_DECK_BATTLE, so it equals 4.
            /// </summary>
            MAX
        }

        public enum ChallengeType
        {
            None = 0,
            BuildingLevel = 1,      // 施設レベル
            AreaClear = 2,          // 指定エリアのクリア
            TownMission = 3,        // 街でのミッション進行度
        }

        public enum CoopType
        {
            NONE = 0,
            ENABLE = 1,         // 可
            DISABLE = 2,        // 不可
        }

        /// <summary>
        /// Read through EventBoardQuestType, which casts eventBoardType without a range check, so
        /// codes outside -1..2 come back as unnamed enum values.
        /// </summary>
        public enum EventBoardType
        {
            ILLEGAL = -1,
            NORMAL = 0,
            GATE = 1,
            SPECIAL = 2,
        }

        public enum SmType
        {
            NORMAL = 0,
            RANDOM = 1,
        }

        /// <summary>
        /// The values are ordered by progress. SubMission.IsCleared compares with &gt;=
        /// ClearedHalfway, so the two cleared states must stay the highest.
        /// </summary>
        public enum Status
        {
            Lock = 0,
            New = 1,
            Normal = 2,
            ClearedHalfway = 3,
            ClearedComplete = 4,
        }

        public enum TrialNpcIconType
        {
            NORMAL = 0,
            WEAPON_TYPE = 1,
        }

        public int questId;             // クエストID
        public int locationId;          // 親クエストになる場所のID
        public int appear;              // 出現条件になるクエストのID
        public int requiredStamina;     // 必要スタミナ
        public int hard;                // 難易度
        public int campaignType;        // キャンペーンタイプ
        public string campaignDesc;     // キャンペーンテキスト
        public string name = string.Empty;              // 名前
        public string clearRequirement = string.Empty;	// クリア条件
        public string bgImg = string.Empty;             // 背景画像

        public int subMissionType;      // サブミッションタイプ(0：サブミッション通常 1：ランダムサブミッション)
        // サブミッション１
        public int sm1Id;               // サブミッションＩＤ
        /// <summary>
        /// Holds a Status code for this slot. SubMissions copies it into SubMission.status, where 3
        /// and 4 count as cleared.
        /// </summary>
        public int sm1Status;       // サブミッションステータス
        public string sm1Name = string.Empty;           // 名前
        public int sm1RType;            // 報酬アイテム種類
        public int sm1RId;              // 報酬アイテムＩＤ
        public int sm1RNum;             // 報酬アイテムの数
        // サブミッション２
        public int sm2Id;               // サブミッションＩＤ
        public int sm2Status;       // サブミッションステータス
        public string sm2Name = string.Empty;           // 名前
        public int sm2RType;            // 報酬アイテム種類
        public int sm2RId;              // 報酬アイテムＩＤ
        public int sm2RNum;             // 報酬アイテムの数
        // サブミッション３
        public int sm3Id;               // サブミッションＩＤ
        public int sm3Status;       // サブミッションステータス
        public string sm3Name = string.Empty;           // 名前
        public int sm3RType;            // 報酬アイテム種類
        public int sm3RId;              // 報酬アイテムＩＤ
        public int sm3RNum;             // 報酬アイテムの数

        public int beforeRead;          // 探索前会話を読んだか	1:既読 0:未読
        public int afterRead;           // 探索後会話を読んだか	1:既読 0:未読
        public int areaEndFlag;         // エリアの最終クエストか
        /// <summary>
        /// Raw Status code. QuestStatus casts it, and IsNew, IsCleared and therefore IsComplete and
        /// IsNewQuestOrTalk all read it through that cast.
        /// </summary>
        public int questStatus;			// クリア状態
        public string beforeTalkEventNameTitle = string.Empty;    // エリア探索前の会話シナリオのタイトル
        public string beforeTalkEventName = string.Empty;         // シナリオ名
        public string afterTalkEventNameTitle = string.Empty;     // エリア探索後の会話シナリオのタイトル
        public string afterTalkEventName = string.Empty;          // シナリオ名
        public string talkEventName = string.Empty;               // サブイベントのシナリオ名
        public string areaTalkEventName = string.Empty;           // エリアイベントのシナリオ名

        private static readonly string FULL_SCREEN_KEYWORD = "_fullsc";
        /// <summary>
        /// Case-sensitive substring match anywhere in the name, e.g. intro_fullsc_01 matches.
        /// eventName must not be null, because Contains is called on it.
        /// </summary>
        public static bool IsFullScreenTalkEvent(string eventName)
        {
            return eventName.Contains(FULL_SCREEN_KEYWORD);
        }

        public bool AreaEndFlag
        {
            get
            {
                // Any nonzero areaEndFlag counts as true, not only 1.
                return areaEndFlag == 0 ? false : true;
            }
        }                       // エリアの最終クエストか

        /// <summary>
        /// -1 means none. HasHard and HasNightmare treat only positive ids as present, so 0 also
        /// reads as absent.
        /// </summary>
        public int hardLocationId = -1;
        public int nightmareLocationId = -1;

        /// <summary>
        /// Not initialised, so null until data fills it, unlike the lists initialised further down.
        /// </summary>
        public List<BaseModel.TipsGroup> tips;                  // 開幕時の発言
        public List<PresentModel.Param> firstRewards;         // 初回クリア報酬

        public Status QuestStatus
        {
            get
            {
                return (Status)questStatus;
            }
        }
        public List<HelperInfo> npc = new List<HelperInfo>();           // ヘルパー

        /// <summary>
        /// Returns the same list instance as npc, so changes made through it change this quest's
        /// helpers.
        /// </summary>
        public List<HelperInfo> Npc
        {
            get
            {
                return this.npc;
            }
        }

        /// <summary>
        /// Clears isDisable on the first helper whose userInfo.id matches, then stops. Later
        /// entries with the same id keep their state, and an id with no match changes nothing.
        /// </summary>
        public void UnlockNpc(int npcUserId)
        {
            foreach (HelperInfo help in Npc)
            {
                if (help.userInfo.id == npcUserId)
                {
                    help.userInfo.isDisable = false;
                    break;
                }
            }
        }

        public List<int> mapIds = new List<int>();      // 対応するMAPIDのリスト

        public string recommend = string.Empty;                        // 推奨コメント
        public string stampImg = string.Empty;                         // スタンプ画像
        public string stampOffset = string.Empty;                      // スタンプ位置

        public List<QuestStamp> questStampList = new List<QuestStamp>();

        /// <summary>
        /// Alias for name: reading and writing go to the same field.
        /// </summary>
        public string title
        {
            get { return name; }
            set { name = value; }
        }

        public string GetImageAssetPath()
        {
            return LocationModel.Param.GetLocationImageAssetPath(this.bgImg);
        }

        /// <summary>
        /// Example: itemImage abc gives TexturesDL/Quest/stamp/abc.png. The name is inserted as
        /// given, with no extension check.
        /// </summary>
        public static string GetStampImagePath(string itemImage)
        {
            return string.Format("TexturesDL/Quest/stamp/{0}.png", itemImage);
        }

        /// <summary>
        /// Same pattern as the stamp path, under the Lock folder; GetLogoImagePath uses the Logo
        /// folder.
        /// </summary>
        public static string GetLockImagePath(string img)
        {
            return string.Format("TexturesDL/Quest/Lock/{0}.png", img);
        }

        public static string GetLogoImagePath(string logoImage)
        {
            return string.Format("TexturesDL/Quest/Logo/{0}.png", logoImage);
        }

        public string bannerImg = string.Empty;                        // バナー画像
        public string lockIconName = string.Empty;                     // ロック状態アイコン名
        public string desc = string.Empty;                             // 説明文

        public List<int> limitCharaIDs = new List<int>();                 // 受注に必要なキャラID
        public string dispRestCount = string.Empty;                    // 残り回数表示文

        public string supportText = string.Empty;                      // 下部に表示するテキスト
        public bool useEncodingSupportText = true;                     // supportTextを規定文字列に変換するかどうか

        public string situationText = string.Empty;

        public int bestTime = -1;            //ベストタイム
        public int bestRank = -2;            //ベストランク
        public int enabledSummon = 1;       // 0以外ならばスキルが使用できる

        public string afterTalkEventImage;          // エリア探索後、キャラクターの会話で使用する画像ファイルパス
        public string beforeTalkEventImage;         // エリア探索前、キャラクターの会話で使用する画像ファイルパス
        public string afterTalkEventImageOffset = string.Empty;     // afterTalkEventImageの場所オフセットを指定
        public string beforeTalkEventImageOffset = string.Empty;    // beforeTalkEventImageの場所オフセットを指定
        public List<MonsterBook.MonsterInfo> viewMonsterData = new List<MonsterBook.MonsterInfo>();         //確認用のモンスターデータ

        public int eventCode;           // ★4プロジェクト対象フラグ(0:通常の任意クエスト 1:★4プロジェクト用クエスト -1：対象外)
        public int ballotCnt;           // 得票数
        public bool disable = false;
        public string colorLabelName = string.Empty;
        public string colorLabelTitleDifficulty = string.Empty;
        public string colorLabelTitleQuestCode = string.Empty;
        public string colorLabelMainMissions = string.Empty;
        public string colorLabelSubMissions = string.Empty;
        public string helperListTitleColor = string.Empty;        // ヘルパー一覧タイトル表示色
        public string npcListTitle;

        public int helperFlag;          // ヘルパー枠を表示すかどうか
        public int needEventMoney;      // 消費するイベントポイントの値
        public int needEventMoneyStatus; // チャレンジポイント消費の有効状態
        public int npcAllFlag;          // 複数ヘルパーを要求するクエストかどうかのフラグ  0:ヘルパー1人のみ  1:ヘルパー全員

        public int allPlayable;
        public int allPlayableAI;         // 2:支配クエ

        public int questGameType;

        public int multiFlag;           // 協力プレイ有効か否か
        public int teamBp;              // 総合BR基準値

        public int useActionPoint;      // 行動力消費数
        public int nothingFlag;         // サブパートナーシップを使用できるか否か
        public int hideQuestLabel;      // ランクマッチ用ステージランキング画面上でクエスト名称を非表示にするかどうか 1:非表示にする

        public int eventBoardType;     // 0:通常 1:ゲート 2:特殊イベントクエスト
        public int questChallengeType;
        public string questChallengeId;
        public string expiredAt;        // 期限

        public int relayFlag;           // リレークエストフラグ 0:非対象 1:対象
        public int rankingFlag;         // リレーランキングフラグ 0:非対象 1:対象

        public string subScore;

        public string monsterIconImg;                   // モンスターのアイコン画像

        public string solutionUrl;                      // 攻略URL情報

        public int questTrialNpcIconType; // 0:通常 1:武器種特効
        public string questTrialNpcSelectComment = string.Empty;
        public string questTrialNpcSelectErrorMessage = string.Empty;

        /// <summary>
        /// Unchecked cast, so codes other than 0 and 1 give unnamed enum values.
        /// </summary>
        public TrialNpcIconType QuestTrialNpcIconType { get { return (TrialNpcIconType)questTrialNpcIconType; } }

        public string imgAtlasPath;
        public string imgSpriteBG;          // 背景
        public string imgRequirementBG;     // クリア条件、サブミッションの背景
        public string imgDescriptionBG;     // クエスト説明の背景
        public string imgTitleLine;         // サブミッションタイトル
        public string imgSubMissionDescription;  // サブミッション説明
        public string imgSubMissionOn;      // サブミッション報酬取得可能時
        public string imgSubMissionOff;     // サブミッション報酬取得済み
        public string helperListTitleBG;        // ヘルパー一覧タイトル表示背景

        public QuestRestrict restrict;

        public string[] hcTexts;

        public string[] questDescriptionList = null;

        public List<MonsterInfo> monsterData = new List<MonsterInfo>();             // クエスト出現モンスターの属性情報

        public Refer.QuestGameType GetQuestGameType
        {
            get
            {
                return (Refer.QuestGameType)questGameType;
            }
        }

        /// <summary>
        /// Only positive multiFlag values show co-op; zero and negatives do not.
        /// </summary>
        public bool IsShowCoop
        {
            get
            {
                return 0 < this.multiFlag;
            }
        }

        public class QuestStamp {
            public string stampImg;
            public string stampOffset;
        }
        /// <summary>
        /// Object form of one sm1/sm2/sm3 field group. SubMissions builds fresh instances on each
        /// read, so changes to one never write back to the quest's fields.
        /// </summary>
        public class SubMission
        {
            public int id;
            public int status;
            public string name = string.Empty;
            public int rewardType;
            public int rewardId;
            public int rewardNum;

            public SubMission()
            {
            }

            public SubMission(int id, int status, string name, int rewardType, int rewardId, int rewardNum)
            {
                this.id = id;
                this.status = status;
                this.name = name;
                this.rewardType = rewardType;
                this.rewardId = rewardId;
                this.rewardNum = rewardNum;
            }

            public Status MissionStatus
            {
                get
                {
                    return (Status)status;
                }
            }

            /// <summary>
            /// Example: status 3 or 4 gives true, status 2 (Normal) gives false; the check is &gt;=
            /// ClearedHalfway.
            /// </summary>
            public bool IsCleared
            {
                get
                {
                    return (int)MissionStatus >= (int)Status.ClearedHalfway;
                }
            }
        }

        /// <summary>
        /// Per-monster resistance and immunity values for a quest's enemies. The block values are
        /// raw ints, and WeaponBlock and ElementBlock wrap them in block objects when first asked
        /// for.
        /// </summary>
        public class MonsterInfo
        {
            public int id;
            public string name;
            public int elementType;
            //属性耐性
            public int fireBlock;
            public int waterBlock;
            public int thunderBlock;
            public int bb;              // 暗属性耐性
            public int wb;              // 光属性耐性
            //武器属性耐性
            public int slashBlock;      // 斬撃属性
            public int beatBlock;       // 殴打属性
            public int stabBlock;       // 突刺属性
            public int magicBlock;      // 魔法属性

            //属性吸収耐性
            public int fireAbsorpt;
            public int waterAbsorpt;
            public int thunderAbsorpt;
            public int blackAbsorpt;
            public int whiteAbsorpt;

            //状態異常無効
            public int flame;       // 炎上
            public int slow;        // 鈍足
            public int shock;       // 麻痺
            public int dontmove;    // 行動不能
            public int poison;      // 猛毒
            public int dark;        // 暗闇
            public int freeze;      // 氷結
            public int sleep;       // 睡眠
            public int infect;      // 侵食
            public int stickiness;  // 粘着
            public int superiorsleep; // 超熟睡
            public int superiorflame; // 爆炎
            public int dominant;    // 無双の支配
            public int faint;       // 魅了
            public int superiorfaint; // 超魅了
            //弱体化防止スキル
            public int atkDown;     // 攻撃力減少
            public int defDown;     // 防御力減少
            public int elementDown; // 属性減少
            public int statusDown;  // ステータス減少
            public int paramDown;
            public int weakDown;    // 攻撃力防御力減少

            public List<int> lineage = new List<int>(); // 所属系列の配列.
            public List<int> tribe = new List<int>(); // 所属部族の配列.

            public int partsType;
            public bool isSecret;

            /// <summary>
            /// Built on first access to WeaponBlock and reused afterwards. Later changes to
            /// slashBlock and the other weapon fields do not reach an already built object;
            /// elementBlock behaves the same way.
            /// </summary>
            WeaponAttributeBlock weaponBlock;
            AttributeBlock elementBlock;

            public WeaponAttributeBlock WeaponBlock
            {
                get
                {
                    if (weaponBlock == null)
                    {
                        weaponBlock = new WeaponAttributeBlock();
                        weaponBlock.SlashBlock = slashBlock;
                        weaponBlock.BeatBlock = beatBlock;
                        weaponBlock.StabBlock = stabBlock;
                        weaponBlock.MagicBlock = magicBlock;
                    }
                    return weaponBlock;
                }
            }

            public AttributeBlock ElementBlock
            {
                get
                {
                    if (elementBlock == null)
                    {
                        elementBlock = new AttributeBlock();
                        elementBlock.FireBlock = fireBlock;
                        elementBlock.WaterBlock = waterBlock;
                        elementBlock.ThunderBlock = thunderBlock;
                        // bb and wb feed the dark and light blocks.
                        elementBlock.DarkBlock = bb;
                        elementBlock.LightBlock = wb;
                    }
                    return elementBlock;
                }
            } 

            /// <summary>
            /// 効果が有効な状態異常一覧を返します
            /// </summary>
            public List<int> EnableAbnormalState
            {
                // Builds a new list on every read and appends a fixed ailment id for each checked
                // field greater than zero, in the order of the checks. Example: flame 1 and freeze
                // 1 give [1, 6, 10], and all fields at zero give an empty list.
                get
                {
                    List<int> ailmentIDs = new List<int>();
                    if (this.flame > 0) ailmentIDs.Add(1);   // 炎上
                    if (this.slow > 0) ailmentIDs.Add(2);    // 鈍足
                    if (this.shock > 0) ailmentIDs.Add(3);   // 麻痺
                    if (this.dontmove > 0) ailmentIDs.Add(23);                // 行動不能
                    if (this.poison > 0) ailmentIDs.Add(4);  // 猛毒
                    if (this.dark > 0) ailmentIDs.Add(5);    // 暗闇
                    // Freeze adds two ids, so the list can be longer than the number of set
                    // fields.
                    if (this.freeze > 0)                     // 氷結
                    {
                        ailmentIDs.Add(6);
                        ailmentIDs.Add(10);
                    }
                    if (this.sleep > 0) ailmentIDs.Add(8);   // 睡眠
                    if (this.superiorsleep > 0) ailmentIDs.Add(21);            // 超熟睡
                    if (this.superiorflame > 0) ailmentIDs.Add(22);            // 爆炎
                    if (this.stickiness > 0) ailmentIDs.Add(15);               // 粘着
                    if (this.dominant > 0) ailmentIDs.Add(25);                // 支配
                    if (this.superiorfaint > 0) ailmentIDs.Add(26);            // 超魅了
                    if (this.atkDown > 0) ailmentIDs.Add(1000);              // 攻撃弱体
                    if (this.defDown > 0) ailmentIDs.Add(1001);              // 防御弱体
                    if (this.elementDown > 0) ailmentIDs.Add(1002);        // 属性弱体
                    if (this.statusDown > 0) ailmentIDs.Add(1004);         // 全ステータス弱体
                    if (this.weakDown > 0) ailmentIDs.Add(1007);         // 攻撃力・防御力弱体
                    return ailmentIDs;
                }
            }
        }

        /// <summary>
        /// 探索計画が準備済みの場合のみtrueを返します
        /// </summary>
        public bool IsReady
        {
            // True when there is no before-talk event or it has been read. A quest with a
            // before-talk name and beforeRead 0 is not ready.
            get { return String.IsNullOrEmpty(this.beforeTalkEventName) == true || this.beforeRead != 0; }
        }

        /// <summary>
        /// 完了しているかどうか
        /// </summary>
        public bool IsComplete
        {
            // Clearing is required in every branch, and each talk event that has a name must also
            // be read. Any nonzero read flag counts as read. Example: before name set, after name
            // empty, beforeRead 1 and status ClearedHalfway give true; the same with beforeRead 0
            // gives false.
            get
            {
                if (String.IsNullOrEmpty(this.afterTalkEventName) == true && String.IsNullOrEmpty(this.beforeTalkEventName) == true)
                {
                    // 会話イベントが無いならクリアで完了扱い
                    return this.IsCleared;
                }
                if (String.IsNullOrEmpty(this.beforeTalkEventName) == true)
                {
                    // 探索前会話は無い
                    return this.afterRead != 0 && this.IsCleared;
                }
                else if (String.IsNullOrEmpty(this.afterTalkEventName) == true)
                {
                    // 探索後会話は無い
                    return this.beforeRead != 0 && this.IsCleared;
                }
                else
                {
                    // 探索前と探索後の両方が必須
					return (this.beforeRead != 0 && this.afterRead != 0 && this.IsCleared);
                }
            }
        }

        public bool IsCompleteAndSubMissionComplete
        {
            get
            {
                // For random sub-mission quests the sub-mission part is always true, so this
                // reduces to IsComplete.
                return this.IsComplete && this.IsSubMissionComplete;
            }
        }

        /// <summary>
        /// サブミッション
        /// </summary>
        public List<SubMission> SubMissions
        {
            // Always three entries in sm1, sm2, sm3 order, even for slots with id 0 and no reward.
            // New objects are built on every read.
            get
            {
                List<SubMission> subMissions = new List<SubMission>();
                subMissions.Add(new SubMission(sm1Id, sm1Status, sm1Name, sm1RType, sm1RId, sm1RNum));
                subMissions.Add(new SubMission(sm2Id, sm2Status, sm2Name, sm2RType, sm2RId, sm2RNum));
                subMissions.Add(new SubMission(sm3Id, sm3Status, sm3Name, sm3RType, sm3RId, sm3RNum));
                return subMissions;
            }
        }

        /// <summary>
        /// サブミッション完了
        /// </summary>
        public bool IsSubMissionComplete
        {
            get
            {
                // Random sub-missions count as complete whatever their status fields hold.
                if (SubMissionType == SmType.RANDOM)
                {
                    return true;
                }
                List<SubMission> subMissions = SubMissions;
                // All three slots must be cleared, so any slot whose status is below
                // ClearedHalfway, including an unused one, keeps this false.
                return subMissions.FindAll(sm => sm.IsCleared).Count == subMissions.Count;
            }
        }

        /// <summary>
        /// サブミッションの有無
        /// </summary>
        public bool IsNoSubMission
        {
            get
            {
                // Judged by reward counts, not ids. True only when no slot has a positive reward
                // number; e.g. sm2RNum 1 with the others 0 gives false.
                return !(0 < this.sm1RNum || 0 < this.sm2RNum || 0 < this.sm3RNum);
            }
        }

        /// <summary>
        /// True for any non-empty lockIconName.
        /// </summary>
        public bool IsDlLockIcon()
        {
            return !String.IsNullOrEmpty(this.lockIconName);
        }

        public string GetDlLockIcon()
        {
            return string.Empty;
        }

        public bool IsNew { get { return this.QuestStatus == Status.New; } }
        /// <summary>
        /// Both cleared statuses count; Lock, New and Normal do not.
        /// </summary>
        public bool IsCleared { get { return this.IsClearedComplete || this.IsClearedHalfway; } }
        public bool IsClearedHalfway { get { return this.QuestStatus == Status.ClearedHalfway; } }
        public bool IsClearedComplete { get { return this.QuestStatus == Status.ClearedComplete; } }

        /// <summary>
        /// The checks run in priority order. A disabled quest is judged by beforeRead alone,
        /// whatever its status. Otherwise status New is enough. A cleared quest has something new
        /// only if it has an unread after-talk, and any other status only if it has an unread
        /// before-talk. Example: status Normal with beforeTalkEventName set and beforeRead 0 gives
        /// true.
        /// </summary>
        public bool IsNewQuestOrTalk()
        {
            if (this.disable)
            {
                // Disabled quests ignore whether a before-talk name exists; beforeRead 0 alone
                // makes them count as new.
                return this.beforeRead == 0;
            }
            else if (this.IsNew)
            {
                return true;
            }
            else if (this.IsCleared)
            {
                return String.IsNullOrEmpty(this.afterTalkEventName) == false && this.afterRead == 0;
            }
            else
            {
                return String.IsNullOrEmpty(this.beforeTalkEventName) == false && this.beforeRead == 0;
            }
        }

        /// <summary>
        /// ★4プロジェクトの得票が可能なクエストの場合はTrueを返します
        /// </summary>
        public bool IsEnableToVoteFourStarProject()
        {
            // Both conditions are needed: eventCode 1 with ballotCnt 0 gives false.
            return EventCode.FOUR_STAR == (EventCode)this.eventCode && 0 < this.ballotCnt;
        }

        /// <summary>
        ///  ロック状態のクエストかどうか
        /// </summary>
        public bool IsLockedEvent()
        {
            // Only eventCode -1 counts. ExistsNewQuestOrTalk uses this to drop locked quests
            // unless asked to keep them.
            return EventCode.LOCKED == (EventCode)this.eventCode;
        }

        public bool IsDisable()
        {
            return this.disable;
        }

        /// <summary>
        /// ヘルパー指定無しならばTrue
        /// </summary>
        public bool IsEnableNoHelper
        {
            get
            {
                // Any nonzero helperFlag gives true.
                return this.helperFlag == 0 ? false : true;
            }
        }

        /// <summary>
        /// 複数ヘルパー要求クエスト
        /// </summary>
        public bool IsPluralHelper
        {
            get
            {
                // Any nonzero npcAllFlag gives true, not only the 1 named in the field's comment.
                return this.npcAllFlag == 0 ? false : true;
            }
        }

        public bool IsAllPlayable
        {
            get
            {
                return this.allPlayable == 0 ? false : true;
            }
        }

        public bool IsAllPlayableAI
        {
            get
            {
                // Any nonzero value counts, so a quest with allPlayableAI 2 is both
                // IsAllPlayableAI and IsDomination.
                return this.allPlayableAI == 0 ? false : true;
            }
        }

        public bool IsDomination
        {
            get
            {
                return ((this.allPlayableAI == 2) ? true : false);
            }
        }

        public bool IsRelay
        {
            get
            {
                // Needs exactly 1. Other nonzero values read as false, unlike the != 0 flags
                // above; IsTournament treats rankingFlag the same way.
                return this.relayFlag == 1;
            }
        }

        public bool IsTournament
        {
            get
            {
                return this.rankingFlag == 1;
            }
        }

        public bool EnableSummon
        {
            get
            {
                // With the default of 1, summoning stays allowed unless data sets enabledSummon to
                // 0. Negative values also count as allowed.
                return !(0 == this.enabledSummon);
            }
        }

        public AreaModel.Param.Difficulty Difficulty
        {
            get
            {
                // Unchecked cast of hard into AreaModel's difficulty enum.
                return (AreaModel.Param.Difficulty)this.hard;
            }
        }

        public bool HasHard
        {
            get { return 0 < this.hardLocationId; }
        }

        public bool HasNightmare
        {
            get { return 0 < this.nightmareLocationId; }
        }

        public bool HasBeforeTalkImg
        {
            // GetBeforeTalkImgPath does not test the name itself, so check this first;
            // HasAfterTalkImg pairs with GetAfterTalkImgPath the same way.
            get { return !String.IsNullOrEmpty(this.beforeTalkEventImage); }
        }
        public bool HasAfterTalkImg
        {
            get { return !String.IsNullOrEmpty(this.afterTalkEventImage); }
        }

        public const string TalkImgDir = "Location/TalkImg/";
        // 探索前のキャラ表示に使用する画像パス取得
        public string GetBeforeTalkImgPath()
        {
            // Example: beforeTalkEventImage chara01 gives Location/TalkImg/chara01.png.
            return TalkImgDir + this.beforeTalkEventImage + ".png";
        }

        // 探索後のキャラ表示に使用する画像パス取得
        public string GetAfterTalkImgPath()
        {
            return TalkImgDir + this.afterTalkEventImage + ".png";
        }

        // 探索前のキャラ表示に使用する画像のオフセット取得
        public Vector3 GetBeforeTalkOffset()
        {
            return ParseOffsetString(this.beforeTalkEventImageOffset);
        }

        // 探索後のキャラ表示に使用する画像のオフセット取得
        public Vector3 GetAfterTalkOffset()
        {
            return ParseOffsetString(this.afterTalkEventImageOffset);
        }

        /// <summary>
        /// Expects exactly two comma-separated integers; e.g. 12,-30 gives (12, -30, 0). Null,
        /// empty input or any other number of parts gives Vector3.zero. A part that is not an
        /// integer, such as 1.5, makes int.Parse throw FormatException, while spaces around a
        /// number are accepted.
        /// </summary>
        public static Vector3 ParseOffsetString(string offset)
        {
            if (string.IsNullOrEmpty(offset))
            {
                return Vector3.zero;
            }
            //(xOffset,yOffset)
            string[] offsetSet = offset.Split(',');
            if (offsetSet.Length != 2)
            {
                return Vector3.zero;
            }

            // The two-argument Vector3 constructor leaves z at 0.
            Vector3 offsetVector = new Vector3(int.Parse(offsetSet[0]), int.Parse(offsetSet[1]));
            return offsetVector;
        }

        /// <summary>
        /// アトラスパスを取得
        /// </summary>
        public string GetImageAtlasPath()
        {
            // Appends .prefab only when a path is set; otherwise it returns an empty string rather
            // than the bare suffix.
            if (!string.IsNullOrEmpty(this.imgAtlasPath))
            {
                return this.imgAtlasPath + ".prefab";
            }

            return string.Empty;
        }

        /// <summary>
        /// バックグラウンド画像のファイル名取得
        /// </summary>
        public string GetImgSpriteBG()
        {
            return this.imgSpriteBG;
        }

        /// <summary>
        /// クリア条件、サブミッション背景のファイル名取得
        /// </summary>
        public string GetImgRequirementBG()
        {
            return this.imgRequirementBG;
        }

        /// <summary>
        /// クエスト説明の背景のファイル名取得
        /// </summary>
        public string GetImgDescriptionBG()
        {
            return this.imgDescriptionBG;
        }

        /// <summary>
        /// サブミッションタイトルのファイル名取得
        /// </summary>
        public string GetImgTitleLine()
        {
            return this.imgTitleLine;
        }

        /// <summary>
        /// サブミッション説明のファイル名取得
        /// </summary>
        public string GetImgSubMissionDescription()
        {
            return this.imgSubMissionDescription;
        }

        /// <summary>
        /// サブミッション報酬取得可能時のファイル名取得
        /// </summary>
        public string GetImgSubMissionOn()
        {
            return this.imgSubMissionOn;
        }

        /// <summary>
        /// サブミッション報酬取得済み時のファイル名取得
        /// </summary>
        public string GetImgSubMissionOff()
        {
            return this.imgSubMissionOff;
        }

        /// <summary>
        /// ヘルパー一覧タイトル表示背景のファイル名取得
        /// </summary>
        public string GetImgHelperListTitle()
        {
            // Reads helperListTitleBG; no field carries the method's name.
            return this.helperListTitleBG;
        }

        /// <summary>
        /// 名前表示色取得
        /// </summary>
        public Nullable<Color> GetColorLabelName()
        {
            // Null when the field is unset, so callers can tell no colour was given apart from a
            // parsed one. Otherwise NGUIText.ParseColor reads the colour text from index 0. The
            // colour getters below follow this pattern, each on its own field.
            if (string.IsNullOrEmpty(this.colorLabelName))
            {
                return null;
            }
            return NGUIText.ParseColor(this.colorLabelName, 0);
        }

        /// <summary>
        /// 難易度名表示色取得
        /// </summary>
        public Nullable<Color> GetColorLabelTitleDifficult()
        {
            if (string.IsNullOrEmpty(this.colorLabelTitleDifficulty))
            {
                return null;
            }
            return NGUIText.ParseColor(this.colorLabelTitleDifficulty, 0);
        }

        /// <summary>
        /// クエスト名表示色取得
        /// </summary>
        public Nullable<Color> GetColorLabelTitleQuestCode()
        {
            if (string.IsNullOrEmpty(this.colorLabelTitleQuestCode))
            {
                return null;
            }
            return NGUIText.ParseColor(this.colorLabelTitleQuestCode, 0);
        }

        /// <summary>
        /// メインミッション表示色取得
        /// </summary>
        public Nullable<Color> GetColorLabelMainMission()
        {
            if (string.IsNullOrEmpty(this.colorLabelMainMissions))
            {
                return null;
            }
            return NGUIText.ParseColor(this.colorLabelMainMissions, 0);
        }

        /// <summary>
        /// サブミッション表示色取得
        /// </summary>
        public Nullable<Color> GetColorLabelSubMission()
        {
            if (string.IsNullOrEmpty(this.colorLabelSubMissions))
            {
                return null;
            }
            return NGUIText.ParseColor(this.colorLabelSubMissions, 0);
        }

        /// <summary>
        /// ヘルパー一覧表示タイトル表示色取得
        /// </summary>
        public Nullable<Color> GetColorLabelHelperListTitle()
        {
            if (string.IsNullOrEmpty(this.helperListTitleColor))
            {
                return null;
            }
            // Reads helperListTitleColor, the colour that goes with the helper list title
            // background above.
            return NGUIText.ParseColor(this.helperListTitleColor, 0);
        }

        public int bestPoint = -1;                                                      // ポイント記録
        public string bestPointFormat = string.Empty;                                   // ポイント記録 フォーマット
        public string needMoneyError = string.Empty;
        public string needEventMoneyFormat = string.Empty;                              // 消費イベントポイント表示フォーマット

        public string hcText = string.Empty;                                            // ヘルプキャラ吹き出し

        /// <summary>
        /// サブミッションタイプ
        /// </summary>
        public SmType SubMissionType
        {
            get
            {
                return (SmType)this.subMissionType;
            }
        }

        /// <summary>
        /// サブミッションのアイコン名取得
        /// </summary>
        public string SubMissionIconName
        {
            get
            {
                // RANDOM gives the random icon name. Every other code, including out-of-range
                // ones, gives the normal icon.
                return (this.SubMissionType == SmType.RANDOM) ? "icn_bonus_s_random_off" : "icn_bonus_s_off";
            }
        }

        /// <summary>
        /// サブパートナーシップを使用できるかを取得
        /// </summary>
        /// <returns>使用可否(使用可 = false, 不可 = true)</returns>
        public bool IsNothingPartner
        {
            // Any positive nothingFlag means the sub partnership cannot be used; zero and
            // negatives allow it.
            get { return (0 < nothingFlag); }
        }

        /// <summary>
        /// ランクマッチ用ステージランキング画面上で
        /// クエスト名称を非表示にするかどうかフラグを返す
        /// </summary>
        /// <returns>
        /// 非表示 = true, 表示（初期値）= false
        /// </returns>
        public bool IsHideQuestLabel
        {
            // Only 1 hides the label; other values keep it shown.
            get { return (hideQuestLabel == 1) ? true : false; }
        }

        /// <summary>
        /// イベントボードクエストの種類
        /// </summary>
        public QuestModel.Param.EventBoardType EventBoardQuestType
        {
            get { return (QuestModel.Param.EventBoardType)eventBoardType; }
        }

        /// <summary>
        /// Parses expiredAt together with any offset it carries, then takes DateTime, which keeps
        /// the clock time as written with Kind Unspecified. Null or unparsable text gives the
        /// default DateTime, which equals DateTime.MinValue.
        /// </summary>
        public DateTime ExpiredAt
        {
            get
            {
                DateTimeOffset outValue;
                if (DateTimeOffset.TryParse(this.expiredAt, out outValue))
                {
                    return outValue.DateTime;
                }
                return new DateTime();
            }
        }

        /// <summary>
        /// 期限切れかどうか
        /// </summary>
        public bool IsExpired
        {
            // Null or empty expiredAt means no deadline, so never expired. Otherwise the quest is
            // expired once server time reaches the deadline, because a remaining difference of
            // exactly zero ticks counts as expired. Non-empty but unparsable text yields
            // DateTime.MinValue through ExpiredAt, so it reads as expired.
            get
            {
                if (string.IsNullOrEmpty(this.expiredAt))
                {
                    return false;
                }
                DateTime expired = this.ExpiredAt;
                // The tick difference is positive while time remains.
                TimeSpan remainTicks = new TimeSpan(expired.Ticks - Singleton<GlobalDataManager>.I.GetServerTime().Ticks);
                if (0 < remainTicks.Ticks)
                {
                    return false;
                }
                return true;
            }
        }

        public string FourStarSelectUnitComment
        {
            get
            {
                // Falls back to a common message from MessageManager when no select comment is
                // set.
                if (string.IsNullOrEmpty(this.questTrialNpcSelectComment))
                {
                    return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOUR_STAR_NO_TICKET_TITLE);
                }
                return this.questTrialNpcSelectComment;
            }
        }

        /// <summary>
        /// Null by default; IsMonsterHelperQuest treats both null and an empty list as no helper
        /// monsters.
        /// </summary>
        public List<HelperMonsterInfo> supportMonsters;                     // ヘルパーモンスター情報

        /// <summary>
        /// サポートモンスタークエストかどうかを返します
        /// </summary>
        public bool IsMonsterHelperQuest
        {
            get { return null != this.supportMonsters && this.supportMonsters.Count > 0; }
        }

        /// <summary>
        /// 報酬リスト
        /// </summary>
        public List<ItemModel.Param> rewardList = new List<ItemModel.Param>();

        public bool HasRewardList
        {
            // Relies on rewardList being non-null, which its initializer provides until something
            // assigns null.
            get { return this.rewardList.Count > 0; }
        }
    }
}
