/*
 * Response model for the checkregister endpoint. Its Param extends DeckAllListModel.Param, so the
 * deck list fields arrive together with the user info, user status, achievements, sound list and
 * the feature and UI flags declared here. Several flags arrive as ints and are read through bool
 * properties.
 */
using System.Collections.Generic;

/// <summary>
/// データにアクセスするためのモデルの実装.
/// 
/// [Get] このモデルにアクセスすることで、
/// ユーザーを登録するかどうかを走査して、必要であれば登録し、
/// 登録されていれば、ユーザー情報とユーザーステータス情報を集めて返します。
/// 
/// このモデルは他のキーとは違って、API KEYがアプリケーション内に直接含まれません。
/// </summary>
public class CheckRegisterModel : BaseModel
{
	// アクセスするエンドポイント
	public static string URL = "ajax/regist/checkregister";

	public Param result = new Param();


	// パラメータの構造
	public class Param : DeckAllListModel.Param
	{
		public int userId;
		public int isResetUser;
		/// <summary>
		/// Only exactly 1 counts as true, so 0, 2 or -1 all read as false.
		/// </summary>
		public bool IsResetUser { get { return isResetUser == 1; } }
		public bool isExploreOpen;
		public bool exploreTutorial;
		public int enableFollowMatch;
		/// <summary>
		/// Same rule as IsResetUser: only the value 1 enables follow matching.
		/// </summary>
		public bool IsEnableFollowMatch { get { return 1 == enableFollowMatch; } }
		public int isTutorialStream;	// @0527応急対応.
		public int isTutorialStreamNew;
		public bool recommendUpdate;
		public int newsId;
		/// <summary>
		/// Has no initializer, so it is null unless the response fills it.
		/// </summary>
		public List<string> lKeys;

		public string ustkn;

		/// <summary>ローカルでは使いにくいのでそのままデータに存在するPnidHashとIDHashを入れておく</summary>
		public string uh = string.Empty;
		/// <summary>
		/// Both hash strings start empty rather than null, so they can be concatenated or compared
		/// before any data arrives.
		/// </summary>
		public string userIdHash = string.Empty;

		public UserInfoModel.Param userInfo = new UserInfoModel.Param();           //! ユーザー情報.
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();      //! ユーザーステータス情報.
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter(); //! 付与されるパラメータ
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
		/// <summary>
		/// Holds the sound and voice names. The SE_VOICES property below returns this same list
		/// object, not a copy.
		/// </summary>
		public List<string> svs = new List<string>();

		public BaseModel.MonsterBookData monsterBook = new BaseModel.MonsterBookData();
		public BaseModel.FooterData footerData = new BaseModel.FooterData();
        public bool dammyOpen = true;
        public bool dummyOpen = true;
        /// <summary>
        /// 宝箱ランダムドロップサーダー報酬か.
        /// 特別な処理が入る.
        /// </summary>
        public QuestCompleteModel.Param.RandomDropRewards randomDropRewards =
            new QuestCompleteModel.Param.RandomDropRewards();
        public UpdateTosVersionModel.TermsOfService tos = new UpdateTosVersionModel.TermsOfService();
        /// <summary>
        /// Unlike the initialized members around it, adventureHint, itemShopBannerData and
        /// weaponEnhance start as null.
        /// </summary>
        public List<BaseModel.TipsGroup> adventureHint;
        public bool sellPresentOpen;
        public bool isWeaponCombineOpen;
        public int isDailyMissionNew;
        /// <summary>
        /// ショップバナー情報
        /// </summary>
        public BaseModel.ItemShopBanner itemShopBannerData;
        /// <summary>
        /// Read-only alias. Changes made through it land in svs.
        /// </summary>
        public List<string> SE_VOICES { get { return svs; } }

	    public string titleBgm;
		public float monsterMultiInfo;
        /// <summary>武器強化リミットアイテム</summary>
        public QuestCompleteModel.Param.WeaponEnhance weaponEnhance;
    }
}

/* EOF */
