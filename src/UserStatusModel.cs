/*
 * Describes the player's status as the server sends it, plus the nested payload types that other
 * responses reuse. Param keeps the raw numbers for level, exp, bp and rest bonus, and derives from
 * them progress fractions and timer values that are worked out again each time they are read. The
 * rest bonus values depend on lastUpdate, so they grow with real elapsed time until a new status
 * replaces the object. BoostInfo groups several BoostElement timers: IsBoosted only reads their
 * ratios, while ValidateWithDateTime also resets expired ones. AddParameter, AddPassiveSkill and
 * the guild classes are plain data holders filled from the response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * ユーザー基本ステータス
 * 
 * **/
public class UserStatusModel : BaseModel
{
	public static string URL = "ajax/user/status";
	
	/** ステータス */
	[Serializable]
	public class Param
	{
		/** ユーザーレベル */
		public int level;
		/** 今の経験値 */
		public int exp;
		/** レベル境界 */
		public int expPrev;
		/** 次のレベル境界 */
		public int expNext;
		public int crystal;
		public int money;
		public int guildPoint;
		public int soul;
		public int elitePoint;
		public int eliteRank;
		/** データダウンロード希望状態 */
		public bool bulkdownload = true;
		/** デッキ番号 */
		public int deckNo;
		/** デッキのコスト上限 */
		public int maxCost;
		/** 所持出来る武器の数 */
		public int maxWeapon;
		/** 所持出来る魔物娘の数 */
		public int maxFollow;
		/** プレゼントBOXの未受け取り数 */
		public int presentNum;
		/** メッセージBOXの未開封数 */
		public int noReadNum;
		/** 招待できる残り個数 */
		public int canInviteCount;
		/// <summary>
		/// One limit per warehouse; only the first entry is read below.
		/// </summary>
		public List<int> maxWeaponWarehouse = new List<int>() ;
		public int GetMaxTribeID{get{return maxTribeId;}}
		/// <summary>
		/// Returns the first warehouse limit, or 0 when the list is null or empty, so callers never
		/// index an empty list.
		/// </summary>
		public int GetMaxWeaponWarehouse()
		{
			if(maxWeaponWarehouse == null || maxWeaponWarehouse.Count == 0){
				return 0;
			}
			return maxWeaponWarehouse[0];
		}
		/// <summary>
		/// bp measured from the start of the current bp level, e.g. bp 150 with bpPrev 100 gives
		/// 50.
		/// </summary>
		public int RelativeBp { get { return bp - bpPrev; } }
		/// <summary>
		/// Width of the current bp band, e.g. bpNext 200 minus bpPrev 100 gives 100.
		/// </summary>
		public int RelativeBpNext { get { return bpNext - bpPrev; } }
		/// <summary>
		/// Fraction of the band reached, e.g. 50 / 100 = 0.5. When the band width is 0 or negative
		/// it returns 1 instead of dividing, so the bar shows as full.
		/// </summary>
		public float BpProgress01 { get { return 0 < RelativeBpNext ? RelativeBp / (float)RelativeBpNext : 1f ; } }
		/// <summary>
		/// Another name for money; reading or writing gold changes the same field.
		/// </summary>
		public int gold { get { return money; } set { money = value; } }
		public int Exp { get { return exp; } set { exp = value; } }
		public int ExpPrev { get { return expPrev; } set { expPrev = value; } }
		public int ExpNext { get { return expNext; } set { expNext = value; } }
		/// <summary>
		/// Exp gained inside the current level, e.g. exp 350 with expPrev 300 gives 50.
		/// </summary>
		public int RelativeExp { get { return Exp - ExpPrev ; } }
		public int RelativeExpNext { get { return ExpNext - ExpPrev; } }
		/// <summary>
		/// Same rule as BpProgress01: e.g. 50 of a 200 wide band gives 0.25, and a band width of 0
		/// or less gives 1.
		/// </summary>
		public float ExpProgress01 { get { return 0 < RelativeExpNext ? RelativeExp/(float)RelativeExpNext : 1f ; } }
		public bool isWeaponCustomOpen = true;
		public bool isWeaponSkillOpen;
		public bool isWeaponTradeOpen;
		public int weaponWarehouseOpenLevel;
		public bool isCardTradeOpen;
		/// <summary>
		/// Any guildId above 0 counts as membership; 0 or a negative id means no guild.
		/// </summary>
		public bool isJoinGuild{ get { return 0 < guildId;} }
		/// <summary>
		/// Starts at 7 until the response sets it; GetMaxTribeID returns this field.
		/// </summary>
		public int maxTribeId = 7;
		public string townMissionAccessToken = string.Empty;
		public BaseModel.WcatDateTime townMissionClearExpire = new BaseModel.WcatDateTime();
		public BaseModel.WcatDateTime townMissionNewExpire = new BaseModel.WcatDateTime();
		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;
		public int boostType;
		public int boostEffectTime;
		public int boostItemId;
		public UserStatusModel.BoostInfo boostInfo = new UserStatusModel.BoostInfo();
		
		public int bp;
		public int bpLevel;
		public int bpPrev;
		public int bpNext;
		public string bpName = string.Empty;
		public int guildId;
		/// <summary>
		/// Rest bonus time is counted from this value in local DateTime.Now ticks. A new object
		/// starts at the moment it is built, so restBonusPoints is taken to be valid as of that
		/// time.
		/// </summary>
		public long lastUpdate = DateTime.Now.Ticks;
		public int restBonusPoints;
		/// <summary>
		/// Adds one point for each whole second since lastUpdate. For example, 100 stored points
		/// and 50 elapsed seconds give 150. The division drops any partial second.
		/// </summary>
		public int restBonusCurrentPoints{
			get{
				int duration = (int)((DateTime.Now.Ticks-lastUpdate)/TimeSpan.TicksPerSecond);
				return restBonusPoints + duration;
			}
		}
		public int restBonusMaxItem;
		public int restBonusSecondsPerItem;
		/// <summary>
		/// Returns 0 when restBonusSecondsPerItem is below 1, which avoids dividing by zero.
		/// Otherwise it takes whole items earned and caps them at restBonusMaxItem: 150 points at
		/// 60 per item gives 2, and min(3, 2) = 2.
		/// </summary>
		public int restBonusCurrentItems{
			get{
				if(restBonusSecondsPerItem < 1){
					return 0;
				}
				return Mathf.Min(restBonusMaxItem, restBonusCurrentPoints/restBonusSecondsPerItem);
			}
		}
		/// <summary>
		/// Seconds until the next item. It is 0 when there is no valid rate or when the cap is
		/// reached. Continuing the example, 2 items is below the cap of 3, so the result is 60 -
		/// 150 % 60 = 30.
		/// </summary>
		public int restBonusSecondsUntilNext{
			get{
				if(restBonusSecondsPerItem < 1){
					return 0;
				}
				return restBonusCurrentItems == restBonusMaxItem ? 0 : restBonusSecondsPerItem - restBonusCurrentPoints % restBonusSecondsPerItem;
			}
		}
	}
	
	/**
	 * 他のユーザーのステータス操作コマンド用
	 * **/
	[Serializable]
	public class BadgeParam
	{
		// 未達成実績数レスポンスイベント
		public AchievementCount achievementCount = new AchievementCount();
		/// <summary>
		/// Recomputed on every read from achievementCount's total.
		/// </summary>
		public int getAchievementCount{ get { return achievementCount.getAllCount(); } }
		// クラブチャット未読レスポンスイベント
		public ChatUnreadCount chatUnreadCount = new ChatUnreadCount();
		/// <summary>
		/// Recomputed on every read from chatUnreadCount's total.
		/// </summary>
		public int getUnreadCount{ get { return chatUnreadCount.getAllCount(); } }
	}

	/** カード別パラメータ */
	[Serializable]
	public class AddParamCard
	{
		public int cardId;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}

	/** 種族別パラメータ */
	[Serializable]
	public class AddParamTribe
	{
		public int tribeType;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}

	/** 属性武器別パラメータ */
	public class AddParamElement
	{
		public float elemAtkUp;
	}
	
	/**パッシブスキルアイテム構造体*/
	[Serializable]
	public class AddPassiveSkill
	{
		/// <summary>
		/// The explicit int conversion gives psId, psCategory, psNum5 and psNum6 a default of -1;
		/// the other XorInt fields keep their type's default.
		/// </summary>
		public XorInt psId=(XorInt)(-1);
		public XorInt psCategory=(XorInt)(-1);
		public XorInt psSubcategory;
		public string psName;
		public string psDesc;
		public XorInt psType;
		public XorInt psNum1;
		public XorInt psNum2;
		public XorInt psNum3;
		public XorInt psNum4;
		public string psAddInfo1;
		public XorInt psNum5=(XorInt)(-1);
		public XorInt psNum6=(XorInt)(-1);
		public XorInt psAdvancedJobLevel;
		public List<int> cardIds;	//spsInfoの必要メイトのID
		public List<int> tribeTypes; //spsInfo(種族効果+ｘ％)の必要種族のID
		public List<int> jobTypes;	//習得に必要なジョブのID
		public int allFlag; //spsInfoが「全メイト」のとき1つまり、必要なMの条件=true
	}

	/**プレイヤーのパッシブスキルリスト*/
	[Serializable]
	public class AddUserPassiveSkill
	{
		public int userId;
		public List<AddPassiveSkill> passiveSkillList=new List<AddPassiveSkill>();
	}
	
	/** ユーザーの補整値パラメータ */
	[Serializable]
	public class AddParameter
	{
		/** コスト増加 */
		public int costUp;
		/** 武器所持数増加 */
		public int weaponUp;
		/** 魔物娘所持数増加 */
		public int followUp;
		/** ラブ増加 */
		public int loveUp;

		/** 片手剣 */
		public float swordHpUp;
		public float swordSpUp;
		public float swordAtkUp;
		public float swordDefUp;
		public float swordHitUp;
		public float swordAgiUp;

		/** 格闘 */
		public float gloveHpUp;
		public float gloveSpUp;
		public float gloveAtkUp;
		public float gloveDefUp;
		public float gloveHitUp;
		public float gloveAgiUp;

		/** 槍 */
		public float spearHpUp;
		public float spearSpUp;
		public float spearAtkUp;
		public float spearDefUp;
		public float spearHitUp;
		public float spearAgiUp;

		/** 斧 */
		public float axeHpUp;
		public float axeSpUp;
		public float axeAtkUp;
		public float axeDefUp;
		public float axeHitUp;
		public float axeAgiUp;

		/** 弓 */
		public float bowHpUp;
		public float bowSpUp;
		public float bowAtkUp;
		public float bowDefUp;
		public float bowHitUp;
		public float bowAgiUp;

		/** 杖 */
		public float rodHpUp;
		public float rodSpUp;
		public float rodAtkUp;
		public float rodDefUp;
		public float rodHitUp;
		public float rodAgiUp;

		/** 双剣 */
		public float wswordHpUp;
		public float wswordSpUp;
		public float wswordAtkUp;
		public float wswordDefUp;
		public float wswordHitUp;
		public float wswordAgiUp;

		/** ライダー */
		public float riderHpUp;
		public float riderSpUp;
		public float riderAtkUp;
		public float riderDefUp;
		public float riderHitUp;
		public float riderAgiUp;

		/** チェンジャー */
		public float changerHpUp;
		public float changerSpUp;
		public float changerAtkUp;
		public float changerDefUp;
		public float changerHitUp;
		public float changerAgiUp;

		/** バーサーカー */
		public float berserkerHpUp;
		public float berserkerSpUp;
		public float berserkerAtkUp;
		public float berserkerDefUp;
		public float berserkerHitUp;
		public float berserkerAgiUp;

		/** ルーンセイバー */
		public float runesaberHpUp;
		public float runesaberSpUp;
		public float runesaberAtkUp;
		public float runesaberDefUp;
		public float runesaberHitUp;
		public float runesaberAgiUp;
		
		/// <summary>
		/// Extra capacity added to the money and soul totals, sent alongside the per-weapon
		/// bonuses.
		/// </summary>
		public int addTotalMoneyMax;
		public int addTotalSoulMax;

		public float funassyiHpUp;
		public float funassyiSpUp;
		public float funassyiAtkUp;
		public float funassyiDefUp;
		public float funassyiHitUp;
		public float funassyiAgiUp;

		/** カード別補正パラメータ */
		public List<AddParamCard> addExt = new List<AddParamCard>();
		/** 種族別補正パラメータ */
		public List<AddParamTribe> addTribe = new List<AddParamTribe>();
		/** 属性武器別パラメータ */
		public List<AddParamElement> addElement = new List<AddParamElement>();

		/** 固定値パッシブスキル補正パラメータ */
		public List<AddPassiveSkill> addPS = new List<AddPassiveSkill>();
	}
	
	[Serializable]
	public class GuildAddParam
	{
		/** HP **/
		public float hp;
		/** 気力 **/
		public float sp;
		/** 攻撃力 **/
		public float atk;
		/** 防御力 **/
		public float def;
		/** 命中力 **/
		public float hit;
		/** 回避力 **/
		public float agi;
	}
	
	[Serializable]
	public class GuildAddQuestBonus
	{
		/** BP **/
		public float bp;
		/** 魂 **/
		public float soul;
		/** 金 **/
		public float money;
		/** 経験値 **/
		public float exp;
		/** ラブ **/
		public int love;
	}
	
	/**
	 * ブーストデータ
	 * **/
	[Serializable]
	public class BoostElement
	{
		public int boostRatio;
		public string boostEndDate;
		public int boostEffectTime;
		
		/// <summary>
		/// Tries the plain seconds format first and then six fractional digits, both with the
		/// invariant culture. If neither parses, including a null or empty string, it returns
		/// DateTime.MinValue, so that boost reads as already ended.
		/// </summary>
		public DateTime BoostEndDate
		{
			get
			{
				DateTime dt;
				var isParse = DateTime.TryParseExact(boostEndDate, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
				if (!isParse)
				{
					isParse = DateTime.TryParseExact(boostEndDate, "yyyy-MM-dd HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
				}
				if (!isParse)
				{
					dt = DateTime.MinValue;
				}
				return dt;
			}
		}
		
		/// <summary>
		/// For example, a ratio of 2 is valid, while 1 or 0 means no boost.
		/// </summary>
		public bool IsValid()
		{
			// 倍率が1以下の場合は無効
			return 1 < boostRatio;
		}
		
		/**
		 * ブースト期間をDateTimeの現在時刻と比較する
		 * 時間切れの場合は倍率を1に戻し、ブースト状態を解除する
		 * 
		 * **/
		public bool ValidateWithDateTime()
		{
			// The parsed end date is compared tick by tick with UtcNow. An unparsed date becomes
			// MinValue and so always falls into the expired branch.
			var boostEndTime      = BoostEndDate;
			var now               = DateTime.UtcNow;
			var timeSpanFromBoost = new TimeSpan(boostEndTime.Ticks - now.Ticks);
			// The end is still in the future, so validity depends only on the ratio. A ratio of 1
			// with time left still returns false.
			if (0 < timeSpanFromBoost.Ticks)
			{
				return IsValid();
			}
			// Once expired, the ratio is written back to 1. IsValid and IsBoosted then report
			// false for this element with no further date check.
			boostRatio = 1;
			return false;
		}
	}
	
	/**
	 * 配布金策等のブーストをかける仕組みを、USERデータのステータスで送ってくる
	 * **/
	[Serializable]
	public class BoostInfo
	{
		/** 所持金ブーストデータ */
		public BoostElement money                = new BoostElement();
		/** 所持魂ブーストデータ */
		public BoostElement soul                 = new BoostElement();
		/** 戦士経験値ブーストデータ */
		public BoostElement exp                  = new BoostElement();
		/** 戦士愛情ブーストデータ */
		public BoostElement love                 = new BoostElement();
		/** 戦士数ブーストデータ */
		public BoostElement rune                 = new BoostElement();
		/** イベント限定のブースト率 （現在プレイしているイベントの通貨のみブーストする）*/
		public BoostElement eventMoney           = new BoostElement();
		
		/** アイテムIDの上書き警告 idarray */
		public List<int> warningIids             = new List<int>();
		
		/// <summary>
		/// Checks only ratios, not dates; call ValidateWithDateTime first if expired boosts must
		/// not count.
		/// </summary>
		public bool IsBoosted()
		{
			return money.IsValid() || soul.IsValid() || exp.IsValid() || love.IsValid() || rune.IsValid() || eventMoney.IsValid();
		}
		
		/// <summary>
		/// The || operator stops at the first element that returns true. Elements after it are
		/// neither checked nor reset in that call, so an expired later boost keeps its ratio until
		/// a call where no earlier element is still active.
		/// </summary>
		public bool ValidateWithDateTime()
		{
			return money.ValidateWithDateTime() || soul.ValidateWithDateTime() || exp.ValidateWithDateTime() || love.ValidateWithDateTime() || rune.ValidateWithDateTime() || eventMoney.ValidateWithDateTime();
		}
		
		/// <summary>
		/// True when the item id is in the server's warning list; an empty list gives false for
		/// every id.
		/// </summary>
		public bool IsOverwriteItemId(int iId)
		{
			return warningIids.Contains(iId);
		}
	}
}
