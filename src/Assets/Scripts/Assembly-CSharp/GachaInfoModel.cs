/*
 * Response model for the gacha info endpoints, with helpers over the returned gacha list. Param
 * finds GachaMaster entries by id, passes campaign updates on to them, and finds the
 * convert-ticket entry for the first matching gacha. Stamp lookups first pass the id through
 * RemoveFreeGachaInfoFromGachaId, which divides it by 10000 when that gacha still has free draws
 * left. Stamp updates match by gachaId directly. The static helpers build the banner asset paths
 * used here and by GachaMaster.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class GachaInfoModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public BaseModel.ItemShopBanner itemShopBannerData;

		public GachaRevivalModel revivalGachaInfo;

		public int isPromotionRevival;

		public GachaRevivalModel ticketGachaInfo;

		public string termsRune = string.Empty;

		public string linkWard = string.Empty;

		public string linkUrl = string.Empty;

		public string rateWard = "出現キャラ一覧";

		public string rateUrl = string.Empty;

		public string newsUrl = string.Empty;

		public string purchaseBannerImage;

		public BaseModel.FooterData footerData = new BaseModel.FooterData();

		public List<ConvertTicketInfo> convertTicketInfoList;

		public List<ItemModel.Param> items;

		public List<GachaMaster> gachaMasterList = new List<GachaMaster>();

		public List<GachaStampModel> gachaStamp = new List<GachaStampModel>();

		public bool HasRevivalGacha
		{
			get
			{
				// If revivalGachaInfo is set, its gachaList must not be null, because
				// Enumerable.Any throws on a null source.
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

		/// <summary>
		/// The lookup uses the original id, then divides with integer division: 12340005 becomes
		/// 1234 when free draws remain. If no gacha matches, or restCount is 0, the id comes back
		/// unchanged.
		/// </summary>
		private int RemoveFreeGachaInfoFromGachaId(int id)
		{
			GachaMaster gachaMaster = FindGachaMaster(id);
			if (gachaMaster != null && gachaMaster.FreeGachaInfo != null && gachaMaster.FreeGachaInfo.restCount > 0)
			{
				id /= 10000;
			}
			return id;
		}

		public bool IsGachaStamp(int id)
		{
			// Returns false for a null or empty stamp list before any id lookup.
			if (gachaStamp == null || gachaStamp.Count <= 0)
			{
				return false;
			}
			id = RemoveFreeGachaInfoFromGachaId(id);
			for (int i = 0; i < gachaStamp.Count; i++)
			{
				if (gachaStamp[i].gachaId == id)
				{
					return true;
				}
			}
			return false;
		}

		public GachaStampModel GetGachStampInfo(int id)
		{
			// Returns the first stamp whose gachaId equals the adjusted id, or null when none
			// does.
			id = RemoveFreeGachaInfoFromGachaId(id);
			GachaStampModel result = null;
			for (int i = 0; i < gachaStamp.Count; i++)
			{
				if (gachaStamp[i].gachaId == id)
				{
					result = gachaStamp[i];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Removes at most one entry with the same gachaId and then appends data, so the updated
		/// stamp moves to the end of the list. Null data changes nothing.
		/// </summary>
		public void UpdateGachaStampModel(GachaStampModel data)
		{
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < gachaStamp.Count; i++)
			{
				if (gachaStamp[i].gachaId == data.gachaId)
				{
					gachaStamp.Remove(gachaStamp[i]);
					break;
				}
			}
			gachaStamp.Add(data);
		}

		public GachaMaster FindGachaMaster(int id)
		{
			return (gachaMasterList != null) ? gachaMasterList.Find((GachaMaster x) => x.id == id) : null;
		}

		public void UpdateCampaignInfo(int id, CampaignGachaInfo campaignInfo)
		{
			GachaMaster gachaMaster = FindGachaMaster(id);
			if (gachaMaster != null)
			{
				gachaMaster.UpdateCampaignInfo(campaignInfo);
			}
		}

		/// <summary>
		/// Checks gachas in order and returns the info for the first one that has a match. Find
		/// runs the lambda at once, so it sees the current value of i.
		/// </summary>
		public ConvertTicketInfo FindConvertTicketInfo(GachaMaster[] gachas)
		{
			if (Util.Empty(convertTicketInfoList))
			{
				return null;
			}
			int num = Util.Size(gachas);
			for (int i = 0; i < num; i++)
			{
				ConvertTicketInfo convertTicketInfo = convertTicketInfoList.Find((ConvertTicketInfo cti) => cti.gId == gachas[i].id);
				if (convertTicketInfo != null)
				{
					return convertTicketInfo;
				}
			}
			return null;
		}
	}

	public static readonly string URL = "ajax/gacha/info";

	public static readonly string URL_TICKET = "ajax/ticket-gacha/info";

	public Param result = new Param();

	/// <summary>
	/// Appends .png only when there is no extension, so "sale" becomes "Shop/Banner/sale.png" while
	/// "sale.jpg" is kept as it is.
	/// </summary>
	public static string GetPurchaseBannerPath(string name)
	{
		string extension = Path.GetExtension(name);
		if (string.IsNullOrEmpty(extension))
		{
			name += ".png";
		}
		return string.Format("Shop/Banner/{0}", name);
	}

	public static string GetBannerPath(string bannerFile)
	{
		// Null or empty input gives an empty string, not a bare folder path.
		return (!string.IsNullOrEmpty(bannerFile)) ? string.Format("TexturesDL/Gacha/Banner/{0}", bannerFile) : string.Empty;
	}
}
