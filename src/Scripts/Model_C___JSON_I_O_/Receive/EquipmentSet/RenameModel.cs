/*
 * Request and response for renaming an equipment set, identified by weapon type and slot number.
 */
namespace EquipmentSet
{
	public class RenameModel : BaseModel
	{
		public class PostParameter
		{
			public string name;
			public int weaponType;
			public int no;
		}
		
		public class ResponseParameter
		{
			public EquipmentSetModel.Param equipmentSet;
		}

		public const string URL = "ajax/deck/rename-equipment-set";

		public RenameModel.ResponseParameter result = new RenameModel.ResponseParameter();
	}
}
