/*
 * Models the exploration list reply: event entries with banner paths and their explores, the
 * user's running explores and cards, weighting values and reset data. Also holds the request path
 * for resetting an offer. GetExploreListData finds one event's entry by id.
 */
using System.Collections.Generic;
using System.Linq;

public class ExploreListModel : BaseModel
{
	public class Param
	{
		public List<ListData> listDatas = new List<ListData>();
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public float weightLv;
		public float weightRarity;
		public int crystalPerSeconds;
		public bool hasListReset;
		public int resetCost;
		/// <summary>
		/// userStatus and exploreShip are not initialized, so unlike the lists above they stay null
		/// unless assigned.
		/// </summary>
		public UserStatusModel.Param userStatus;
		public bool isWeaponEditOpen = true;
        public ExploreShip exploreShip;

		public Param()
		{

		}

		/// <summary>
		/// 探索クエ個別情報
		/// </summary>
		public ListData GetExploreListData(int eventId)
		{
			ListData ret = null;

			// When eventIds repeat, the first entry in list order wins; when none match, the
			// method returns null.
			var temp = listDatas.Where(v => v.eventId == eventId).ToList();
			if (temp != null && temp.Count >= 1) {
				ret = temp[0];
			}

			return ret;
		}

		/// <summary>
		/// リスト
		/// </summary>
		public class ListData
		{
			/// <summary>
			/// event
			/// </summary>
			public int eventId;
			public string bannerImg = string.Empty;

			/// <summary>
			/// 画像
			/// </summary>
			public string PathTopEventBannerImg
			{
				// The file name is appended to a fixed folder, e.g. bannerImg a.png gives
				// TexturesDL/Explore/TopBanner/a.png.
				get { return "TexturesDL/Explore/TopBanner/" + bannerImg; }
			}

			/// <summary>
			/// 裏面
			/// </summary>
			public string bgImg = string.Empty;

			public string PathBannerImg
			{
				get { return "TexturesDL/Explore/Banner/" + bgImg; }
			}
			public int order;
			/// <summary>
			/// 制限時計
			/// </summary>
			public string limitTimeInfo = string.Empty;
			public string newsUrl = string.Empty;
			
			public List<ExploreModel.Param> explores = new List<ExploreModel.Param>();
		}

        public class ExploreShip
        {
            public string modelId = null;
        }
	}

	public class RequestResetOffer
	{
		public int eventId;

		public static string path = "ajax/explore/resetseed";
	}
	
	
	public static string URL = "ajax/explore/list2";
	
	public Param result = new Param();
}
