/// <summary>
/// Equipment sets of one card, together with the weapon details for the weapons they use; Param is
/// also reused by the save and rename responses.
/// </summary>
public class EquipmentSetModel : BaseModel
{
	public class Response
	{
		public class WeaponDetailData
		{
			public int wId;
			public WeaponSkillDetailModel.WeaponDetail weaponDetail;
		}

		public EquipmentSetModel.Param[] equipmentSets;
		public EquipmentSetModel.Response.WeaponDetailData[] weaponDetails;
	}
	
	public class Post
	{
		public string ucId;
	}
	
	public class Param
	{
		public string name;
		public int weaponType;
		public int no;
		public string uwId;
		public string[] uaIds;
		public string[] ufIds;
	}

	public const string URL = "ajax/deck/equipment-set-list";
	
	public EquipmentSetModel.Response result = new EquipmentSetModel.Response();
}
