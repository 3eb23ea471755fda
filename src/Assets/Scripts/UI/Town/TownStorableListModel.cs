/*
 * Request and response shapes for the storablelist call: a basementId is sent, and Param returns
 * basement and gallery flags, the storable entries and paging limits.
 */
using System.Collections.Generic;

public class TownStorableListModel : BaseModel
{
	public Param result = new Param();

	public static string path = "ajax/city/storablelist";

	public class RequestTownStorableList
	{
		public int basementId;
	}

	public class Param
	{
		public bool hasBasement;
		public bool hasGallery;
		public List<TownStorableInfo> userCityStorableArr = new List<TownStorableInfo>();
		/// <summary>
		/// Both limits default to 10 when the response does not supply them.
		/// </summary>
		public int listNumPerPage = 10;
		public int multipleKeepLimit = 10;
	}

	public class TownStorableInfo
	{
		public int ubId;
		public int bId;
		public int bLevel;
		public BuildingModel.Param buildingModelParam;
	}
}
