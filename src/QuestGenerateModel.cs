/*
 * Holds the data for a generated quest as a serializable Param tree: stages, monsters, skills,
 * attacks, handicaps, score-attack and event settings. Static helpers read the card-group
 * resonance part of a Param and build quest tokens by MD5-hashing an integer. Most nested types
 * are plain data whose small properties turn raw ints into flags, seconds or paths. The heavier
 * logic gathers asset references: Param walks quick-time events into asset paths, Stage collects
 * drop ids and groups treasure boxes, and ActionSkill and Attack turn hit data into effect ids,
 * sound names, BGM names and bullet prefab ids through AttackTable, CharacterManager and
 * ProjectileWeaponManager. Several of these read global singletons, so those must be ready when
 * they are called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// クエスト開始
/// </summary>
public class QuestGenerateModel : BaseModel
{
	/// <summary>
	/// Static relative request path string, so it can be read without creating a model instance.
	/// </summary>
	public static string addres = "ajax/quest/generate";

	/// <summary>
	/// Initialized to a fresh Param, so the field is non-null even before anything is assigned into
	/// it.
	/// </summary>
	public Param result = new Param();

	/// <summary>
	/// 指定カードに対応する共鳴パッシブスキルを返す
	/// </summary>
	public static List<UserStatusModel.AddPassiveSkill> GetCoopResonancePassiveSkillList( Param param, int cId )
	{
		// The result starts empty and is returned unchanged when any link in param → crdGrpEffct →
		// stCrds/addPS is null, so callers always get a non-null list and never need their own
		// null checks.
		List<UserStatusModel.AddPassiveSkill> list = new List<UserStatusModel.AddPassiveSkill>();
		if( param == null || param.crdGrpEffct == null || param.crdGrpEffct.stCrds == null || param.crdGrpEffct.addPS == null )
		{
			return list;
		}

		// Scans stCrds in list order. An entry whose psId is null is skipped even when its cId
		// matches, and the scan then goes on to later entries for the same card.
		for( int i = 0; i < param.crdGrpEffct.stCrds.Count; ++i )
		{
			CardGroupInfo.TargetCardInfo info = param.crdGrpEffct.stCrds[ i ];
			if( info.psId == null )
			{
				continue;
			}
			// Projects the psId values to plain ints before the cId test, so the projection runs
			// for every non-null entry visited, not only the matching one.
			int[] targetInfoPsIds = info.psId.Select( o => o.value ).ToArray();
			if( info.cId == cId )
			{
				// Keeps the addPS entries, in addPS order, whose psId value is listed by the
				// matching card, then stops at this first match. Example: card psId values {5,7}
				// and addPS ids 3,5,7,7 give the entries with 5, 7 and 7; duplicates in addPS
				// survive.
				list = param.crdGrpEffct.addPS.Where( o => targetInfoPsIds.Contains( o.psId.value ) ).ToList();
				break;
			}
		}
		return list;
	}

	/// <summary>
	/// 共鳴エフェクトIDをすべて返す
	/// </summary>
	public static int[] GetCoopResonanceEffectList( Param param )
	{
		// The HashSet drops repeated effect ids; ToArray returns them in set enumeration order,
		// which this code does not sort.
		HashSet<int> effectIds = new HashSet<int>();
		if( param == null || param.crdGrpEffct == null || param.crdGrpEffct.stCrds == null )
		{
			return effectIds.ToArray();
		}
		for( int i = 0; i < param.crdGrpEffct.stCrds.Count; ++i )
		{
			// effectId defaults to -1 in TargetCardInfo, so cards without an effect fail this
			// positive test. Example: effectIds 12, -1, 12, 30 give the set {12, 30}.
			if( param.crdGrpEffct.stCrds[ i ].effectId > 0 )
			{
				effectIds.Add( param.crdGrpEffct.stCrds[ i ].effectId );
			}
		}
		return effectIds.ToArray();
	}

	/// <summary>
	/// 共鳴SE名をすべて返す
	/// </summary>
	public static string[] GetCoopResonanceSEList( Param param )
	{
		// Uses the same filter as the effect list: a sound name is collected only from entries
		// whose effectId is positive, whatever the seName holds.
		HashSet<string> seNames = new HashSet<string>();
		if( param == null || param.crdGrpEffct == null || param.crdGrpEffct.stCrds == null )
		{
			return seNames.ToArray();
		}
		for( int i = 0; i < param.crdGrpEffct.stCrds.Count; ++i )
		{
			if( param.crdGrpEffct.stCrds[ i ].effectId > 0 )
			{
				// seName defaults to string.Empty, so an entry with an effect but no sound adds an
				// empty string to the set, and the set keeps only one of it.
				seNames.Add( param.crdGrpEffct.stCrds[ i ].seName );
			}
		}
		return seNames.ToArray();
	}

	/// <summary>
	/// 指定カードの共鳴エフェクトIDを返す
	/// </summary>
	public static int GetCoopResonanceEffect( Param param, int cId )
	{
		// -1 is the not-found value both for a missing data chain and for a card with no positive
		// effect.
		if( param == null || param.crdGrpEffct == null || param.crdGrpEffct.stCrds == null )
		{
			return -1;
		}
		for( int i = 0; i < param.crdGrpEffct.stCrds.Count; ++i )
		{
			CardGroupInfo.TargetCardInfo info = param.crdGrpEffct.stCrds[ i ];
			// Returns the first entry for this card that has a positive effect; an earlier entry
			// for the same card with effectId -1 is passed over.
			if( info.cId == cId && info.effectId > 0 )
			{
				return info.effectId;
			}
		}
		return -1;
	}

	/// <summary>
	/// 指定カードの共鳴SE名を返す
	/// </summary>
	public static string GetCoopResonanceSE( Param param, int cId )
	{
		// Unlike GetCoopResonanceEffect, the match here needs a non-empty seName rather than a
		// positive effectId, so the two lookups for one cId can pick different entries.
		if( param == null || param.crdGrpEffct == null || param.crdGrpEffct.stCrds == null )
		{
			return string.Empty;
		}
		for( int i = 0; i < param.crdGrpEffct.stCrds.Count; ++i )
		{
			CardGroupInfo.TargetCardInfo info = param.crdGrpEffct.stCrds[ i ];
			if( info.cId == cId && !string.IsNullOrEmpty( info.seName ) )
			{
				return info.seName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// クエストトークンを作成する
	/// </summary>
	public static string CreateQuestToken()
	{
		// Seeds the token from the hash code of the current local time, so two calls that see the
		// same DateTime value give the same token.
		return CreateQuestToken( DateTime.Now.GetHashCode() );
	}

	public static string CreateQuestToken( int key )
	{
		// The key is hashed through its decimal text: key 42 becomes the UTF-8 bytes of "42", and
		// a negative key keeps its minus sign in that text.
		byte[] bytes = Encoding.UTF8.GetBytes( key.ToString() );
		// MD5 always yields 16 bytes whatever the input length.
		byte[] hash = MD5.Create().ComputeHash( bytes );
		// Each byte becomes two lowercase hex digits ("x2"), so every token is exactly 32
		// characters long.
		return string.Concat( hash.Select( i => i.ToString( "x2" ) ).ToArray() );
	}

	/// <summary>
	/// Fields with an initializer start non-null; fields without one (slotInfo, rankingEvent,
	/// retryInfo, questPassiveItemSkillInfo, paramBoxs, stabilityOrder, userActionPointInfo and the
	/// two score-attack lists) start as null and must be checked before use.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// The enum is declared here, but the respawnType field below is a plain int, so comparing
		/// the two needs a cast.
		/// </summary>
		public enum RespawnType
		{
			Normal = 0,
			NowPosition = 1,
			FINISH = 2,		// リスポーンしない（倒れたら終わり）
		}

		public string qt;				//クエストトークン
		public string sqt;				//サブクエストトークン
		public string ct;
        public int scenarioFlag;        // シナリオクエストフラグ
        public int timeAttackFlag;      // タイムアタックフラグ
        public int relayFlag;           // リレークエストフラグ
        public int rankingFlag;         // ランキングイベントフラグ

        public int respawnType;     // リスポーンタイプ
        public int respawnTime;     // リスポーン時間（1/1000秒で管理）
		public int timeAttackVal;	// 制限時間

		public int questGameType;       // ゲームタイプ設定
		public string questGameTypeAsset;       // ゲームタイプアセット
		public int questGameVal;		// ゲームタイプ用の値1
		public int questGameVal2;		// ゲームタイプ用の値2

		public string floorCaption;		// 階層区切り用キャプション
		public string floorClearReq;    // 次の階層へ進むのに必ず達成する必要があるサブミッション名

		public List< SubMission > subMission = new List< SubMission >();	// サブミッション情報	

		public List< Stage > stageDatas = new List< Stage >();	    // ステージデータ
        public int totalFloor;

		public List< Monster > monsters = new List< Monster >();	// モンスターデータ

		public List< ActionSkill > actionSkills = new List<ActionSkill>();	// アクションスキルデータ
		public List< Attack > attacks = new List<Attack>();			// アタックデータ

		public List< StyleData > styles = new List<StyleData>();		// フォーメーション

		public List< PartySkillInfo > partySkillInfo = new List<PartySkillInfo>();

		public int subMissionType;		// サブミッション切り替えのタイプ
		public List< ScoreBorder > scoreRankList = new List<ScoreBorder>();		// スコアボーダ
        public int scoreRankTheme;
        /// <summary>
        /// The -1 default makes GetScoreAttackMarkPath return an empty string until a positive
        /// design id is assigned.
        /// </summary>
        public int scoreDesignId = -1;     // スコアランクテクスチャ選択
		public RankingEventInfo rankingEvent;//ランキングイベント情報
        public List<ScoreAttackMagnificationInfo> scoreAttackMagnificationInfo;   //スコアアタックの撃破倍率
        public List<HitScoreAttackOverkillDropInfo> hitScoreAttackOverkillDropInfo;

        public int isAnalyticsLog;      // 解析ログフラグ

		public bool isCleared;
		public bool isStartDialogOpened;	// 開始演出再生済みフラグ

		public List< RoomModel.SlotInfo > slotInfo;     // スロット情報
		public int boostType;		// ブーストタイプ
		public List< Status > statuses = new List<Status>();

		public ContinueCostList continueCostList = new ContinueCostList();

		/// <summary>
		/// Defaults to int.MaxValue when the field is never assigned.
		/// </summary>
		public int maxContinueCount = int.MaxValue;
		public List<UserContinueToken> userContinueTokens = new List<UserContinueToken>();

		public Handicap handicap = new Handicap();		// ハンデ情報
		public List<TownParams> playerAddParams = new List<TownParams>();
        public CardGroupInfo crdGrpEffct = new CardGroupInfo();  // 各カードグループ情報
        public List<UserStatusModel.AddPassiveSkill> addPS = new List<UserStatusModel.AddPassiveSkill>();
        
        public List< RelayQuestAction > relayActionList = new List<RelayQuestAction>();   // リレークエストアクションリスト
        public int allPlayableAI;
		public List<PlayableAIInfo> playableAiInfoList = new List<PlayableAIInfo>();
		public List<PlayableAIInfo> summonPlayerAiInfoList = new List<PlayableAIInfo>();

		public ExtraCameraInfo exCameraInfo = new ExtraCameraInfo();
		public HitScoreAttackInfo hitScoreAttackInfo = new HitScoreAttackInfo();	// ヒットスコアアタック情報
		public SneakInfo sneakInfo = new SneakInfo();
		public DangerousInfo dangerousInfo = new DangerousInfo();

        public List< PlayerExtraAddParam > playerExtraAddParams = new List<PlayerExtraAddParam>();
        public List< UserStatusModel.AddUserPassiveSkill> playerExtraAddPassiveSkills = new List<UserStatusModel.AddUserPassiveSkill>();
		public List< string > messages = new List<string>();
		public List< CoopInitialPosition> initPos = new List<CoopInitialPosition>();            // コプレイ初期位置
		public int isSkipClearAction;     // クリアアクションをスキップするかどうか

		public string lotObjective = string.Empty;
		public List<StageHelpInfo> help = new List<StageHelpInfo>();	// ヘルプ情報
		public QuestTips tips = new QuestTips();

		public List<AdventureSkill> adventureSkills = new List<AdventureSkill>();
		public List<AdventureAttack> adventureAttacks = new List<AdventureAttack>();

		public RetryInfo retryInfo;	// リトライ情報
		public bool isCoopRetryOpen;

		public List<StageTalkEvent> stageTalkEvent = new List<StageTalkEvent>();		// 会話イベント

		public string vLogoPath;
		public string mLogoPath;

		public QuestPassiveItemSkillInfo questPassiveItemSkillInfo;  // クエストパッシブスキル情報
		public string sJin = string.Empty;      // クエスト開始時のジングル
		public string vJin = string.Empty;	// クエスト完了時のジングル
		public string mJin = string.Empty;	// ミッション達成時のジングル
		public string clrBgm = string.Empty;	// クリア後BGM
		public string rstBgm = string.Empty;	// リザルト画面BGM
		public string defenceObjectHpGaugeAssets;	// 防衛オブジェクトHP表示用アセット名

        public int[] stabilityOrder;

        /// <summary>
        /// Defaults to 1 rather than 0.
        /// </summary>
        public int showContribution = 1;

		public List<QuickTimeEventInfo> quickTimeEvents = new List<QuickTimeEventInfo>();	// クイックイベント
		public List<CommandEventResourceInfo> commandResources = new List<CommandEventResourceInfo>();

		public Crusade crusade = new Crusade();

        public QuestLogoModel questLogo = new QuestLogoModel();

        public LocationModel.ActionPointParam userActionPointInfo;

        public EnemyParamBox[] paramBoxs;       // エネミーパラメータボックスの情報

        public float RebornTime
        {
            // Converts milliseconds to seconds; the 1000f divisor forces float division, so 2500
            // gives 2.5 and 500 gives 0.5 rather than 0.
            get { return this.respawnTime / 1000f; }
        }

        //解析ログフラグ
        public bool IsAnalyticsLog
		{
			// Only the exact value 1 counts as on; 2 or -1 read as false, unlike IsAllPlayableAI
			// below, which accepts any non-zero value.
			get { return this.isAnalyticsLog == 1; }
		}

		public List<string> startingDialogs
		{
			// Returns the messages list object itself, not a copy, so changes made through either
			// name are seen through both.
			get { return messages; }
		}

		public bool IsAdventureQuest
		{
			// True when either adventure list has at least one entry; a quest can have adventure
			// attacks and no adventure skills.
			get { return adventureSkills.Any() || adventureAttacks.Any(); }
		}
		public bool IsStageTalkEventQuest
		{
			get { return stageTalkEvent.Any(); }
		}

        public AdventureSkill GetAdventureSkill ( int adType )
        {
            // List.Find returns the first skill whose adType matches, or null when none does.
            return adventureSkills.Find(
                delegate ( AdventureSkill adv ) 
                { 
                    return adType == adv.adType; 
                }
            );
        }

        /// <summary>
        /// リレークエストのアクション名をすべて返す
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllRelayActionNameList()
        {
            // Concatenates every entry's actionNames in list order and keeps duplicates; each
            // entry needs a non-null actionNames list for AddRange.
            List<string> relayActionNameList = new List<string>();
            for( int i = 0; i < this.relayActionList.Count; ++i )
            {
                relayActionNameList.AddRange(
                    this.relayActionList[ i ].actionNames
                    );
            }

            return relayActionNameList;
        }
        /// <summary>
        /// リレークエストのアクション名リストを返す
        /// </summary>
        /// <param name="cId"></param>
        /// <returns></returns>
        public List<string> GetRelayActionNameList(int cId)
        {
            // Collects names from every entry with this id, not only the first, so entries sharing
            // an id have their names merged in list order.
            List<string> relayActionNameList = new List<string>();
            for (int i = 0; i < this.relayActionList.Count; ++i)
            {
                if (this.relayActionList[i].id == cId)
                {
                    relayActionNameList.AddRange(
                        this.relayActionList[i].actionNames
                        );
                }
            }

            return relayActionNameList;
        }
        /// <summary>
        /// リレークエスト用アクション名を返す
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetRelayActionName( int cId, int index )
        {
            // Only the first entry with a matching id is used, and index must lie within its
            // actionNames or the indexer throws. Returns null when no entry has that id.
            for (int i = 0; i < this.relayActionList.Count; ++i)
            {
                if (this.relayActionList[i].id == cId)
                {
                    return this.relayActionList[i].actionNames[index];
                }
            }
            return null;
        }

		public List< string > GetQuickTimeEventAssetPath()
		{
			// Builds a list of asset paths: for each event, first its start-effect assets, then
			// the assets of each of its commands; three default sounds are appended last.
			// Duplicate paths are not removed.
			List<string> assetPahtList = new List<string>();
			for( int i = 0; i < this.quickTimeEvents.Count; ++i )
			{
				// クイックイベント開始時演出
				QuestGenerateModel.QuickTimeEventInfo e = this.quickTimeEvents[i];
				// Start-effect assets come from the in-game QuickTimeEventManager, so they are
				// included only when InGameManager is valid and holds a manager; otherwise this
				// part is skipped without error.
				if (!string.IsNullOrEmpty(e.val)
					&& Singleton<InGameManager>.IsValid())
				{
					QuickTimeEventManager manager = Singleton<InGameManager>.I.QuickTimeEventManager;
					if (manager != null)
					{
						assetPahtList.AddRange(manager.GetPlayerStartAssetPath(e.id, e.val));
					}
				}

				// commands has no initializer in QuickTimeEventInfo, so each event must carry a
				// non-null commands list here.
				var cmdList = this.quickTimeEvents[ i ].commands;
				for( int j = 0; j < cmdList.Count; ++j )
				{
					// コマンドリソース
					QuestGenerateModel.CommandEventResourceInfo info = this.commandResources.Find(
						delegate( QuestGenerateModel.CommandEventResourceInfo o ) { return o.id == cmdList[j].commandId; }
						);
					// The resource is found by matching its id against the command's commandId; a
					// command with no resource entry adds nothing.
					if( info == null )
					{
						continue;
					}

					// A resource adds its prefab path only when its name is non-empty.
					if( info.IsAsset )
					{
						assetPahtList.Add( info.GetAssetPath() );
					}

					// Types 6 and 7 add assets on top of any prefab: type 6 adds the tap sound
					// path, type 7 adds whatever paths QuickTimeEventSelectionQuiz derives from
					// the resource's val.
					if( info.type == 6 )
					{
						assetPahtList.Add( AssetModel.Sound.GetAssetPath( QuestGenerateModel.QuickTimeEventInfo.TAP_ACTIVE_SE ) );
					}
					else if( info.type == 7 )
					{
                        assetPahtList.AddRange(QuickTimeEventSelectionQuiz.GetAssetPath(info.val));
					}
				}
			}
			// The start, success and fail sounds are appended unconditionally, so even an empty
			// event list returns three paths.
			assetPahtList.AddRange( QuickTimeEventInfo.GetDefaultAssetPath() );

			return assetPahtList;
		}
		public bool IsQuickTimeEvent()
		{
			// Both lists must be non-empty; events without any command resources count as no
			// quick-time event at all.
			return this.quickTimeEvents.Count > 0 && this.commandResources.Count > 0;
		}
		public QuickTimeEventInfo GetQuickTimeEventInfo( int id )
		{
			// Returns null both when IsQuickTimeEvent is false and when no event has this id.
			if( IsQuickTimeEvent() == false )
			{
				return null;
			}
			return this.quickTimeEvents.Find( o => o.id == id );
		}
		
		/// <summary>
		/// スコア段位リソース取得
		/// </summary>
		/// <returns></returns>
		public List<string> GetScoreAttackResourcePath()
		{
			List<string> lsPath = new List<string>();

			// Only game types 2, 12 and 7 use a score-rank mark. Any other type, or one of these
			// with scoreDesignId of 0 or less, gives an empty list.
			if (
				questGameType == 2 ||
				questGameType == 12 ||
                questGameType == 7
			)
			{
				string path = this.GetScoreAttackMarkPath();
				if ( string.IsNullOrEmpty( path ) == false )
				{
					lsPath.Add( path );
				}
			}

			return lsPath;
		}

        /// <summary>
        /// スコアアタックのマーク画像パスを返す
        /// </summary>
        /// <returns></returns>
		public string GetScoreAttackMarkPath()
		{
			// Example: scoreDesignId 4 gives
			// "TexturesDL/ScoreAttack/4/ingame_score-attack_grade.png"; 0 or the default -1 gives
			// string.Empty.
			if( this.scoreDesignId <= 0 )
			{
				return string.Empty;
			}
			return "TexturesDL/ScoreAttack/" + this.scoreDesignId + "/ingame_score-attack_grade.png";
		}

		public bool IsAllPlayableAI
		{
			get
			{
				// Any non-zero value counts as true here.
				return this.allPlayableAI != 0;
			}
		}

		public bool IsSkipClearAction
		{
			get { return this.isSkipClearAction != 0; }
		}

		public string StartJingle
		{
			// These getters expose the jingle and BGM name fields, which default to string.Empty,
			// so callers can test them with IsNullOrEmpty.
			get { return this.sJin; }
		}

		public string VictoryJingle
		{
			get { return this.vJin; }
		}

		public string MissionCompleteJingle
		{
			get { return this.mJin; }
		}

		public string CoopClearBGM
		{
			get
			{
				return this.clrBgm;
			}
		}

		public string ResultBGM
		{
			get
			{
				return this.rstBgm;
			}
		}
	}

	public class Crusade
	{
		public int flag;
		public int floor;
		public int eventId;

		public int continueCount;   // コンティニュー回数
		public int continueCost;    // コンティニュー金額
	}

    [System.Serializable]
    public class AdventureSkill
    {
        // 冒険スキルID
        public int adSkillId;
        // 冒険スキルIDライダー用
        public int adSkillIdRider;
        // 冒険タイプ
        public int adType;
        // 冒険サブアイコン
        public int adSubIcon;
		// 冒険パラメータ
		public int adParam;

        // メインアイコンパス取得
        public string GetAdventureIconPath()
        {
            // The path depends only on adType, so every skill of one type shares an icon. Example:
            // adType 3 gives "TexturesDL/Icon/AdventureSkill/icn_3.png".
            return "TexturesDL/Icon/AdventureSkill/" + "icn_" + this.adType + ".png";
        }

        // サブアイコン表示
        public bool HasAdventureSubIcon()
        {
            // Only adSubIcon equal to 1 shows a sub icon; other non-zero values do not.
            return adSubIcon == 1;
        }

        // サブアイコンパス取得
        public string GetAdventureSubIconPath()
        {
            // Uses the main icon's base name with "_sub" appended, e.g. adType 3 gives
            // icn_3_sub.png.
            return "TexturesDL/Icon/AdventureSkill/" + "icn_" + this.adType + "_sub.png";
        }
    }
	
	/// <summary>
	/// Builds the same icon paths as AdventureSkill, so an attack and a skill with the same adType
	/// resolve to the same texture files.
	/// </summary>
	[System.Serializable]
	public class AdventureAttack
	{
		// 冒険アタックID
		public int adAttackId;
		// 冒険タイプ
		public int adType;
		// 冒険サブアイコン
		public int adSubIcon;
		// 冒険効果ID
		public int adEffectId;
		// ターゲット種別
		public int adTargetType;
		// 再キャスト種別
		public int adRecastType;
		// 再キャストパラメータ
		public int adRecastParam;
		// 再キャスト最小間隔
		public int adRecastInterval;

		// ターゲット種別Enum
		public enum TargetType : int
		{
			// 未使用
			None = 0,
			// プレイヤー
			Player = 1,
		}

		// 再キャスト種別Enum
		public enum RecastType
		{
			// 再キャスト禁止
			None = 0,
			// 1キャラ1回ずつ
			OncePerChara = 1,
		}

		/// <summary>
		/// Casts the raw int without a range check; a value such as 5 yields an unnamed TargetType
		/// that equals neither member.
		/// </summary>
		public TargetType Target
		{
			get { return (TargetType)this.adTargetType; }
		}

		/// <summary>
		/// The same unchecked cast is applied to the recast kind.
		/// </summary>
		public RecastType Recast
		{
			get { return (RecastType)this.adRecastType; }
		}

		// サブアイコン表示
		public bool HasAdventureSubIcon()
		{
			return this.adSubIcon == 1;
		}
		// アイコンパス取得
		public string GetAdventureIconPath()
		{
			return "TexturesDL/Icon/AdventureSkill/" + "icn_" + this.adType + ".png";
		}
		// サブアイコンパス取得
		public string GetAdventureSubIconPath()
		{
			return "TexturesDL/Icon/AdventureSkill/" + "icn_" + this.adType + "_sub.png";
		}
	}

	[System.Serializable]
	public class QuickTimeEventInfo
	{
		/// <summary>
		/// id defaults to -1, so an event whose id was never set does not match a lookup for id 0.
		/// </summary>
		public int id = -1;
		public string val = String.Empty;
		public int startWaitTime;
		public int commandTimeCoef;
		public int commandCount;
		public int lotType;
		public int isEnableUserController;

		/// <summary>
		/// No initializer: null unless assigned, and GetQuickTimeEventAssetPath iterates it
		/// directly.
		/// </summary>
		public List<CommandInfo> commands;

		/// <summary>
		/// Sound names shared by all quick-time events. GetDefaultAssetPath turns the first three
		/// into asset paths through AssetModel.Sound; TAP_ACTIVE_SE is added only for commands of
		/// resource type 6.
		/// </summary>
		static public string START_SE = "dl_quicktimer_event_start";
		static public string SUCCESS_SE = "dl_quicktimerevent_success";
		static public string FAIL_SE = "dl_quicktimerevent_fail";
		static public string TAP_ACTIVE_SE = "dl_quicktimer_event_tap";

		static public List<string> GetDefaultAssetPath()
		{
			List<string> assetList = new List<string>();
			assetList.Add( AssetModel.Sound.GetAssetPath( START_SE ) );
			assetList.Add( AssetModel.Sound.GetAssetPath( SUCCESS_SE ) );
			assetList.Add( AssetModel.Sound.GetAssetPath( FAIL_SE ) );
			return assetList;
		}

		/// <summary>
		/// commandId is matched against CommandEventResourceInfo.id in Param.commandResources to
		/// find the command's resources.
		/// </summary>
		[System.Serializable]
		public class CommandInfo
		{
			public int commandId;
			public int order;
			public int weight;
			public int isContinue;
		}

		public float CommandTimeConf
		{
			// Scales a percentage to a factor: 150 gives 1.5f, 100 gives 1.0f and 0 gives 0.
			get { return this.commandTimeCoef * 0.01f; }
		}

		public bool IsUserControllerOff
		{
			get
			{
				// The controller counts as off only for exactly 0; any non-zero value leaves it
				// on.
				return this.isEnableUserController == 0;
			}
		}
	}

	public class PlayerExtraAddParam
	{
		public int userId;
		public int addType;
		public int atkUp;
		public int defUp;
		public int hitUp;
		public int hpUp;
		public int spUp;
	}

    /// <summary>
    /// ヒットスコアアタック情報
    /// </summary>
	public class HitScoreAttackInfo
	{
		public string gaugeAsset = string.Empty;//ゲージのアセット
		/// <summary>
		/// Unlike gaugeAsset, this field has a non-empty default, so it names an asset even when
		/// never assigned.
		/// </summary>
		public string resultAsset = "UI_ResultScoreAttack_miku";//リザルトのアセット
		public int feverEffectId;
		public int gaugeDefault;
		public int gaugeMax;
		public int gaugePerSec;
		public int gaugeFeverReducePerSec;
		public int gaugeReduceDamaged;
		public int feverScoreRate = 1;
		public string monsterDropAsset;
		public int maxDropItemNum = 30;
		public int maxScore = -1;
		public int scoreDefault;
		public int infiniteResponseScoreCountFlag;

		/// <summary>
		/// Default gauge-to-sound table with ascending thresholds 0, 14, 28, 42, 56, 71 and 85, one
		/// sound name each; the first entry leaves gauge at 0. Assigning the field replaces the
		/// whole table.
		/// </summary>
		public GaugeSound[] gaugeSounds = new GaugeSound[]
		{
			new GaugeSound() { sound = "dl_stage_hit_score_1" },
			new GaugeSound() { gauge = 14, sound = "dl_stage_hit_score_2" },
			new GaugeSound() { gauge = 28, sound = "dl_stage_hit_score_3" },
			new GaugeSound() { gauge = 42, sound = "dl_stage_hit_score_4" },
			new GaugeSound() { gauge = 56, sound = "dl_stage_hit_score_5" },
			new GaugeSound() { gauge = 71, sound = "dl_stage_hit_score_6" },
			new GaugeSound() { gauge = 85, sound = "dl_stage_hit_score_7" },
		};
		public string feverBgm = string.Empty;
		public string feverSound;
		public string dropSound = string.Empty;
		public float soundInterval = 1f;          // SEを鳴らす秒数

		public int addGaugeRateNormal;
		public int addGaugeRateFever;
		public int addGaugeRateNormalHit;
		public int addGaugeRateNormalDestroy;
		public int addGaugeRateFeverHit;
		public int addGaugeRateFeverDestroy;
		/// <summary>
		/// feverBuffs and exPassiveSkills default to empty arrays, so loops over them need no null
		/// check.
		/// </summary>
		public BuffData[] feverBuffs = new BuffData[0];

		public class GaugeSound
		{
			public int gauge;

			public string sound;
		}

		/// <summary>
		/// Pairs a card id with an array of Attack.HitInfo; the array has no initializer and stays
		/// null unless assigned.
		/// </summary>
		public class BuffData
		{
			public int cardId;

			public Attack.HitInfo[] buffs;
		}

        //プレイヤーに付与するスキル
        public PassiveSkill.Param[] exPassiveSkills = new PassiveSkill.Param[0];
    }

    public class ScoreAttackMagnificationInfo
    {
        //ステージID
        public int stageId;
        //通常状態の時の敵を倒したときのオーバーキルボーナス情報
        public List<MagnificationInfo> normalOverkill;
        //フィーバー状態の時の敵を倒したときのオーバーキルボーナス情報
        public List<MagnificationInfo> feverOverkill;

        public class MagnificationInfo
        {
            //オーバーキル倍率
            public float magnification;
            /// <summary>
            /// Stored as a percentage and read as a factor: magnification 150 gives 1.5. The field
            /// is a float, so the division by 100 is a float division.
            /// </summary>
            public float Magnification
            {
                get { return this.magnification / 100; }
            }
            //スコア
            public int val;
            //エフェクトID
            public int effectId;
            //SE
            public string seName;
            //数字エフェクトオフセットX
            public float numOffsetX;
            //数字エフェクトオフセットY
            public float numOffsetY;
            //数字エフェクトスケール
            public float numScale;
            //数字が静止するまでの秒数
            public float numAnimationSecond;
            //数字が静止してから消えるまでの秒数
            public float numDestroySecond;
            //数字エフェクトカラーR
            public float numColorR;
            //数字エフェクトカラーG
            public float numColorG;
            //数字エフェクトカラーB
            public float numColorB;
        }
    }

    public class HitScoreAttackOverkillDropInfo
    {
        //ドロップ数
        public int num;
        //スケール
        public float scale;
    }

    /// <summary>
    /// スニーク情報
    /// </summary>
	public class SneakInfo
	{
		public string sound;
		public float decreaseRiskPerSec = 1.00f;
		/// <summary>
		/// Default table of five entries with ascending thresholds 0, 1, 30, 60 and 100 and levels
		/// 0, 0, 1, 2, 2. sensorUp is set only at thresholds 30 (3.00) and 60 (8.00), and the first
		/// entry leaves threshold at 0.
		/// </summary>
		public List< RiskData > riskDataList = new List< RiskData >()
		{
			new RiskData()
			{
				oneShotSe = string.Empty,
				loopSe = string.Empty,
			},
			new RiskData()
			{
				threshold = 1f,
				oneShotSe = "dl_stage_hit_score_8",
				loopSe = "dl_stage_hit_score_1",
			},
			new RiskData()
			{
				threshold = 30f,
				sensorUp = 3.00f,
				oneShotSe = string.Empty,
				loopSe = "dl_stage_hit_score_1",
				level = 1,
			},
			new RiskData()
			{
				threshold = 60f,
				sensorUp = 8.00f,
				oneShotSe = string.Empty,
				loopSe = "dl_stage_hit_score_1",
				level = 2,
			},
			new RiskData()
			{
				threshold = 100f,
				oneShotSe = string.Empty,
				loopSe = string.Empty,
				level = 2,
			},
		};

		public class RiskData
		{
			public float threshold;
			public string oneShotSe;
			public string loopSe;
			public float sensorUp;
			public int level;
		}
	}

	public class DangerousInfo
	{
		public string countDownSe = "se_as_00010620";
		/// <summary>
		/// Default table of five entries with ascending thresholds 0, 30, 50, 80 and 100 and levels
		/// 0 to 3; the last two both have level 3 and isDrawCaution 1, and every entry has empty
		/// sound names.
		/// </summary>
		public List< RiskData > riskDataList = new List< RiskData >()
		{
			new RiskData()
			{
				colorCode = "160,240,18",
				oneShotSe = string.Empty,
				loopSe = string.Empty,
			},
			new RiskData()
			{
				level = 1,
				threshold = 30f,
				colorCode = "255,204,0",
				oneShotSe = string.Empty,
				loopSe = string.Empty,
			},
			new RiskData()
			{
				level = 2,
				threshold = 50f,
				colorCode = "255,84,0",
				oneShotSe = string.Empty,
				loopSe = string.Empty,
			},
			new RiskData()
			{
				level = 3,
				threshold = 80f,
				colorCode = "254,0,0",
				isDrawCaution = 1,
				oneShotSe = string.Empty,
				loopSe = string.Empty,
			},
			new RiskData()
			{
				level = 3,
				threshold = 100f,
				colorCode = "254,0,0",
				isDrawCaution = 1,
				oneShotSe = string.Empty,
				loopSe = string.Empty,
			},
		};

		public class RiskData
		{
			public int level;
			public float threshold;
			public string colorCode;
			/// <summary>
			/// Integer flag; the defaults above set it to 1 only for the two highest entries.
			/// </summary>
			public int isDrawCaution;
			public string oneShotSe;
			public string loopSe;
		}
	}

	/// <summary>
	/// ランキングイベント情報
	/// </summary>
	[System.Serializable]
	public class RankingEventInfo
	{
		/// <summary>
		/// Ghost is a FriendInfo with added sTimes and dmyUnit fields.
		/// </summary>
		[System.Serializable]
		public class Ghost : FriendInfo
		{
			public int[] sTimes;
            public FriendInfo dmyUnit;
		}
		public Ghost[] ghosts;
		public string startCamAsset;

        //ライバル情報
        public int rivalPower = -1;
		public string rivalBonus = string.Empty;
		public int colorR = 255;
		public int colorG = 255;
		public int colorB = 255;

		/// <summary>
		/// Needs rivalPower of at least 0 and a non-empty rivalBonus. With the defaults of -1 and
		/// empty this is false; a rivalPower of exactly 0 with a bonus counts as rival info.
		/// </summary>
		public bool IsRivalInfo()
		{
			return ( rivalPower >= 0 && !string.IsNullOrEmpty( rivalBonus ) );
		}
		public Color GetRivalInfoColor()
		{
			// Maps 0–255 channels to 0–1 with alpha fixed at 1: colorR 255 gives 1.0 and 128 gives
			// about 0.502. The 255 defaults give white.
			return new Color( colorR / (float)255, colorG / (float)255, colorB / (float)255, 1f );
		}
	}

	/// <summary>
	/// コマンドイベントリソース情報
	/// </summary>
	[System.Serializable]
	public class CommandEventResourceInfo
	{
		public int id = -1;
		public int type;
		public string name = string.Empty;
		public string val = string.Empty;
		public int time;
		public int requiredNum;
		public int isShowBg;

		public bool IsShowBg
		{
			get { return this.isShowBg != 0; }
		}

		public bool IsAsset
		{
			get { return !string.IsNullOrEmpty( this.name ); }
		}

		public string GetAssetPath()
		{
			// Example: name "X" gives "Logo/Prefabs/QuickTimerEvent/X.prefab"; callers test
			// IsAsset first, since an empty name would still build a path.
			return "Logo/Prefabs/QuickTimerEvent/" + this.name + ".prefab";
		}

		public float Time
		{
			get
			{
				// Converts milliseconds to seconds: 1500 gives 1.5f.
				return this.time * 0.001f;
			}
		}
	}

	[System.Serializable]
	public class PlayableAIInfo
	{
		public int cId;
		public int orderNo;
		public int assetType;
		public string aiAssetName;
		public float waitMinSec;
		public float waitMaxSec;
		public float lowHpThreshold;
		public float lowHpEscRate;
		public float lowHpEscDistance;
		public float avoidRate;
		public float aimDistance;
		public float attackRange;
		public float skillAttackRate;
		public float skillHealRate;
		/// <summary>
		/// The only field here with a non-zero default; FriendAIInfo below uses 2 for the same
		/// setting.
		/// </summary>
		public float sensorAreaUpRate = 1;				// センサー感知範囲UP率
	}

	public class FriendAIInfo
	{
		/// <summary>
		/// Every tuning field except waitMinSec and aimDistance has a non-zero default, so a new
		/// instance starts with usable values.
		/// </summary>
		public string aiAssetName = "FriendAI_001001";		// AIアセット名
		public float waitMinSec;							// 行動待機秒数（最小）
		public float waitMaxSec = 0.5f;						// 行動待機秒数（最大）
		public float lowHpThreshold = 0.3f;					// HP低下閾値
		public float lowHpEscRate = 0.8f;					// HP低下時に逃げる確率
		public float lowHpEscDistance = 6f;					// HP低下時に逃げる距離
		public float avoidRate = 0.3f;						// 回避確率
		public float aimDistance;							// ロックオン距離
		public float skillAttackRate = 0.5f;				// スキルを使う確率
		public float skillHealRate = 1f;					// 回復スキルを使う確率
		public float sensorAreaUpRate = 2f;					// センサー感知範囲UP率
	}

	[System.Serializable]
	public class ExtraCameraInfo
	{
		public int forceLookEnemy;          // 強制ロックオン
		public float forceRotateHLeapTime;  // 強制ロックオンの時、ターゲットの水平回転を追従するまでの時間（秒）
		public float rotateHLimit;          // 水平回転の上限
		public int autoZoom;                // オートズーム
		public UIInfo uiInfo;               // UI情報

		[System.Serializable]
		public class UIInfo
		{
			public string btnOnTexPath;     // 強制ロックオン中のボタンテクスチャパス
			public string btnOffTexPath;    // ボタンテクスチャパス
		}

		public bool IsForceLookEnemy
		{
			// IsForceLookEnemy and IsAutoZoom need exactly 1; other non-zero values read as false.
			get { return this.forceLookEnemy == 1; }
		}
		public bool IsAutoZoom
		{
			get { return this.autoZoom == 1; }
		}
		public bool HasUI
		{
			// Tests only that uiInfo exists, not that its texture paths are set.
			get { return this.uiInfo != null; }
		}
	}

    /// <summary>
    /// リレークエストアクション情報
    /// </summary>
    [System.Serializable]
    public class RelayQuestAction
    {
        public int id;
        public List<string> actionNames = new List<string>();

        public static int FloorInActionIndex = 0;
        public static int FloorOutActionIndex = 1;
    }


	/// <summary>
	/// 会話イベントの情報
	/// </summary>
	public class TalkData
	{
		public float time;
		public float speed;
		public int logoClear;

		public string icon = String.Empty;
		public string text = String.Empty;
		public string textBg = String.Empty;
		public string textColor = String.Empty;
		public string se = String.Empty;
		public string logo = String.Empty;

		public string GetIconPath()
		{
			// Example: icon "X" gives "TexturesDL/StageTalkEvent/Icon/X.png".
			return "TexturesDL/StageTalkEvent/Icon/" + this.icon + ".png";
		}

		public string GetLogoPath()
		{
			// Example: logo "X" gives "Logo/Prefabs/X.prefab".
			return "Logo/Prefabs/" + this.logo + ".prefab";
		}

		public Texture2D GetIconTexture()
		{
			// Compares with string.Empty by ==, so only an empty icon returns early; a null icon
			// goes on to build a path.
			if ( this.icon == string.Empty )
			{
				return null;
			}

			string path = GetIconPath();

			// The as-cast yields null when the loaded object is not a Texture2D, so callers still
			// need a null check.
			return Singleton< ResourceManager >.I.Load( path ) as Texture2D;
		}
	}
	[System.Serializable]
	public class StageTalkEvent
	{
		public List<TalkData> data = new List<TalkData>();

		public int triggerType;
		public int stageId;
		public int val1;
		public int val2;
		public int val3;
		/// <summary>
		/// -1 default, distinct from any assigned id of 0 or more.
		/// </summary>
		public int eventId = -1;
	}

	/// <summary>
	/// Tips表示用スタートID、エンドID
	/// </summary>
	[System.Serializable]
	public class QuestTips
	{
		public int startId;
		public int endId;

		public int startTipsIndex
		{
			// Turns 1-based ids into 0-based indexes and clamps non-positive ids to 0: startId 1
			// gives 0, 5 gives 4, and 0 or -3 give 0.
			get { return ( this.startId <= 0 ) ? 0 : this.startId - 1; }
		}
		public int endTipsIndex
		{
			get { return ( this.endId <= 0 ) ? 0 : this.endId - 1; }
		}
	}

	/// <summary>
	///  ヘルプ情報
	/// </summary>
	public class StageHelpInfo
	{
		public int stageId;				// ステージID
		public string title;			// タイトル
		public List<string> assets;		// アセットリスト
		public bool isOpened;				// 開かれているかどうか
		public bool isViewHelp;				// 確認済みかどうか

		public List<string> AssetsPath()
		{
			// Maps each asset name through AssetModel.Quest.GetInfoAssetPath in order; assets has
			// no initializer, so it must be non-null here.
			List<string> list = new List<string>();
			for( int i = 0; i < assets.Count; ++i )
			{
				list.Add( AssetModel.Quest.GetInfoAssetPath( assets[ i ] ) );
			}

			return list;
		}
	}

	public class MonsterAdviceParam
	{
		public int condition;										// カウント条件
		public List<int> count;										// カウント数
		public List<int> disableSIds;								// 無効ステージIDリスト
		public string target;										// 発動ターゲット
		public string title;										// アドバイスタイトル
		public string body;											// アドバイス本文
		
		/// <summary>
		/// Runtime state only: the count grows through SatisfiedCountUp, and ResetStatus zeroes it
		/// and sets a 40-second window during which CanShow is false.
		/// </summary>
		private int m_SatisfiedCount;								// 条件を満たしたカウント数
		private float disableShowTime;								// アドバイス非表示の期限

		public bool IsSatisfyTarget(string _target)
		{
			// A null _target matches any advice; otherwise target must equal it exactly.
			if(_target == null ||
				target == _target)
			{
				// Then the current stage must not be disabled: this passes when Util.Empty reports
				// disableSIds empty or when the list lacks the current stage id. It reads the
				// InGameManager singleton, which must exist.
				if(Util.Empty(disableSIds) || 
					!disableSIds.Contains(
						Singleton<InGameManager>.I.currentStageId)
					)
				{
					return true;
				}
			}

			return false;
		}

		public void SatisfiedCountUp()
		{
			m_SatisfiedCount++;
		}

		public void ResetStatus()
		{
			m_SatisfiedCount = 0;
			// Time.time is game time in seconds, so the advice stays hidden for 40 seconds after
			// the reset.
			disableShowTime = Time.time + 40f;
		}

		public bool CanShow(int _adviceFrequencyLevel)
		{
			// count is indexed by the frequency level, so the level must be a valid index.
			// Example: count [3,5], level 1, five satisfied calls and a reset at t=10 give true
			// only after t=50. disableShowTime starts at 0, so before any reset only the count
			// limits showing once Time.time is above 0.
			return (m_SatisfiedCount >= count[_adviceFrequencyLevel]
				&& disableShowTime < Time.time);
		}
	}

	/// <summary>
	/// 主人公のステータス補正値
	/// </summary>
	[System.Serializable]
	public class TownParams : UserStatusModel.AddParameter
	{
		/// <summary>
		/// Extends UserStatusModel.AddParameter with the owning userId.
		/// </summary>
		public int userId;
	}

	/// <summary>
	/// ハンデ情報
	/// </summary>
	[System.Serializable]
	public class Handicap
	{
		public int handicapFlag;        // ハンデフラグ
		/// <summary>
		/// Each XorInt flag is read by casting to int; handicapFlag above is a plain int.
		/// </summary>
		public XorInt InitHP = (XorInt)0;            // 初期HPハンデ
		public XorInt ForceFlgInitHP = (XorInt)0;    // 初期HPハンデ有効フラグ
		public XorInt InitSP = (XorInt)0;            // 初期SPハンデ
		public XorInt ForceFlgInitSP = (XorInt)0;   // 初期SPハンデ有効フラグ
		public XorInt AddSPR = (XorInt)0;            // SP回復速度ハンデ
		public XorInt BanHeal = (XorInt)0;           // 回復禁止ハンデ
		public XorInt BanNearAttack = (XorInt)0;     // 近接攻撃禁止ハンデ
		public XorInt BanFarAttack = (XorInt)0;      // 遠隔攻撃禁止ハンデ
		public XorInt BanReinforcement = (XorInt)0;  // 増援禁止フラグ
		public XorInt BanOperation = (XorInt)0;      // 自由操作禁止フラグ
		public XorInt BanChangeForm = (XorInt)0;     // フォーメーション変更禁止フラグ
		public XorInt BanHpHealAll = (XorInt)0;      // 全体HP回復禁止フラグ
		public XorInt BanSpHealAll = (XorInt)0;      // 全体SP回復禁止フラグ
		public XorInt NoTown = (XorInt)0;            // ステータス強化禁止フラグ

		// ハンデデータ
		public List<HandicapData> data = new List<HandicapData>();

		public bool IsHandicap
		{
			get { return this.handicapFlag != 0; }
		}
		public bool IsHandicapHP
		{
			// IsHandicapHP and IsHandicapSP read the force flags, not InitHP or InitSP, so an
			// initial value without its flag reports false.
			get { return (int)this.ForceFlgInitHP != 0; }
		}
		public bool IsHandicapSP
		{
			get { return (int)this.ForceFlgInitSP != 0; }
		}
		/// <summary>
		/// Each ban or restriction property casts its XorInt to int and treats any non-zero value
		/// as set.
		/// </summary>
		public bool IsBanOnHeal
		{
			get { return (int)this.BanHeal != 0; }
		}
		public bool IsBanOnNearAttack
		{
			get { return (int)this.BanNearAttack != 0; }
		}
		public bool IsBanOnFarAttack
		{
			get { return (int)this.BanFarAttack != 0; }
		}
		public bool IsBanOnReinforcement
		{
			get { return (int)this.BanReinforcement != 0; }
		}
		public bool IsBanOnOperation
		{
			get { return (int)this.BanOperation != 0; }
		}
		public bool IsBanOnChangeForm
		{
			get { return (int)this.BanChangeForm != 0; }
		}
		public bool IsBanHpHealAll
		{
			get { return (int)this.BanHpHealAll != 0; }
		}
		public bool IsBanSpHealAll
		{
			get { return (int)this.BanSpHealAll != 0; }
		}
		public bool IsNoTown
		{
			get { return (int)this.NoTown != 0; }
		}
	}

	[System.Serializable]
	public class HandicapData
	{
		public int id;		// ハンデ固有ID
		public int handicapId;
		public int effect;		// ハンデ効果タイプ
		public int orderNo;		// ハンデ効果実行順
		public int val1;		// 引数１
		public int val2;		// 引数２
		public int thunderBlock;
	}

	[System.Serializable]
	public class ContinueCostList
	{
		public int one;
		public int all;
	}

	[System.Serializable]
	public class StyleData
	{
		public int styleId;
		public int type;
		public List<SkillList> skills = new List<SkillList>();

		public class SkillList
		{
			public int skillId;
			public int type;
		}
	}

	[System.Serializable]
	public class PartySkillInfo
	{
		public int uId;
		public int ptsId;
		public int ptsType;
		public int ptsNum1;
		public int ptsNum2;
		public int ptsNum3;
		public int ptsNum4;
		public int ptsWType;
		public int ptsTType;
		public int ptsElementType;
		public int ptsEventType;
		public int ptsEffect;
	}

    [System.Serializable]
    public class CoopInitialPosition
    {
        public float posX;       // コプレイ時の初期位置 X
        public float posZ;      // コプレイ時の初期位置 Z
        public float rotateY;   // コプレイ時の初期方向 Y角度(degree)
        public int slotIndex;   // 初期位置リストのIndex

        public Vector3 StartPosition
        {
            // Y is fixed at 0, and rotateY is not part of this vector; rotation must be built
            // separately.
            get{ return new Vector3(this.posX, 0.0f, this.posZ); }
        }
    }

	[System.Serializable]
	public class RetryInfo
	{
		public int enable;			// リトライ有効かどうか
		public int blankTime;		// 待機時間

		public bool Enable
		{
			// Any non-zero enable value counts as on.
			get { return this.enable != 0; }
		}
	}

	[System.Serializable]
	public class QuestPassiveItemSkillInfo
	{
		public UserStatusModel.AddPassiveSkill skillInfo;
		public string bgm;
		public int notChangeBgm;
	}

	[System.Serializable]
	public class CardGroupInfo
	{
		public string bgmId = string.Empty;
        public string bossBgmId = string.Empty;

        public List<TargetCardInfo> stCrds = new List<TargetCardInfo>();
        public List<UserStatusModel.AddPassiveSkill> addPS = new List<UserStatusModel.AddPassiveSkill>();

		public class TargetCardInfo
		{
			public int cId;
			/// <summary>
			/// effectId -1 and the empty seName defaults make cards without resonance effects fail
			/// the positive and non-empty tests in the static resonance lookups.
			/// </summary>
			public int effectId = -1;
			public string seName = string.Empty;
			/// <summary>
			/// These ids are matched by value against addPS entries in
			/// GetCoopResonancePassiveSkillList.
			/// </summary>
			public List<XorInt> psId = new List<XorInt>();
		}
	}

	public class ScoreBorder
	{
		public int id;     // スコアボーダID
		public int score;  // 閾値
		public int rank;   // ランク
		public string se;  // 通知音
	}

	public class RequestSendForm
	{
		public string qt;
		public int	  qid;
		public int    did;
		public int    fid;		// フレンドID
		public int   fcid;
		public int   fwid;
		public int   hard;
		public bool  retry;		// Retry
		public int   acceptLostBoost;
		public int   bBoostType;
		public int   retryType;
		public int   smid;
		public string eUwId;
	}

	public class RequestCoop
	{
		public string id;
		public string questToken;
		public int gt;

        public static string path = "ajax/coop2/coopgenerate";
        /// <summary>
        /// gameType reads and writes gt directly, so both names share one stored value.
        /// </summary>
        public int gameType { get { return this.gt; } set { this.gt = value; } }
	}

	[System.Serializable]
	public class SubMission
	{
		public int id;				// id
		public string name;				// クリア条件
		public int clearStatus;				// クリア状態
		public int category;				// 表示クリア条件種類
		public string listenerObjectName;				// イベント通知を受け取るゲームオブジェクト名
		public int checkValue;				// クリア判定で使用する値1
		public int checkValue2;				// クリア判定で使用する値2
		public int checkValue3;				// クリア判定で使用する値3
		public int checkValue4;			// クリア判定で使用する値4
		public string comparer;				// クリア達成判定時の比較子
		public int clearFlag;
		public int type;
		public int pauseViewStatus = -1;		// ポーズメニューでの表示状態

		public bool IsValidRespons
		{
			// The -1 default makes this false; any other value, including 0, makes it true, and 1
			// also makes IsClearAtStart true.
			get { return this.pauseViewStatus != -1; }
		}

		public bool IsClearAtStart
		{
			get { return this.pauseViewStatus == 1; }
		}

		public bool IsCleared
		{
			// clearStatus of 3 or more counts as cleared: 2 gives false, 3 or 4 give true.
			get { return this.clearStatus >= 3; }
		}
	}

	[System.Serializable]
	public class Stage
	{
		public class EnemyParam
		{
			public bool IsBossAppearText
			{
				// True for any non-empty boss appear text.
				get { return string.IsNullOrEmpty( this.bossAppearText ) == false; }
			}


			public XorInt smonId;
			public XorInt monsterId;
			public XorInt strongFlag;
			public XorInt hp;
			public XorInt atk;
			public XorInt def;
			public XorInt hit;
			public XorInt agi;
			public XorInt exp;
			public XorInt gold;
			public XorInt aether;
			public XorInt ai;
			/// <summary>
			/// The five elemental attack values default to 100, as does enemyDamageRate; barrierHp
			/// and bossHpGaugeType default to 0.
			/// </summary>
			public XorInt eFireAtk = (XorInt)100;
			public XorInt eWaterAtk = (XorInt)100;
			public XorInt eThunderAtk = (XorInt)100;
			public XorInt eDarkAtk = (XorInt)100;
			public XorInt eLightAtk = (XorInt)100;
			public float range;
			public float scale;
			public XorInt level;
			public XorInt weaponId;
			public XorInt scoreKey1;
			public XorInt scoreVal1;
			public XorInt scoreVal2;
			public XorInt sv12;
			public XorInt healAtkId;
			public XorInt healValMax;
			public XorInt defEffectId;
			public XorInt barrierHp = (XorInt)0;
			/// <summary>
			/// The -1 default keeps the enemy apart from any parameter box with an id of 0 or more.
			/// </summary>
			public XorInt paramBoxId = (XorInt)(-1);	// パラメータ調整用のボックス情報ID(-1の時は通常エネミー)
			public XorInt bossHpGaugeType = (XorInt)0;	// ボスHPゲージタイプ
			public XorInt enemyDamageRate = (XorInt)100;	// 被ダメージ倍率
			public string skillIds;
			public string weaponIds;
			public string jobIds;
			public string accessoryIds;
			public string itemData;
			public string bounds;
			public string boundsCondition;
			public string elementTypes;
			public string bossAppearText;

			public XorInt scoreVal1_2
			{
				get { return this.sv12; }
			}

			// human or monster
			public bool IsHuman
			{
				get
				{
					// Reads the eighth digit from the right: monsterId 130012345 / 10000000 is 13,
					// and 13 % 10 is 3, so this is true; 120012345 gives 2 and false.
					return ( ( (int)monsterId / 10000000 ) % 10 == 3 );
				}
			}

			public int MonsterType
			{
				get
				{
					return GetMonsterType( (int)monsterId );
				}
			}

			public static int GetMonsterType( int monsterId )
			{
				// Drops the last digit and keeps the next three: 1234560 gives 123456, then 456.
				// C# % keeps the sign, so a negative id gives a negative type.
				return monsterId / 10 % 1000;
			}

			public bool HasHpGauge
			{
				// Any non-zero gauge type means the enemy shows an HP gauge.
				get { return (int)this.bossHpGaugeType != 0; }
			}
		}

		public class EnemyParamStep
		{
			/// <summary>
			/// step defaults to 0 and every scaled value to 1000.
			/// </summary>
			public XorInt step = (XorInt)0;
			public XorInt hp = (XorInt)1000;
			public XorInt atk = (XorInt)1000;
			public XorInt def = (XorInt)1000;
			public XorInt hit = (XorInt)1000;
			public XorInt agi = (XorInt)1000;
			public XorInt level = (XorInt)1000;
			public XorInt eFireAtk = (XorInt)1000;
			public XorInt eWaterAtk = (XorInt)1000;
			public XorInt eThunderAtk = (XorInt)1000;
			public XorInt eDarkAtk = (XorInt)1000;
			public XorInt eLightAtk = (XorInt)1000;
		}

		[System.Serializable]
		public class Enemy
		{
			public int id;
			public int spawnId;
			public int step;
			public int group;
			public int smonId;
			public int dropId;
			public int dropNum;
			public int spDropId;
			public int treasureId;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;
			public int passiveItemId;
			public int appear;
			public int val1;
			public int val2;
			public int stageParam;
			public int excludeType;
			public int clusterId;
			public int shareId;
			public int naviId;
			public int boss;
			public int raidBoss;
			public int usingType;
			public int randomDropGroupId;
			public string colorCode;
			/// <summary>
			/// teamId defaults to 1 rather than 0.
			/// </summary>
			public int teamId = 1;

			public bool IsBoss()
			{
				return this.boss != 0;
			}
			public bool IsStageAIBoss()
			{
				// boss 1 gives a boss and a stage AI boss; boss 2 gives a boss but not a stage AI
				// boss; 0 gives neither.
				return this.IsBoss() == true && this.boss != 2;
			}

			public bool IsRaidBoss()
			{
				return this.raidBoss != 0;
			}
			public bool IsUsing()
			{
				return this.usingType != 0;
			}
		}

		//トレジャーボックスのメンバ
		[System.Serializable]
		public class TreasureBox
		{
			public class TreasureData
			{
				public int id;				// ID
				public int dropId;				// ドロップ抽選用ID
				public int dropNum;				// ドロップ数
				public int cardId;				// カードID
				public int weaponId;				// 武器ID
				public int ornamentId;
				public int itemId;				// アイテムID
				public int randomDropGroupId;				// ランダムドロップの抽選用グループID
				public int passiveItemId;       // パッシブアイテムID
			}

			public int mapId;
			public int spawnId;
			public int rarity;				// 箱の種類
			public int scoreKey1;
			public int scoreVal1;
			public int objectId;					// オブジェクトデータID
			public string skillIds;
			public string weaponIds;
			public string accessoryIds;
			public string itemData;
			public string jobIds;
			public string bounds;
			public string boundsCondition;
			public string elementTypes;
			/// <summary>
			/// SetupTreasureGroup reads treasureDatas[0], so every box in stageTreasures needs at
			/// least one entry.
			/// </summary>
			public List<TreasureData> treasureDatas = new List<TreasureData>();
			public int appear;
			public int val1;
			public int val2;
		}

		//ワープのメンバ
		[System.Serializable]
		public class Warp
		{
			public int id;
			public int mapId;
			public int spawnId;
			public int warpStageId;
			public int moveId;
			public int appear;
			public int val1;
			public int val2;
		}

		// PlacementObject
		[System.Serializable]
		public class PlacementObject
		{
			public int id;
			public int spawnId;
			public string name;
			public int hp;				// HP
			public int atk;				// 攻撃力
			public int def;				// 防御力
			public int di;
			public int dropId;				// ドロップ抽選用ID
			public int dv1;
			public int dropNum;				// ドロップ数
			public int cardId;				// カードID
			public int cardNum;				// カード枚数
			public int weaponId;				// ドロップ武器ID
			public int ornamentId;				// 装飾品ID
			public int itemId;				// アイテムID
			public int passiveItemId;       // パッシブアイテムID
			public int target;
			public int scoreKey1;
			public int scoreVal1;
			public int sv12;
			public int atkId;
			public int[] atkIds;
			public int lv;				// レベル
			public string te;				// 会話イベント名
			public int num;
			public string skillIds;
			public string weaponIds;
			public string accessoryIds;
			public string itemData;
			public string elementTypes;
			public string jobIds;
			public string variable;
			public string bounds;
			public string boundsCondition;
			public int initHate;
			public string hps;
			public string atks;
			public string enables;
			public int disable;
			public int hpsLv;
			public int atksLv;
			public int enablesLv;

			public int dropValue1
			{
				get { return this.dv1; }
			}
			public int scoreVal1_2
			{
				get { return this.sv12; }
			}

			public string talkEventName
			{
				get { return this.te; }
			}

			// hps, atks, enables のパーサー
			List<int> perseString( string str )
			{
				// Splits on commas and keeps only the pieces int.TryParse accepts: "10,abc,30"
				// gives [10, 30], and null or empty input gives an empty list.
				List<int> li = new List<int>();

				if(str != null && ! string.IsNullOrEmpty(str))
				{
					string[] array = str.Split(',');

					li.Clear();

					int tmp = 0;
					foreach( string s in array )
					{
						if(int.TryParse(s, out tmp))
						{
							li.Add(tmp);
						}
					}
				}

				return li;
			}

			/// <summary>
			/// Each read parses the string again and returns a new list, so changing the result
			/// does not change the string field.
			/// </summary>
			public List< int > Hps
			{
				get { return this.perseString( this.hps ); }
			}

			public List< int > Atks
			{
				get { return this.perseString( this.atks ); }
			}

			public List< int > Enables
			{
				get { return this.perseString( this.enables ); }
			}
		}

		[System.Serializable]
		public class Door
		{
			public int spawnId;
			public string name;				// 名前
			public int open0;
			public int open0_val1;
			public int open0_val2;
			public int close0;
			public int close0_val1;
			public int close0_val2;
			public int atkId;
			public int atk;				// 攻撃力
		}

		[System.Serializable]
		public class Floor
		{
			public int     body;
			public int    unit;
			public int direction;
			public string    txt;
		}

		[System.Serializable]
		public class StageMapCameraInfo
		{
			public int id;          // ID
			public int mode;        // モードタイプ
			public int stageId;     // ステージID
			public float posX;       // 初期位置 X
			public float posY;       // 初期位置 Y
			public int fixedDirection;
			public int fixedPosition;
			public int magnification;   // 倍率指定
			public int degree;
		}

		public class TreasureGroup
		{
			public int id = -1;
			/// <summary>
			/// Starts with capacity 1 and is filled by SetupTreasureGroup.
			/// </summary>
			public List<int> treasureIds = new List<int>(1);

			public bool IsOpened
			{
				get
				{
					// True as soon as any id in the group appears in the in-game result's
					// openTreasureIds. The XorInt list is converted again for each id checked, and
					// the InGameManager singleton must exist.
					for(int i = 0; i < this.treasureIds.Count; ++i )
					{
						if(Util.XorIntListToIntArray(Singleton<InGameManager>.I.result.openTreasureIds).Contains(this.treasureIds[i]))
						{
							return true;
						}
					}
					return false;
				}
			}
		}


		/// <summary>
		/// Defaults to 1.
		/// </summary>
		public int failedTargetDeath = 1;
		public List<EnemyParam>       stageEnemyParams = new List<EnemyParam>();	// ステージエネミーパラメータリスト
		public List<EnemyParamStep> enemyParamSteps = new List<EnemyParamStep>();	// ステージエネミーパラメータ刻みリスト

		public List<Enemy>              stageEnemies = new List<Enemy>();
		public List<Warp>                stageWarps = new List<Warp>();
		public List<TreasureBox>      stageTreasures = new List<TreasureBox>();
		public List<PlacementObject> stageObjects = new List<PlacementObject>();
		public List<Door>              stageDoors = new List<Door>();
		public List<StageMapCameraInfo> stageMapCameraInfoDatas = new List<StageMapCameraInfo>();	// ステージごとのカメラ情報

		public int stageId;
		public int mapId;
		public string     ev;
		public string  evArg;
		public string sTalk;
		public string eTalk;
		public int routeId;
		public int atkId;
		public int hideMapFlag;				// マップ非表示フラグ

		public string sCaption;				// 階層切り替わり時に表示するキャプション
		public string sClearReq;				// 次の階層へ進むのに必要な条件
		public Floor dFloor;

		public int stopClearTrigger;

		public string      startBgm;			//  BGM

		public int cameraFixFlg;

        public bool notSkipFlag;
		public bool notBossAppearFlag;

		/// <summary>
		/// Set by SetupTreasureGroup and never cleared in this class, so grouping runs once per
		/// Stage and later edits to stageTreasures are not regrouped.
		/// </summary>
		bool isDoneSetupTreasureGroup = false;

		public bool IsHideMapStage
		{
			// Only the exact value 1 hides the map.
			get { return (this.hideMapFlag == 1) ? true : false; }
		}

		public List<int> DropWeaponIds()
		{
			// Collects weapon ids from enemies, then treasure data, then placement objects,
			// keeping duplicates. Enemies and objects are filtered by a non-zero id, treasure data
			// by a positive id.
			List<int> weaponIds = new List<int>();
			foreach (Enemy e in stageEnemies)
			{
				if (e.weaponId == 0) continue;
				weaponIds.Add(e.weaponId);
			}

			for (int i = 0; i < stageTreasures.Count; ++i )
			{
				var t = stageTreasures[ i ];
				for( int j = 0; j < t.treasureDatas.Count; ++j )
				{
					int weaponId = t.treasureDatas[ j ].weaponId;
					if( weaponId <= 0 )
					{
						continue;
					}
					weaponIds.Add( weaponId );
				}
			}

			foreach (PlacementObject o in stageObjects)
			{
				if (o.weaponId == 0) continue;
				weaponIds.Add(o.weaponId);
			}

			return weaponIds;
		}

		public List<int> DropCardIds()
		{
			// All three sources are filtered by a positive card id; duplicates are kept in source
			// order.
			List<int> cardIds = new List<int>();
			foreach (var enemy in stageEnemies.FindAll(
				(i) => (i.cardId > 0)))
			{
				cardIds.Add(enemy.cardId);
			}

			foreach (var t in stageTreasures)
			{
				foreach (var d in t.treasureDatas.FindAll(
					(i) => (i.cardId > 0)))
				{
					cardIds.Add(d.cardId);
				}
			}

			foreach (var o in stageObjects.FindAll(
				(i) => (i.cardId > 0)))
			{
				cardIds.Add(o.cardId);
			}
			return cardIds;
		}

		public List<int> DropItemIds()
		{
			// Same order and positive-id filter as the card list, for item ids.
			List<int> itemIds = new List<int>();
			foreach (var enemy in stageEnemies.FindAll(
				(i) => (i.itemId > 0)))
			{
				itemIds.Add(enemy.itemId);
			}

			for (int i = 0; i < stageTreasures.Count; ++i )
			{
				var t = stageTreasures[ i ];
				for (int j = 0; j < t.treasureDatas.Count; ++j)
				{
					int itemId = t.treasureDatas[ j ].itemId;
					if (itemId <= 0)
					{
						continue;
					}
					itemIds.Add(itemId);
				}
			}

			foreach (var o in stageObjects.FindAll(
				(i) => (i.itemId > 0)))
			{
				itemIds.Add(o.itemId);
			}

			return itemIds;
		}

		public List<int> DropOrnamentIds()
		{
			// Enemies and objects are filtered by a positive ornament id, treasure data by a
			// non-zero one.
			List<int> ornamentIds = new List<int>();
			foreach (var enemy in stageEnemies.FindAll((o) => (o.ornamentId > 0)))
			{
				ornamentIds.Add(enemy.ornamentId);
			}
			for (int i = 0; i < stageTreasures.Count; ++i )
			{
				var t = stageTreasures[ i ];
				for (int j = 0; j < t.treasureDatas.Count; ++j)
				{
					int ornamentId = t.treasureDatas[j].ornamentId;
					if (ornamentId == 0)
					{
						continue;
					}
					ornamentIds.Add(ornamentId);
				}
			}
			foreach (var o in stageObjects.FindAll((o) => (o.ornamentId > 0)))
			{
				ornamentIds.Add(o.ornamentId);
			}
			return ornamentIds;
		}

        public List<int> DropPassiveItemIds()
        {
            // Uses the same source order and filters as DropOrnamentIds, applied to passiveItemId.
            List<int> ornamentIds = new List<int>();
            foreach (var enemy in stageEnemies.FindAll((o) => (o.passiveItemId > 0)))
            {
                ornamentIds.Add(enemy.passiveItemId);
            }
            for (int i = 0; i < stageTreasures.Count; ++i)
            {
                var t = stageTreasures[i];
                for (int j = 0; j < t.treasureDatas.Count; ++j)
                {
                    int ornamentId = t.treasureDatas[j].passiveItemId;
                    if (ornamentId == 0)
                    {
                        continue;
                    }
                    ornamentIds.Add(ornamentId);
                }
            }
            foreach (var o in stageObjects.FindAll((o) => (o.passiveItemId > 0)))
            {
                ornamentIds.Add(o.passiveItemId);
            }
            return ornamentIds;
        }

		/// <summary>
		/// EnemyクラスのSpDropIdを取得する。
		/// </summary>
		/// <returns></returns>
        public List<int> DropSpItemIds()
        {
			// Only enemies contribute; treasure data and placement objects have no spDropId.
			List<int> spItemIds = new List<int>();
			foreach (var enemy in stageEnemies.FindAll(
				(o) => (o.spDropId > 0)))
			{
				spItemIds.Add(enemy.spDropId);
			}
			return spItemIds;
        }

		/// <summary>
		/// カメラ固定フラグ
		/// </summary>
		public bool IsCameraFix
		{
			get { return this.cameraFixFlg == 1; }
		}

		public void SetupTreasureGroup()
		{
			// Makes the call idempotent: a second call returns at once and keeps the groups
			// already built.
			if(this.isDoneSetupTreasureGroup)
			{
				return;
			}

			List<int> checkedTreasureIds = new List<int>();
			List<int> sameTreasureIds = new List<int>();
			// Cleared before rebuilding, so groups come only from this pass.
			this.treasureGroups.Clear();

			int groupId = 0;

			if( this.stageTreasures != null && this.stageTreasures.Count > 0 )
			{
				for(int i = 0; i < this.stageTreasures.Count; ++i)
				{
					var treasure = this.stageTreasures[i];
					// Skips a box whose first data id is already grouped. Example: box A (spawn 1,
					// ids 10,11), B (spawn 2, id 20), C (same spawn and conditions as A, id 30)
					// give group 0 = {10,11,30} and group 1 = {20}, and C is skipped when reached.
					if(checkedTreasureIds.Contains(treasure.treasureDatas[0].id))
					{
						continue;
					}

					sameTreasureIds.Clear();
					AddGroupTreasures(sameTreasureIds, checkedTreasureIds, treasure);

					// Only later boxes are compared, since earlier matches have already pulled
					// their ids into an earlier group.
					for(int j = i+1; j < this.stageTreasures.Count; ++j)
					{
						var sameCondiTreasure = this.stageTreasures[j];
						if(IsSameTreasureForUser(treasure, sameCondiTreasure))
						{
							AddGroupTreasures(sameTreasureIds, checkedTreasureIds, sameCondiTreasure);
						}
					}

					// Group ids count up from 0 in creation order; each group holds at least the
					// first id of the box that opened it.
					var t = new TreasureGroup();
					t.id = groupId;
					t.treasureIds.AddRange(sameTreasureIds);
					this.treasureGroups.Add(t);
					groupId++;
				}
			}

			this.isDoneSetupTreasureGroup = true;
		}

		private void AddGroupTreasures(List<int> sameTreasureIds, List<int> checkedIds, TreasureBox treasure)
		{
			// Each unseen data id goes into both the current group and the shared seen list, so no
			// id ever lands in two groups.
			for(int i = 0; i < treasure.treasureDatas.Count; ++i)
			{
				int checkId = treasure.treasureDatas[i].id;
				if(!checkedIds.Contains(checkId))
				{
					sameTreasureIds.Add(checkId);
					checkedIds.Add(checkId);
				}
			}
		}
		private bool IsSameTreasureForUser(TreasureBox t1, TreasureBox t2)
		{
			// Compares only spawnId, appear, val1 and val2; mapId, rarity and the data ids play no
			// part.
			if(t1 == null || t2 == null)
			{
				return false;
			}

			// 出現位置と出現条件が同じならば同じ宝箱とみなす
			if(t1.spawnId == t2.spawnId
				&& t1.appear == t2.appear
				&& t1.val1 == t2.val1
				&& t1.val2 == t2.val2)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Filled only by SetupTreasureGroup; it stays empty until that method runs.
		/// </summary>
		public List<TreasureGroup> treasureGroups = new List<TreasureGroup>(1);
	}

	[System.Serializable]
	public class Monster
	{
		public int id;
		public string name;

		/// <summary>
		/// スタイルID
		/// </summary>
		public int styleId;

		/// <summary>
		/// 火属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int fireBlock;

		/// <summary>
		/// 水属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int waterBlock;

		/// <summary>
		/// 雷属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int thunderBlock;

		/// <summary>
		/// 闇属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int bb;
	
		/// <summary>
		/// 光属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int wb;
		
		/// <summary>
		/// 物理属性（斬）の攻撃を受ける際の属性倍率
		/// </summary>
		public int slashBlock;

		/// <summary>
		/// 物理属性（打）の攻撃を受ける際の属性倍率
		/// </summary>
		public int beatBlock;

		/// <summary>
		/// 物理属性（刺）の攻撃を受ける際の属性倍率
		/// </summary>
		public int stabBlock;

		/// <summary>
		/// 魔法属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int magicBlock;

		/// <summary>
		/// モンスター属性の攻撃を受ける際の属性倍率
		/// </summary>
		public int monsterBlock;

		/// <summary>
		/// 火属性の攻撃を吸収する率
		/// </summary>
		public int fireAbsorpt;

		/// <summary>
		/// 水属性の攻撃を吸収する率
		/// </summary>
		public int waterAbsorpt;

		/// <summary>
		/// 雷属性の攻撃を吸収する率
		/// </summary>
		public int thunderAbsorpt;

		/// <summary>
		/// 闇属性の攻撃を吸収する率
		/// </summary>
		public int blackAbsorpt;

		/// <summary>
		/// 光属性の攻撃を吸収する率
		/// </summary>
		public int whiteAbsorpt;

		/// <summary>
		/// 索敵範囲
		/// </summary>
		public float range;
		public float angle;
		public float speed; // スピード

		/// <summary>
		/// ノックバック１耐性値
		/// </summary>
		public int knockBack1;

		/// <summary>
		/// ノックバック２耐性値
		/// </summary>
		public int knockBack2;

		/// <summary>
		/// ノックバック３耐性値
		/// </summary>
		public int knockBack3;

		/// <summary>
		/// ひるみ耐性値
		/// </summary>
		public int faint;

		/// <summary>
		/// 炎上耐性値
		/// </summary>
		public int flame;

		/// <summary>
		/// スロー耐性値
		/// </summary>
		public int slow;

		/// <summary>
		/// ショック耐性値
		/// </summary>
		public int shock;

		/// <summary>
		/// 移動不可耐性値
		/// </summary>
		public int dontmove;

		/// <summary>
		/// 毒耐性値
		/// </summary>
		public int poison;

		/// <summary>
		/// 暗闇耐性値
		/// </summary>
		public int dark;

		/// <summary>
		/// 凍結耐性値
		/// </summary>
		public int freeze;

		/// <summary>
		/// 睡眠耐性値
		/// </summary>
		public int sleep;

		/// <summary>
		/// 感染耐性値
		/// </summary>
		public int infect;

		/// <summary>
		/// 粘着耐性値
		/// </summary>
		public int stickiness;

		/// <summary>
		/// 時間遅延耐性値
		/// </summary>
		public int timescale;

		/// <summary>
		/// 時間停止耐性値
		/// </summary>
		public int timestop;

		/// <summary>
		/// 行動キャンセル耐性値
		/// </summary>
		public int actioncancel;

		/// <summary>
		/// 上位睡眠耐性値
		/// </summary>
		public int superiorsleep;

		/// <summary>
		/// 上位炎上耐性値
		/// </summary>
		public int superiorflame;

		/// <summary>
		/// ロックオン耐性値
		/// </summary>
		public int lockon;

		/// <summary>
		/// 支配耐性値
		/// </summary>
		public int dominant;

		/// <summary>
		/// 上位ひるみ耐性値
		/// </summary>
		public int superiorfaint;
		
		/// <summary>
		/// 攻撃力ダウン耐性値
		/// </summary>
		public int atkDown;

		/// <summary>
		/// 防御力ダウン耐性値
		/// </summary>
		public int defDown;

		/// <summary>
		/// 属性ダウン耐性値
		/// </summary>
		public int elementDown;

		/// <summary>
		/// SP回復速度ダウン耐性値
		/// </summary>
		public int sprDown;

		/// <summary>
		/// ステータスダウン耐性値
		/// </summary>
		public int statusDown;

		/// <summary>
		/// パラメータダウン耐性値
		/// </summary>
		public int paramDown;

		/// <summary>
		/// 回復・強化ブロック
		/// </summary>
		public int healAndEnhanceBlock;

		public int weakDown;

		/// <summary>
		/// モデルデータのIDキー
		/// </summary>
		public int modelId;

		/// <summary>
		/// モンスターの大きさ
		/// </summary>
		public float   height;
		public int shaderType;

		/// <summary>
		/// スキルID1
		/// </summary>
		public int skillId1;
		/// <summary>
		/// スキルID2
		/// </summary>
		public int skillId2;
		/// <summary>
		/// スキルID3
		/// </summary>
		public int skillId3;
		/// <summary>
		/// スキルID4
		/// </summary>
		public int skillId4;
		/// <summary>
		/// スキルID5
		/// </summary>
		public int skillId5;
		/// <summary>
		/// スキルID6
		/// </summary>
		public int skillId6;
		/// <summary>
		/// スキルID7
		/// </summary>
		public int skillId7;
		/// <summary>
		/// スキルID8
		/// </summary>
		public int skillId8;
		/// <summary>
		/// スキルID9
		/// </summary>
		public int skillId9;
		/// <summary>
		/// スキルID10
		/// </summary>
		public int skillId10;
		/// <summary>
		/// スキルID11
		/// </summary>
		public int skillId11;
		/// <summary>
		/// スキルID12
		/// </summary>
		public int skillId12;
		/// <summary>
		/// 登場時のスキルID
		/// </summary>
		public int appearSkillId;
		/// <summary>
		/// ボスカメラ演出のスキルID
		/// </summary>
		public int bossCameraSkillId;
		/// <summary>
		/// 撃破時のスキルID
		/// </summary>
		public int deathSkillId;

		/// <summary>
		/// 種族ID
		/// </summary>
		public int race;
		public int race2;
		public int race3;

		public int motionSubType = 0;
		public int weaponClass = 0;
		public int weaponSubId = 0;

		public int blockType;

		/// <summary>
		/// 闇属性攻撃耐性
		/// </summary>
		public int darkBlock
		{
			get { return this.bb; }
		}

		/// <summary>
		/// 光属性攻撃耐性
		/// </summary>
		public int lightBlock
		{
			get { return this.wb; }
		}
		/// <summary>
		/// Runtime advice entries; each MonsterAdviceParam keeps its own count and cooldown.
		/// </summary>
		public List<MonsterAdviceParam> adviceInfo = new List<MonsterAdviceParam>();
	}

	public class ActionSkill
	{
		public class QuickTimeEvent
		{
			public int id;
			public int weight;

			public QuickTimeEvent()
			{
			}

			/// <summary>
			/// Copies both fields into a new object, so later changes to o do not affect the copy.
			/// </summary>
			public QuickTimeEvent( QuickTimeEvent o )
			{
				this.id = o.id;
				this.weight = o.weight;
			}
		}

		// チャージ切り替えスキルのエフェクトとSE
		public static int ChargeChangeSkillEffectId            = 8273;
		/// <summary>
		/// The effect id above and this player one are both returned by GetConditionEffectId for
		/// condition types 1 and 7 to 11; types 3 and 14 get only the first. The sound name below
		/// is returned by GetConditionSE for all of these types.
		/// </summary>
		public static int ChargeChangeSkillPlayerEffectId      = 8599;
		public static string ChargeChangeSkillSE               = "dl_skill_charge_change";

        // 必殺スキルのエフェクト
        public static int SpecialActionGaugeEffectId = 11258;
        public static int SpecialActionGaugePlayerEffectId = 11257;
        public static int SpecialActionChargeEffectId = 11259;
		public static int SpecialActionChargeEffectIdForRod = 13008;
        // 必殺スキルゲージMAX時のSE
        public static string SpecialSkillChargeSE = "dl_special_skill_charge";

		public int skillId;
		public int type;
		public int sType;
		public string name;
		public int sp;
		public int spType;
		public float range;
		public int cancel;
		public int recast;
		public int hitFlg;
		public int atkId1;
		public int atkId2;
		public int atkId3;
		public int atkId4;
		public int atkId5;

		/// <summary>
		/// タッチ攻撃フラグ
		/// </summary>
		public int ta;

		/// <summary>
		/// タッチ攻撃 アクションの長さ
		/// </summary>
		public int tal;
		public int superArmor;
		public int invincible;
		public int category;
		public int attribute;
		public int conditionType;
		public int cVal1;
		public int cVal2;
		public int cVal3;
		public int allUnitFlag;
		public int maxDamageRate = -1;

		public string cameraMotionName = string.Empty;		// カメラモーション名 
		public List<QuickTimeEvent> quickTimeEvents = new List<QuickTimeEvent>();

		public bool Touchable
		{
			get
			{
                // Reads the global player info, which must be loaded. With isTouchableFlag set, ta
                // must equal 1; otherwise any positive tal makes the skill touchable.
                if (Singleton<GlobalDataManager>.I.m_Player.info.isTouchableFlag)
                {
                    return ta == 1;
                }
                else
                {
                    return tal > 0;
                }
			}
		}

		/// <summary>
		/// タッチアクションの長さ
		/// </summary>
		public int TouchActionLength
		{
			get
			{
				return tal;
			}
		}

		/// <summary>
		/// カメラモーション強制フラグ
		/// </summary>
		public bool IsForceCameraMotion
		{
			get { return !string.IsNullOrEmpty( cameraMotionName ); }
		}

		/// <summary>
		/// タッチ攻撃のアクションで使われているエフェクトのIdを取得する
		/// </summary>
		/// <returns></returns>
		public List< int > GetTouchEffectIds()
		{
			// Returns null, not an empty list, when the skill is not touchable, so callers must
			// test for null.
			if ( !Touchable )
			{
				return null;
			}

			List< int > lsAttackTableId = new List<int>();

			// Zero ids are skipped; the rest keep the order atkId1 to atkId5, and repeated ids are
			// kept.
			if ( atkId1 != 0 )
			{
				lsAttackTableId.Add( atkId1 );
			}
			if ( atkId2 != 0 )
			{
				lsAttackTableId.Add( atkId2 );
			}
			if ( atkId3 != 0 )
			{
				lsAttackTableId.Add( atkId3 );
			}
			if ( atkId4 != 0 )
			{
				lsAttackTableId.Add( atkId4 );
			}
			if ( atkId5 != 0 )
			{
				lsAttackTableId.Add( atkId5 );
			}

			List<int> lsEffectId = new List<int>();

			foreach ( int adId in lsAttackTableId )
			{
				// Unknown attack ids are skipped. For each known one, tap indexes 0 to tal-1 are
				// turned into action ids by CharacterStateAction.GetTapActId and loaded through
				// CharacterManager; failed loads are skipped. Example: tal 3 with two known
				// attacks means up to six loads.
				if ( !AttackTable.Datas.ContainsKey( adId ) )
				{
					continue;
				}
				AttackTable.Data ad = AttackTable.Datas[ adId ];
				for ( int i = 0; i < TouchActionLength; ++i )
				{
					string actId = CharacterStateAction.GetTapActId( ad, i );

					ActionObjectTable ao = Singleton< CharacterManager >.I.LoadAction( actId ) as ActionObjectTable;

					if ( ao != null )
					{
						lsEffectId.AddRange( ao.GetEffectIds() );
					}
				}
			}

			return lsEffectId;
		}

		/// <summary>
		/// ConditionTypeが特定の値の時に使われるエフェクトのIdを取得する
		/// </summary>
		/// <returns>conditionTypeが特定の値以外の時は nullを返す</returns>
		public List<int> GetConditionEffectId()
		{
			List<int> lsEffectId = new List<int>();

			// Types 1 and 7 to 11 give both charge-change ids; 3 and 14 give only the first; any
			// other type returns null rather than an empty list.
			switch (this.conditionType)
			{
			case 1:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
				lsEffectId.Add( ChargeChangeSkillEffectId );
				lsEffectId.Add( ChargeChangeSkillPlayerEffectId );
				return lsEffectId;

			case 3:
			case 14:
				lsEffectId.Add( ChargeChangeSkillEffectId );
				return lsEffectId;
			default:
				break;
			}

			return null;
		}


		/// <summary>
		///  condition時に使われるSE名称取得
		/// </summary>
		/// <returns></returns>
		public string GetConditionSE()
		{
			// Covers every type handled by GetConditionEffectId, so both methods agree on which
			// condition types have a charge-change effect; other types give null.
			switch (this.conditionType)
			{
				case 1:
				case 3:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 14:
					return ChargeChangeSkillSE;
			}
			return null;
		}

		/// <summary>
		/// タッチ攻撃のアクションで使われているSEの名前を取得する
		/// </summary>
		public void GetTouchSeNameList( List<string> o_seNameList )
		{
			// Only atkId1 is searched, unlike GetTouchEffectIds and GetTouchWeaponBulletPrefabIds,
			// which use all five ids. Names are appended to the caller's list without removing
			// duplicates.
			if ( !Touchable || atkId1 <= 0 || !AttackTable.Datas.ContainsKey(atkId1) )
			{
				return;
			}

			AttackTable.Data ad = AttackTable.Datas[ atkId1 ];

			for ( int i = 0; i < TouchActionLength; ++i )
			{
				string actId = CharacterStateAction.GetTapActId( ad, i );

				ActionObjectTable ao = Singleton< CharacterManager >.I.LoadAction( actId ) as ActionObjectTable;
				if ( ao != null )
				{
					ao.GetSeNameList( o_seNameList );
				}
			}
		}

		/// <summary>
		/// タッチ攻撃のアクションで使われているBGMの名前を取得する
		/// </summary>
		public void GetTouchBgmNameList( List<string> o_bgmNameList )
		{
			// Uses the same atkId1-only walk as GetTouchSeNameList, for BGM names.
			if ( !Touchable || atkId1 <= 0 || !AttackTable.Datas.ContainsKey( atkId1 ) )
			{
				return;
			}

			AttackTable.Data ad = AttackTable.Datas[ atkId1 ];

			for ( int i = 0; i < TouchActionLength; ++i )
			{
				string actId = CharacterStateAction.GetTapActId( ad, i );

				ActionObjectTable ao = Singleton< CharacterManager >.I.LoadAction( actId ) as ActionObjectTable;
				if ( ao != null )
				{
					ao.GetBgmList( o_bgmNameList );
				}
			}
		}

        /// <summary>
        /// タッチ攻撃のアクションで使われているテクスチャのパスを取得する
        /// </summary>
        public void GetTouchImagePathList ( List<string> o_ImagePathList )
        {
            // Uses the same atkId1-only walk, for texture paths.
            if ( !Touchable || atkId1 <= 0 || !AttackTable.Datas.ContainsKey( atkId1 ) )
            {
                return;
            }

            AttackTable.Data ad = AttackTable.Datas[ atkId1 ];

            for ( int i = 0; i < TouchActionLength; ++i )
            {
                string actId = CharacterStateAction.GetTapActId( ad, i );

                ActionObjectTable ao = Singleton< CharacterManager >.I.LoadAction( actId ) as ActionObjectTable;
                if ( ao != null )
                {
                    ao.GetImagePathList( o_ImagePathList );
                }
            }
        }

        /// <summary>
        /// タッチ攻撃のアクションから弾のプレハブIDを取得する
        /// </summary>
        public void GetTouchWeaponBulletPrefabIds( List<int> prefabIds )
        {
			// Leaves the caller's list untouched when the skill is not touchable; otherwise walks
			// all five non-zero attack ids like GetTouchEffectIds.
			if ( !Touchable )
			{
                return;
			}
			List<int> lsAttackTableId = new List<int>();

			if ( atkId1 != 0 )
			{
				lsAttackTableId.Add( atkId1 );
			}
			if ( atkId2 != 0 )
			{
				lsAttackTableId.Add( atkId2 );
			}
			if ( atkId3 != 0 )
			{
				lsAttackTableId.Add( atkId3 );
			}
			if ( atkId4 != 0 )
			{
				lsAttackTableId.Add( atkId4 );
			}
			if ( atkId5 != 0 )
			{
				lsAttackTableId.Add( atkId5 );
			}

			foreach ( int adId in lsAttackTableId )
			{
				if ( !AttackTable.Datas.ContainsKey( adId ) )
				{
					continue;
				}
				AttackTable.Data ad = AttackTable.Datas[ adId ];
				for ( int i = 0; i < TouchActionLength; ++i )
				{
					string actId = CharacterStateAction.GetTapActId( ad, i );
					ActionObjectTable ao = Singleton< CharacterManager >.I.LoadAction( actId ) as ActionObjectTable;
                    if ( ao != null )
                    {
                        prefabIds.AddRange( ao.GetBulletPrefabIds() );
                    }
				}
			}
        }
	}

	public class Attack
	{
		public class HitInfo
		{
			/// <summary>
			/// num2 defaults to -1, so GetEffectId's num2 &gt; 0 checks fail when num2 is unset.
			/// </summary>
			public int num2 = -1;
			public int orderId;
			public int knockBack;
			public int knockBackSpeed;
			public int faint;
			public int stat;
			public int statGain;
			public int statVal1;
			public int statVal2;
			public int val;
			public int rate;
			public int hitEffect;
			public int num0;
			public int num1;
			public int targetType;
			public int target;

			public int effect;
			public int type;
			public string placementObjectId;
			public int elem;
			public int elemAtk;
			public int attribute;
			public int isLongRange;
			public int gaugeVal;
			public int isSingleHit;

			/// <summary>
			/// 効果ごとに指定されたエフェクトIDを返す
			/// </summary>
			/// <returns></returns>
			public int GetEffectId()
			{
				// The checks run in fixed order, and the first one whose effect matches and whose
				// chosen field is positive wins; most effects read num2, a few read num0, num1 or
				// val, and -1 means none. Example: a DamageBarrier hit with num2 900 gives 900,
				// and with num2 0 gives -1.
				if ( effect == (int)Refer.Status.ShadowClone && num0 > 0 )
				{
					return num0;
				}
				if ( effect == (int)Refer.Status.DamageBarrier && num2 > 0 )
				{
					return num2;
				}
				if ( effect == (int)Refer.Status.DamageBarrierHeal && num2 > 0 )
				{
					return num2;
				}
				if ( effect == (int)Refer.Status.RaceKillerAdd && num2 > 0 )
				{
					return num2;
				}
				if ( effect == (int)Refer.Status.StatusKillerAdd && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.RevengeBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.RaceRevengeBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.StatusBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.CounterAttackBuff && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.Absorption && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ChangeNormalAttack && num0 > 0 )
				{
					return num0;
				}
				if( effect == (int)Refer.Status.NogateAttackBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.GenericAbsorption && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.DamageBarrierOfDefence && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.AbnormalAcumulationGrant && num0 > 0 )
				{
					return num0;
				}
				if( effect == (int)Refer.Status.Carrying && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ForceTarget && num2 > 0 )
				{
					return num2;
				}
				// SummonsMonster and AtkUpDependOnHp read val rather than a num field.
				if( effect == (int)Refer.Status.SummonsMonster && val > 0 )
				{
					return val;
				}
				if( effect == (int)Refer.Status.HitUp && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ReduceChargeTimeBuff && num2 > 0)
				{
					return num2;
				}
				if( effect == (int)Refer.Status.MultiBuff && num0 > 0 )
				{
					return num0;
				}
				if( effect == (int)Refer.Status.NormalAttackDamageUp && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.DamageBarrierLongRange && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.AccumulationDamageBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.HealOverFlow && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.CriticalUpBuff && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.SprUpBuff && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.CarryingStyleChange && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ElementDamageUp && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.DebuffGrant && num0 > 0 )
				{
					return num0;
				}
				if( effect == (int)Refer.Status.SpDamageBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.AtkUpDependOnHp && val > 0 )
				{
					return val;
				}
				if( effect == (int)Refer.Status.ReinforcedInvalidAtk && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ShowEnemyRegist && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.MonsterRegen && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.StatusRecovery && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.DefenceChangeDamageBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.EnemyBarrierBreakAttack && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ExtremeKnockDown && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ElementDamageCut && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.ForcedCancelAttack && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.SpecialStatusUp && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.BerserkGaugeUpBuff && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.LockOn && num0 > 0 )
				{
					return num0;
				}
				if( effect == (int)Refer.Status.StandbyHeal && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.SuperiorFaint && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.SwordChargeAttackBuff && num1 > 0 )
				{
					return num1;
				}
				if( effect == (int)Refer.Status.BurstComboCharge && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.BackAttackDamageUp && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.CreateAreaAttack && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.WeaponModelChangeParamUp && num1 > 0 )
				{
					return num1;
				}
				if( effect == (int)Refer.Status.DamageBarrierSkill && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.PropagationAttack && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.StatusDownBarrier && num2 > 0 )
				{
					return num2;
				}
				if( effect == (int)Refer.Status.HitCountParamUp && num1 > 0 )
				{
					return num1;
				}
				return -1;
			}

			/// <summary>
			/// 効果で使用する弾の武器IDを返す
			/// </summary>
			/// <returns></returns>
			public int[] GetWeaponBulletIds( List<HitInfo> hits )
			{
				// Returns null for every effect not listed here, and for listed cases that find
				// nothing to return.
				switch (effect)
				{
				case (int)Refer.Status.ShadowCloneFunnel:
				case (int)Refer.Status.ShadowCloneFunnelAuto:
				case (int)Refer.Status.ShadowCloneFunnelAutoDownClear:
				case (int)Refer.Status.EnemyDropBullet:
				case (int)Refer.Status.ShadowCloneFunnelDownClear:
					return new int[] { num1 };
				case (int)Refer.Status.ShadowCloneChase:
				case (int)Refer.Status.ShootBulletField:
					return new int[] { val };
				case (int)Refer.Status.ShootBulletLevelup:
					return new int[] { num0 };
				// Example: val 3 and num0 100 give [100, 101, 102]; a val of 0 or less becomes 1
				// through Mathf.Max and gives [100].
				case (int)Refer.Status.ShootVarietyBulletLevelup:
					{
						int idCount = Mathf.Max(1, this.val);
						int[] t = new int[ idCount ];
						for (int i = 0; i < t.Length; ++i)
						{
							t[i] = num0 + i;
						}
						return t;
					}
				case (int)Refer.Status.ShadowCloneStand:
				case (int)Refer.Status.ShadowCloneOrbStand:
				case (int)Refer.Status.ShadowCloneAutoStand:
				case (int)Refer.Status.ShadowCloneLongAtkStand:
				case (int)Refer.Status.AttackInChargeStand:
				case (int)Refer.Status.ShootInChargeStand:
				case (int)Refer.Status.AttackInAtkChargeStand:
				case (int)Refer.Status.ShootInAtkChargeStand:
				case (int)Refer.Status.ChargeAndAutoShootStand:
				case (int)Refer.Status.ChargeAndGuardStand:
				case (int)Refer.Status.ChainChaseStand:
				case (int)Refer.Status.ChargeAndAutoAttackAlma:
				case (int)Refer.Status.ShadowCloneChargeChainChase:
					{
						// Stand effects return both ids only on a hit whose orderId is above 0;
						// the orderId 0 hit falls through to null.
						if( this.orderId > 0 )
						{
							return new int[] { num0, num1 };
						}
					}
					break;
				case (int)Refer.Status.ShadowCloneFunnelRevise:
					// num1 is clamped to 1–2 following hits, found by orderId. Example: orderId 4
					// and num1 5 look up hits 5 and 6 and take each found hit's num0; a missing
					// hit is skipped, so the array can be shorter or empty. num0 of 0 or less
					// gives null.
					if (num0 > 0)
					{
						int limitFrame = 2;
						int useFrameAmount = Mathf.Clamp( num1, 1, limitFrame );

						List<int> lsWeaponId = new List<int>();

						for ( int i = 0; i < useFrameAmount; ++i )
						{
							int hitId = this.orderId + i + 1;
							HitInfo info = hits.Find(
								delegate( HitInfo hitInfo ) { return hitInfo.orderId == hitId; } );

							if (info != null)
							{
								lsWeaponId.Add(info.num0);
							}
						}

						return lsWeaponId.ToArray();
					}
					break;
				case (int)Refer.Status.ShadowCloneFunnelCharge:
					{
						// The window size is num1's last digit: 23 gives 3, while 20 or a negative
						// remainder gives 5. Returns the num0 of the first hit in list order with
						// orderId in (orderId, orderId+range] and a positive num0; none gives
						// null.
						int range = num1 % 10;
						if( range <= 0 )
						{
							range = 5;
						}
						foreach( HitInfo hit in hits )
						{
							if( hit.orderId >= orderId + 1 && hit.orderId <= orderId + range && 0 < hit.num0 )
							{
								return new int[] { hit.num0 };
							}
						}
					}
					break;
				case (int)Refer.Status.RoundBullet:
					// RoundBullet and ShootBulletUnionLevelup get their ids from their
					// CharacterStatus classes.
					return CharacterStatusRoundBullet.GetProjectileWeaponIds( this, hits );
				case (int)Refer.Status.ShootBulletUnionLevelup:
					return CharacterStatusShootBulletUnionLevelUp.GetProjectileWeaponIds( this, hits );
				default:
					break;
				}
				return null;
			}
		}

		public int atkId;
		public string name;
		public string actId;
		public List< HitInfo > hits = new List<HitInfo>();

		/// <summary>
		/// hits から効果 Id の値をすべて取得する
		/// </summary>
		/// <returns></returns>
		public List< int > GetEffectIds()
		{
			// Starts with the action table's effect ids when actId is set and CharacterManager is
			// valid, then adds per hit: GetEffectId's result when positive, then ids from the
			// effect, stat and type switches. Duplicates are kept.
			List< int > effectIds = new List<int>();

			if( ! string.IsNullOrEmpty( this.actId ) && Singleton<CharacterManager>.IsValid() )
			{
				ActionObjectTable t = Singleton<CharacterManager>.I.LoadAction( this.actId ) as ActionObjectTable;
				if( t != null )
				{
					effectIds.AddRange( t.GetEffectIds() );
				}
			}

			foreach( var hitInfo in this.hits )
			{
				int effectId = hitInfo.GetEffectId();
				if( effectId > 0 )
				{
					effectIds.Add( effectId );
				}

                // The three switches are independent, so one hit can add ids from its effect, its
                // abnormal state and its value type.
                switch ( (Refer.Status)hitInfo.effect )
				{
                    case Refer.Status.ShadowCloneFunnel:
                    case Refer.Status.ShadowCloneFunnelDownClear:
                        {
                            // num0 50 adds 49, 50 and 51; the effects of the projectile weapon
                            // named by num1 are added whatever num0 holds.
                            if (hitInfo.num0 > 0)
                            {
                                effectIds.Add(hitInfo.num0 - 1);
                                effectIds.Add(hitInfo.num0);
                                effectIds.Add(hitInfo.num0 + 1);
                            }
                            GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(hitInfo.num1);
                            if( pw != null )
                            {
                                effectIds.AddRange( pw.GetEffectIds() );
                            }
                        }
                        break;
                    case Refer.Status.ShadowCloneFunnelCharge:
                        {
                            // Adds num0-1 to num0+2, then the effects of each projectile weapon
                            // named by num0 of hits in (orderId, orderId+range]; the range comes
                            // from num1 as in GetWeaponBulletIds, and weapon id 0 is also looked
                            // up here.
                            if (hitInfo.num0 > 0)
                            {
                                effectIds.Add(hitInfo.num0 - 1);
                                effectIds.Add(hitInfo.num0);
                                effectIds.Add(hitInfo.num0 + 1);
                                effectIds.Add(hitInfo.num0 + 2);
                            }
                            int range = hitInfo.num1 % 10;
                            if( range <= 0 )
                            {
                                range = 5;
                            }
                            foreach( var info in this.hits )
                            {
                                if( info.orderId <= hitInfo.orderId || hitInfo.orderId + range < info.orderId )
                                {
                                    continue;
                                }
                                int weaponId = info.num0;
                                if( weaponId >= 0 )
                                {
                                    GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(weaponId);
                                    if( pw != null )
                                    {
                                        effectIds.AddRange( pw.GetEffectIds() );
                                    }
                                }
                            }
                        }
                        break;
                    case Refer.Status.ShadowCloneOrbStand:
	                case Refer.Status.ShadowCloneAutoStand:
	                case Refer.Status.ShadowCloneLongAtkStand:
					case Refer.Status.AttackInChargeStand:
					case Refer.Status.ShootInChargeStand:
					case Refer.Status.AttackInAtkChargeStand:
					case Refer.Status.ShootInAtkChargeStand:
	                case Refer.Status.ChargeAndAutoShootStand:
	                case Refer.Status.ChainChaseStand:
                    case Refer.Status.ShadowCloneStand:
                    case Refer.Status.ChargeAndAutoAttackAlma:
                        // These stand effects share GetShadowCloneStandEffectIds, which branches
                        // on orderId.
                        effectIds.AddRange( GetShadowCloneStandEffectIds( hitInfo ) );
                        break;
                    case Refer.Status.ChargeAndGuardStand:
                        // Only the orderId 0 hit with a positive num0 adds the two ids; 7283 is
                        // added for every hit with this effect.
                        if( hitInfo.orderId == 0 && hitInfo.num0 > 0 )
                        {
                            effectIds.Add( hitInfo.num0 );
                            effectIds.Add( hitInfo.num0 + 1 );
                        }
                        effectIds.Add(7283);
                        break;
	                case Refer.Status.ShadowCloneChargeChainChase:
	                    effectIds.AddRange( GetShadowCloneStandEffectIds( hitInfo ) );
	                    // A positive statVal1 gates adding statVal2.
	                    if( hitInfo.statVal1 > 0 )
	                    {
		                    effectIds.Add( hitInfo.statVal2 );
	                    }
	                    break;
	                case Refer.Status.ShadowCloneFunnelRevise:
		                if (hitInfo.num0 > 0)
		                {
						    // Example: num0 50, num1 2 and orderId 4 add 51, 50 and 49, plus the
						    // effects of the projectile weapons named by num0 of hits 5 and 6 when
						    // those hits exist.
						    effectIds.Add( hitInfo.num0 + 1 );
			                int repeatTime = 2;
			                int shotNum = Mathf.Clamp( hitInfo.num1, 1, repeatTime );
			                for( int i = 0; i < shotNum; ++i )
			                {
				                effectIds.Add( hitInfo.num0 - i );
				                int hitId = hitInfo.orderId + i + 1;
				                var info = hits.Find( (h) => h.orderId == hitId );
				                if( info != null )
				                {
					                GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( info.num0 );
					                if( pw != null )
					                {
						                effectIds.AddRange( pw.GetEffectIds() );
					                }
				                }
			                }
		                }
	                    break;
                    case Refer.Status.AttackInsideRectField:
                    case Refer.Status.AttackRect:
                    case Refer.Status.AttackInsideField:
                    case Refer.Status.AttackInsideStepUpField:
                        // The field and rect attacks add three consecutive ids starting at a
                        // positive num0.
                        if( hitInfo.num0 > 0 )
                        {
                            effectIds.Add( hitInfo.num0 );
                            effectIds.Add( hitInfo.num0 + 1 );
                            effectIds.Add( hitInfo.num0 + 2 );
                        }
                        break;
                    case Refer.Status.DoubleSwordPursuitSuccessBuff:
                        effectIds.Add( hitInfo.num2 );
                        break;
                    // These three debuff effects add their fixed id only when num2 is positive;
                    // the same debuffs as abnormal states in the stat switch below add it
                    // unconditionally.
                    case Refer.Status.DebuffSprDown:
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( 6200 );
                        }
                        break;
                    case Refer.Status.DebuffAllStatusDown:
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( 6745 );
                        }
                        break;
                    case Refer.Status.DebuffParamDown:
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( 7440 );
                        }
                        break;
                    case Refer.Status.DebuffHealEnhanceBlock:
                        effectIds.Add( CharacterStatusDebuffHealEnhanceBlock.GetEffectId( hitInfo.statVal1 ) );
                        break;
                    case Refer.Status.OperateLimitAttack:
                        if( hitInfo.num0 > 0 )
                        {
                            effectIds.Add( hitInfo.num0 );
                        }
                        if( hitInfo.num1 > 0 )
                        {
                            effectIds.Add( hitInfo.num1 );
                        }
                        break;
                    case Refer.Status.EnemyDropBullet:
                        {
                            GlobalDataManager.ProjectileWeapon pw =
                                Singleton< ProjectileWeaponManager >.I.GetProjectileWeapon( hitInfo.num1 );
                            if( pw != null )
                            {
                                effectIds.AddRange( pw.GetEffectIds() );
                            }
                        }
                        break;
                    case Refer.Status.ShootBulletField:
                        {
                            if( hitInfo.num0 > 0 )
                            {
                                effectIds.Add( hitInfo.num0 );
                                effectIds.Add( hitInfo.num0 + 1 );
                            }
                            GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(hitInfo.val);
                            if( pw != null )
                            {
                                effectIds.AddRange( pw.GetEffectIds() );
                            }
                        }
                        break;
                    case Refer.Status.ChainDamage:
                        effectIds.Add( hitInfo.num1 );
                        effectIds.Add( hitInfo.num1 + 1 );
                        effectIds.Add( hitInfo.num1 + 2 );
                        break;
                    case Refer.Status.BulletCloneFunnel:
                        {
                            // num2 bullets, or 1 when num2 is 0 or less, each adding two ids: num0
                            // 100 and num2 3 give 100 to 105.
                            int bulletNum = 1;
                            if( hitInfo.num2 > 0 )
                            {
                                bulletNum = hitInfo.num2;
                            }
                            for( int i = 0; i < bulletNum; ++i )
                            {
                                effectIds.Add( hitInfo.num0 + i * 2 );
                                effectIds.Add( hitInfo.num0 + 1 + i * 2 );
                            }
                        }
                        break;
                    case Refer.Status.CountdownDeath:
                        effectIds.Add( 8361 );
                        effectIds.Add( 8359 );
                        break;
                    case Refer.Status.ShootBulletLevelup:
                    case Refer.Status.ShootBulletUnionLevelup:
                        CharacterStatusShootBulletLevelUp.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.ShootVarietyBulletLevelup:
                        CharacterStatusShootVarietyBulletLevelUp.GetEffectIdsAll( hitInfo, effectIds );
                        break;
                    case Refer.Status.ChargeShootBullet:
                        CharacterStatusShootBulletCharge.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.LevelupAttackRect:
                        CharacterStatusLevelupAttackRect.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.SkillBall:
                        CharacterStatusSkillBall.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.TerrainEffect:
                        effectIds.Add( hitInfo.num0 );
                        break;
                    case Refer.Status.AutoMode:
                    case Refer.Status.RevengeDamageUp:
                    case Refer.Status.WeakDebuff:
                        effectIds.Add( hitInfo.num2 );
                        effectIds.Add( hitInfo.num2 + 1 );
                        break;
                    case Refer.Status.TimeScale:
                        CharacterStatusTimeScale.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.MoveSpeedScale:
                        CharacterStatusMoveSpeedScale.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.TimeStop:
                        CharacterStatusTimeStop.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.SuperiorSleep:
                        effectIds.Add( hitInfo.statVal1 );
                        effectIds.Add( hitInfo.statVal1 + 1 );
                        effectIds.Add( hitInfo.statVal1 + 2 );
                        break;
                    case Refer.Status.DefenceChangeDamageBarrier:
                        {
                            int breakId = 0;
                            int timeupId = 0;
                            // The ids are decoded by GetDefenceChangeDamageBarrierEffectId;
                            // timeupId is skipped when it equals breakId, so mode 1 adds a single
                            // id.
                            GetDefenceChangeDamageBarrierEffectId( hitInfo.num2, hitInfo.faint, ref breakId, ref timeupId );
                            if( breakId > 0 )
                            {
                                effectIds.Add( breakId );
                            }
                            if( timeupId > 0 && timeupId != breakId )
                            {
                                effectIds.Add( timeupId );
                            }
                        }
                        break;
                    case Refer.Status.SpMax:
                    case Refer.Status.SpUnreduced:
                    case Refer.Status.TransBurst:
	                case Refer.Status.BlockParam:
                        if(hitInfo.num0 > 0)
                        {
                            effectIds.Add(hitInfo.num0);
                            effectIds.Add(hitInfo.num0 + 1);
                        }
                        break;
                    case Refer.Status.Immortal:
                        if(hitInfo.num0 > 0)
                        {
                            effectIds.Add(hitInfo.num0);
                            effectIds.Add(hitInfo.num0 + 1);
                        }
                        if(hitInfo.statVal1 > 0)
                        {
                            effectIds.Add(hitInfo.statVal1);
                        }
                        break;
                    case Refer.Status.MentalConcentrationLv2:
                        if(hitInfo.statVal1 > 0)
                        {
                            effectIds.Add(hitInfo.statVal1);
                        }
						break;
                    case Refer.Status.SuperiorBurning:
						effectIds.Add(CharacterStatusSuperiorBurning.EFFECT_ID_EX);
                        break;
                    case Refer.Status.HealOverFlow:
                        if(hitInfo.statVal1 > 0)
                        effectIds.Add(hitInfo.statVal1);
                        if(hitInfo.statVal2 > 0)
                        effectIds.Add(hitInfo.statVal2);
                        break;
                    case Refer.Status.ForceChangeCharacter:
                        if( hitInfo.num2 > 0 && hitInfo.statVal1 > 0 )
                        {
                            effectIds.Add( hitInfo.statVal1 );
                        }
                        break;
                    case Refer.Status.ParamUpBuffChargeAttack:
                    case Refer.Status.SwordChargeAttackBuff:
                    case Refer.Status.WeaponModelChangeParamUp:
                    case Refer.Status.HitCountParamUp:
                        CharacterStatusLevelupParamUp.AddLoadEffectIds( hitInfo, this.hits, effectIds );
                        break;
                    case Refer.Status.FlameVeil:
                        CharacterStatusFlameVeil.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.FlameDiffuser:
                        CharacterStatusFlameDiffuser.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.StealStatus:
                        if( hitInfo.num1 > 0 )
                        {
                            effectIds.Add( hitInfo.num1 );
                        }
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
                    case Refer.Status.CounterVeil:
                        CharacterStatusCounterVeil.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.CounterDiffuser:
                        CharacterStatusCounterDiffuser.GetEffectIds( hitInfo, effectIds );
                        break;
                    case Refer.Status.HpDamageBarrier:
                        {
                            int barrierEffectId = hitInfo.num2;
                            if( barrierEffectId > 0 )
                            {
                                effectIds.Add( barrierEffectId );
                                effectIds.Add( CharacterStatusHpDamageBarrier.GetBarrierdEffectId( barrierEffectId ) );
                                effectIds.Add( CharacterStatusHpDamageBarrier.GetEndEffectId( barrierEffectId ) );
                            }
                        }
                        break;
                    case Refer.Status.SongDiffuser:
                        CharacterStatusSongDiffuser.GetEffectIds( effectIds, hitInfo, -1 );
                        break;
	                case Refer.Status.ChocolateCovered:
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
                    case Refer.Status.RoundBullet:
                        CharacterStatusRoundBullet.GetEffectIds( hitInfo, this.hits, effectIds );
                        break;
                    case Refer.Status.SummonsMonster: // 召喚
                        {
                            // The last three digits of statVal1 give the count: 2003 gives 3,
                            // which lies in 2–5 and adds 7283 and 7284; 1001 gives 1 and adds
                            // neither.
                            int boxNum = hitInfo.statVal1 % 1000; // 出現数
                            if( boxNum >= 2 && boxNum <= 5 )
                            {
                                effectIds.Add( 7283 );
                                effectIds.Add( 7284 );
                            }

                            int npcPosEffIdx =
                                SummonsMonster.GetExtendSummonMonsterEffect( hitInfo );
                            if( npcPosEffIdx > 0 )
                            {
                                effectIds.Add( npcPosEffIdx );
                            }
                        }
                        break;
                    case Refer.Status.RuleUseSkill:
                        effectIds.Add( 4541 );
                        if( 0 < hitInfo.num2 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
                    case Refer.Status.RuleUseRolling:
                        effectIds.Add( 4542 );
                        if( 0 < hitInfo.num2 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
                    case Refer.Status.RuleUseChange:
                        effectIds.Add( 4543 );
                        if( 0 < hitInfo.num2 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
                    case Refer.Status.RuleUseRun:
                        effectIds.Add( 4544 );
                        if( 0 < hitInfo.num2 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
                    case Refer.Status.RuleAnswerTrue:
                        effectIds.Add( 4784 );
                        break;
                    case Refer.Status.RuleAnswerFalse:
                        effectIds.Add( 4785 );
                        break;
                    case Refer.Status.MultiBuff:
                        {
                            if ( 0 < hitInfo.statVal2 )
                            {
                                // Adds statVal2 ids after num0: num0 200 and statVal2 3 give 201,
                                // 202 and 203.
                                for ( int i = 1; i < hitInfo.statVal2 + 1; ++i )
                                {
                                    effectIds.Add( hitInfo.num0 + i );
                                }
                            }
                        }
                        break;
                    case Refer.Status.ModeChange:
                        {
                            if( hitInfo.num0 > 0 )
                            {
                                effectIds.Add( hitInfo.num0 );
                                effectIds.Add( hitInfo.num0 + 1 );
                                // num2 equal to 6 adds a third id, num0+2.
                                if( hitInfo.num2 == 6 )
                                {
                                    effectIds.Add( hitInfo.num0 + 2 );
                                }
                            }
                        }
                        break;
                    case Refer.Status.DamageBarrierHeal:
                        {
                            if( 0 < hitInfo.statVal1 )
                            {
                                effectIds.Add( hitInfo.statVal1 );
                            }
                        }
                        break;
                    case Refer.Status.TreasureHunting:
                        {
                            effectIds.Add( hitInfo.num0 );
                            effectIds.Add( hitInfo.num0 + 1 );
                        }
                        break;
                    case Refer.Status.SuperParamUp:
                        {
                            if( hitInfo.num0 > 0 )
                            {
                                effectIds.Add( hitInfo.num0 );
                                effectIds.Add( hitInfo.num0 + 1 );
                                effectIds.Add( hitInfo.num0 + 2 );
                                effectIds.Add( hitInfo.num0 + 3 );
                                if( hitInfo.num2 == 6 )
                                {
                                    effectIds.Add( hitInfo.num0 + 2 );
                                }
                            }
                        }
                        break;
                    case Refer.Status.PlaceEffectGasDamage:
                        {
                            effectIds.Add( 5664 );
                            effectIds.Add( 5665 );

                            if( 0 < hitInfo.num0 )
                            {
                                effectIds.Add( hitInfo.num0 );
                            }
                            if( 0 < hitInfo.num2 )
                            {
                                effectIds.Add( hitInfo.num2 );
                            }
                        }
                        break;
                    case Refer.Status.ShadowCloneFunnelAutoDownClear:
                    case Refer.Status.ShadowCloneFunnelAuto:
                        {
                            if( hitInfo.num0 > 0 )
                            {
                                effectIds.Add( hitInfo.num0 );
                                effectIds.Add( hitInfo.num0 + 1 );
                            }
                            GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(hitInfo.num1);
                            if( pw != null )
                            {
                                effectIds.AddRange( pw.GetEffectIds() );
                            }
                        }
                        break;
                    case Refer.Status.ShadowCloneRound:
                        if( hitInfo.num0 > 0 )
                        {
                            effectIds.Add( hitInfo.num0 );
                            effectIds.Add( hitInfo.num0 + 1 );
                        }
                        break;
                    case Refer.Status.OrchestraBuff:
                    case Refer.Status.OrchestraAtkBuff:
                    case Refer.Status.OrchestraDefBuff:
                    case Refer.Status.OrchestraSpeedBuff:
                    case Refer.Status.OrchestraAtkSpeedBuff:
	                case Refer.Status.OrchestraDamageCutBuff:
                        // A positive statVal2 gives five ids, statVal2 to statVal2+4 (500 gives
                        // 500–504); otherwise the four fixed ids 2878 to 2881.
                        if(hitInfo.statVal2 > 0)
                        {
                            for(int i = 0; i <= 4; ++i)
                            {
                                effectIds.Add(hitInfo.statVal2 + i);
                            }
                        }
                        else
                        {
                            for(int i = 1; i <= 4; ++i)
                            {
                                effectIds.Add(2877 + i);
                            }
                        }
                        break;
                    case Refer.Status.OrchestraLimitBreak:
                        {
                            // A positive id from CharacterStatusOrchestraBuff gives that id and
                            // the next; otherwise the same 2878–2881 fallback as the orchestra
                            // buffs.
                            int limitBreakEffectId = CharacterStatusOrchestraBuff.GetLimitBreakEffectID( hitInfo.statVal2 );
                            if(0 < limitBreakEffectId)
                            {
                                for(int i = 0; i <= 1; ++i)
                                {
                                    effectIds.Add(limitBreakEffectId + i);
                                }
                            }
                            else
                            {
                                for(int i = 1; i <= 4; ++i)
                                {
                                    effectIds.Add(2877 + i);
                                }
                            }
                        }
                        break;
                    case Refer.Status.Transform:
                    {
	                    int buffStartId = hitInfo.num0;
	                    int atkBarrierId = hitInfo.num2;
	                    // Both num0 and num2 must be positive, or nothing is added.
	                    if( 0 < buffStartId && 0 < atkBarrierId )
	                    {
		                    effectIds.Add( buffStartId );
		                    effectIds.Add( buffStartId + 1 );
		                    effectIds.Add( buffStartId + 2 );

		                    effectIds.Add( atkBarrierId );
	                    }
                    }
                       break;
                    case Refer.Status.ShadowCloneChase:
                        {
                            if(hitInfo.num0 > 0)
                            {
                                effectIds.Add(hitInfo.num0);
                                effectIds.Add(hitInfo.num0 + 1);
                            }
                            GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(hitInfo.val);
                            if( pw != null )
                            {
                                effectIds.AddRange( pw.GetEffectIds() );
                            }
                        }
                        break;
                    case Refer.Status.TransAmSystem:
                        if( hitInfo.num0 > 0 )
                        {
                            effectIds.Add( hitInfo.num0 );
                            effectIds.Add( 3671 );
                            effectIds.Add( 3672 );
                            effectIds.Add( 3673 );
                            effectIds.Add( 3674 );
                        }
                        break;
                    case Refer.Status.Resurrection:
                        // statVal1 must be positive and below hits.Count: with three hits, only 1
                        // or 2 pass.
                        if( hitInfo.statVal1 > 0 && hitInfo.statVal1 < this.hits.Count )
                        {
                            effectIds.Add( 7847 );
                            effectIds.Add( 7848 );
                        }
                        break;
                    case Refer.Status.SuperiorPoison:
                        effectIds.Add( 17630 );
                        break;
                    case Refer.Status.CounterAttack:
                    case Refer.Status.CounterHeal:
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        if( hitInfo.statVal1 > 0 )
                        {
                            effectIds.Add( hitInfo.statVal1 );
                        }
                        break;
                    case Refer.Status.SkillAtkUpTimes:
                        if( hitInfo.num2 > 0 )
                        {
                            effectIds.Add( hitInfo.num2 );
                        }
                        break;
				}

                // Keyed on the hit's abnormal state rather than its effect.
                switch ( (Refer.AbnormalState)hitInfo.stat )
				{
                    case Refer.AbnormalState.LockOn:
                        if( 0 < hitInfo.num0 )
                        {
                            effectIds.Add( hitInfo.num0 );
                        }
                        break;
                    case Refer.AbnormalState.Infect:
                        // num0 of 0 or less uses a fixed pair; otherwise num0 and num0+1.
                        if( hitInfo.num0 <= 0 )
                        {
                            effectIds.Add( 5667 );
                            effectIds.Add( 5760 );
                        }
                        else
                        {
                            effectIds.Add( hitInfo.num0 );
                            effectIds.Add( hitInfo.num0 + 1 );
                        }
                        break;
                    case Refer.AbnormalState.WeakDebuffState:
                        {
                            effectIds.Add( 1175 );
                            effectIds.Add( 1176 );
                            effectIds.Add( 4746 );
                            effectIds.Add( 6745 );
                            effectIds.Add( 10469 );
						}
                        break;
                    case Refer.AbnormalState.Freeze:
                        if( 0 < hitInfo.statVal1 )
                        {
                            effectIds.Add( hitInfo.statVal1 );
                            effectIds.Add( hitInfo.statVal1 + 1 );
                        }
                        break;
					case Refer.AbnormalState.SuperiorPoison:
						effectIds.Add(17630);
						break;
					case Refer.AbnormalState.DebuffSprDown:
						effectIds.Add(6200);
						break;
					case Refer.AbnormalState.DebuffAllStatusDown:
						effectIds.Add(6745);
						break;
					case Refer.AbnormalState.DebuffParamDown:
						effectIds.Add(7440);
						break;
					case Refer.AbnormalState.DebuffHealEnhanceBlock:
						effectIds.Add(CharacterStatusDebuffHealEnhanceBlock.GetEffectId(hitInfo.statVal1));
						break;
					case Refer.AbnormalState.DontMove:
						effectIds.Add(CharacterStatusDontMove.EffectId);
						break;
					case Refer.AbnormalState.Dominant:
						effectIds.Add(13708);
						break;
				}

                switch ( (Refer.ValueType) hitInfo.type )
				{
                    // Only AbsoluteHpRateOnce contributes here, with its hitEffect when positive.
                    case Refer.ValueType.AbsoluteHpRateOnce:
						if(hitInfo.hitEffect > 0)
						{
							effectIds.Add(hitInfo.hitEffect);
						}
                        break;
				}
			}

			return effectIds;
		}

		/// <summary>
		/// Both outputs start at -1 and stay there unless a case below sets them.
		/// </summary>
		public static void GetDefenceChangeDamageBarrierEffectId( int baseId, int faint, ref int breakId, ref int timeupId ){
			breakId  = -1;
			timeupId = -1;
			if( baseId <= 0 )              { return; }
			// Only faint above 0, or at most -10000, is decoded; faint from -9999 to 0 leaves both
			// ids at -1.
			if( faint > 0 || faint <= -10000 ) {
				// mode is the ten-thousands part, negated for negative faint, and modFaint is
				// |faint| % 10000. Examples: 5 gives mode 0 and breakId base+5; 10003 gives mode 1
				// with both ids base+3; -10002 gives mode -1, breakId base+2 and timeupId base+3;
				// 20004 gives mode 2 and only timeupId base+4; 30000 matches no case.
				int mode        = faint <= 0? Mathf.Abs( faint ) / 10000 * -1 : faint / 10000;
				int modFaint    = Mathf.Abs( faint ) % 10000;

				switch( mode ){
				 case 0: breakId  =  baseId + modFaint; break;
				 case 1: breakId  =  baseId + modFaint; timeupId = breakId;      break;
				 case -1:breakId  =  baseId + modFaint; timeupId = breakId + 1;  break;
				 case 2: timeupId =  baseId + modFaint; break;
				}
			}
		}

		/// <summary>
		/// The orderId 0 hit adds num0 and num0+1; any other hit adds the effects of the projectile
		/// weapons named by num0 and num1.
		/// </summary>
		private List<int> GetShadowCloneStandEffectIds( HitInfo hitInfo )
		{
			List<int> effectIds = new List<int>();
			if( hitInfo.orderId == 0 )
			{
				if( hitInfo.num0 > 0 )
				{
					effectIds.Add( hitInfo.num0 );
					effectIds.Add( hitInfo.num0 + 1 );
				}
			}
			else
			{
				int weaponId = hitInfo.num0;
				if( weaponId > 0 )
				{
					GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( weaponId );
					if( pw != null )
					{
						effectIds.AddRange( pw.GetEffectIds() );
					}
				}

				int weaponId2 = hitInfo.num1;
				if( weaponId2 > 0 )
				{
					GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( weaponId2 );
					if( pw != null )
					{
						effectIds.AddRange( pw.GetEffectIds() );
					}
				}
			}
			return effectIds;
		}

		/// <summary>
		/// アクションで使用する弾のプレハブIDをすべて返す。
		/// </summary>
		/// <returns></returns>
		public List< int > GetBulletPrefabIds()
		{
			// Returns only the action table's bullet prefabs in a new list; unlike the overload
			// below, it does not look at hits.
			List< int > prefabIdList = new List< int >();

			if( ! string.IsNullOrEmpty( this.actId ) )
			{
                if( Singleton<CharacterManager>.IsValid() == true )
                {
                    ActionObjectTable t =
                        Singleton<CharacterManager>.I.LoadAction(this.actId) as ActionObjectTable;
				    if( t != null )
				    {
					    prefabIdList.AddRange( t.GetBulletPrefabIds() );
				    }
                }
			}
			return prefabIdList;
		}

		/// <summary>
		/// Appends, in order, the action table's sounds, each hit's bullet sounds, then
		/// effect-specific sounds; duplicates are not removed.
		/// </summary>
		public void GetSeNameList( List<string> o_seNameList )
		{
			// アクション上で扱うＳＥを取得
			if( !string.IsNullOrEmpty( this.actId ) )
			{
                if( Singleton<CharacterManager>.IsValid() == true )
                {
                    ActionObjectTable t = Singleton<CharacterManager>.I.LoadAction( this.actId ) as ActionObjectTable;
                    if( t != null )
                    {
                        t.GetSeNameList( o_seNameList );
                    }
                }
			}

			foreach( HitInfo hit in hits )
			{
				// 弾のＳＥを取得
				int[] weaponIds = hit.GetWeaponBulletIds( hits );

				// A null array means the effect uses no bullets; ids of 0 or less are dropped
				// inside GetBulletSeIds.
				if( weaponIds != null )
				{
					for( int i = 0;i < weaponIds.Length;i++ )
					{
						GetBulletSeIds( weaponIds[ i ], o_seNameList );
					}
				}

				switch( hit.effect )
				{
					case (int)Refer.Status.ShadowCloneFunnelCharge:
					{
						// The inner loop picks out the hit itself by reference, so the funnel
						// sound is looked up from that hit's num1.
						foreach( HitInfo info in hits )
						{
							if( info == hit )
							{
								string se = CharacterStatusShadowCloneFunnelCharge.GetCreateFunnelSeIdFromHitData( info.num1 );
								if( !string.IsNullOrEmpty( se ) )
								{
									o_seNameList.Add( se );
								}
							}
						}
						break;
					}

					case (int)Refer.Status.ShootBulletLevelup:
					case (int)Refer.Status.ShootVarietyBulletLevelup:
					case (int)Refer.Status.ShootBulletUnionLevelup:
					{
						CharacterStatusShootBulletLevelUp.GetSeNameList( hit, o_seNameList );
						break;
					}

					case (int)Refer.Status.ChargeShootBullet:
					{
						CharacterStatusShootBulletCharge.GetSeNameList( hit, o_seNameList );
						break;
					}
					
					case (int)Refer.Status.CounterAttack:
					case (int)Refer.Status.CounterHeal:
					case (int)Refer.Status.StandbyHeal:
					{
						// The sound name is looked up from statGain through
						// CharacterStatus.GetSeName and added only when non-empty.
						string seName = CharacterStatus.GetSeName(hit.statGain);
						if(!string.IsNullOrEmpty(seName))
						{
							o_seNameList.Add(seName);
						}
						break;
					}
					
					case (int)Refer.Status.ParamUpBuffChargeAttack:
					{
						CharacterStatusLevelupParamUpChargeAttack.GetSeNameList( hit, this.hits, o_seNameList );
						break;
					}

                    case (int)Refer.Status.CounterVeil:
                    {
                        CharacterStatusCounterVeil.GetSeNameList( hit, o_seNameList );
                        break;
                    }

                    case (int)Refer.Status.CounterDiffuser:
                    {
                        CharacterStatusCounterDiffuser.GetSeNameList( hit, o_seNameList );
                        break;
                    }

                    case (int)Refer.Status.WeaponModelChangeParamUp:
                    case (int)Refer.Status.HitCountParamUp:
                    {
						CharacterStatusLevelupParamUp.AddLoadSeNames(hit, this.hits, o_seNameList);
                        break;
                    }

                    case (int)Refer.Status.DefenceChangeDamageBarrier:
					{
						CharacterStatusDefenceChangeDamageBarrier.AddLoadSeNames( hit, this.hits, o_seNameList );
						break;
					}

                    case (int)Refer.Status.HpDamageBarrier:
                    {
                        CharacterStatusHpDamageBarrier.GetSeNameList( hit, o_seNameList );
                        break;
                    }

                    case (int)Refer.Status.LevelupAttackRect:
					{
						CharacterStatusLevelupAttackRect.GetSeNameList(hit, o_seNameList);
                        break;
                    }
                    	
                    case (int)Refer.Status.SkillBall:
					{
						CharacterStatusSkillBall.GetSeNameList(hit, o_seNameList);
                        break;
                    }

                    case (int)Refer.Status.SongDiffuser:
                    {
                        CharacterStatusSongDiffuser.GetSeNameList(hit, o_seNameList);
                        break;
                    }
					case (int)Refer.Status.FlameVeil:
                        CharacterStatusFlameVeil.GetSeNameList( hit, o_seNameList ); break;
                    case (int)Refer.Status.FlameDiffuser:
						CharacterStatusFlameDiffuser.GetSeNameList( hit, o_seNameList ); break;
                    case (int)Refer.Status.AttackInsideField:
                    case (int)Refer.Status.AttackInsideStepUpField:
                        CharacterStatusAttackInsideField.GetSeNameList( hit, o_seNameList ); break;
                }
			}
		}

		private void GetBulletSeIds( int weaponId, List<string> o_seNameList )
		{
			// 0以下の武器はありえない
			if( weaponId <= 0 )
			{
				return;
			}
			// 武器
			GlobalDataManager.ProjectileWeapon w = Singleton< ProjectileWeaponManager >.I.GetProjectileWeapon( weaponId );

			if( w != null )
			{
				w.GetSeNameList( o_seNameList );
			}
		}

		/// <summary>
		/// hits から効果 BGMの値をすべて取得する
		/// </summary>
		/// <returns></returns>
		public void GetBgmNameList( List<string> bgmNameList )
		{
			// Duplicates are avoided only for names added in this loop; names from the action
			// table are appended afterwards by GetBgmList.
			foreach( var hitInfo in this.hits )
			{
				string bgmName = string.Empty;
                switch( hitInfo.effect )
				{
                    case (int)Refer.Status.OrchestraAtkBuff:
                    {
                        if( 0 < hitInfo.statVal1 )
                        {
                            // Example: statVal1 12 gives "Music12"; otherwise the enum name of
                            // SoundManager.BGM.Music29 is used.
                            bgmName = "Music" + hitInfo.statVal1;
                        }
                        else
                        {
                            bgmName = SoundManager.BGM.Music29.ToString();
                        }

                        if( ! bgmNameList.Contains( bgmName ) )
                        {
                            bgmNameList.Add(bgmName);
                        }
                        break;
                    }
                    case (int)Refer.Status.OrchestraLimitBreak:
                    {
                        int id = CharacterStatusOrchestraBuff.GetLimitBreakBGMID( hitInfo.statVal2 );
                        if( 0 < id )
                        {
                            bgmName = "Music" + id;
                            if( !bgmNameList.Contains( bgmName ) )
                            {
                                bgmNameList.Add( bgmName );
                            }
                        }
                        break;
                    }
                }
			}

			// アクション上で扱うBGMを取得
			if( ! string.IsNullOrEmpty( this.actId ) )
			{
                if( Singleton<CharacterManager>.IsValid() == true )
                {
                    ActionObjectTable t = Singleton<CharacterManager>.I.LoadAction(this.actId) as ActionObjectTable;
                    if( t != null )
                    {
                        t.GetBgmList( bgmNameList );
                    }
                }
			}
		}

        /// <summary>
        /// アクションで使う画像ファイルをすべて取得する
        /// </summary>
        /// <returns></returns>
        public void GetImagePathList ( List<string> imagePathList )
        {
            if ( !string.IsNullOrEmpty( this.actId ) )
            {
                if( Singleton<CharacterManager>.IsValid() == true )
                {
                    ActionObjectTable t = Singleton<CharacterManager>.I.LoadAction( this.actId ) as ActionObjectTable;
                    if ( t != null )
                    {
                        t.GetImagePathList( imagePathList );
                    }
                }
            }
        }

		/// <summary>
		/// アクションと hits で使用する弾のプレハブIDをすべて返す。
		/// </summary>
		/// <returns></returns>
		public void GetBulletPrefabIds( List< int > prefabIdList )
		{
			// Unlike the parameterless GetBulletPrefabIds, this does not test
			// CharacterManager.IsValid, so the singleton must exist when actId is set. It also
			// adds the prefabs of every hit's bullet weapons, and weapon id 0 is looked up too.
			if( ! string.IsNullOrEmpty( this.actId ) )
			{
				ActionObjectTable t = Singleton< CharacterManager >.I.LoadAction( this.actId ) as ActionObjectTable;
				if( t != null )
				{
					prefabIdList.AddRange( t.GetBulletPrefabIds() );
				}
			}

			for( int i = 0; i < this.hits.Count; ++i )
			{
				var hitInfo = this.hits[ i ];
				
				int[] weaponIds = hitInfo.GetWeaponBulletIds( this.hits );
				
				if( weaponIds != null )
				{
					for( int j = 0;j < weaponIds.Length;j++ )
					{
						int weaponId = weaponIds[ j ];
						if( weaponId >= 0 )
						{
							GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( weaponId );
							if( pw != null )
							{
								pw.GetBulletPrefabIds( prefabIdList );
							}
						}
					}
				}
			}
		}
	}

	public class Status
	{
		public int id;
		public int effectId;
		public int type;
		public float time;
		public float val1;
		public float val2;
		public float val3;
	}

	public class UserContinueToken
	{
		public int userId;
		public string continueToken;
	}

	/// <summary>
	/// 敵のパラメータを調整するためのボックス
	/// </summary>
	public class EnemyParamBox
	{
		public XorInt  boxId  = (XorInt)0;		// ボックスID
		public XorInt    atk  = (XorInt)0;		// 攻撃力
		public XorInt    def  = (XorInt)0;		// 防御力
		public XorInt    hit  = (XorInt)0;		// 命中
		public XorInt elemAtk  = (XorInt)0;		// 属性攻撃
		public List<XorInt> modelIds = new List<XorInt>();
	}
}
