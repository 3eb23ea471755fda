/*
 * Describes the jet-travel show-event request by eid and its nested response. The response holds
 * event details with price, buy status, locations and reward data for each difficulty.
 */
using System.Collections.Generic;

public class JetTravelLocationModel : BaseModel
{
	public enum JetTravelBuyStatus
	{
		None,
		EnableBuy,
		AllreadyBuy,
		LimitDate
	}

	public class PostParameter
	{
		public int eid;
	}

	public class Param
	{
		public JetTravelLocationModel.JetTravelDetailInfo eventData;
	}

	public class JetTravelDetailInfo
	{
		public int id;

		public string bannerImg;

		public int questMode;

		public int locationId;

		public int areaId;

		/// <summary>
		/// Kept as a plain int with no typed accessor; JetTravelBuyStatus declares the values 0 to
		/// 3.
		/// </summary>
		public int buyStatus;

		public JetTravelLocationModel.JetTravelPriceInfo price;

		public string termStr;

		public string limitTimeInfo;

		public List<JetTravelLocationModel.JetTravelLocationInfo> locationData;

		/// <summary>
		/// One block per difficulty (normal, hard and nightmare), each with reward status, percent,
		/// asset name and reward data.
		/// </summary>
		public JetTravelLocationModel.JetTravelDifficultyInfo normalCompData;

		public JetTravelLocationModel.JetTravelDifficultyInfo hardCompData;

		public JetTravelLocationModel.JetTravelDifficultyInfo nightmareCompData;

		public string newsUrl;
	}

	public class JetTravelPriceInfo
	{
		public int type;

		/// <summary>
		/// The price value is kept as a string, alongside an isZeroPrice flag.
		/// </summary>
		public string val;

		public string name;

		public bool isZeroPrice;

		public string stampAsset;
	}

	public class JetTravelDifficultyInfo
	{
		public int rewardGetStatus;

		public int percent;

		public string modeAssetName;

		public PresentModel.Param rewardData;
	}

	public class JetTravelLocationInfo
	{
		public int questMode;

		public string name;

		public string newsUrl;
	}

	public static string URL = "ajax/jet-travel/show-event";

	public JetTravelLocationModel.Param result;
}
