using System;
using System.Collections.Generic;

public partial class CardModel : BaseModel {
	public CardModel.Param result;

	//--------------------------------------------------
	// Util
	//--------------------------------------------------
	/// <summary>
	/// 有効なトークイベントIDを取得
	/// </summary>
	public static string GetTalkId(CardModel.Param param, bool ignoreEnd = false)
	{
		// Slots are tried from 0 to 7 and the first one that passes IsEnableTalk wins, so a lower
		// slot always takes priority over a higher one. Example: slot 0 is EventEnd and slot 1 is
		// Open, so talkEventName1 is returned. When no slot qualifies, the empty string is
		// returned.
		string talkId = string.Empty;

		if (IsEnableTalk(param.talkEventName0Status, ignoreEnd))
		{
			talkId = param.talkEventName0;
		}
		else if (IsEnableTalk(param.talkEventName1Status, ignoreEnd))
		{
			talkId = param.talkEventName1;
		}
		else if (IsEnableTalk(param.talkEventName2Status, ignoreEnd))
		{
			talkId = param.talkEventName2;
		}
		else if (IsEnableTalk(param.talkEventName3Status, ignoreEnd))
		{
			talkId = param.talkEventName3;
		}
		else if (IsEnableTalk(param.talkEventName4Status, ignoreEnd))
		{
			talkId = param.talkEventName4;
		}
		else if (IsEnableTalk(param.talkEventName5Status, ignoreEnd))
		{
			talkId = param.talkEventName5;
		}
		else if (IsEnableTalk(param.talkEventName6Status, ignoreEnd))
		{
			talkId = param.talkEventName6;
		}
		else if (IsEnableTalk(param.talkEventName7Status, ignoreEnd))
		{
			talkId = param.talkEventName7;
		}

		return talkId;
	}

	/// <summary>
	/// Statuses are the int values of TalkEventStatus (Lock 0, Open 1, EventEnd 2). A slot counts
	/// as available only when its status equals Open; the ignoreEnd branch returns false for
	/// EventEnd before the final comparison.
	/// </summary>
	private static bool IsEnableTalk(int status, bool ignoreEnd)
	{
		if (ignoreEnd &&
			status == (int)CardModel.Param.TalkEventStatus.EventEnd)
		{
			return false;
		}

		return status == (int)CardModel.Param.TalkEventStatus.Open;
	}

	/// <summary>
	/// Counts the finished events and adds one, which gives the 1-based number of the next event;
	/// the order of the list does not matter. Example: statuses [EventEnd, EventEnd, Open] give 3,
	/// and an empty list gives 1. The list must not be null, because Count is read without a check.
	/// </summary>
	public static int GetTalkEventNo(List<CardModel.Param.TalkEvent> talkEvents)
	{
		int no = 1;
		for (int i = 0; i < talkEvents.Count; i++)
		{
			if (talkEvents[i].status == CardModel.Param.TalkEventStatus.EventEnd)
			{
				no++;
			}
		}
		return no;
	}

	// 次の進化状態
	public static EvolveStep GetNextEvolveStep(Param param, bool isPreStep = false)
	{
		// The checks run in priority order and the first match returns. The first group tests
		// states where the step is already reachable; when isPreStep is false nothing more is
		// tested. The second group tests one stage earlier, while the deciding talk event is still
		// Open. Here, FriendEvol needs slots 0 to 4 all EventEnd, love at least loveMax, and a
		// step still below FriendEvol (the int order of EvolveStep). Example: love 100, loveMax
		// 100, step None and five finished slots give FriendEvol.
		if (  param.talkEventName0Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName1Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName2Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName3Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName4Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && (int)param.loveMax <= (int)param.love
		   && (int)param.evolveStep < (int)EvolveStep.FriendEvol
		) {
			return EvolveStep.FriendEvol;
		}

		// ☆5フレンド進化
		if (IsFriendEvolForBeginFiveStar(param)) {
			return EvolveStep.FriendEvol;
		}

		// At FriendEvol, GodEvol becomes reachable once slot 6 is finished while slot 7 is still
		// Open.
		if ( (int)param.evolveStep == (int)EvolveStep.FriendEvol
			  && param.talkEventName6Status == (int)CardModel.Param.TalkEventStatus.EventEnd
			  && param.talkEventName7Status == (int)CardModel.Param.TalkEventStatus.Open
		) {
			return EvolveStep.GodEvol;
		}

		// Once slot 7 has ended, a card at GodEvol or above with a next card id and level 100 or
		// more keeps reporting GodEvol.
		if (  param.talkEventName7Status == (int)CardModel.Param.TalkEventStatus.EventEnd
			  && param.HasEvolv
			  && (int)param.evolveStep >= (int)EvolveStep.GodEvol
			  && param.level >= 100
			) {
			return EvolveStep.GodEvol;
		}

		// withoutMemories equal to 1 skips every talk-event check: FriendEvol, a next card id and
		// level 100 are enough for GodEvol.
		if ((int)param.evolveStep == (int)EvolveStep.FriendEvol &&
			param.HasEvolv &&
			param.level >= 100 &&
			param.withoutMemories == 1) {
			return EvolveStep.GodEvol;
		}

		// Callers that ask only about steps that are already reachable stop here.
		if (  isPreStep == false) {
			return EvolveStep.None;
		}

		// Same as the first FriendEvol rule, except that slot 4 is Open instead of EventEnd, so
		// the last event before evolution has not yet been played.
		if (  param.talkEventName0Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName1Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName2Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName3Status == (int)CardModel.Param.TalkEventStatus.EventEnd
		   && param.talkEventName4Status == (int)CardModel.Param.TalkEventStatus.Open
		   && (int)param.loveMax <= (int)param.love
		   && (int)param.evolveStep < (int)EvolveStep.FriendEvol
		) {
			return EvolveStep.FriendEvol;
		}

		// ☆5フレンド進化
		if (IsFriendEvolForBeginFiveStar(param, true)) {
			return EvolveStep.FriendEvol;
		}

		// Pre-step form of the GodEvol rule: at FriendEvol, slot 6 is still Open.
		if ( (int)param.evolveStep == (int)EvolveStep.FriendEvol
			  && param.talkEventName6Status == (int)CardModel.Param.TalkEventStatus.Open
		) {
			return EvolveStep.GodEvol;
		}
		return EvolveStep.None;
	}

	// はじまりの☆5ならTrue
	public static bool IsFriendEvolForBeginFiveStar(Param param, bool isPreStep = false) {

		// Returns true only when the step is already FriendEvol and slot 5 is Lock, and either
		// isPreStep is set or slot 4 is EventEnd. Example: step FriendEvol, slot 4 Open, slot 5
		// Lock gives false normally and true with isPreStep.
		if ((int)param.evolveStep == (int)EvolveStep.FriendEvol) {
			if (isPreStep || param.talkEventName4Status == (int)CardModel.Param.TalkEventStatus.EventEnd) {
				if (param.talkEventName5Status == (int)CardModel.Param.TalkEventStatus.Lock) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Maps four weapon attributes to localized strings through the MessageManager singleton; any
	/// other value, including an undefined one, gives the empty string.
	/// </summary>
	public static string GetWeaponAttributeText(Refer.WeaponAttribute att) {

		switch (att)
		{
		case Refer.WeaponAttribute.Slash:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_SLASH);
		case Refer.WeaponAttribute.Beat:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_BEAT);
		case Refer.WeaponAttribute.Stab:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_STAB);
		case Refer.WeaponAttribute.Magic:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_MAGIC);
		}

		return string.Empty;
	}

	/// <summary>
	/// Only the five listed elements have text; any other value gives the empty string, so callers
	/// can show nothing for a card without an element.
	/// </summary>
	public static string GetElementTypeText(Refer.ElementType element) {

		switch (element)
		{
		case Refer.ElementType.Fire:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ELEMENT_FIRE);
		case Refer.ElementType.Water:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ELEMENT_WATER);
		case Refer.ElementType.Thunder:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ELEMENT_THUNDER);
		case Refer.ElementType.Dark:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ELEMENT_DARK);
		case Refer.ElementType.Light:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ELEMENT_LIGHT);
		}

		return string.Empty;
	}

    /// <summary>
    /// The value is zero-padded to two digits: 3 gives "att_03" and 12 gives "att_12".
    /// </summary>
    public static string GetAttributeSpriteName(int attribute)
    {
        return "att_" + attribute.ToString("D2");
    }

	// 真カード進化の種類
	public enum EvolveStep
	{
		/// <summary>
		/// evolveStep is compared by its int value elsewhere (below FriendEvol, GodEvol or above,
		/// and IsSoulBoardEvolved at 2 or above), so the member order None, FriendEvol, GodEvol
		/// carries meaning and must stay as it is.
		/// </summary>
		None,
		// フレンドエボル
		FriendEvol,
		// ゴッドエボル
		GodEvol,
	}

	/// <summary>
	/// The fiendEvolveDirectionType int is cast straight to this enum, so the explicit numbers fix
	/// the mapping from stored values; an unlisted number still casts without error.
	/// </summary>
	public enum FriendEvolDirectionType
	{
		None	 	= 0,
		Reserved1	= 1,
		Reserved2	= 2,
		SoloEvol 	= 3,
	}

	// ---------------------------------------------------------------------------------------------
	// GetParam
	// ---------------------------------------------------------------------------------------------
	[System.Serializable]
	public partial class Param
	{
		// 展開可能ボード開放可能スロット数
		public const int EX_BOARD_SLOT_NUM = 4;

		/// <summary>
		/// The three sub-type ids below count as carrying types in IsCarryngType; GetDefaultDataId
		/// returns them unchanged as the default-data id, and GetDefaultData searches only level 0
		/// for them.
		/// </summary>
		private const int WEAPON_SUB_TYPE_WATER_GUN = 90000;

		private const int WEAPON_SUB_TYPE_PICKEL = 90001;

		private const int WEAPON_SUB_TYPE_PAINT = 90002;

		/// <summary>
		/// GetMotionPath, AddActionMotionPath and AddActionSkillMotionPath join these pieces as
		/// directory + motion name + ".anim"; GetCameraPath does the same with the camera directory
		/// and ".prefab".
		/// </summary>
		private const string motionDirectoryPath = "Character/Animations/Player/";
		private const string motionExtention = ".anim";
		private const string cameraDirectoryPath = "Character/Animations/Camera/";
		private const string cameraExtention = ".prefab";

		/// <summary>
		/// A cardId equal to this value always gets the Sword weapon icon in
		/// GetWeaponIconSpriteName, ahead of the advanced-job check.
		/// </summary>
		private const int WCAT_CARD_ICON_ID = 99999999;

		public int uId;                             // ユニークID
		/// <summary>
		/// Kept as a decimal string and converted by UcId; the default is "0".
		/// </summary>
		public string ucId = 0.ToString();                            // 重複OKのユニークID
		public AdvancedJobInfo advancedJobInfo = new AdvancedJobInfo();
		public int cId;                             // カードID
		public string name = string.Empty;          // 名前
		public string preName = string.Empty;       // 呼び名
		public string desc = string.Empty;          // 説明
		public string bgType = string.Empty;        // 背景タイプ
		public int cutinType1;                 // Boss用カットイン切り替え1
		public int cutinType2;                 // Boss用カットイン切り替え2
		public int voiceType;                       // ボイスID(ランダム)
		public int modelId;                         // モデルID
		public ModelChangeData modelChangeData;	// 期間限定モデル変更情報
		public string spoilerAlert;                 // ネタバレ範囲
		public int weaponClass;                     // 武器クラスID
		public int weaponSubId;                     // 武器固有ID
		public int styleId;                         // 主武器のスタイルID(-1:主武器未装備)
		public int accessoryMaxNum;                 // アクセサリー装備可能数
		public int rar;                             // レアリティ
		public int cost;                            // コスト
		public bool favorite;                       // 「お気に入り」したかどうか
		public int elementType;                     // 属性
		public int elementAtk;                      // 属性値
		public string cvName;                       // 声優の名前
		public string illustratorStand;             // 絵師(通常)の名前
		public string illustratorAwake;             // 絵師(覚醒)の名前
		public string music;                        // プレイBGM
		public string actionName;                   // スタイルアクションの名前
		public int heroFlag;                        // ヒーローかどうか
		public int rentalOrderNo;                   // 看板娘の並び順
		public int lv;                              // レベル
		public XorInt hp;                                // HP(現在は無効データ)
		public XorInt sp;                                // SP(現在は無効データ)
		public XorInt atk;                               // ATK(現在は無効データ)
		public XorInt def;                               // DEF(現在は無効データ)
		public XorInt hit;                               // HIT(現在は無効データ)
		public XorInt agi;                               // AGI(現在は無効データ)

		public XorInt comboLevel;                        // コンボの長さ
		public XorInt comboNum;                          // コンボ可能回数
		public XorInt motionType;                        // モーションタイプ
		public XorInt motionSubType;                     // 拡張データID
		public XorInt cp;                                // 編成コスト
		public XorInt exceedCnt;                         // 限界突破回数
		public XorInt exceedMaxCnt;                      // 限界突破最大回数

		/// <summary>
		/// ulong.Parse throws FormatException on an empty or non-numeric ucId and OverflowException
		/// above ulong range; the setter writes the plain decimal form back.
		/// </summary>
		public ulong UcId {
			get { return ulong.Parse(ucId);}
			set { ucId = value.ToString();}
		}
		// 以下追加.
		public XorInt addHp;                             // HPパラメータ追加値
		public XorInt addSp;                             // SPパラメータ追加値
		public XorInt addAtk;                            // ATKパラメータ追加値
		public XorInt addDef;                            // DEFパラメータ追加値
		public XorInt addHit;                            // HITパラメータ追加値
		public XorInt addAgi;                            // AGIパラメータ追加値
		public DedicatedWeapon dedicatedWeapon;       // 専用武器パラメータ

        public XorInt flameBlock;		// 炎属性攻撃方式効果
        public XorInt slowBlock;		// 鈍足属性攻撃方式効果
        public XorInt shockBlock;		// 感電属性攻撃方式効果
		public XorInt darkBlock;
        public XorInt sleepBlock;		// 睡眠属性攻撃方式効果
        public XorInt freezeBlock;		// 凍結属性攻撃方式効果
        public XorInt poisonBlock;		// 毒属性攻撃方式効果
        public XorInt spPoisonBlock;	// SP蝕み属性攻撃方式効果
        public XorInt skillBanBlock;	// スキル封じ属性攻撃方式効果
        public XorInt conversionBlock;	// 変換効果属性攻撃方式効果
        public XorInt confusionBlock;	// 混乱属性攻撃方式効果
        public XorInt chocolateCoveredBlock;	// チョコレート属性攻撃方式効果
        public XorInt hpSpControlBlock;		// 相乗り属性攻撃方式効果

        public XorInt infectBlock;
        public XorInt stickinessBlock;

		public XorInt dominant;		// 支配された
        public XorInt slashBlock;		// 斬属性攻撃方式効果
        public XorInt beatBlock;		// 打属性攻撃方式効果
		public XorInt stabBlock;		// 突属性攻撃方式効果
		public XorInt magicBlock;		// 魔属性攻撃方式効果
        public XorInt fireBlock;		// 炎属性攻撃方式効果
		public XorInt waterBlock;		// 水属性攻撃方式効果
		public XorInt thunderBlock;		// 雷属性攻撃方式効果
		public XorInt elementDarkBlock;	// 闇属性攻撃方式効果
		public XorInt lightBlock;		// 光属性攻撃方式効果

		// リーダースキル -----------------------------
		public XorInt lsId = (XorInt)(-1);
		public XorInt lsType = (XorInt)1;
		public XorInt lsWType = (XorInt)(-1);
		public XorInt lsTType = (XorInt)(-1);
		public XorInt lsElementType = (XorInt)0;
		public XorInt lsEventType = (XorInt)0;
		public XorInt lsEffect = (XorInt)(-1);
		public string lsName = string.Empty;
		public string lsDesc = string.Empty;
		public XorInt lsNum1;
		public XorInt lsNum2;
		public XorInt lsNum3;
		public XorInt lsNum4;

		// アクションスキル1 -----------------------------
		public XorInt asId1 = (XorInt)(-1);
		public string asName1 = string.Empty;
		public string asDesc1 = string.Empty;
		public XorInt asSp1;                             // SP消費量
		public XorInt asSpType1;                         // SP消費タイプ
		public float asRange1;                           // メイン攻撃範囲
		public XorInt asCancel1;                         // キャンセル
		public XorInt asRecast1;                         // リキャスト
		public XorInt asHitFlg1;                         // 特定攻撃タイプ設定

		// アクションスキル2 -----------------------------
		public XorInt asId2 = (XorInt)(-1);
		public string asName2 = string.Empty;
		public string asDesc2 = string.Empty;
		public XorInt asSp2;                             // SP消費量
		public XorInt asSpType2;                         // SP消費タイプ
		public float asRange2;                           // メイン攻撃範囲
		public XorInt asCancel2;                         // キャンセル
		public XorInt asRecast2;                         // リキャスト
		public XorInt asHitFlg2;                         // 特定攻撃タイプ

		// 追加アクションスキル1 -----------------------------
		public XorInt asExtId1 = (XorInt)(-1);
		public string asExtName1 = string.Empty;
		public string asExtDesc1 = string.Empty;
		public XorInt asExtSp1;                          // SP消費量
		public XorInt asExtSpType1;                      // SP消費タイプ
		public float asExtRange1;                        // メイン攻撃範囲
		public XorInt asExtCancel1;                      // キャンセル
		public XorInt asExtRecast1;                      // リキャスト
		public XorInt asExtHitFlg1;                      // 特定攻撃タイプ

		// 追加アクションスキル2 -----------------------------
		public XorInt asExtId2 = (XorInt)(-1);
		public string asExtName2 = string.Empty;
		public string asExtDesc2 = string.Empty;
		public XorInt asExtSp2;                          // SP消費量
		public XorInt asExtSpType2;                      // SP消費タイプ
		public float asExtRange2;                        // メイン攻撃範囲
		public XorInt asExtCancel2;                      // キャンセル
		public XorInt asExtRecast2;                      // リキャスト
		public XorInt asExtHitFlg2;                      // 特定攻撃タイプ

		// アビリティ1 -----------------------------
		public XorInt ps1Id = (XorInt)(-1);              // スキルID
		public XorInt ps1Category = (XorInt)(-1);        // カテゴリーID
		public XorInt ps1Subcategory;                    // サブカテゴリーID
		public string ps1Name;                           // スキル名
		public string ps1Desc;                           // スキル説明
		public XorInt ps1Type;                           // スキルタイプ
		public XorInt ps1Num1;                           // 値
		public XorInt ps1Num2;                           // 値
		public XorInt ps1Num3;                           // 値
		public XorInt ps1Num4;                           // 値
		/// <summary>
		/// Num5 and Num6 default to -1 rather than 0 and are passed as-is into PassiveSkill and
		/// ParamUpStatusRateCondition.
		/// </summary>
		public XorInt ps1Num5 = (XorInt)(-1);            // 値
		public XorInt ps1Num6 = (XorInt)(-1);            // 値
		/// <summary>
		/// Passed with the six numbers to PassiveSkill and, in GetRollingMotion, to
		/// ParamUpStatusRateCondition.SetupParameter.
		/// </summary>
		public string ps1AddInfo1;                       // 追加情報(都合上、必ず文字列で受け取ります)
		public XorInt ps1DType = (XorInt)0;
		public XorInt ps1Target = (XorInt)0;
		/// <summary>
		/// Compared with advancedJobInfo.level; the ability is listed only once the current level
		/// reaches this value.
		/// </summary>
		public XorInt ps1AdvancedJobLevel;               // 限界突破:開放に必要な限界突破回数

		// アビリティ2 -----------------------------
		public XorInt ps2Id = (XorInt)(-1);              // スキルID
		public XorInt ps2Category = (XorInt)(-1);        // カテゴリーID
		public XorInt ps2Subcategory;                    // サブカテゴリーID
		public string ps2Name;                           // スキル名
		public string ps2Desc;                           // スキル説明
		public XorInt ps2Type;                           // スキルタイプ
		public XorInt ps2Num1;                           // 値
		public XorInt ps2Num2;                           // 値
		public XorInt ps2Num3;                           // 値
		public XorInt ps2Num4;                           // 値
		public XorInt ps2Num5 = (XorInt)(-1);            // 値
		public XorInt ps2Num6 = (XorInt)(-1);            // 値
		public string ps2AddInfo1;                       // 追加情報
		public XorInt ps2DType = (XorInt)0;
		public XorInt ps2Target = (XorInt)0;
		public XorInt ps2AdvancedJobLevel;               // 限界突破:開放に必要な限界突破回数

		// アビリティ3 -----------------------------
		public XorInt ps3Id = (XorInt)(-1);              // スキルID
		public XorInt ps3Category = (XorInt)(-1);        // カテゴリーID
		public XorInt ps3Subcategory;                    // サブカテゴリーID
		public string ps3Name;                           // スキル名
		public string ps3Desc;                           // スキル説明
		public XorInt ps3Type;                           // スキルタイプ
		public XorInt ps3Num1;                           // 値
		public XorInt ps3Num2;                           // 値
		public XorInt ps3Num3;                           // 値
		public XorInt ps3Num4;                           // 値
		public XorInt ps3Num5 = (XorInt)(-1);            // 値
		public XorInt ps3Num6 = (XorInt)(-1);            // 値
		public string ps3AddInfo1;                       // 追加情報
		public XorInt ps3DType = (XorInt)0;
		public XorInt ps3Target = (XorInt)0;
		public XorInt ps3AdvancedJobLevel;               // 限界突破:開放に必要な限界突破回数

		// アビリティ4 -----------------------------
		public XorInt cpsId = (XorInt)(-1);              // スキルID
		public XorInt cpsCategory = (XorInt)(-1);        // カテゴリーID
		public XorInt cpsSubcategory;                    // サブカテゴリーID
		public string cpsName;                           // スキル名
		public string cpsDesc;                           // スキル説明
		public XorInt cpsType;                           // スキルタイプ
		public XorInt cpsNum1;                           // 値
		public XorInt cpsNum2;                           // 値
		public XorInt cpsNum3;                           // 値
		public XorInt cpsNum4;                           // 値
		public XorInt cpsNum5 = (XorInt)(-1);            // 値
		public XorInt cpsNum6 = (XorInt)(-1);            // 値
		public string cpsAddInfo1;                       // 追加情報
		public XorInt cpsDType = (XorInt)0;
		public XorInt cpsTarget = (XorInt)0;
		public XorInt cpsAdvancedJobLevel;               // 限界突破:開放に必要な限界突破回数

		/// <summary>
		/// May be null; GetPassiveSkillList skips a null array and null entries, and applies the
		/// same id, target and level tests as the fixed slots.
		/// </summary>
		public PassiveSkill.Param[] exPassiveSkills;

		// ゲージ ----------------------------------------
		//! 開始時バーストゲージ率;
		public XorInt startBurstGaugeRate;

		/// <summary>
		/// モデルIDを取得
		/// 期間限定モデル変更が存在しない場合、もしくは変更中ではない場合はmodelIdを返却
		/// </summary>
		public int GetModelId() {
			// Without change data the base modelId is used. Both dates are parsed with
			// DateTime.Parse on every call and the window includes both ends, so a server time
			// equal to changeEndDate still gives changeModelId. A malformed date string throws
			// FormatException.
			if (this.modelChangeData != null) {
				DateTime serverTime = Singleton<GlobalDataManager>.I.GetServerTime();
				if (DateTime.Parse(this.modelChangeData.changeStartDate) <= serverTime &&
				    serverTime <= DateTime.Parse(this.modelChangeData.changeEndDate)) {
					return modelChangeData.changeModelId;
				}
			}

			return this.modelId;
		}

		/// <summary>
		/// 進化、限界突破でも変化しないユニークな拡張データID
		/// </summary>
		public int ExtendDataId { get { return (int)this.motionSubType; } }

		// Util のmotionType はデータの保持場所決めにもつかうので別
		public Refer.CardType MotionType { get { return (Refer.CardType)this.motionType.value; } }

		// 特殊系演出の判定
		public bool IsTwoStar { get { return this.eventType == 1; } }
		/// <summary>
		/// eventType 1, 2 and 3 switch on IsTwoStar, IsThreeStar and IsFourStar respectively; any
		/// other value leaves all three false.
		/// </summary>
		public bool IsThreeStar { get { return this.eventType == 2; } }
		public bool IsFourStar { get { return this.eventType == 3; } }
		public bool IsInvalidLoveFlg { get { return this.invalidLoveFlg == 1; } }

		// 種族名一覧
		public List<string> TribeNames {
		    // Built fresh on each access; only tribe types above 0 count, and the order is type 1
		    // then type 2, so a card with only tribeType2 set returns one name.
		    get
		    {
		        List<string> tribeNames = new List<string>();

		        if (tribeType1 > 0) {
		            tribeNames.Add(this.tribeName1);
		        }

		        if (tribeType2 > 0) {
		            tribeNames.Add(this.tribeName2);
		        }

		        return tribeNames;
		    }
		}
		/// <summary>
		/// Filled on first access and then returned as the same instance. Later changes to
		/// tribeType1 or tribeType2 are not reflected, and a caller that modifies the list changes
		/// it for everyone.
		/// </summary>
		private List<int> _TribeTypes = null;
		public List<int> TribeTypes
		{
			get
			{
				if (_TribeTypes == null)
				{
					_TribeTypes = new List<int>(2);

					if (tribeType1 > 0) {
						_TribeTypes.Add(tribeType1);
					}
					if (tribeType2 > 0) {
						_TribeTypes.Add(tribeType2);
					}
				}

				return _TribeTypes;
			}
		}
		/// <summary>
		/// Compares the raw fields, so a value of 0 matches whichever tribe field is unset.
		/// </summary>
		public bool IsTribe(int tribeType) { return tribeType1 == tribeType || tribeType2 == tribeType; }

		// 追加アクションスキルIDリスト
		private List<int> _ExtSkillIds = null;
		/// <summary>
		/// Cached like TribeTypes; only positive ids are kept, so the -1 defaults never appear.
		/// </summary>
		public List<int> ExtSkillIds
		{
			get
			{
				if (_ExtSkillIds == null)
				{
					_ExtSkillIds = new List<int>(2);

					if ((int)asExtId1 > 0) {
						_ExtSkillIds.Add((int)asExtId1);
					}
					if ((int)asExtId2 > 0) {
						_ExtSkillIds.Add((int)asExtId2);
					}
				}

				return _ExtSkillIds;
			}
		}

		public bool IsEventType(int m_eventType) { return this.eventType == m_eventType; }
		public bool IsElementType(int m_elementType) { return this.elementType == m_elementType; }

		/// <summary>
		/// 2 is the int value of EvolveStep.GodEvol.
		/// </summary>
		public bool IsSoulBoardEvolved { get { return (int)this.evolveStep >= 2; } }

		/// <summary>
		/// Cast without a range check, so unlisted numbers pass through as undefined enum values.
		/// </summary>
		public CardModel.FriendEvolDirectionType FiendEvolveDirectionType { get { return (CardModel.FriendEvolDirectionType)this.fiendEvolveDirectionType; } }

		// 進化もとしての進化情報データがあるかどうか
		public bool HasEvolv { get { return this.nextCardId != 0; } }

		// NextCardId がセットされていて、ストーリー進化ではないことを条件にする
		public bool IsEnableShowEvolvPotential {
			get {
				// Needs a next card id and excludes the two story-evolution cards listed in
				// IsStoryEvolvUnit.
				return HasEvolv && !IsStoryEvolvUnit;
			}
		}

		public bool IsStoryEvolvUnit {
			get {
				// Two fixed card ids, compared against cardId (that is, cId).
				return (this.cardId == 10100000 || this.cardId == 20600000);
			}
		}

		// 前衛キャラデータがあるかどうか
		public bool HasPrevCardId { get { return this.prevCardId != 0; } }

		// 思い出ボタンを非表示にするかどうか
		public bool IsHideMemoryButtons { get { return this.noExistEventTalk != 0; } }

		// 魅昴スキルを持っているかどうか
		public bool HasCharismaSkill { get { return this.hasCharismaSkill != 0; } }

		// 限界突破の情報
		public class AdvancedJobInfo
		{
			/// <summary>
			/// level is compared with each ability's AdvancedJobLevel in GetPassiveSkillList and
			/// drives IsAdvancedJob; any positive styleLevel switches extend and default data to
			/// their "advL1_" files.
			/// </summary>
			public int level;		//!< 現在の限界突破レベル
			public int maxLevel;	//!< 限界突破可能な最大レベル (0の場合は限界突破不可能)
			public int styleLevel;	//!< スタイルチェンジ専用の限界突破レベル
			public int startUpSkillId;	//!< スタイルチェンジ専用の好きなスキルセット可 I->スキルID

			/// <summary>
			/// Can be null; nothing in this file reads it.
			/// </summary>
			public List<LevelUpItem> levelUpItems; //!< 次のレベルにするためのアイテム情報
			public class LevelUpItem
			{
				public int type;	//!< [1 ~ ] アイテムのタイプ
				public int id;      //!< アイテムID
				public int num;	    //!< 必要数

				//!< type の値（プレゼントのアイコン種別と同じ番号）
				public enum Type
				{
					/// <summary>
					/// The explicit values must match the numbers stored in LevelUpItem.type.
					/// </summary>
					Item = 8,
					Soul = 9,
				}
			}
		}

		//!< ルーン発動関連のパラメータ
		public class RuneDriveData
		{
			/// <summary>
			/// One entry per ability that takes part in a rune drive; runeDriveParams exposes this
			/// array, or null when runeDriveInfo is absent.
			/// </summary>
			public RuneDriveParam[] runeParams;	//!< ルーン発動に必要な 1アビリティの情報
			public int energyIncrease;          //!< エナジー増加率
		}

		// ルーン発動情報
		public RuneDriveData RuneDriveInfo {
			get {
				return this.runeDriveInfo;
			}
		}

		// ルーン発動に必要なパラメータ
		public RuneDriveParam[] runeDriveParams {
			get {
				// Returns null instead of throwing when no rune data was loaded.
				return this.runeDriveInfo == null ? null : this.runeDriveInfo.runeParams;
			}
		}

		// ---------------------------------------------------------------------------------------------
		// 拡張カード
		// ---------------------------------------------------------------------------------------------
		// キャラチェンジカード情報
		public List<ChangeCardInfo> changeCardInfo = new List<ChangeCardInfo>();

		/// <summary>
		/// True when the list has at least one entry, whether or not the entries are null.
		/// </summary>
		public bool IsCharaChange
		{
			get
			{
				if (GetCharaChangeList.Count <= 0) {
					return false;
				}
				return true;
			}
		}

		//
		// 拡張カードでのバガボンドを除く武器種類変更用判定関数
		//
		public bool IsJobChange()
		{
			// Looks only at weapon classes 1 to 11 and returns true as soon as a second distinct
			// class appears; null entries are skipped. Example: classes [3, 3, 5] give true at 5,
			// while [3, 3, 12] give false because 12 is outside the range.
			if (!IsCharaChange || GetCharaChangeList == null) {
				return false;
			}
			List<int> weaponClassIdList = new List<int>();
			for (int i = 0; i < GetCharaChangeList.Count; i++) {
				if (GetCharaChangeList[i] == null) {
					continue;
				}
				int weaponClassId = GetCharaChangeList[i].weaponClass;
				if (weaponClassId <= 0 ||
					weaponClassId >= 12) {
					continue;
				}
				if (weaponClassIdList.Count > 0 && !weaponClassIdList.Contains(weaponClassId)) {
					return true;
				}
				weaponClassIdList.Add(weaponClassId);
			}
			return false;
		}

		public List<ChangeCardInfo> GetCharaChangeList
		{
			get {
				return changeCardInfo;
			}
		}

		//
		//	ビューキャラ用、キャラ変更
		//	
		public void ChangeJobForViewChara (Param info) {
			// Replaces identity, model, weapon, motion and extend fields with those of the given
			// card and resets rarity to 0. extendData and modelChangeData end up as shared
			// references, not copies. Only maxLevel, level and styleLevel of the advanced-job info
			// are copied, and only when both objects exist.
			if (info == null) {
				return;
			}
			this.ucId = info.ucId;
			this.cardId = info.cardId;
			this.modelId = info.modelId;
			this.rarity = 0;
			this.elementType = info.elementType;
			this.weaponClass = info.weaponClass;
			this.weaponSubId = info.weaponSubId;
			this.motionType = info.motionType;
			this.motionSubType = info.motionSubType;
			this.extendData = info.extendData;
			if (this.advancedJobInfo != null && info.advancedJobInfo != null) {
				this.advancedJobInfo.maxLevel = info.advancedJobInfo.maxLevel;
				this.advancedJobInfo.level = info.advancedJobInfo.level;
				this.advancedJobInfo.styleLevel = info.advancedJobInfo.styleLevel;
			}
			this.modelChangeData = info.modelChangeData;
		}

		//
		//	ビューキャラ用、拡張カードデータを元にキャラ変更
		//	
		public void ChangeJobForViewChara (ChangeCardInfo info) {
			// Unlike the Param overload, sub id, motion type and motion sub type are overwritten
			// only when the incoming value is positive, so 0 keeps the current value; extendData
			// is not touched.
			if (info == null) {
				return;
			}
			this.ucId = info.ucId;
			this.cardId = info.cardId;
			this.modelId = info.modelId;
			this.rarity = 0; // 他のキャラ変更処理とかと同じ挙動に合わせる.
			this.elementType = info.elementType;
			this.weaponClass = info.weaponClass;
			if (info.weaponSubId > 0) {
				this.weaponSubId = info.weaponSubId;
			}
			if (info.motionType > 0) {
				this.motionType = (XorInt)info.motionType;
			}
			if (info.motionSubType > 0) {
				this.motionSubType = (XorInt)info.motionSubType;
			}

			if (this.advancedJobInfo != null && info.advancedJobInfo != null) {
				this.advancedJobInfo.maxLevel = info.advancedJobInfo.maxLevel;
				this.advancedJobInfo.level = info.advancedJobInfo.level;
				this.advancedJobInfo.styleLevel = info.advancedJobInfo.styleLevel;
			}
			this.modelChangeData = info.modelChangeData;
		}


		public bool IsSameExtendData(CardModel.Param card) {
			// A null card never matches; otherwise only ExtendDataId (motionSubType) is compared,
			// so cards that share extend data match even with different card ids.
			if (card == null) {
				return false;
			}
			if (card.ExtendDataId != this.ExtendDataId) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// ulong.Parse throws on an empty slot string, so check IsFSlot1 to IsFSlot4 first, as
		/// GetEquipExBoardId does.
		/// </summary>
		public ulong FSlot1 {
			get { return ulong.Parse(fSlot1);}
			set { fSlot1 = value.ToString();}
		}
		public ulong FSlot2 {
			get { return ulong.Parse(fSlot2);}
			set { fSlot2 = value.ToString();}
		}
		public ulong FSlot3 {
			get { return ulong.Parse(fSlot3);}
			set { fSlot3 = value.ToString();}
		}
		public ulong FSlot4 {
			get { return ulong.Parse(fSlot4);}
			set { fSlot4 = value.ToString();}
		}

		public bool IsFSlot1 { get { return !string.IsNullOrEmpty(this.fSlot1); } }
		public bool IsFSlot2 { get { return !string.IsNullOrEmpty(this.fSlot2); } }
		public bool IsFSlot3 { get { return !string.IsNullOrEmpty(this.fSlot3); } }
		public bool IsFSlot4 { get { return !string.IsNullOrEmpty(this.fSlot4); } }

		// 並列情報が有効か
		public bool IsOpenExBoardSlot { get { return IsFSlot1 || IsFSlot2 || IsFSlot3 || IsFSlot4; } }

		// 開放中の並列情報のスロット数
		public int ExBoardOpenSlotNum()
		{
			// Counts slots whose string is non-empty, whatever it contains. Example: fSlot1 "0",
			// fSlot2 "", fSlot3 "17" give 2.
			int count = 0;

			if (IsFSlot1) ++count;
			if (IsFSlot2) ++count;
			if (IsFSlot3) ++count;
			if (IsFSlot4) ++count;

			return count;
		}

		// 並列情報 装備アイテムID取得
		public ulong GetEquipExBoardId(int index)
		{
			// Indexes 0 to 3 map to slots 1 to 4; an index outside that range or an empty slot
			// gives 0, and so does an open slot holding "0".
			if (index == 0 && IsFSlot1) return FSlot1;
			if (index == 1 && IsFSlot2) return FSlot2;
			if (index == 2 && IsFSlot3) return FSlot3;
			if (index == 3 && IsFSlot4) return FSlot4;
			return 0;
		}

		// 並列情報 装備あるか
		public bool IsEquipExBoard()
		{
			// Loops over the EX_BOARD_SLOT_NUM (4) slots; an open slot that holds 0 does not count
			// as equipped.
			for (int i = 0; i < EX_BOARD_SLOT_NUM; i++)
			{
				if (GetEquipExBoardId(i) > 0) {
					return true;
				}
			}

			return false;
		}

		// 並列情報 SLOT取得
		public bool GetOpenExBoardSlot(int slot)
		{
			// Same 0-based index mapping as GetEquipExBoardId; any other index is treated as
			// closed.
			if (slot == 0) return IsFSlot1;
			if (slot == 1) return IsFSlot2;
			if (slot == 2) return IsFSlot3;
			if (slot == 3) return IsFSlot4;
			return false;
		}

		// 属性攻撃の値があるかどうか(0 以下の場合は属性無しの扱い)
		public bool HasElement { get { return this.elementType != 0 && this.elementAtk > 0; } }

		// 属性攻撃で有利に立つ場合は true
		public bool IsAdvantage(Refer.ElementType element)
		{
			// Without an element (type 0 or elementAtk 0 or below) there is never an advantage.
			// The cycle is: Fire against Water, Thunder against Fire, Water against Thunder. Dark
			// and Light have no advantage entries.
			if (!HasElement) {
				return false;
			}

			var e = (Refer.ElementType)elementType;

			if ( (e == Refer.ElementType.Fire && element == Refer.ElementType.Water) ||
				 (e == Refer.ElementType.Thunder && element == Refer.ElementType.Fire) ||
				 (e == Refer.ElementType.Water && element == Refer.ElementType.Thunder)
           ) {
				return true;
			}

			return false;
		}

		// 属性攻撃で不利に立つ場合は true
		public bool IsDisAdvantage(Refer.ElementType element)
		{
			if (!HasElement) {
				return false;
			}

			var e = (Refer.ElementType)elementType;

			// The reverse of the IsAdvantage cycle, plus Dark and Light, each disadvantaged
			// against the other. Example: a Fire card against Thunder gives true.
			if ( (e == Refer.ElementType.Fire && element == Refer.ElementType.Thunder) ||
				 (e == Refer.ElementType.Thunder && element == Refer.ElementType.Water) ||
				 (e == Refer.ElementType.Water && element == Refer.ElementType.Fire) ||
				 (e == Refer.ElementType.Dark && element == Refer.ElementType.Light) ||
				 (e == Refer.ElementType.Light && element == Refer.ElementType.Dark)
           ) {
				return true;
			}

			return false;
		}

		//--------------------------------------------------
		// 基本情報アクセサ
		//--------------------------------------------------
		public int cardId
		{
			// cardId, level and rarity are aliases of cId, lv and rar, so a write through either
			// name changes the same field.
			get { return cId; }
			set { cId = value; }
		}

		public int level
		{
			get { return lv; }
			set { lv = value; }
		}

		public int rarity
		{
			get { return rar; }
			set { rar = value; }
		}

		public string LeaderSkillName { get { return lsName; } }
		public string LeaderSkillDescription { get { return lsDesc; } }

		public string nickName { get { return preName; } }

		// 呼び名 + 名前
		public string FullName
		{
			get
			{
				// The space appears only when a nickname exists. Example: preName "A" and name "B"
				// give "A B", and an empty preName gives "B".
				return string.Format("{0}{1}{2}", nickName, !string.IsNullOrEmpty(nickName) ? " " : string.Empty, name);
			}
		}

		/// <summary>
		/// weaponId is the raw weaponClass; WeaponType casts that number to Refer.WeaponType
		/// without validation.
		/// </summary>
		public int weaponId { get { return weaponClass; } }
		public Refer.WeaponType WeaponType { get { return (Refer.WeaponType)weaponId; } }

		public int WeaponSubType { get { return weaponSubId; } }
		/// <summary>
		/// A sub id of 0 means the card has no weapon sub-type.
		/// </summary>
		public bool IsInvalidWeaponSubType { get { return WeaponSubType == 0; } }

		public int GetWeaponSubType(int no)
		{
			// Only no == 1 returns the card's sub-type; every other number gives 0.
			switch (no)
			{
				case 1:
					return WeaponSubType;
			}
			return 0;
		}

		// 限界突破しているかどうか
		public bool IsAdvancedJob { get { return 0 < advancedJobInfo.level; } }
		public bool IsStyleJob { get { return 0 < advancedJobInfo.styleLevel; } }

		public bool IsDefaultAdvancedJob()
		{
			// Depends only on the weapon type: every RuneSaber counts as advanced by default.
			return WeaponType == Refer.WeaponType.RuneSaber;
		}

		//! ボイス系;
		public enum EventStepActionType
		{
			Default,
			IllustOnlyCutScene,
		}

		/// <summary>
		/// Separate from the eight numbered slots, which each start with status Lock (0) until data
		/// overwrites them.
		/// </summary>
		public string talkEventName = string.Empty;
		public string talkEventName0;
		public int talkEventName0Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName1;
		public int talkEventName1Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName2;
		public int talkEventName2Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName3;
		public int talkEventName3Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName4;
		public int talkEventName4Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName5;
		public int talkEventName5Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName6;
		public int talkEventName6Status = (int)CardModel.Param.TalkEventStatus.Lock;
		public string talkEventName7;
		public int talkEventName7Status = (int)CardModel.Param.TalkEventStatus.Lock;

		// 名前が設定されているトークイベント一覧
		public List<TalkEvent> talkEvents
		{
			get
			{
				// Built fresh on each call. Slots with a null or empty name are skipped, so list
				// positions don't match slot numbers. Example: names in slots 0 and 2 only give
				// two entries. GetTalkEventNo counts EventEnd entries in this list.
				List<TalkEvent> events = new List<TalkEvent>();
				if (!string.IsNullOrEmpty(talkEventName0)) {
					events.Add(new TalkEvent(talkEventName0, talkEventName0Status));
				}
				if (!string.IsNullOrEmpty(talkEventName1)) {
					events.Add(new TalkEvent(talkEventName1, talkEventName1Status));
				}
				if (!string.IsNullOrEmpty(talkEventName2)) {
					events.Add(new TalkEvent(talkEventName2, talkEventName2Status));
				}
				if (!string.IsNullOrEmpty(talkEventName3)) {
					events.Add(new TalkEvent(talkEventName3, talkEventName3Status));
				}
				if (!string.IsNullOrEmpty(talkEventName4)) {
					events.Add(new TalkEvent(talkEventName4, talkEventName4Status));
				}
				if (!string.IsNullOrEmpty(talkEventName5)) {
					events.Add(new TalkEvent(talkEventName5, talkEventName5Status));
				}
				if (!string.IsNullOrEmpty(talkEventName6)) {
					events.Add(new TalkEvent(talkEventName6, talkEventName6Status));
				}
				if (!string.IsNullOrEmpty(talkEventName7)) {
					events.Add(new TalkEvent(talkEventName7, talkEventName7Status));
				}
				return events;
			}
		}

		//! トークイベント開放状態;
		public enum TalkEventStatus
		{
			//! 利用できない;
			Lock = 0,
			//! 利用可能;
			Open = 1,
			//! 終了済み;
			EventEnd = 2,
		}

		// トーク用セルフボイスを使うかどうか
		public int eventType = 0;

		// 性格タイプID
		public int personalityId = 0;

		// 絆を常に 0 扱い
		public int invalidLoveFlg = 0;

		// 種族1: コード値
		public int tribeType1 = 0;

		// 種族1: 表示テキスト
		public string tribeName1;

		// 種族2 : コード値
		public int tribeType2 = 0;

		// 種族2 : 表示テキスト
		public string tribeName2;

		// 絆レベル
		public XorInt love;
		/// <summary>
		/// GetNextEvolveStep needs love to reach at least loveMax before FriendEvol is offered.
		/// </summary>
		public XorInt loveMax;
		public XorInt loveLevel;
		public XorInt loveMaxLevel;
		public XorInt lovePrev;				//! 前ラインレベル
		public XorInt loveNext;				//!< 次ラインレベル
		public XorInt addLove;

		// 古式印覚醒フラグ
		public XorInt awakeFlag;

		// 進化関連
		public XorInt evolveStep;

		// フレンド時の進化タイプ
		public int fiendEvolveDirectionType;

		public int eventStep;
		public int excludeFlag;

		/// <summary>
		/// Only IllustOnlyCutScene makes IsDetailSpecialCard return true.
		/// </summary>
		public int eventStepActionType = (int)CardModel.Param.EventStepActionType.Default;

		/// <summary>
		/// A value of 1 opens the GodEvol rule in GetNextEvolveStep that skips every talk-event
		/// check.
		/// </summary>
		public int withoutMemories;
		/// <summary>
		/// A non-zero nextCardId makes HasEvolv true, and HasEvolv gates two GodEvol rules and
		/// IsEnableShowEvolvPotential; the other three ints feed HasPrevCardId, IsHideMemoryButtons
		/// and HasCharismaSkill, each true when non-zero.
		/// </summary>
		public int nextCardId;
		public int prevCardId;
		public int noExistEventTalk;
		public int hasCharismaSkill;

		//! ルーン発動パラメータ
		public RuneDriveData runeDriveInfo;

		public int tradingRarity;

		public ExtendData extendData;
		/// <summary>
		/// haveFlag and the two explore flags are read as true when non-zero; isPresentCard counts
		/// only when above 0, so a negative value is false there but true for the others.
		/// </summary>
		public int haveFlag;
		public int tradeType;
		public bool IsInDeckMember = false;
		public int isInExplore;
		public int isInExploreDeck;
		public int isPresentCard;

		/// <summary>
		/// 拡張データ
		/// </summary>
		public class ExtendData
		{
            /// <summary>
            /// An empty string means no override: each motion getter then falls back to the
            /// default-data id. A non-empty value is used as the base animation name, with only the
            /// scene suffix appended.
            /// </summary>
            public class ExtendMotion
            {
                public string damage = string.Empty;
                public string blast = string.Empty;
                public string death = string.Empty;
                public string stun = string.Empty;
                public string changeAppear = string.Empty;
                public string changeReturn = string.Empty;
                public string idle = string.Empty;
                public string walk = string.Empty;
                public string run = string.Empty;
                public string dash = string.Empty;
                public string wake = string.Empty;
                public string rolling = string.Empty;
                public string win = string.Empty;
                public string winLoop = string.Empty;
                public string winCamera = string.Empty;
                public string skillIdle = string.Empty;
                public string skillWalk = string.Empty;
                public string swing = string.Empty;              // 素振り
                // 酒場の待機モーション
                public string inn0 = string.Empty;
                public string inn1 = string.Empty;
                public string inn2 = string.Empty;
                public string inn3 = string.Empty;
                // 街着替えモーション 待機
                public string idleTown = string.Empty;
                // 街着替えモーション 歩行
                public string walkTown = string.Empty;
                // 街着替えモーション 走り
                public string runTown = string.Empty;

                public string evolStart = string.Empty;
                public string evolLoop = string.Empty;
                public string secondEvolStart = string.Empty;
                public string secondEvolLoop = string.Empty;
                public string advancedJobStart = string.Empty;
                public string advancedJobLoop = string.Empty;
                public string gachaResult = string.Empty;
                public string gachaStart = string.Empty;
                public string gachaLoop = string.Empty;
                public string gachaCamera = string.Empty;
                public string gachaRuneStart = string.Empty;
                public string gachaRuneLoop = string.Empty;
                public string gachaRuneCamera = string.Empty;
                public string gachaMultiRuneStart = string.Empty;
                public string gachaMultiRuneLoop = string.Empty;
                public string gachaMultiRuneCamera = string.Empty;
                public string canonStart = string.Empty;
                public string canonLoop = string.Empty;
                public string canonEnd = string.Empty;
                public string jumpStart = string.Empty;
                public string jumpLoop = string.Empty;
                public string jumpEnd = string.Empty;
                public string jetCanonLoop = string.Empty;
                public string mountableBallistaIdle = string.Empty;
                public string mountableBallistaPull = string.Empty;
                public string mountableBallistaShoot = string.Empty;
                public string mountableCarIdle = string.Empty;
                public string mountableCarRun = string.Empty;
                public string mountableFloatRingIdle = string.Empty;
                public string mountableFloatRingRun = string.Empty;
                public string mountableObjectJump = string.Empty;
                public string spaIn = string.Empty;
                public string spaLoop = string.Empty;
                public string carryIdle = string.Empty;
                public string carryWalk = string.Empty;
                public string carryRun = string.Empty;
                public string chargeIdle = string.Empty;
                public string chargeWalk = string.Empty;
                public string parryWaiting = string.Empty;
                public string comboDeriveIdle = string.Empty;
                public string comboDeriveWalk = string.Empty;

                /// <summary>
                /// The list fields are indexed by combo, rank or slot; a missing or empty entry
                /// falls back to the default name. The carrying lists hold "objectId:name" strings
                /// that InsertCarryingStyleChangeExtendData splits into dictionaries.
                /// </summary>
                public List<string> emotions = new List<string>();
                public List<string> normalAttack = new List<string>();
                public List<string> specialAttack = new List<string>();
                public List<string> exploreDeparture = new List<string>();
                public List<string> exploreEnd = new List<string>();
                public List<string> carryingIdle = new List<string>();
                public List<string> carryingWalk = new List<string>();
                public List<string> carryingRun = new List<string>();
                public List<string> carryingCharge = new List<string>();
                public List<string> carryingChargeWalk = new List<string>();
            }

			public ExtendMotion motion = new ExtendMotion();

            // スタイル・待機アクション上書きの対象アクションID一覧
            // カードIDからCardModel.Param.ExtendData.ExtendActionにしてあるのは後方互換性があるため
            public class ExtendAction
			{
				/// <summary>
				/// Action ids of 0 or below fall back to default data; emotions is indexed by
				/// emotion number, and numbers past its end fall back as well.
				/// </summary>
				public int changeAppear;
				public int changeReturn;
                public System.Collections.Generic.List<int> emotions = new System.Collections.Generic.List<int>();
                public int rolling;
				public int rollingAttack;
				public int win;
				public int swing;
			}

			public ExtendAction action = new ExtendAction();

			// スキル関連
			public class ExtendSkill
			{
                /// <summary>
                /// specialAttackType is searched by GetSpecialAttackIdx to map a type to its
                /// position in these lists.
                /// </summary>
                public int rolling;
                public int rollingOrbChanged;
				public int bestTimingAttack;
				public int counterAttack;
                public System.Collections.Generic.List<int> normalAttack = new System.Collections.Generic.List<int>();
                public System.Collections.Generic.List<int> specialAttack = new System.Collections.Generic.List<int>();
                public System.Collections.Generic.List<int> specialAttackType = new System.Collections.Generic.List<int>();
            }

			public ExtendSkill skill = new ExtendSkill();

            // スタイル上書きデータ
            // DefaultDataJsonとフィールドを共有するのはクラス構造参照してないので
            public class ExtendAttack
			{
				/// <summary>
				/// Per-combo attack overrides stored as parallel lists.
				/// </summary>
				public System.Collections.Generic.List<int> normalAttackAddSPR = new System.Collections.Generic.List<int>();
				public System.Collections.Generic.List<float> normalAttackCancelTime = new System.Collections.Generic.List<float>();
				public System.Collections.Generic.List<int> specialAttackAddSPR = new System.Collections.Generic.List<int>();
				public System.Collections.Generic.List<float> specialAttackCancelTime = new System.Collections.Generic.List<float>();
				public System.Collections.Generic.List<float> chargeTime = new System.Collections.Generic.List<float>();
				public System.Collections.Generic.List<float> chargeAtkBoost = new System.Collections.Generic.List<float>();
				public System.Collections.Generic.List<float> AttackInChargeTimes = new System.Collections.Generic.List<float>();
				public System.Collections.Generic.List<float> drawingPuniconTime = new System.Collections.Generic.List<float>();
				public System.Collections.Generic.List<int> num = new System.Collections.Generic.List<int>();
			}

			public ExtendAttack attack = new ExtendAttack();


			/// <summary>
			/// Run-effect settings parallel to those in DefaultData.
			/// </summary>
			public int runEffect;
			public string runEffectNode = string.Empty;
			public string runSE = string.Empty;
			public int runEffectGround;
			public float runSEInterval;
			public int runAttackId;
			public float runAttackSize;

            // チャージの種類
            public class ExtendCharge
            {
                public System.Collections.Generic.List<int> chargeEffects = new System.Collections.Generic.List<int>();
            }

			public ExtendCharge chargeData = new ExtendCharge();

            /// <summary>
            /// List.IndexOf returns the first matching position, or -1 when the type is absent.
            /// </summary>
            public int GetSpecialAttackIdx(int type)
            {
                return skill.specialAttackType.IndexOf(type);
            }
		}

		//--------------------------------------------------
		// DefaultData
		//--------------------------------------------------
		// DefaultDataで上書きを許可する値
		public class DefaultDataJson
		{
			// 歩く速度
			public float walkSpeed;
			// 走る速度
			public float runSpeed;
			// カード拾いに使用する感知距離
			public float sensorRadius;
			// 走っている時のエフェクト
			public int runEffect;
			// 走っている時のエフェクトのSEの鳴る間隔
			public float runEffectInterval;
			// エフェクトを設置
			public int runEffectGround;

			// 走った時のヒットチェック
			public int runAttackId;
			public float runAttackSize;
			// ダッシュ速度
			public float dashSpeed;
			// It is time until it dashes.
			public float dashingTime;
			// 攻撃時に利用する変数
			// チャージの種類
			public CardModel.Param.DefaultData.ChargeData chargeData;

            /// <summary>
            /// Serialized form of DefaultData's dictionaries: Key holds the int value of an enum
            /// member and Value the matching id. The DefaultData constructor converts these pairs.
            /// </summary>
            public class KeyValue
            {
                public int Key;
                public int Value;
            }
            public List<KeyValue> action = new List<KeyValue>();
			public List<KeyValue> motion = new List<KeyValue>();
			public List<KeyValue> other = new List<KeyValue>();

            /// <summary>
            /// Lists are indexed by combo number; every GetDefaultData...(index) getter checks
            /// bounds and returns 0 outside them.
            /// </summary>
            public class AttackParam
            {
                public int NormalAttackBaseSPR;
				public float RollingDefermentTime;
				public int NormalAttackSPCostMin;
				public List<int> NormalAttackAddSPR = new List<int>();
				public List<int> SpecialAttackAddSPR = new List<int>();
				public List<float> SpecialAttackTime = new List<float>();
				public List<float> SpecialAttackActionUpRate = new List<float>();
				public List<float> NormalAttackCancelTime = new List<float>();
				public List<float> SpecialAttackCancelTime = new List<float>();
				public List<int> SpecialAttackAddAttackIndex = new List<int>();
			}
			public AttackParam attack = new AttackParam();

			public string runEffectSE = string.Empty;
			// エフェクトをくっつけるノード
			public string runEffectNode = string.Empty;
		};


		//--------------------------------------------------
		// DefaultData
		//--------------------------------------------------
		public class DefaultData
		{
			// 歩く速度
			public float walkSpeed;
			// 走る速度
			public float runSpeed;
			// カード拾いに使用する感知距離
			public float sensorRadius;
			// 走っている時のエフェクト
			public int runEffect;
			// 走っている時のエフェクトのSEの鳴る間隔
			public float runEffectInterval;
			// エフェクトを設置
			public int runEffectGround;

			// 走った時のヒットチェック
			public int runAttackId;
			public float runAttackSize;
			// タッシュ速度
			public float dashSpeed;
			// ダッシュするまでの時間
			public float dashingTime;
			// 攻撃時に利用する変数
			// チャージの種類
			public CardModel.Param.DefaultData.ChargeData chargeData;
			/// <summary>
			/// DefaultDataJson.chargeData has this same type, so the constructor copies the
			/// reference without conversion.
			/// </summary>
			public class ChargeData
			{
				public System.Collections.Generic.List<int> chargeEffects = new System.Collections.Generic.List<int>();
			}

			/// <summary>
			/// Only enum members that have a matching key in the JSON get an entry, so lookups must
			/// check ContainsKey, as the getters below do.
			/// </summary>
			public System.Collections.Generic.Dictionary<Refer.DefaultSettingAction, int> action
				= new System.Collections.Generic.Dictionary<Refer.DefaultSettingAction, int>();
			public System.Collections.Generic.Dictionary<Refer.DefaultSettingMotion, int> motion
				= new System.Collections.Generic.Dictionary<Refer.DefaultSettingMotion, int>();
			public System.Collections.Generic.Dictionary<Refer.DefaultSettingOther, int> other
				= new System.Collections.Generic.Dictionary<Refer.DefaultSettingOther, int>();

			/// <summary>
			/// The constructor replaces this instance with the JSON's own AttackParam object.
			/// </summary>
			public CardModel.Param.DefaultDataJson.AttackParam attack = new CardModel.Param.DefaultDataJson.AttackParam();

			public string runEffectSE = string.Empty;
			// エフェクトをくっつけるノード
			public string runEffectNode = string.Empty;

            /// <summary>
            /// For each enum member the JSON list is scanned and the first pair with that key is
            /// used, so later duplicates are ignored, and keys that match no member are dropped.
            /// Example: motion pairs (1, 100) and (1, 200) store 100 under the member with value 1.
            /// </summary>
            public DefaultData(CardModel.Param.DefaultDataJson json)
            {
                foreach (var type in System.Enum.GetValues(typeof(Refer.DefaultSettingMotion)))
                {
                    foreach(var itr in json.motion)
                    {
                        if(itr.Key == (int)type)
                        {
                            motion.Add((Refer.DefaultSettingMotion)type, itr.Value);
                            break;
                        }
                    }
                }
                foreach (var type in System.Enum.GetValues(typeof(Refer.DefaultSettingAction)))
                {
                    foreach (var itr in json.action)
                    {
                        if (itr.Key == (int)type)
                        {
                            action.Add((Refer.DefaultSettingAction)type, itr.Value);
                            break;
                        }
                    }
                }
                foreach (var type in System.Enum.GetValues(typeof(Refer.DefaultSettingOther)))
                {
                    foreach (var itr in json.other)
                    {
                        if (itr.Key == (int)type)
                        {
                            other.Add((Refer.DefaultSettingOther)type, itr.Value);
                            break;
                        }
                    }
                }

                // The reference is shared, so changes through either object show in both.
                attack = json.attack;

                // 移動データ - 歩き・走り速度
                walkSpeed = json.walkSpeed;
                runSpeed = json.runSpeed;
                sensorRadius = json.sensorRadius;
                runEffect = json.runEffect;
                runEffectSE = json.runEffectSE;
                runEffectInterval = json.runEffectInterval;
                runEffectGround = json.runEffectGround;
                runEffectNode = json.runEffectNode;
                runAttackId = json.runAttackId;
                runAttackSize = json.runAttackSize;
                dashSpeed = json.dashSpeed;
                dashingTime = json.dashingTime;
                // チャージ関連
                chargeData = json.chargeData;
            }
		}

		// 読み込み済みのデフォルトデータ
		public Dictionary<int, DefaultData> defaultData = new Dictionary<int, DefaultData>();

		//--------------------------------------------------
		// 拡張データ・デフォルトデータ取得
		//--------------------------------------------------
		public string GetExtendDataPath()
		{
			// The id is not padded. Example: motionSubType 123 with styleLevel 0 gives
			// "Data/Player/exd_123.json", and with styleLevel 1 gives
			// "Data/Player/exd_advL1_123.json".
			return "Data/Player/" + GetExtendDataFilePrefix() + ExtendDataId.ToString() + ".json";
		}

		public string GetExtendDataFilePrefix()
		{
			string prefix = "exd_";
			// Any positive styleLevel gives the same "advL1_" prefix.
			if (0 < advancedJobInfo.styleLevel) {
				prefix += "advL1_";
			}
			return prefix;
		}

		// 運搬系の武器サブタイプかどうか
		public static bool IsCarryngType(int weaponSubType)
		{
			switch (weaponSubType)
			{
				case WEAPON_SUB_TYPE_WATER_GUN:
				case WEAPON_SUB_TYPE_PICKEL:
				case WEAPON_SUB_TYPE_PAINT:
					return true;
			}
			return false;
		}

		public static int GetDefaultDataId(int motionType, int weaponId, int weaponSubType = 0)
		{
			// Carrying sub-types are returned as they are. Otherwise the id is motionType*10000 +
			// weaponId*100 + weaponSubType. Example: motion type 2, weapon 3, sub-type 0 give
			// 20300; a sub-type of 100 or more spills into the weapon digits.
			if (IsCarryngType(weaponSubType)) {
				return weaponSubType;
			}
			return motionType * 10000 + weaponId * 100 + weaponSubType;
		}

		public int GetDefaultDataId(int weaponSubType = 0)
		{
			// Uses the card's own motionType and weaponClass; only the sub-type comes from the
			// caller.
			return GetDefaultDataId((int)motionType, weaponId, weaponSubType);
		}

		public static string GetDefaultDataPath(int advLevel, int defaultId)
		{
			// Only levels 0 and 1 have file patterns; any other level gives the empty string.
			switch (advLevel)
			{
				case 0:
					return GetDefaultDataPath(defaultId);
				case 1:
					return GetAdvancedJobLevel1DefaultDataPath(defaultId);
			}
			return string.Empty;
		}

		public static string GetDefaultDataPath(int defaultId)
		{
			// "00000" pads to at least five digits: 20300 gives "def_20300.json", and ids above
			// 99999 keep all their digits.
			return "Data/Player/def_" + defaultId.ToString("00000") + ".json";
		}

		public static string GetAdvancedJobLevel1DefaultDataPath(int defaultId)
		{
			return "Data/Player/def_advL1_" + defaultId.ToString("00000") + ".json";
		}

		public DefaultData GetDefaultData(int weaponSubType = 0)
		{
			// Results are cached in defaultData under the composed id. On a miss,
			// GlobalDataManager is searched from the card's styleLevel down to 0, and the first
			// level that has data is cached. Carrying sub-types search only level 0. A miss is not
			// cached and returns null, so it is retried on the next call. Example: styleLevel 1
			// tries level 1, then level 0.
			int defaultId = this.GetDefaultDataId(weaponSubType);
			// Recreated in case the public field was set to null from outside.
			if (defaultData == null) {
				defaultData = new Dictionary<int, DefaultData>();
			}
			if (!defaultData.ContainsKey(defaultId))
			{
				// スタイルレベルの高い方から順に探す
				int advLevel = !IsCarryngType(weaponSubType) ? advancedJobInfo.styleLevel : 0;
				if (Singleton<GlobalDataManager>.IsValid())
				{
					for (int level = advLevel; level >= 0; level--)
					{
						if (Singleton<GlobalDataManager>.I.HasDefaultData(level, defaultId)) {
							defaultData.Add(defaultId, Singleton<GlobalDataManager>.I.GetDefaultData(level, defaultId));
							break;
						}
					}
				}
				if (!defaultData.ContainsKey(defaultId)) {
					return null;
				}
			}
			return defaultData[defaultId];
		}

		public int GetDefaultData(Refer.DefaultSettingMotion defaultMotion, int weaponSubType)
		{
			int id = -1;
			DefaultData data = GetDefaultData(weaponSubType);
			// -1 means no id: no data loaded, or the motion is absent from the dictionary.
			if (data != null && data.motion != null && data.motion.ContainsKey(defaultMotion)) {
				id = data.motion[defaultMotion];
			}
			return id;
		}

		public string GetDefaultDataName(Refer.DefaultSettingMotion defaultMotion, int weaponSubType)
		{
			int id = GetDefaultData(defaultMotion, weaponSubType);
			// Example: id 1234 gives "anm_00001234"; a -1 result becomes the empty string, which
			// later getters treat as no motion.
			if (id < 0) {
				return string.Empty;
			}
			return "anm_" + id.ToString("00000000");
		}

		public int GetDefaultData(Refer.DefaultSettingAction defaultAction, int weaponSubType)
		{
			int id = -1;
			DefaultData data = GetDefaultData(weaponSubType);
			if (data != null && data.action != null && data.action.ContainsKey(defaultAction)) {
				id = data.action[defaultAction];
			}
			return id;
		}

		public string GetDefaultDataName(Refer.DefaultSettingAction defaultAction, int weaponSubType)
		{
			int id = GetDefaultData(defaultAction, weaponSubType);
			if (id < 0) {
				return string.Empty;
			}
			// Same scheme as for motions, but with the "act_" prefix.
			return "act_" + id.ToString("00000000");
		}

		public int GetDefaultData(Refer.DefaultSettingOther defaultOther, int weaponSubType)
		{
			// Returns the stored value itself, not an asset id; -1 is returned when it is missing.
			int value = -1;
			DefaultData data = GetDefaultData(weaponSubType);
			if (data != null && data.other != null && data.other.ContainsKey(defaultOther)) {
				value = data.other[defaultOther];
			}
			return value;
		}

		public DefaultDataJson.AttackParam GetDefaultDataAttack(int weaponSubType = 0)
		{
			// Null when no default data could be loaded; every attack getter below checks for that
			// and returns 0.
			DefaultData data = GetDefaultData(weaponSubType);
			if (data != null && data.attack != null) {
				return data.attack;
			}
			return null;
		}

		public int GetDefaultDataAttackBaseSPR(int weaponSubType = 0)
		{
			int value = 0;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null) {
				value = attack.NormalAttackBaseSPR;
			}
			return value;
		}

		public int GetDefaultDataNormalAttackSPCostMin(int weaponSubType = 0)
		{
			int value = 0;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null) {
				value = attack.NormalAttackSPCostMin;
			}
			return value;
		}

		public int GetDefaultDataNomalAttackAddSPR(int index, int weaponSubType = 0)
		{
			int value = 0;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			// A negative or too-large index and a missing list all give 0, so callers cannot tell
			// a stored 0 from no data.
			if (attack != null && attack.NormalAttackAddSPR != null && 0 <= index && index < attack.NormalAttackAddSPR.Count) {
				value = attack.NormalAttackAddSPR[index];
			}
			return value;
		}

		public int GetDefaultDataSpecialAttackAddSPR(int index, int weaponSubType = 0)
		{
			int value = 0;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null && attack.SpecialAttackAddSPR != null && 0 <= index && index < attack.SpecialAttackAddSPR.Count) {
				value = attack.SpecialAttackAddSPR[index];
			}
			return value;
		}

		public float GetDefaultDataSpecialAttackTime(int index, int weaponSubType = 0)
		{
			float value = 0f;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null && attack.SpecialAttackTime != null && 0 <= index && index < attack.SpecialAttackTime.Count) {
				value = attack.SpecialAttackTime[index];
			}
			return value;
		}

		public float GetDefaultDataSpecialAttackActionUpRate(int index, int weaponSubType = 0)
		{
			float value = 0f;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null && attack.SpecialAttackActionUpRate != null && 0 <= index && index < attack.SpecialAttackActionUpRate.Count) {
				value = attack.SpecialAttackActionUpRate[index];
			}
			return value;
		}

		public float GetDefaultDataNormalAttackCancelTime(int index, int weaponSubType = 0)
		{
			float value = 0f;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null && attack.NormalAttackCancelTime != null && 0 <= index && index < attack.NormalAttackCancelTime.Count) {
				value = attack.NormalAttackCancelTime[index];
			}
			return value;
		}

		public float GetDefaultDataSpecialAttackCancelTime(int index, int weaponSubType = 0)
		{
			float value = 0f;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null && attack.SpecialAttackCancelTime != null && 0 <= index && index < attack.SpecialAttackCancelTime.Count) {
				value = attack.SpecialAttackCancelTime[index];
			}
			return value;
		}

		public int GetDefaultDataSpecialAttackAddAttackIndex(int index, int weaponSubType = 0)
		{
			int value = 0;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null && attack.SpecialAttackAddAttackIndex != null && 0 <= index && index < attack.SpecialAttackAddAttackIndex.Count) {
				value = attack.SpecialAttackAddAttackIndex[index];
			}
			return value;
		}

		public int GetDefaultDataChargeEffect(int index, int weaponSubType = 0)
		{
			// -1 is returned when no charge effect exists at that index.
			int effectId = -1;
			DefaultData data = GetDefaultData(weaponSubType);
			if (data != null && data.chargeData != null && index >= 0 && index < data.chargeData.chargeEffects.Count) {
				effectId = data.chargeData.chargeEffects[index];
			}
			return effectId;
		}

		public float GetDefaultDataRollingDefermentTime(int weaponSubType = 0)
		{
			float value = 0f;
			DefaultDataJson.AttackParam attack = GetDefaultDataAttack(weaponSubType);
			if (attack != null) {
				value = attack.RollingDefermentTime;
			}
			return value;
		}

		//--------------------------------------------------
		// アクション・モーション名取得
		//--------------------------------------------------
		public string GetActionNameByCommon(Refer.DefaultSettingAction defaultAction, int weaponSubType, JobStyleScene scene)
		{
			// The common extension is "_rider" only for a RiderLance in a rider scene; an empty
			// default name short-circuits, so no bare suffix is ever returned.
			string name = GetDefaultDataName(defaultAction, weaponSubType);
			if (string.IsNullOrEmpty(name)) {
				return string.Empty;
			}
			return name + GetActionCommonExtension(WeaponType, scene);
		}

		public string GetActionNameByType(Refer.DefaultSettingAction defaultAction, int weaponSubType, JobStyleScene scene)
		{
			// GetActionTypeExtension currently returns the empty string in every case, so this
			// returns the plain "act_" name.
			string name = GetDefaultDataName(defaultAction, weaponSubType);
			if (string.IsNullOrEmpty(name)) {
				return string.Empty;
			}
			return name + GetActionTypeExtension(WeaponType, scene);
		}

		public string GetAnimationNameByCommon(Refer.DefaultSettingMotion defaultMotionType, int weaponSubType, JobStyleScene scene)
		{
			// The name is built as default name + scene suffix + motion-type suffix. Example: id
			// 1234 for gachaStart on a RiderLance in InGame gives "anm_00001234_rider_s".
			string name = GetDefaultDataName(defaultMotionType, weaponSubType);
			if (string.IsNullOrEmpty(name)) {
				return string.Empty;
			}
			return name + GetAnimationCommonExtension(WeaponType, scene) + GetMotionExtention(defaultMotionType);
		}

		public string GetAnimationNameByType(Refer.DefaultSettingMotion defaultMotionType, int weaponSubType, JobStyleScene scene)
		{
			// The type extension is "_walker" for a RiderLance in Inn, TeamEdit, Equip, SoulBoard,
			// Evolu and Portal. Example: evolLoop id 1234 in Inn gives "anm_00001234_walker_l".
			string name = GetDefaultDataName(defaultMotionType, weaponSubType);
			if (string.IsNullOrEmpty(name)) {
				return string.Empty;
			}
			return name + GetAnimationTypeExtension(WeaponType, scene) + GetMotionExtention(defaultMotionType);
		}

		public string GetAnimationNameByCommonDirect(string name, JobStyleScene scene)
		{
			// Direct variants append only the scene suffix; no motion-type suffix is added to
			// extend-data names.
			return name + GetAnimationCommonExtension(WeaponType, scene);
		}

		public string GetAnimationNameByTypeDirect(string name, JobStyleScene scene)
		{
			return name + GetAnimationTypeExtension(WeaponType, scene);
		}

		public string GetAnimationNameByObjectId(int objectId, JobStyleScene scene)
		{
			// The object id is not zero-padded, unlike the default-data ids. Example: 12001 gives
			// "anm_12001".
			return "anm_" + objectId + GetAnimationCommonExtension(WeaponType, scene);
		}

		public static string GetPhotoStudioActionName(CardModel.Param card, int id)
		{
			// Integer division keeps only the leading digit or digits. Example: cId 31234567 gives
			// 3, and id 15 then formats as "act_03000015".
			int cardType = card.cId / 10000000;
			return string.Format("act_{0:D2}{1:D6}", cardType, id);
		}

		// モーション種別ごとの接尾辞
		public string GetMotionExtention(Refer.DefaultSettingMotion defaultMotion)
		{
			// Start, loop, camera, spa and end motions each get their own suffix; every other
			// motion gets none.
			switch (defaultMotion)
			{
				case Refer.DefaultSettingMotion.evolStart:
				case Refer.DefaultSettingMotion.secondEvolStart:
				case Refer.DefaultSettingMotion.gachaStart:
				case Refer.DefaultSettingMotion.gachaRuneStart:
				case Refer.DefaultSettingMotion.gachaMultiRuneStart:
				case Refer.DefaultSettingMotion.advancedJobStart:
				case Refer.DefaultSettingMotion.canonStart:
				case Refer.DefaultSettingMotion.jumpStart:
					return "_s";
				case Refer.DefaultSettingMotion.evolLoop:
				case Refer.DefaultSettingMotion.secondEvolLoop:
				case Refer.DefaultSettingMotion.gachaLoop:
				case Refer.DefaultSettingMotion.gachaRuneLoop:
				case Refer.DefaultSettingMotion.gachaMultiRuneLoop:
				case Refer.DefaultSettingMotion.advancedJobLoop:
				case Refer.DefaultSettingMotion.canonLoop:
				case Refer.DefaultSettingMotion.jumpLoop:
					return "_l";
				case Refer.DefaultSettingMotion.gachaCamera:
				case Refer.DefaultSettingMotion.gachaRuneCamera:
				case Refer.DefaultSettingMotion.gachaMultiRuneCamera:
				case Refer.DefaultSettingMotion.winCamera:
					return "_cam";
				case Refer.DefaultSettingMotion.spaLoop:
					return "_r";
				case Refer.DefaultSettingMotion.spaIn:
					return "_i";
				case Refer.DefaultSettingMotion.canonEnd:
				case Refer.DefaultSettingMotion.jumpEnd:
					return "_e";
			}
			return string.Empty;
		}

		public static Refer.DefaultSettingAction GetEmotionType(Refer.EmotionType type)
		{
			return GetEmotionType((int)type);
		}

		public static Refer.DefaultSettingAction GetEmotionType(int no)
		{
			// Numbers 0 to 5 select emotion1 to emotion6; any other number falls back to emotion1.
			switch (no)
			{
				case 0: return Refer.DefaultSettingAction.emotion1;
				case 1: return Refer.DefaultSettingAction.emotion2;
				case 2: return Refer.DefaultSettingAction.emotion3;
				case 3: return Refer.DefaultSettingAction.emotion4;
				case 4: return Refer.DefaultSettingAction.emotion5;
				case 5: return Refer.DefaultSettingAction.emotion6;
			}
			return Refer.DefaultSettingAction.emotion1;
		}

		public static Refer.DefaultSettingMotion GetExploreEndNoToType(int no)
		{
			// Ranks 0 to 2 select exploreEnd1 to exploreEnd3; any other rank falls back to
			// exploreEnd1.
			switch (no)
			{
				case 0: return Refer.DefaultSettingMotion.exploreEnd1;
				case 1: return Refer.DefaultSettingMotion.exploreEnd2;
				case 2: return Refer.DefaultSettingMotion.exploreEnd3;
			}
			return Refer.DefaultSettingMotion.exploreEnd1;
		}

		public static Refer.DefaultSettingMotion GetExploreDepatureNoToType(int no)
		{
			// Slots 0 to 3 select exploreDeparture1 to exploreDeparture4.
			switch (no)
			{
				case 0: return Refer.DefaultSettingMotion.exploreDeparture1;
				case 1: return Refer.DefaultSettingMotion.exploreDeparture2;
				case 2: return Refer.DefaultSettingMotion.exploreDeparture3;
				case 3: return Refer.DefaultSettingMotion.exploreDeparture4;
			}
			return Refer.DefaultSettingMotion.exploreEnd1;
		}

		public string GetChangeAppearActionName(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			// A positive action id in the extend data wins and is resolved by Motion with
			// weaponId; otherwise the default-data action name with the common extension is used.
			// The next three methods follow the same rule.
			if (extendData == null || 0 >= extendData.action.changeAppear) {
				return GetActionNameByCommon(Refer.DefaultSettingAction.changeAppear, weaponSubType, scene);
			}
			return Motion.GetExtendActionNameByCommon(extendData.action.changeAppear, 0, weaponId, scene);
		}

		public string GetChangeReturnActionName(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || 0 >= extendData.action.changeReturn) {
				return GetActionNameByCommon(Refer.DefaultSettingAction.changeReturn, weaponSubType, scene);
			}
			return Motion.GetExtendActionNameByCommon(extendData.action.changeReturn, 0, weaponId, scene);
		}

		public string GetWinActionName(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || 0 >= extendData.action.win) {
				return GetActionNameByType(Refer.DefaultSettingAction.win, weaponSubType, scene);
			}
			return Motion.GetExtendActionNameByType(extendData.action.win, 0, weaponId, scene);
		}

		public string GetSwingActionName(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || 0 >= extendData.action.swing) {
				return GetActionNameByType(Refer.DefaultSettingAction.swing, weaponSubType, scene);
			}
			return Motion.GetExtendActionNameByType(extendData.action.swing, 0, weaponId, scene);
		}

		public string GetEmotionActionName(ExtendData extendData, int no, int weaponSubType, JobStyleScene scene)
		{
			// Emotion numbers past the end of the override list use the default emotion action
			// from GetEmotionType.
			if (extendData == null || no >= extendData.action.emotions.Count) {
				return GetActionNameByCommon(GetEmotionType(no), weaponSubType, scene);
			}
			return Motion.GetExtendActionNameByCommon(extendData.action.emotions[no], 0, weaponId, scene);
		}

		public string GetRollingActionName(int skillId)
		{
			return Motion.GetExtendActionName(skillId);
		}

		public string GetCameraPath(string file)
		{
			// An empty file name gives an empty path, so callers can filter it out.
			if (string.IsNullOrEmpty(file)) {
				return string.Empty;
			}
			return cameraDirectoryPath + file + cameraExtention;
		}

		public static string GetMotionPath(string motion)
		{
			// An empty motion gives an empty path instead of a bare directory, which lets the
			// preload lists remove it with RemoveAll.
			if (string.IsNullOrEmpty(motion)) {
				return string.Empty;
			}
			return motionDirectoryPath + motion + motionExtention;
		}

		public string GetIdleMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			// An extendData of null or an empty override string falls back to default data. Most
			// getters below follow this same two-way choice and differ only in the field and in
			// whether the common or the type extension is used.
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.idle)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.idle, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.idle, scene);
		}

		public string GetWalkMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.walk)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.walk, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.walk, scene);
		}

		public string GetRunMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.run)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.run, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.run, scene);
		}

		public string GetDashMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.dash)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.dash, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.dash, scene);
		}

		public string GetDamageMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.damage)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.damage, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.damage, scene);
		}

		public string GetBlastMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.blast)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.blast, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.blast, scene);
		}

		public string GetDeathMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.death)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.death, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.death, scene);
		}

		public string GetStuneMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.stun)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.stun, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.stun, scene);
		}

		public string GetWinCameraMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.winCamera)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.winCamera, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.winCamera, scene);
		}

		public string GetStepInMotion(int weaponSubType, JobStyleScene scene)
		{
			return Motion.GetAnimationNameByType(2, 0, weaponSubType, 0, scene);
		}

		public string GetRollingMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene, int actionId)
		{
			// A non-zero actionId takes priority: the extend rolling override if set, otherwise
			// the animation for that action id. With actionId 0 the order is: a rolling-motion
			// ability, then a counter-time-up ability, then extend data, then default data.
			if (actionId != 0)
			{
				if (extendData == null || string.IsNullOrEmpty(extendData.motion.rolling)) {
					return Motion.GetAnimationNameByType(actionId, 0, weaponId, 0, scene);
				}
				return GetAnimationNameByTypeDirect(extendData.motion.rolling, scene);
			}

			// アビリティによるローリングモーション変更
			int rollingMotionCategory = 72;
			int counterTimeUpCategory = 135;
			int category1 = (int)ps1Category;
			int category2 = (int)ps2Category;
			int category3 = (int)ps3Category;

			// Ability slots are tried from 1 to 3, and the first rolling-motion category with a
			// positive Num2 supplies the action id.
			if (category1 == rollingMotionCategory && (int)ps1Num2 > 0) {
				return Motion.GetAnimationNameByType((int)ps1Num2, 0, weaponId, 0, scene);
			}
			if (category2 == rollingMotionCategory && (int)ps2Num2 > 0) {
				return Motion.GetAnimationNameByType((int)ps2Num2, 0, weaponId, 0, scene);
			}
			if (category3 == rollingMotionCategory && (int)ps3Num2 > 0) {
				return Motion.GetAnimationNameByType((int)ps3Num2, 0, weaponId, 0, scene);
			}

			if (category1 == counterTimeUpCategory || category2 == counterTimeUpCategory || category3 == counterTimeUpCategory)
			{
				// Only the first slot with the counter-time-up category is used to set up the
				// condition, even when several slots have it.
				ParamUpStatusRateCondition condition = new ParamUpStatusRateCondition();
				if (category1 == counterTimeUpCategory) {
					condition.SetupParameter(new List<int> { (int)ps1Num1, (int)ps1Num2, (int)ps1Num3, (int)ps1Num4, (int)ps1Num5, (int)ps1Num6 }, ps1AddInfo1);
				} else if (category2 == counterTimeUpCategory) {
					condition.SetupParameter(new List<int> { (int)ps2Num1, (int)ps2Num2, (int)ps2Num3, (int)ps2Num4, (int)ps2Num5, (int)ps2Num6 }, ps2AddInfo1);
				} else if (category3 == counterTimeUpCategory) {
					condition.SetupParameter(new List<int> { (int)ps3Num1, (int)ps3Num2, (int)ps3Num3, (int)ps3Num4, (int)ps3Num5, (int)ps3Num6 }, ps3AddInfo1);
				}
				// No CounterTimeUp data, or an action id of 0 or below, falls through to the
				// ordinary rolling motion.
				if (condition.CounterTimeUp != null)
				{
					int counterActionId = condition.CounterTimeUp.actionId;
					if (counterActionId > 0) {
						return Motion.GetAnimationNameByType(counterActionId, 0, weaponId, 0, scene);
					}
				}
			}

			if (extendData == null || string.IsNullOrEmpty(extendData.motion.rolling)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.rolling, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.rolling, scene);
		}

		public string GetSkillChargeMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.skillIdle)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.skillIdle, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.skillIdle, scene);
		}

		public string GetSkillChargeWalkMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.skillWalk)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.skillWalk, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.skillWalk, scene);
		}

		public string GetWakeMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.wake)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.wake, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.wake, scene);
		}

		public string GetInnIdle0Motion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.inn0))
			{
				// Two-step fallback: when neither extend data nor default data has an inn0 motion,
				// the ordinary idle motion is used.
				string motion = GetAnimationNameByType(Refer.DefaultSettingMotion.inn0, weaponSubType, scene);
				if (string.IsNullOrEmpty(motion)) {
					motion = GetIdleMotion(extendData, weaponSubType, scene);
				}
				return motion;
			}
			return GetAnimationNameByTypeDirect(extendData.motion.inn0, scene);
		}

		public string GetInnIdle1Motion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.inn1)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.inn1, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.inn1, scene);
		}

		public string GetInnIdle2Motion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.inn2)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.inn2, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.inn2, scene);
		}

		public string GetInnIdle3Motion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.inn3)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.inn3, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.inn3, scene);
		}

		public string GetTownIdleMotion(int weaponSubType, JobStyleScene scene)
		{
			// Methods without an extendData parameter read the card's own extendData field instead
			// of an argument.
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.idleTown)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.idleTown, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.idleTown, scene);
		}

		public string GetTownWalkMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.walkTown)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.walkTown, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.walkTown, scene);
		}

		public string GetTownRunMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.runTown)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.runTown, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.runTown, scene);
		}

		public string GetEvolHeroStartMotion(int weaponSubType, JobStyleScene scene)
		{
			// The "_hero" suffix is appended to whatever the common lookup returns, with no empty
			// check.
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.evolStart, weaponSubType, scene) + "_hero";
		}

		public string GetEvolHeroLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.evolLoop, weaponSubType, scene) + "_hero";
		}

		public string GetEvolStartMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.evolStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.evolStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.evolStart, scene);
		}

		public string GetEvolLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.evolLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.evolLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.evolLoop, scene);
		}

		public string GetSecondEvolutionStartMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.secondEvolStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.secondEvolStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.secondEvolStart, scene);
		}

		public string GetSecondEvolutionLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.secondEvolLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.secondEvolLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.secondEvolLoop, scene);
		}

		public string GetAdvancedJobStartMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.advancedJobStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advancedJobStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.advancedJobStart, scene);
		}

		public string GetAdvancedJobLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.advancedJobLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advancedJobLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.advancedJobLoop, scene);
		}

		public string GetChangeAppearMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.changeAppear)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.changeAppear, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.changeAppear, scene);
		}

		public string GetChangeReturnMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.changeReturn)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.changeReturn, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.changeReturn, scene);
		}

		public string GetGachaCut2AfterMotion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.gachaCut2After, weaponSubType, scene);
		}

		public string GetGachaResultMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaResult)) {
				// With no gacha-result override, the idle motion is used, passing the card's
				// extendData so its idle override still applies.
				return GetIdleMotion(extendData, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.gachaResult, scene);
		}

		public string GetGachaApperStartMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaStart)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.gachaStart, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.gachaStart, scene);
		}

		public string GetGachaApperLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaLoop)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.gachaLoop, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.gachaLoop, scene);
		}

		public string GetGachaApperCameraMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaCamera)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.gachaCamera, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.gachaCamera, scene);
		}

		public string GetGachaRuneApperStartMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaRuneStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.gachaRuneStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.gachaRuneStart, scene);
		}

		public string GetGachaRuneApperLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaRuneLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.gachaRuneLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.gachaRuneLoop, scene);
		}

		public string GetGachaRuneApperCameraMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaRuneCamera)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.gachaRuneCamera, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.gachaRuneCamera, scene);
		}

		public string GetMultiGachaRuneApperStartMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaMultiRuneStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.gachaMultiRuneStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.gachaMultiRuneStart, scene);
		}

		public string GetMultiGachaRuneApperLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaMultiRuneLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.gachaMultiRuneLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.gachaMultiRuneLoop, scene);
		}

		public string GetMultiGachaRuneApperCameraMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.gachaMultiRuneCamera)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.gachaMultiRuneCamera, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.gachaMultiRuneCamera, scene);
		}

		public string GetEventSittingMotion(int mt, int wt, JobStyleScene scene)
		{
			return Motion.GetAnimationNameByCommon(7, mt, wt, scene);
		}

		public string GetPathExploreMotion(ExtendData extendData, int rank, int weaponSubType, JobStyleScene scene)
		{
			// A rank past the end of the list, or an empty entry, falls back to the default
			// explore-end motion for that rank.
			if (extendData == null || extendData.motion.exploreEnd.Count <= rank || string.IsNullOrEmpty(extendData.motion.exploreEnd[rank])) {
				return GetAnimationNameByType(GetExploreEndNoToType(rank), weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.exploreEnd[rank], scene);
		}

		public string GetPathExploreDepatureMotion(int slot, int weaponSubType, JobStyleScene scene)
		{
			// Same rule as GetPathExploreMotion, applied to departure slots.
			if (extendData == null || extendData.motion.exploreDeparture.Count <= slot || string.IsNullOrEmpty(extendData.motion.exploreDeparture[slot])) {
				return GetAnimationNameByType(GetExploreDepatureNoToType(slot), weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.exploreDeparture[slot], scene);
		}

		public string GetCanonStartMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.canonStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.canonStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.canonStart, scene);
		}

		public string GetCanonLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.canonLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.canonLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.canonLoop, scene);
		}

		public string GetCanonEndMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.canonEnd)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.canonEnd, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.canonEnd, scene);
		}

		public string GetJumpStartMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.jumpStart)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.jumpStart, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.jumpStart, scene);
		}

		public string GetJumpLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.jumpLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.jumpLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.jumpLoop, scene);
		}

		public string GetJumpEndMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.jumpEnd)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.jumpEnd, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.jumpEnd, scene);
		}

		public string GetJetCanonLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.jetCanonLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.jetCannonLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.jetCanonLoop, scene);
		}

		public string GetMountableBallistaIdleMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableBallistaIdle)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableBallistaIdle, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableBallistaIdle, scene);
		}

		public string GetMountableBallistaPullMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableBallistaPull)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableBallistaPull, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableBallistaPull, scene);
		}

		public string GetMountableBallistaShootMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableBallistaShoot)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableBallistaShoot, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableBallistaShoot, scene);
		}

		public string GetMountableCarIdleMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableCarIdle)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableCarIdle, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableCarIdle, scene);
		}

		public string GetMountableCarRunMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableCarRun)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableCarRun, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableCarRun, scene);
		}

		public string GetMountableFloatRingIdleMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableFloatRingIdle)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableFloatRingIdle, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableFloatRingIdle, scene);
		}

		public string GetMountableFloatRingRunMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableFloatRingRun)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableFloatRingRun, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableFloatRingRun, scene);
		}

		public string GetMountableObjectJumpMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.mountableObjectJump)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableObjectJump, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.mountableObjectJump, scene);
		}

		public string GetMountableBoatIdleMotion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableBoatIdle, weaponSubType, scene);
		}

		public string GetMountableBoatRunMotion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableBoatRun, weaponSubType, scene);
		}

		public string GetMountableBoatJumpMotion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.mountableBoatJump, weaponSubType, scene);
		}

		public string GetSkillCharge2Motion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.skillIdle2, weaponSubType, scene);
		}

		public string GetSkillChargeWalk2Motion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.skillWalk2, weaponSubType, scene);
		}

		public string GetChargeIdle2Motion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.chargeIdle2, weaponSubType, scene);
		}

		public string GetChargeWalk2Motion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.chargeWalk2, weaponSubType, scene);
		}

		public string GetSpaInMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.spaIn)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.spaIn, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.spaIn, scene);
		}

		public string GetSpaLoopMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.spaLoop)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.spaLoop, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.spaLoop, scene);
		}

		public string GetCarryIdleMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.carryIdle)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advCarryIdle, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.carryIdle, scene);
		}

		public string GetCarryWalkMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.carryWalk)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advCarryWalk, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.carryWalk, scene);
		}

		public string GetCarryRunMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.carryRun)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advCarryRun, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.carryRun, scene);
		}

		public string GetCarryLeaveMotion(int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.carryRun)) {
				return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advCarryPlace, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.carryRun, scene);
		}

		public string GetChargeIdleMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.chargeIdle)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.chargeIdle, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.chargeIdle, scene);
		}

		public string GetChargeWalkMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene)
		{
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.chargeWalk)) {
				return GetAnimationNameByType(Refer.DefaultSettingMotion.chargeWalk, weaponSubType, scene);
			}
			return GetAnimationNameByTypeDirect(extendData.motion.chargeWalk, scene);
		}

		// 運搬中スタイルチェンジのモーション (拡張データが無ければオブジェクトIDから生成)
		public string GetCarryStyleChangeIdleMotion(int objectId, JobStyleScene scene)
		{
			// Extend names come from dictionaries filled by SetupCarryingStyleChangeExtendData.
			// Without an entry, the name is built as objectId*1000 + k, with k = 1 idle, 2 walk, 3
			// run, 4 charge, 5 charge walk. Example: object 12 idle gives "anm_12001" plus the
			// scene suffix.
			if (!CarryingIdleExtendDict.ContainsKey(objectId)) {
				return GetAnimationNameByObjectId(objectId * 1000 + 1, scene);
			}
			return GetAnimationNameByTypeDirect(CarryingIdleExtendDict[objectId], scene);
		}

		public string GetCarryStyleChangeWalkMotion(int objectId, JobStyleScene scene)
		{
			if (!CarryingWalkExtendDict.ContainsKey(objectId)) {
				return GetAnimationNameByObjectId(objectId * 1000 + 2, scene);
			}
			return GetAnimationNameByTypeDirect(CarryingWalkExtendDict[objectId], scene);
		}

		public string GetCarryStyleChangeRunMotion(int objectId, JobStyleScene scene)
		{
			if (!CarryingRunExtendDict.ContainsKey(objectId)) {
				return GetAnimationNameByObjectId(objectId * 1000 + 3, scene);
			}
			return GetAnimationNameByTypeDirect(CarryingRunExtendDict[objectId], scene);
		}

		public string GetCarryStyleChangeChargeMotion(int objectId, JobStyleScene scene)
		{
			if (!CarryingChargeExtendDict.ContainsKey(objectId)) {
				return GetAnimationNameByObjectId(objectId * 1000 + 4, scene);
			}
			return GetAnimationNameByTypeDirect(CarryingChargeExtendDict[objectId], scene);
		}

		public string GetCarryStyleChangeChargeWalkMotion(int objectId, JobStyleScene scene)
		{
			if (!CarryingChargeWalkExtendDict.ContainsKey(objectId)) {
				return GetAnimationNameByObjectId(objectId * 1000 + 5, scene);
			}
			return GetAnimationNameByTypeDirect(CarryingChargeWalkExtendDict[objectId], scene);
		}

		public string GetParryWaitingMotion(ExtendData extendData, int weaponSubType, JobStyleScene scene, bool isCheckCharge2)
		{
			// Without a parry override, the charge-2 skill motion is tried first when
			// isCheckCharge2 is set, then the ordinary skill-charge motion.
			if (extendData == null || string.IsNullOrEmpty(extendData.motion.parryWaiting))
			{
				if (isCheckCharge2) {
					string charge2Motion = GetSkillCharge2Motion(weaponSubType, scene);
					if (!string.IsNullOrEmpty(charge2Motion)) {
						return charge2Motion;
					}
				}
				return GetSkillChargeMotion(extendData, weaponSubType, scene);
			}
			return GetAnimationNameByCommonDirect(extendData.motion.parryWaiting, scene);
		}

		public string GetComboDeriveIdleMotion(ExtendData extendData, JobStyleScene scene)
		{
			// extendData must not be null here, as it is dereferenced without a check.
			return GetAnimationNameByCommonDirect(extendData.motion.comboDeriveIdle, scene);
		}

		public string GetComboDeriveWalkMotion(ExtendData extendData, JobStyleScene scene)
		{
			return GetAnimationNameByCommonDirect(extendData.motion.comboDeriveWalk, scene);
		}

		public List<string> GetSpecialAttackMotion(ExtendData extendData, int combo, int mt, int wt, JobStyleScene scene, int changeNo = 0)
		{
			List<string> motions = new List<string>();
			string motionName = string.Empty;
			// A non-zero changeNo always forces the generated name, with action id 190 + combo +
			// changeNo. Example: combo 1 and changeNo 0 give 191. For weapon type 2, combo 0
			// yields two names, with "_s" and "_e". An extend entry is returned raw, without a
			// scene suffix.
			if (changeNo != 0 || extendData == null || extendData.motion.specialAttack.Count <= combo || string.IsNullOrEmpty(extendData.motion.specialAttack[combo]))
			{
				motionName = Motion.GetAnimationNameByType(190 + combo + changeNo, 0, wt, 0, scene);
				if (wt == 2 && combo == 0) {
					motions.Add(motionName + "_s");
					motions.Add(motionName + "_e");
				} else {
					motions.Add(motionName);
				}
			}
			else
			{
				motionName = extendData.motion.specialAttack[combo];
				motions.Add(motionName);
			}
			return motions;
		}

		public string GetFookShotMoveMotion(int weaponSubType, JobStyleScene scene)
		{
			return GetAnimationNameByCommon(Refer.DefaultSettingMotion.advHookShotPulled, weaponSubType, scene);
		}

		public List<string> GetAdventureSkillAnimationNames(Refer.AdventureSkill type, int weaponSubType, JobStyleScene scene)
		{
			List<string> names = new List<string>();
			// Only FookShot contributes an animation; other adventure skill types return an empty
			// list.
			if (type == Refer.AdventureSkill.FookShot) {
				names.Add(GetFookShotMoveMotion(weaponSubType, scene));
			}
			return names;
		}

		//--------------------------------------------------
		// シーン別モーションパス
		//--------------------------------------------------
		public List<string> GetMotionPathsForTown()
		{
			// Town preload uses sub-type 0 and the Town scene, so a RiderLance gets its "_rider"
			// variants.
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetTownIdleMotion(0, JobStyleScene.Town)));
			paths.Add(GetMotionPath(GetTownWalkMotion(0, JobStyleScene.Town)));
			paths.Add(GetMotionPath(GetTownRunMotion(0, JobStyleScene.Town)));
			return paths;
		}

		public List<string> GetMotionPathsForAreaNpc()
		{
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetTownIdleMotion(0, JobStyleScene.Area)));
			return paths;
		}

		public List<string> GetMotionPathsForEvolutionPlayer()
		{
			List<string> paths = new List<string>();
			// The hero variants come first, followed by the card's own evolution start and loop.
			paths.Add(GetMotionPath(GetEvolHeroStartMotion(0, JobStyleScene.Evolu)));
			paths.Add(GetMotionPath(GetEvolHeroLoopMotion(0, JobStyleScene.Evolu)));
			paths.Add(GetMotionPath(GetEvolStartMotion(0, JobStyleScene.Evolu)));
			paths.Add(GetMotionPath(GetEvolLoopMotion(0, JobStyleScene.Evolu)));
			return paths;
		}

		public List<string> GetMotionPathsForEvolution()
		{
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetEvolStartMotion(0, JobStyleScene.Evolu)));
			paths.Add(GetMotionPath(GetEvolLoopMotion(0, JobStyleScene.Evolu)));
			return paths;
		}

		public List<string> GetMotionPathsForSecondEvolutionPlayer()
		{
			List<string> paths = new List<string>();
			// Currently the same paths as GetMotionPathsForSecondEvolution, returned in a new
			// list.
			paths.AddRange(GetMotionPathsForSecondEvolution());
			return paths;
		}

		public List<string> GetMotionPathsForSecondEvolution()
		{
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetSecondEvolutionStartMotion(0, JobStyleScene.Evolu)));
			paths.Add(GetMotionPath(GetSecondEvolutionLoopMotion(0, JobStyleScene.Evolu)));
			return paths;
		}

		public List<string> GetMotionPathsGachaPreview()
		{
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetChangeAppearMotion(extendData, 0, JobStyleScene.Gacha)));
			paths.Add(GetMotionPath(GetChangeReturnMotion(extendData, 0, JobStyleScene.Gacha)));
			paths.Add(GetMotionPath(GetIdleMotion(extendData, 0, JobStyleScene.Gacha)));
			return paths;
		}

		public List<string> GetMotionPathsCharaGacha(bool isMulti, int weaponSubType = 0)
		{
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetGachaCut2AfterMotion(weaponSubType, JobStyleScene.Gacha)));
			paths.Add(GetMotionPath(GetGachaRuneApperStartMotion(weaponSubType, JobStyleScene.Gacha)));
			paths.Add(GetMotionPath(GetGachaRuneApperLoopMotion(weaponSubType, JobStyleScene.Gacha)));
			paths.Add(GetMotionPath(GetGachaApperStartMotion(weaponSubType, JobStyleScene.Gacha)));
			paths.Add(GetMotionPath(GetGachaApperLoopMotion(weaponSubType, JobStyleScene.Gacha)));
			if (isMulti) {
				paths.Add(GetMotionPath(GetMultiGachaRuneApperStartMotion(weaponSubType, JobStyleScene.Gacha)));
				paths.Add(GetMotionPath(GetMultiGachaRuneApperLoopMotion(weaponSubType, JobStyleScene.Gacha)));
			}
			// Empty results from GetMotionPath are dropped so that only loadable paths are
			// returned.
			paths.RemoveAll(p => string.IsNullOrEmpty(p));
			return paths;
		}

		public List<string> GetMotionPathsGachaResult()
		{
			List<string> paths = new List<string>();
			paths.Add(GetMotionPath(GetGachaResultMotion(0, JobStyleScene.Gacha)));
			return paths;
		}

		public string GetMotionPathEventSitting()
		{
			int mt = (int)motionType;
			int wt = (int)WeaponType;
			return GetMotionPath(GetEventSittingMotion(mt, wt, JobStyleScene.None));
		}

		public string GetMotionPathExploreDepature(int slotIndex)
		{
			return GetMotionPath(GetPathExploreDepatureMotion(slotIndex, 0, JobStyleScene.None));
		}

		public void GetSePath(List<string> o_sePathList, int weaponSubType = 0)
		{
			// Collects run-effect sound paths: first from the base default data (sub-type 0), then
			// from the data for the card's own WeaponSubType when it is non-zero. The same SE can
			// be added twice.
			if (defaultData != null)
			{
				DefaultData baseData = GetDefaultData(0);
				if (baseData != null && !string.IsNullOrEmpty(baseData.runEffectSE)) {
					o_sePathList.Add(baseData.runEffectSE);
				}
				if (WeaponSubType != 0)
				{
					DefaultData subData = GetDefaultData(WeaponSubType);
					if (subData != null && !string.IsNullOrEmpty(subData.runEffectSE)) {
						o_sePathList.Add(subData.runEffectSE);
					}
				}
			}
		}

		/// <summary>
		/// Appends to the caller's list. Gimmick motions are added only when InGameManager reports
		/// that gimmick in the current stage, and skill animations only when weaponSubType is 0.
		/// The final RemoveAll also removes empty entries the caller had added earlier. Duplicates
		/// are kept; for example, the canon end motion is added twice when both cannon kinds exist.
		/// </summary>
		public void GetMotionPathInGame(List<string> ret, int styleId, int weaponSubType = 0)
		{
			int mt = (int)motionType;
			int wt = (int)WeaponType;
			var inGame = Singleton<InGameManager>.I;

			// This one model id also preloads the sitting motion.
			if (modelId == 20600000) {
				ret.Add(GetMotionPath(GetEventSittingMotion(mt, wt, JobStyleScene.InGame)));
			}
			if (inGame.existCannonWarp) {
				ret.Add(GetMotionPath(GetCanonLoopMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetCanonEndMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existJetCannon) {
				ret.Add(GetMotionPath(GetJetCanonLoopMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetCanonEndMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existJumpWarp) {
				ret.Add(GetMotionPath(GetJumpLoopMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetJumpEndMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existHotSprings) {
				ret.Add(GetMotionPath(GetSpaInMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetSpaLoopMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existCarrying) {
				ret.Add(GetMotionPath(GetCarryIdleMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetCarryWalkMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetCarryRunMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetCarryLeaveMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existMountableBallista) {
				ret.Add(GetMotionPath(GetMountableBallistaIdleMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableBallistaPullMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableBallistaShootMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existMountableCar) {
				ret.Add(GetMotionPath(GetMountableCarIdleMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableCarRunMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existMountableFloatRing) {
				ret.Add(GetMotionPath(GetMountableFloatRingIdleMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableFloatRingRunMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableObjectJumpMotion(weaponSubType, JobStyleScene.InGame)));
			}
			if (inGame.existMountableBoat) {
				ret.Add(GetMotionPath(GetMountableBoatIdleMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableBoatRunMotion(weaponSubType, JobStyleScene.InGame)));
				ret.Add(GetMotionPath(GetMountableBoatJumpMotion(weaponSubType, JobStyleScene.InGame)));
			}
			// Each carrying style-change object adds five motions: idle, walk, run, charge and
			// charge walk.
			if (inGame.CarryingStyleChangeIds.Count > 0)
			{
				for (int i = 0; i < inGame.CarryingStyleChangeIds.Count; i++)
				{
					int objectId = inGame.CarryingStyleChangeIds[i];
					ret.Add(GetMotionPath(GetCarryStyleChangeIdleMotion(objectId, JobStyleScene.InGame)));
					ret.Add(GetMotionPath(GetCarryStyleChangeWalkMotion(objectId, JobStyleScene.InGame)));
					ret.Add(GetMotionPath(GetCarryStyleChangeRunMotion(objectId, JobStyleScene.InGame)));
					ret.Add(GetMotionPath(GetCarryStyleChangeChargeMotion(objectId, JobStyleScene.InGame)));
					ret.Add(GetMotionPath(GetCarryStyleChangeChargeWalkMotion(objectId, JobStyleScene.InGame)));
				}
			}
			if (weaponSubType == 0) {
				AddAllActionAnimation(styleId, ref ret);
			}
			AddAdventureSkillMotionPath(ret, weaponSubType, JobStyleScene.InGame);
			ret.RemoveAll(p => string.IsNullOrEmpty(p));
		}

		private void AddAllActionAnimation(int styleId, ref List<string> ret)
		{
			// 運搬中スタイルチェンジのスキル
			for (int i = 0; i < Singleton<InGameManager>.I.CarryingStyleChangeIds.Count; i++)
			{
				// Skills of the styles that carrying objects switch to are added first, whether or
				// not styleId is known.
				int changeStyleId = Singleton<InGameManager>.I.GetCarryingStyleChangeIds(i, WeaponType);
				if (StyleTable.Datas.ContainsKey(changeStyleId))
				{
					foreach (StyleTable.Data.SkillList skill in StyleTable.Datas[changeStyleId].skills) {
						AddActionSkillMotionPath(skill.skillId, ret);
					}
				}
			}

			// Card skills, extra skills and the start-up skill are added only when styleId exists
			// in StyleTable.
			if (StyleTable.Datas.ContainsKey(styleId))
			{
				foreach (StyleTable.Data.SkillList skill in StyleTable.Datas[styleId].skills) {
					AddActionSkillMotionPath(skill.skillId, ret);
				}
				AddActionSkillMotionPath((int)asId1, ret);
				AddActionSkillMotionPath((int)asId2, ret);
				AddActionSkillMotionPath((int)asExtId1, ret);
				AddActionSkillMotionPath((int)asExtId2, ret);
				AddActionSkillMotionPath(advancedJobInfo.startUpSkillId, ret);

				// カリスマスキル
				int[] skillIds = { (int)asId1, (int)asId2 };
				List<string> charismaPaths = new List<string>();
				foreach (int skillId in skillIds)
				{
					int charismaSkillId = InGameUtility.HasCharismaSkill(skillId);
					if (0 < charismaSkillId) {
						AddActionSkillMotionPath(charismaSkillId, charismaPaths);
					}
				}
				foreach (string path in charismaPaths)
				{
					if (!ret.Contains(path)) {
						ret.Add(path);
					}
				}
			}
		}

		public static List<string> GetMotionNameFromActionId(string actionId, int touchActionLength, bool checkActionKey)
		{
			List<string> motionNames = new List<string>();
			if (string.IsNullOrEmpty(actionId)) {
				return motionNames;
			}
			// Action tables come from CharacterManager; a null id or an unloadable table gives an
			// empty list.
			ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(actionId) as ActionObjectTable;
			if (table == null) {
				return motionNames;
			}
			foreach (ActionObject actionObject in table.actionObjects)
			{
				if (actionObject == null || string.IsNullOrEmpty(actionObject.animeName)) {
					continue;
				}
				motionNames.Add(actionObject.animeName);
				// With checkActionKey, motions referenced by the ordering table are added as well
				// and may repeat.
				if (checkActionKey) {
					motionNames.AddRange(actionObject.GetMotionNames(table.orderingActionTable));
				}
			}

			// タップアクション
			if (0 < touchActionLength)
			{
				// Tap variants are loaded as actionId + "_tap_" + i. Example: length 2 loads
				// "X_tap_0" and "X_tap_1". Their animation names already in the list are skipped.
				for (int i = 0; i < touchActionLength; i++)
				{
					ActionObjectTable tapTable = Singleton<CharacterManager>.I.LoadAction(actionId + "_tap_" + i) as ActionObjectTable;
					if (tapTable == null) {
						continue;
					}
					foreach (ActionObject actionObject in tapTable.actionObjects)
					{
						if (actionObject == null || string.IsNullOrEmpty(actionObject.animeName)) {
							continue;
						}
						if (motionNames.Contains(actionObject.animeName)) {
							continue;
						}
						motionNames.Add(actionObject.animeName);
						if (checkActionKey) {
							motionNames.AddRange(actionObject.GetMotionNames(tapTable.orderingActionTable));
						}
					}
				}
			}
			return motionNames;
		}

		public static List<string> GetMotionNameFromActionId(string actionId, int touchActionLength = 0)
		{
			// The two-argument form never expands ordering-table motions.
			return GetMotionNameFromActionId(actionId, touchActionLength, false);
		}

		public void AddActionMotionPath(string actionId, List<string> list)
		{
			// Builds full paths directly from the directory and the extension, skipping empty
			// names.
			foreach (string motionName in GetMotionNameFromActionId(actionId, 0))
			{
				if (string.IsNullOrEmpty(motionName)) {
					continue;
				}
				list.Add(motionDirectoryPath + motionName + motionExtention);
			}
		}

		private void AddActionSkillMotionPath(int actionSkillId, List<string> list)
		{
			// Unknown skill ids, including the -1 defaults, are ignored silently; each known
			// attack's action is expanded with its tap actions and ordering-table motions.
			if (!ActionSkillTable.Datas.ContainsKey(actionSkillId)) {
				return;
			}
			var skillData = ActionSkillTable.Datas[actionSkillId];
			foreach (var attackId in skillData.attackIds)
			{
				if (!AttackTable.Datas.ContainsKey(attackId)) {
					continue;
				}
				var motionNames = GetMotionNameFromActionId(AttackTable.Datas[attackId].actionId, skillData.TouchActionLength, true);
				foreach (var motionName in motionNames)
				{
					if (string.IsNullOrEmpty(motionName)) {
						continue;
					}
					list.Add(motionDirectoryPath + motionName + motionExtention);
				}
			}
		}

		private void AddAdventureSkillMotionPath(List<string> list, int weaponSubType, JobStyleScene scene)
		{
			// Does nothing outside adventure quests; m_CurrentGeneratedQuest must not be null.
			var quest = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
			if (!quest.IsAdventureQuest) {
				return;
			}
			foreach (QuestGenerateModel.AdventureSkill adventureSkill in quest.adventureSkills)
			{
				int skillId = adventureSkill.adSkillId;
				// RiderLance cards use the rider-specific skill id of each adventure skill.
				if (WeaponType == Refer.WeaponType.RiderLance) {
					skillId = adventureSkill.adSkillIdRider;
				}
				AddActionSkillMotionPath(skillId, list);

				Refer.AdventureSkill type = (Refer.AdventureSkill)adventureSkill.adType;
				foreach (string animationName in GetAdventureSkillAnimationNames(type, weaponSubType, scene)) {
					list.Add(GetMotionPath(animationName));
				}
			}
		}

		// アクションスキル情報取得
		public List<PassiveSkill> GetPassiveSkillList(PassiveSkill.TargetType skillTarget)
		{
			List<PassiveSkill> skills = new List<PassiveSkill>();
			skills.Clear();
			// Each slot is included when its id is above -1, its target equals skillTarget, and
			// its required level is at or below this level. Order: ps1, ps2, ps3, cps, then
			// exPassiveSkills. Example: ps2AdvancedJobLevel 2 with level 1 leaves ps2 out.
			int jobLevel = this.advancedJobInfo.level;

			if (((int)this.ps1Id > -1) && ((int)skillTarget == this.ps1Target.value) && ((int)this.ps1AdvancedJobLevel <= jobLevel))
			{
				skills.Add(new PassiveSkill((int)this.ps1Id, (int)this.ps1Category,
					(int)this.ps1Subcategory, this.ps1Name, this.ps1Desc,(int)this.ps1Type,
					(int)this.ps1Num1, (int)this.ps1Num2, (int)this.ps1Num3, (int)this.ps1Num4, (int)this.ps1Num5, (int)this.ps1Num6,
					this.ps1AddInfo1, (int)this.ps1DType, (int)this.ps1Target, (int)this.ps1AdvancedJobLevel));
			}

			if (((int)this.ps2Id > -1) && ((int)skillTarget == this.ps2Target.value) && ((int)this.ps2AdvancedJobLevel <= jobLevel))
			{
				skills.Add(new PassiveSkill((int)this.ps2Id, (int)this.ps2Category,
					(int)this.ps2Subcategory, this.ps2Name, this.ps2Desc, (int)this.ps2Type,
					(int)this.ps2Num1, (int)this.ps2Num2, (int)this.ps2Num3, (int)this.ps2Num4, (int)this.ps2Num5, (int)this.ps2Num6,
					this.ps2AddInfo1, (int)this.ps2DType, (int)this.ps2Target, (int)this.ps2AdvancedJobLevel));
			}

			if (((int)this.ps3Id > -1) && ((int)skillTarget == this.ps3Target.value) && ((int)this.ps3AdvancedJobLevel <= jobLevel))
			{
				skills.Add(new PassiveSkill((int)this.ps3Id, (int)this.ps3Category,
					(int)this.ps3Subcategory, this.ps3Name, this.ps3Desc, (int)this.ps3Type,
					(int)this.ps3Num1, (int)this.ps3Num2, (int)this.ps3Num3, (int)this.ps3Num4, (int)this.ps3Num5, (int)this.ps3Num6,
					this.ps3AddInfo1, (int)this.ps3DType, (int)this.ps3Target, (int)this.ps3AdvancedJobLevel));
			}

			if (((int)this.cpsId > -1) && ((int)skillTarget == this.cpsTarget.value) && ((int)this.cpsAdvancedJobLevel <= jobLevel))
			{
				skills.Add(new PassiveSkill((int)this.cpsId, (int)this.cpsCategory,
					(int)this.cpsSubcategory, this.cpsName, this.cpsDesc, (int)this.cpsType,
					(int)this.cpsNum1, (int)this.cpsNum2, (int)this.cpsNum3, (int)this.cpsNum4, (int)this.cpsNum5, (int)this.cpsNum6,
					this.cpsAddInfo1, (int)this.cpsDType, (int)this.cpsTarget, (int)this.cpsAdvancedJobLevel));
			}

			if (this.exPassiveSkills != null) {
				for (int i = 0; i < this.exPassiveSkills.Length; i++) {
					PassiveSkill.Param exSkill = this.exPassiveSkills[i];
					if (exSkill == null) {
						continue;
					}
					if (((int)exSkill.id > -1) && ((int)skillTarget == exSkill.target.value) && ((int)exSkill.advancedJobLevel <= jobLevel))
					{
						skills.Add(
							new PassiveSkill(exSkill)
						);
					}
				}
			}

			return skills;
		}

        //
        // ID取得関連
        //

        //! アクションスキルデータを持つ;
        private bool IsActionSkillData(int skillId)
        {
            // Negative ids, a null table or an id missing from the table all count as having no
            // skill data.
            if (skillId < 0)
            {
                return false;
            }
            if (ActionSkillTable.Datas == null)
            {
                return false;
            }
            if (!ActionSkillTable.Datas.ContainsKey(skillId))
            {
                return false;
            }

            return true;
        }
        //! 特定の隣光効果;
        private bool IsTargetStatus(int effectId, int skillId)
        {
            // Assumes skillId is in ActionSkillTable, so callers check IsActionSkillData first.
            // True when any hit of any known attack carries effectId.
            var skillData = ActionSkillTable.Datas[skillId];
            foreach (var id in skillData.attackIds)
            {
                if (!AttackTable.Datas.ContainsKey(id))
                {
                    continue;
                }
                var attackData = AttackTable.Datas[id];
                if (attackData.hitDatas.Exists((AttackTable.HitData hit) => { return hit.effect == effectId; }))
                {
                    return true;
                }
            }
            return false;
        }
        //! スタイルチェンジカードかどうか;
        private bool IsTransfromSkill(int skillId)
        {
            if (!IsActionSkillData(skillId))
            {
                return false;
            }
            // Checks for effect id 73 among the skill's hits.
            return IsTargetStatus(73, skillId);

        }

        //! 通常攻撃を変更するスキル;
        private bool IsChangeNormalAttackSkill(int skillId)
        {
            if (!IsActionSkillData(skillId))
            {
                return false;
            }
            // Checks for effect id 83 among the skill's hits.
            return IsTargetStatus(83, skillId);

        }
        // 必要なアタックIDを取得する.
        // カードスキルから通常攻撃を持つかどうかチェック.
        /* @paran o_NormalAttackMotionBaseId 特定コンボ攻撃を持つ場合、通常攻撃モーションの基本コンボID
         * @paran o_SpecialAttackMotionAddNum 特定コンボ攻撃を持つ場合、通常攻撃モーションの増分数値; */
        private void GetAttackMotionData(int skillId, int ef, ref int NormalAttackMotionBaseId, ref int SpecialAttackMotionAddNum)
        {
            // Looks for hits with effect ef and value 0. For each match the base id becomes 160
            // when ef is 73, otherwise the hit's num2, and the add value becomes statVal2. A later
            // match overwrites an earlier one, and with no match the ref values stay unchanged.
            var skillData = ActionSkillTable.Datas[skillId];
            if (skillData == null)
            {
                NormalAttackMotionBaseId = -1;
                SpecialAttackMotionAddNum = -1;
                return;
            }
            foreach (var id in skillData.attackIds)
            {
                if (!AttackTable.Datas.ContainsKey(id))
                {
                    continue;
                }
                var attackData = AttackTable.Datas[id];
                // 通常攻撃
                var hitData = attackData.hitDatas.Find((AttackTable.HitData hit) => { return hit.effect == ef && hit.value == 0; });
                if (hitData != null)
                {
                    if(ef == 73)
                    {
                        NormalAttackMotionBaseId = 160;
                    }
                    else
                    {
                        NormalAttackMotionBaseId = hitData.num2;
                    }

					SpecialAttackMotionAddNum = hitData.statVal2;
				}
			}
		}

        // アクスキル装備状態での変更分に対して、モーション情報を取得する;
        private List<string> GetAttackMotionData()
        {
            List<string> ret = new List<string>();
            var weaponSubType = this.weaponSubId;
            var weaponType = this.weaponId;

            // Skill ids are composed from sub-type and weapon. Example: sub id 1 and weapon 3 give
            // 1030050, 1035060 and 1035061. The distinct action ids of all their known attacks are
            // collected in order.
            int id = (weaponSubType * 1000000) + (weaponType * 10000) + 50; // あうとらいんすきる.
            int id1 = (weaponSubType * 1000000) + (weaponType * 10000) + 5060; // ちぇんじ.
            int id2 = (weaponSubType * 1000000) + (weaponType * 10000) + 5061; // あるすき.
            int[] ids = { id, id1, id2 }; // てきとーまとめ.

            foreach (var itr in ids)
            {
                var skillData = ActionSkillTable.Datas[itr];
                foreach (var ft in skillData.attackIds)
                {
                    if (!AttackTable.Datas.ContainsKey(ft))
                    {
                        continue;
                    }
                    var attackData = AttackTable.Datas[ft];
                    if (ret.Contains(attackData.actionId))
                    {
                        continue;
                    }
                    ret.Add(attackData.actionId);
                }
            }
            return ret;
        }

		public List<string> GetMotionPathsJoin()
		{
			List<string> paths = new List<string>();
			// Portal scene, so a RiderLance uses its "_walker" idle.
			paths.Add(GetMotionPath(GetIdleMotion(extendData, 0, JobStyleScene.Portal)));
			return paths;
		}

		public List<string> GetMotionTownEmotionPaths(JobStyleScene scene, int weaponSubType = 0)
		{
			List<string> paths = new List<string>();
			// Emotion numbers 0 to 5 match emotion1 to emotion6, and each action name is expanded
			// into motion paths.
			for (int no = 0; no < 6; no++) {
				AddActionMotionPath(GetEmotionActionName(extendData, no, weaponSubType, scene), paths);
			}
			return paths;
		}

		//--------------------------------------------------
		// 口調表示キャラ
		//--------------------------------------------------
		public enum NPCIndex
		{
			/// <summary>
			/// Icon file names come from the member name in lower case, so renaming a member
			/// changes its path. Example: Baron gives "Card/Talk/icn_baron.png".
			/// </summary>
			Helena = 0,
			Baron,
			Catra,
			Raretta,
			Fumnir,
			Airis,	// 値は src/ から不明
			Hunter,	// 値は src/ から不明
			Admin,	// 値は src/ から不明
		}

		// 口調ページのキャラのIconパスを取得
		public static string GetNPCTalkIconPath(NPCIndex npc)
		{
			return "Card/Talk/icn_" + npc.ToString().ToLower() + ".png";
		}

		// 口調ページのキャラのIconMaskパスを取得
		public static string GetNPCTalkIconMaskPath(NPCIndex npc)
		{
			return "Card/Talk/icn_" + npc.ToString().ToLower() + "_m.png";
		}

		public class ModelChangeData
		{
			/// <summary>
			/// The dates are strings parsed by DateTime.Parse in GetModelId; changeModelId applies
			/// only inside that window.
			/// </summary>
			public int changeModelId;
			public string changeStartDate;
			public string changeEndDate;
		}

		//--------------------------------------------------
		// テクスチャ取得
		//--------------------------------------------------
		public enum ImageKind
		{
			/// <summary>
			/// The int value of each kind is also written into the image file name by GetImagePath.
			/// </summary>
			Icon = 0,// アイコン
			Bust,	// 半身
			Full,	// 全身
			Evol,	// 進化ビフォーアフター
		};

		// カードテクスチャのフレーム画像を取得
		public string GetFrameSpriteName()
		{
			// Rarity 2 or below gives the n frame, 3 to 4 the s frame, and anything higher the g
			// frame. Example: rarity 4 gives "card_frame_s".
			if (this.rarity <= 2) {
				return "card_frame_n";
			} else if (this.rarity <= 4) {
				return "card_frame_s";
			}

			return "card_frame_g";
		}

		// カードテクスチャの背景画像を取得
		public string GetFrameBGSpriteName()
		{
			// Weapon types not listed, such as Berserker or RuneSaber, fall back to the sword
			// sprite.
			switch (this.WeaponType)
			{
				case Refer.WeaponType.Sword:
					return "CharaBase_swd";
				case Refer.WeaponType.Axe:
					return "CharaBase_axe";
				case Refer.WeaponType.Bow:
					return "CharaBase_bow";
				case Refer.WeaponType.Rod:
					return "CharaBase_rod";
				case Refer.WeaponType.Glove:
					return "CharaBase_glv";
				case Refer.WeaponType.Spear:
					return "CharaBase_lnc";
				case Refer.WeaponType.DoubleSword:
					return "CharaBase_wswd";
				case Refer.WeaponType.RiderLance:
					return "CharaBase_ride";
				case Refer.WeaponType.Orb:
					return "CharaBase_change";
			}
			return "CharaBase_swd";
		}

		// カードテクスチャの武器属性背景画像を取得
		public string GetWeaponBGSpriteName()
		{
			switch (this.WeaponType)
			{
				case Refer.WeaponType.Sword:
					return "card_elm_swd";
				case Refer.WeaponType.Axe:
					return "card_elm_axe";
				case Refer.WeaponType.Bow:
					return "card_elm_bow";
				case Refer.WeaponType.Rod:
					return "card_elm_rod";
				case Refer.WeaponType.Glove:
					return "card_elm_glv";
				case Refer.WeaponType.Spear:
					return "card_elm_lnc";
				case Refer.WeaponType.DoubleSword:
					return "card_elm_wswd";
				case Refer.WeaponType.RiderLance:
					return "card_elm_ride";
				case Refer.WeaponType.Orb:
					return "card_elm_change";
			}

			return "card_elm_swd";
		}

		// 武器クラス画像を取得
		public string GetWeaponIconSpriteName()
		{
            // Priority: the fixed card id, then the advanced-job icon for the current level, then
            // the plain weapon icon.
            if (this.cardId == WCAT_CARD_ICON_ID)
            {
                return GetWeaponIconSpriteName(Refer.WeaponType.Sword);
            }

            if (this.IsAdvancedJob)
            {
                return WeaponModel.Param.GetAdvancedJobWeaponIconSpriteName(this.WeaponType, this.advancedJobInfo.level);
            }

            return GetWeaponIconSpriteName(this.WeaponType);
        }

		// 武器クラス画像を取得 (カードIDから)
		[System.Obsolete("CardId から WeaponType は求められなくなりました。WeaponType を指定してください")]
		public static string GetWeaponIconSpriteName(int cardId)
		{
			// Reads one digit of the id. Example: 10400010 / 100000 = 104, and 104 % 10 = 4, so
			// weapon type 4.
			var weaponType = (Refer.WeaponType)(cardId / 100000 % 10);
			return GetWeaponIconSpriteName(weaponType);
		}

		public static string GetWeaponIconSpriteName(Refer.WeaponType type)
		{
			return WeaponModel.Param.GetSpriteElmName(type);
		}

		// 結果画面画像を取得
		public string GetResultBGSpriteName()
		{
			// Unlike the frame sprites, Berserker and RuneSaber have their own result backgrounds.
			switch (this.WeaponType)
			{
				case Refer.WeaponType.Sword:
					return "bg_swd";
				case Refer.WeaponType.Axe:
					return "bg_axe";
				case Refer.WeaponType.Bow:
					return "bg_bow";
				case Refer.WeaponType.Rod:
					return "bg_rod";
				case Refer.WeaponType.Glove:
					return "bg_glv";
				case Refer.WeaponType.Spear:
					return "bg_lnc";
				case Refer.WeaponType.DoubleSword:
					return "bg_wswd";
				case Refer.WeaponType.RiderLance:
					return "bg_ride";
				case Refer.WeaponType.Orb:
					return "bg_change";
				case Refer.WeaponType.Berserker:
					return "bg_lswd";
				case Refer.WeaponType.RuneSaber:
					return "bg_rune";
			}

			return "bg_swd";
		}

		// レアリティ画像を取得
		public string GetRaritySpriteName()
		{
			// Cards at evolveStep 2 or above always get the single evol sprite; otherwise rarity
			// is padded to two digits, so 5 gives "icn_raritystar_05".
			if ((int)this.evolveStep >= 2)
			{
				return string.Format("icn_raritystar_evol", this.rarity);
			}
			else
			{
				return string.Format("icn_raritystar_{0:00}", this.rarity);
			}
		}

		// カットイン用プレハブをパスを取得
		public static string GetPrefabCutInPath(int cardId, int type)
		{
			// Example: card 123, type 1 gives "Card/CutInPrefab/card_123_1.prefab".
			return string.Format("Card/CutInPrefab/card_{0}_{1}.prefab", cardId, type);
		}

		// カードテクスチャ画像を取得
		public string GetImagePath(ImageKind kind)
		{
			return GetImagePath(kind, this.cardId);
		}

        // カードテクスチャ画像を取得
        public static string GetImagePath(ImageKind kind, int cardId, int idx = 0)
        {
            // Icon and any undefined kind use "0_icon", but the numeric kind is still written into
            // the file name. Example: Bust, card 123 gives "Card/1_bust/card_123_1.png"; with idx
            // 2 it gives "Card/1_bust/card_123_1_2.png".
            var directoryName = string.Empty;

            switch (kind)
            {
                case ImageKind.Bust: directoryName = "1_bust"; break;
                case ImageKind.Full: directoryName = "2_full"; break;
                case ImageKind.Evol: directoryName = "3_evol"; break;
                default: directoryName = "0_icon"; break;
            }

            return (0 < idx) ? string.Format("Card/{0}/card_{1}_{2}_{3}.png", directoryName, cardId, (int)kind, idx) : string.Format("Card/{0}/card_{1}_{2}.png", directoryName, cardId, (int)kind);
        }

		// カードテクスチャのマスク画像のパスを取得
		public string GetIconMaskPath()
		{
			return GetIconMaskPath(cardId);
		}

		// カードテクスチャのマスク画像のパスを取得
		public static string GetIconMaskPath(int cardId)
		{
			// The mask sits next to the icon with a "_m" suffix.
			return string.Format("Card/0_icon/card_{0}_0_m.png", cardId);
		}

        // カードテクスチャのお画像のパスを取得
        public string GetQuestionMarkImagePath()
        {
            // The same fixed path is returned for every card.
            return "Card/0_icon/card_88888888_0.png";
        }

		// カードテクスチャのお画像のマスク画像のパスを取得
		public string GetQuestionMarkMaskPath()
        {
            return "Card/0_icon/card_88888888_0_m.png";
        }

		// 武器の画像を取得
		public string GetWeaponTypeImagePath()
		{
			// The weapon class is zero-padded to two digits, so 3 gives
			// "TradeShop_weapon_type_03.png".
			return string.Format("TexturesDL/TradeShop/TradeShop_weapon_type_{0:D2}.png", weaponId);
		}

		// static な gameObject を持つキャラのアイコンを取得
		public static Refer.WeaponType GetStaticCharacterIconWeaponType(int cId) {
			// Only two card ids have their own weapon type; all others use Sword.
			switch (cId) {
				case 10400010:
					return Refer.WeaponType.Spear;
				case 20600000:
					return Refer.WeaponType.Rod;
			}
			return Refer.WeaponType.Sword;
		}

		// 口調ページのキャラのIconの武器種を取得
		public static Refer.WeaponType GetNPCTalkIconWeaponType(Param.NPCIndex npc)
		{
			// Helpers not listed use the Sword icon.
			switch (npc)
			{
				case Param.NPCIndex.Baron:
					return Refer.WeaponType.Axe;
				case Param.NPCIndex.Helena:
					return Refer.WeaponType.Bow;
				case Param.NPCIndex.Catra:
					return Refer.WeaponType.Glove;
				case Param.NPCIndex.Fumnir:
					return Refer.WeaponType.Rod;
				default:
					return Refer.WeaponType.Sword;
			}

		}
		// 進化 Before では進化先カード用フレームを取得
		public static string GetEvolFrameImagePath(int rar)
		{
			var path = "Card/frame/";
			// Rarity 4 or higher uses the rare frame.
			if (4 <= rar) {
				path += "evol_rare.png";
			} else {
				path += "evol_normal.png";
			}
			return path;
		}

		//--------------------------------------------------
		// シーン別の名前拡張
		//--------------------------------------------------
		public enum JobStyleScene
		{
			/// <summary>
			/// Scenes decide which suffix is added: IsRiderScene selects "_rider" and
			/// GetAnimationTypeExtension selects "_walker".
			/// </summary>
			None = 0,
			Area,
			Inn,
			TeamEdit,
			Equip,
			SoulBoard,
			Gacha,
			Town,
			Evolu,
			Portal,
			InGame,
			Costume,
			ChangeCharaAreaSelect,	// エリアでのキャラ変更（選択中）
			ChangeCharaDecide,		// キャラ変更（決定）
		}

		// ライダー表示になるシーンかどうか
		private static bool IsRiderScene(JobStyleScene scene)
		{
			// Only these five scenes show the rider form; the others, including None, do not.
			switch (scene)
			{
				case JobStyleScene.Area:
				case JobStyleScene.Gacha:
				case JobStyleScene.Town:
				case JobStyleScene.InGame:
				case JobStyleScene.Costume:
					return true;
			}
			return false;
		}

		public static string GetActionCommonExtension(Refer.WeaponType weaponType, JobStyleScene scene)
		{
			string extension = string.Empty;
			// Only a RiderLance in a rider scene gets "_rider".
			if (weaponType == Refer.WeaponType.RiderLance && IsRiderScene(scene)) {
				extension = "_rider";
			}
			return extension;
		}

		public static string GetActionTypeExtension(Refer.WeaponType weaponType, JobStyleScene scene)
		{
			// Returns the empty string for every input.
			return string.Empty;
		}

		public static string GetAnimationCommonExtension(Refer.WeaponType weaponType, JobStyleScene scene)
		{
			string extension = string.Empty;
			if (weaponType == Refer.WeaponType.RiderLance && IsRiderScene(scene)) {
				extension = "_rider";
			}
			return extension;
		}

		public static string GetAnimationTypeExtension(Refer.WeaponType weaponType, JobStyleScene scene)
		{
			string extension = string.Empty;
			// RiderLance in menu-like scenes gets "_walker"; the rider scenes get no type suffix
			// here.
			if (weaponType == Refer.WeaponType.RiderLance)
			{
				switch (scene)
				{
					case JobStyleScene.Inn:
					case JobStyleScene.TeamEdit:
					case JobStyleScene.Equip:
					case JobStyleScene.SoulBoard:
					case JobStyleScene.Evolu:
					case JobStyleScene.Portal:
						extension = "_walker";
						break;
				}
			}
			return extension;
		}

		public string GetModelPath(JobStyleScene scene)
		{
			// Goes through GetModelId, so a time-limited model change is honoured.
			return GetModelPath(GetModelId(), scene);
		}

		public static string GetModelPath(int modelId, JobStyleScene scene)
		{
			// The hundred-thousands digit picks the rule. Example: 10800000 / 100000 = 108, and
			// 108 % 10 = 8, so it gets "_rider" in rider scenes, giving
			// "ply_10800000_rider.prefab". With digit 9, Gacha, InGame and Costume get "_m". d8
			// pads to eight digits.
			int modelType = modelId / 100000 % 10;
			string suffix = string.Empty;
			if (modelType == 8)
			{
				if (IsRiderScene(scene)) {
					suffix = "_rider";
				}
			}
			else if (modelType == 9)
			{
				switch (scene)
				{
					case JobStyleScene.Gacha:
					case JobStyleScene.InGame:
					case JobStyleScene.Costume:
						suffix = "_m";
						break;
				}
			}
			return string.Format("Character/Prefabs/Player/ply_{0:d8}{1}.prefab", modelId, suffix);
		}

		public bool IsValidDetail()
		{
			// A card counts as having details only when desc is non-empty.
			if (string.IsNullOrEmpty(desc)) {
				return false;
			}
			return true;
		}

        #region 識別用

        public bool IsDetailSpecialCard()
        {
			if( eventStepActionType == (int)EventStepActionType.IllustOnlyCutScene) return true;
			
			return false;
        }
        #endregion

        #region オーバーライド演算による利得

        //! DeckUserCardDetailModel.CardDetailで上書く;
        //! 細かいキャラ情報はこちらで別途取得してください;
        public static Param operator +(Param p, DeckUserCardDetailModel.CardDetail t)
        {
            // Changes the left operand in place and returns that same object, so p + t also
            // changes p. Only description, credits, leader skill fields and the action-skill ids,
            // descriptions and numbers are copied; action-skill names are not.
            p.desc = t.text;

			p.cvName = t.cvName;
			p.illustratorStand = t.illustratorStand;
            p.illustratorAwake = t.illustratorAwake;
            p.music = t.music;
            p.bgType = t.bgType;

            p.lsId = (XorInt)t.lsId;
            p.lsType = (XorInt)t.lsType;
            p.lsWType = (XorInt)t.lsWType;
            p.lsTType = (XorInt)t.lsTType;
            p.lsElementType = (XorInt)t.lsElementType;
            p.lsEventType = (XorInt)t.lsEventType;
            p.lsEffect = (XorInt)t.lsEffect;
            p.lsName = t.lsName;
            p.lsDesc = t.lsDesc;
            p.lsNum1 = (XorInt)t.lsNum1;
            p.lsNum2 = (XorInt)t.lsNum2;
            p.lsNum3 = (XorInt)t.lsNum3;
            p.lsNum4 = (XorInt)t.lsNum4;

            p.asId1 = (XorInt)t.asId1;
            p.asDesc1 = t.asDesc1;
            p.asSp1 = (XorInt)t.asSp1;
            p.asSpType1 = (XorInt)t.asSpType1;
            p.asRange1 = t.asRange1;
            p.asCancel1 = (XorInt)t.asCancel1;
            p.asRecast1 = (XorInt)t.asRecast1;
            p.asHitFlg1 = (XorInt)t.asHitFlg1;

            p.asId2 = (XorInt)t.asId2;
            p.asDesc2 = t.asDesc2;
            p.asSp2 = (XorInt)t.asSp2;
            p.asSpType2 = (XorInt)t.asSpType2;
            p.asRange2 = t.asRange2;
            p.asCancel2 = (XorInt)t.asCancel2;
            p.asRecast2 = (XorInt)t.asRecast2;
            p.asHitFlg2 = (XorInt)t.asHitFlg2;

            return p;
        }

        [System.Serializable]
        public class TalkEvent
        {
            /// <summary>
            /// The int constructor casts without a range check, so an unexpected status becomes an
            /// undefined enum value.
            /// </summary>
            public string name;
            public CardModel.Param.TalkEventStatus status = CardModel.Param.TalkEventStatus.Lock;

            public TalkEvent() { }
            public TalkEvent(string _name, int _status)
            {
                this.name   = _name;
                this.status = (CardModel.Param.TalkEventStatus)_status;
            }
        }

		// 入手先記載のためだけの簡易情報
		public bool HasAlreadyJoined
		{
			get
			{
				// Any non-zero haveFlag counts as joined.
				var activedState = this.haveFlag != 0 ? 1 : 0;
				return activedState != 0;
			}
		}

		public enum TradeState
		{
			Deny = 0,	// 購入不可能
			Allow = 1,	// ポイント交換可能
			Exchanged = 2,	// ポイント交換済み
		}

		public TradeState GetTradeState()
		{
			// Cast directly, so values outside 0 to 2 give an unnamed TradeState.
			return (TradeState)this.tradeType;
		}

		public bool IsInExplore
		{
			get
			{
				// Any non-zero value counts as in exploration, including negatives.
				var activedState = this.isInExplore != 0 ? 1 : 0;
				return activedState != 0;
			}
		}

		public bool IsInExploreDeck
		{
			get
			{
				var activedState = this.isInExploreDeck != 0 ? 1 : 0;
				return activedState != 0;
			}
		}

		public bool IsPresent
		{
			// Only positive values count, unlike the non-zero tests above.
			get { return this.isPresentCard > 0; }
		}
		#endregion

		// 拡張データから運搬中スタイルチェンジのモーションを設定
		public void SetupCarryingStyleChangeExtendData()
		{
			// Call after extendData is set and before the GetCarryStyleChange getters. Each call
			// clears and refills all five dictionaries; a null extendData leaves them as they
			// were.
			if (extendData == null) {
				return;
			}
			InsertCarryingStyleChangeExtendData(extendData.motion.carryingIdle, ref CarryingIdleExtendDict);
			InsertCarryingStyleChangeExtendData(extendData.motion.carryingWalk, ref CarryingWalkExtendDict);
			InsertCarryingStyleChangeExtendData(extendData.motion.carryingRun, ref CarryingRunExtendDict);
			InsertCarryingStyleChangeExtendData(extendData.motion.carryingCharge, ref CarryingChargeExtendDict);
			InsertCarryingStyleChangeExtendData(extendData.motion.carryingChargeWalk, ref CarryingChargeWalkExtendDict);
		}

		public void InsertCarryingStyleChangeExtendData(List<string> target, ref Dictionary<int, string> dict) {
			// Each entry must have the form "id:name". Example: "12:anm_x" maps 12 to "anm_x".
			// Entries without exactly one colon are skipped. A non-numeric id makes int.Parse
			// throw, and a repeated id makes Dictionary.Add throw.
			dict.Clear();
			if (target.Count > 0) {
				for (int i = 0; i < target.Count; i++) {
					string str = target[i];
					string[] sp = str.Split(':');
					if (sp.Length != 2) {
						// 不正データ
						continue;
					}
					dict.Add(
						int.Parse(sp[0]),
						sp[1]
					);
				}
			}
		}

		/// <summary>
		/// Keyed by carrying object id; empty until SetupCarryingStyleChangeExtendData runs, which
		/// makes the getters use the object-id names.
		/// </summary>
		public Dictionary<int, string> CarryingIdleExtendDict = new Dictionary<int, string>();
		public Dictionary<int, string> CarryingWalkExtendDict = new Dictionary<int, string>();
		public Dictionary<int, string> CarryingRunExtendDict = new Dictionary<int, string>();
		public Dictionary<int, string> CarryingChargeExtendDict = new Dictionary<int, string>();
		public Dictionary<int, string> CarryingChargeWalkExtendDict = new Dictionary<int, string>();

		/// <summary>
		/// An empty string means a closed slot; a non-empty one is parsed as a ulong id by FSlot1
		/// to FSlot4.
		/// </summary>
		public string fSlot1 = string.Empty;                 // 並列表示情報枠 1
		public string fSlot2 = string.Empty;                 // 並列表示情報枠 2
		public string fSlot3 = string.Empty;                 // 並列表示情報枠 3
		public string fSlot4 = string.Empty;                 // 並列表示情報枠 4
	}

	public class ChangeCardLockedSendParam {
		/// <summary>
		/// Both ids are carried as strings.
		/// </summary>
		public string ucId;
		public string cId;

		public ChangeCardLockedSendParam () {
		}
	}

	// キャラチェンジ情報
	[System.Serializable]
	public class ChangeCardInfo
	{
		/// <summary>
		/// -1 card and model ids mark an unfilled entry; advancedJobInfo starts non-null so
		/// ChangeJobForViewChara can copy its levels.
		/// </summary>
		public int cardId = -1;
		public int elementType;
		public int modelId = -1;
		public int weaponClass;
		public int weaponSubId;
		public int motionType;
		public int motionSubType;
		public CardModel.Param.ExtendData extendData;
		public string ucId = 0.ToString();
		public int isLocked;
		public CardModel.Param.AdvancedJobInfo advancedJobInfo = new CardModel.Param.AdvancedJobInfo();
		public CardModel.Param.ModelChangeData modelChangeData;

		public bool IsValidExtendData(){
			// Extend data counts only when motionSubType is positive, the same test
			// ChangeJobForViewChara uses before copying it.
			return this.motionSubType > 0;
		}
	}

	//--------------------------------------------------
	// EXカード
	//--------------------------------------------------
	public class DedicatedWeapon
	{
		/// <summary>
		/// Stat bonuses start at zero and the weapon class at 1.
		/// </summary>
		public XorInt hp = (XorInt)0;
		public XorInt sp = (XorInt)0;
		public XorInt atk = (XorInt)0;
		public XorInt def = (XorInt)0;
		public XorInt hit = (XorInt)0;
		public int weaponClass = 1;
	}

	//===============================
	// 酒場での装備武器情報クラス;
	public class ChangeJobWeaponInfo
	{
		public int weaponId = -1;          // 装備武器ID
		public int appearanceId = -1;      // 装備外装ID
		public int styleId = -1;           // 外装時のスタイル情報
		public CardModel.Param.ExtendData extendData;// 装備武器のモーション情報
		public ChangeJobWeaponInfo(WeaponModel.Param weapon)
		{
			// weapon must not be null; extendData is taken by reference, so it is shared with the
			// weapon.
			this.weaponId = weapon.weaponId;
			this.appearanceId = weapon.appearanceId;
			this.styleId = weapon.styleId;
			this.extendData = weapon.extendData;
		}
	}
}
