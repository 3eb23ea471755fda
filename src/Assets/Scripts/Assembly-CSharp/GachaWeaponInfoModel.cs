/*
 * Response model for the weapon gacha info endpoints. Info mirrors GachaMaster for weapon gachas
 * and implements the same two UI interfaces, but it reports no free-gacha info to the button.
 * WeaponAd describes a featured weapon. Param holds the gacha list plus revival, ticket and banner
 * data, and it finds or updates an Info by id. The path helpers come from GachaInfoModel, so
 * banner paths are built the same way for both kinds of gacha.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class GachaWeaponInfoModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public class Info : UI_GachaButton.IGachaButtonModel, UI_GachaEventBanner.IGachaBannerModel
		{
			public class WeaponAd
			{
				public int wId;

				public int rar;

				public string name;

				public int maxAtk;

				public int maxDef;

				public int maxHit;

				public int maxAgi;

				public int elem;

				public int elemAtk;

				public int stat;

				public int statLv;

				public int wsType1;

				public int wsId1;

				public string wsName1;

				public int wsType2;

				public int wsId2;

				public string wsName2;

				public int wsType3;

				public int wsId3;

				public string wsName3;

				public int wsType4;

				public int wsId4;

				public string wsName4;

				/// <summary>
				/// Starts as the string "0" until it is set.
				/// </summary>
				public string uwId = 0.ToString();

				public Refer.WeaponType type
				{
					get
					{
						// Integer division by 10000, so wId 30512 gives type 3.
						return (Refer.WeaponType)(wId / 10000);
					}
				}

				/// <summary>
				/// Counts the skill slots in order and stops at the first wsType of 0. So types 5,
				/// 0, 7 give 1, even though slot 3 is set.
				/// </summary>
				public int SkillCount
				{
					get
					{
						if (wsType1 == 0)
						{
							return 0;
						}
						if (wsType2 == 0)
						{
							return 1;
						}
						if (wsType3 == 0)
						{
							return 2;
						}
						if (wsType4 == 0)
						{
							return 3;
						}
						return 4;
					}
				}
			}

			public enum AD_PLACEMENT_TYPE
			{
				Top = 0,
				ImmediatelyAbove = 1
			}

			public int id;

			public string name = string.Empty;

			public string description = string.Empty;

			public string bannerImg = string.Empty;

			public string buttonImg = string.Empty;

			public string linkUrl = string.Empty;

			public int crystalNum;

			public GachaCostItem costItem;

			public int weaponType;

			public int num;

			public int chanceNum;

			public int chanceRarity;

			public int linkType;

			public int adPlacementType;

			public List<WeaponAd> weaponAds = new List<WeaponAd>();

			public bool isCrystalGacha = true;

			public CampaignGachaInfo campaignGachaInfo;

			public string bannerDurationText = string.Empty;

			public string bannerWarningText = string.Empty;

			/// <summary>
			/// IsTutorialGacha matches only the ids 100 or 10000, the same as in GachaMaster.
			/// </summary>
			private static readonly int[] s_TutorialGachaIds = new int[2] { 100, 10000 };

			/// <summary>
			/// Explicit implementation that returns null, so the button never gets free-gacha data
			/// for a weapon gacha, and Info has no public FreeGachaInfo.
			/// </summary>
			FreeGachaInfo UI_GachaButton.IGachaButtonModel.FreeGachaInfo
			{
				get
				{
					return null;
				}
			}

			public int CrystalNum
			{
				get
				{
					return crystalNum;
				}
			}

			public GachaCostItem CostItem
			{
				get
				{
					return costItem;
				}
			}

			public string PathBannerImg
			{
				get
				{
					return GachaInfoModel.GetBannerPath(bannerImg);
				}
			}

			public string PathButtonImg
			{
				get
				{
					return (!string.IsNullOrEmpty(buttonImg)) ? ("TexturesDL/Gacha/Button/" + buttonImg) : string.Empty;
				}
			}

			public GachaMaster.LINK_TYPE LinkType
			{
				get
				{
					// Cast to GachaMaster's LINK_TYPE without any range check.
					return (GachaMaster.LINK_TYPE)linkType;
				}
			}

			public string NewsLinkUrl
			{
				get
				{
					// An empty linkUrl falls back to the news notification URL; otherwise APP_HOST
					// is put in front with no separator.
					return string.IsNullOrEmpty(linkUrl) ? GlobalDataManager.NotificationUrl_News : (NetworkManager.APP_HOST + linkUrl);
				}
			}

			public bool IsTutorialGacha
			{
				get
				{
					return Array.Exists(s_TutorialGachaIds, (int x) => x == id);
				}
			}

			public AD_PLACEMENT_TYPE AdPlacementType
			{
				get
				{
					// Any nonzero value maps to ImmediatelyAbove; only 0 gives Top.
					return (AD_PLACEMENT_TYPE)((adPlacementType != 0) ? 1 : 0);
				}
			}

			public CampaignGachaInfo CampaignGachaInfo
			{
				get
				{
					return campaignGachaInfo;
				}
			}

			public string PathBalloonImg
			{
				get
				{
					return (campaignGachaInfo != null) ? campaignGachaInfo.buttonTopImgPath : null;
				}
			}

			public string CampaignDesc
			{
				get
				{
					return (campaignGachaInfo != null) ? campaignGachaInfo.desc : null;
				}
			}

			public string Term
			{
				get
				{
					return bannerDurationText;
				}
			}

			public string Caution
			{
				get
				{
					return bannerWarningText;
				}
			}

			public void UpdateCampaignInfo(CampaignGachaInfo campaignInfo)
			{
				// Passing null clears the campaign, so PathBalloonImg and CampaignDesc then return
				// null.
				campaignGachaInfo = campaignInfo;
			}
		}

		/// <summary>
		/// Unlike GachaInfoModel, footerData starts as null here.
		/// </summary>
		public BaseModel.FooterData footerData;

		public GachaRevivalModel revivalGachaInfo;

		public int isPromotionRevival;

		public GachaRevivalModel ticketGachaInfo;

		public string termsRune = string.Empty;

		public string linkWard = string.Empty;

		public string linkUrl = string.Empty;

		public string rateWard = "出現武器一覧";

		public string rateUrl = string.Empty;

		public string newsUrl = string.Empty;

		public string purchaseBannerImage;

		public List<ItemModel.Param> items;

		public List<Info> gachaMasterList = new List<Info>();

		public List<ItemModel.Param> userItemList = new List<ItemModel.Param>();

		public bool HasRevivalGacha
		{
			get
			{
				return revivalGachaInfo != null && Enumerable.Any(revivalGachaInfo.gachaList);
			}
		}

		public bool isEnablePromotionRevival
		{
			get
			{
				return isPromotionRevival == 1;
			}
		}

		public bool HasTicketGacha
		{
			get
			{
				return ticketGachaInfo != null && Enumerable.Any(ticketGachaInfo.gachaList);
			}
		}

		public string PurchaseBannerPath
		{
			get
			{
				if (!string.IsNullOrEmpty(purchaseBannerImage))
				{
					return GachaInfoModel.GetPurchaseBannerPath(purchaseBannerImage);
				}
				return null;
			}
		}

		public Info FindGachaMaster(int id)
		{
			// Returns the first Info with the given id, or null when none matches or the list is
			// null.
			return (gachaMasterList != null) ? gachaMasterList.Find((Info x) => x.id == id) : null;
		}

		/// <summary>
		/// Does nothing when no Info has the given id.
		/// </summary>
		public void UpdateCampaignInfo(int id, CampaignGachaInfo campaignInfo)
		{
			Info info = FindGachaMaster(id);
			if (info != null)
			{
				info.UpdateCampaignInfo(campaignInfo);
			}
		}
	}

	public static readonly string URL = "ajax/gacha/weaponinfo";

	public static readonly string URL_TICKET = "ajax/ticket-gacha/weaponinfo";

	public Param result = new Param();
}
