/*
 * Response shape for the jet travel list: a help link plus groups, each with a banner, bgm,
 * description, stamp asset and its locations.
 */
using System.Collections.Generic;

public class JetTravelTopModel : BaseModel
{
	/// <summary>
	/// Unlike most models here, result has no initializer and stays null until it is assigned.
	/// </summary>
	public JetTravelTopModel.Param result;

	public static string URL = "ajax/jet-travel/list";

	public class Param
	{
		public string helpLink;
		public List<JetTravelTopModel.JetTravelEventInfo> groupData;
	}

	public class JetTravelEventInfo
	{
		public string name;
		public string bannerImg;
		public string bgm;
		public string description;
		public List<JetTravelTopModel.JetTravelLocationInfo> eventData;
		public string stampAsset;
	}

	public class JetTravelLocationInfo
	{
		public int id;
		public int questMode;
		public string bannerImg;
		public string stampAsset;
		public List<string> seArray;
	}
}
