/*
 * Describes one gacha as sent by the server and adapts it to the gacha button and event banner UI
 * through read-only properties. Asset paths are built from image names, raw integers are mapped
 * onto LINK_TYPE and AD_PLACEMENT_TYPE, and campaign text comes from campaignGachaInfo when it is
 * present. UpdateCampaignInfo is the one method that changes state, and it replaces the campaign
 * info.
 */
using System;
using System.Collections.Generic;

public class GachaMaster : UI_GachaButton.IGachaButtonModel, UI_GachaEventBanner.IGachaBannerModel
{
	public class CardAd
	{
		public int cId;

		public int motionType;

		public int motionSubType;

		public int rar;

		public string preName;

		public string name;

		public string cvName;

		public int maxHp;

		public int maxSp;

		public int maxAtk;

		public int maxDef;

		public int maxHit;

		public int maxAgi;

		public string as1Name;

		public string as2Name;

		public string lsName;

		public int weaponSubId;

		public CardModel.Param.AdvancedJobInfo advancedJobInfo = new CardModel.Param.AdvancedJobInfo();

		public int weaponClass;

		public int elementType;

		public CardModel.Param card = new CardModel.Param();

		public Refer.WeaponType WeaponType()
		{
			// Casts weaponClass directly, so the stored integer must match a Refer.WeaponType
			// value.
			return (Refer.WeaponType)weaponClass;
		}
	}

	public enum AD_PLACEMENT_TYPE
	{
		Top = 0,
		ImmediatelyAbove = 1
	}

	public enum LINK_TYPE
	{
		NONE = 0,
		NEWS = 1
	}

	public int id;

	public string name = string.Empty;

	public string description = string.Empty;

	public string bannerImg = string.Empty;

	public string linkUrl = string.Empty;

	public string buttonImg = string.Empty;

	public int friendPoint;

	public int crystalNum;

	public bool isCrystalGacha = true;

	public GachaCostItem costItem;

	public int weaponType;

	public int level;

	public int num;

	public int linkType;

	public int chanceNum;

	public int chanceRarity;

	public int showAds;

	public List<CardAd> cardAds = new List<CardAd>();

	public List<ItemModel.Param> userItemList = new List<ItemModel.Param>();

	public int adPlacementType;

	public FreeGachaInfo freeGachaInfo;

	public CampaignGachaInfo campaignGachaInfo;

	public string bannerDurationText = string.Empty;

	public string bannerWarningText = string.Empty;

	/// <summary>
	/// IsTutorialGacha compares id against exactly these two values.
	/// </summary>
	private static readonly int[] s_TutorialGachaIds = new int[2] { 100, 10000 };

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
			// Returns an empty string when no button image is set.
			return (!string.IsNullOrEmpty(buttonImg)) ? ("TexturesDL/Gacha/Button/" + buttonImg) : string.Empty;
		}
	}

	public LINK_TYPE LinkType
	{
		get
		{
			// Cast without checking, so values other than 0 and 1 give unnamed enum values.
			return (LINK_TYPE)linkType;
		}
	}

	public string NewsLinkUrl
	{
		get
		{
			// APP_HOST and linkUrl are joined with no separator added. An empty linkUrl falls back
			// to the news notification URL.
			return string.IsNullOrEmpty(linkUrl) ? GlobalDataManager.NotificationUrl_News : (NetworkManager.APP_HOST + linkUrl);
		}
	}

	public AD_PLACEMENT_TYPE AdPlacementType
	{
		get
		{
			// Any nonzero value maps to ImmediatelyAbove, so 3 gives 1; only 0 gives Top.
			return (AD_PLACEMENT_TYPE)((adPlacementType != 0) ? 1 : 0);
		}
	}

	public bool IsTutorialGacha
	{
		get
		{
			return Array.Exists(s_TutorialGachaIds, (int x) => x == id);
		}
	}

	public FreeGachaInfo FreeGachaInfo
	{
		get
		{
			return freeGachaInfo;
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
			// Returns null when there is no campaign info, and CampaignDesc does the same.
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
		// Passing null clears the campaign, so PathBalloonImg and CampaignDesc then return null.
		campaignGachaInfo = campaignInfo;
	}
}
