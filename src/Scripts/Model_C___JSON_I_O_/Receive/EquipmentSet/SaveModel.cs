/*
 * Request and response for saving an equipment set. Create builds the post fields from a
 * SetDataModel: slot, name, weapon, accessories and board fragments. The caller sets ucId, because
 * Create does not fill it.
 */
namespace EquipmentSet
{
	public class SaveModel : BaseModel
	{
		public class ReceiveParameter
		{
			public EquipmentSetModel.Param equipmentSet = new EquipmentSetModel.Param();
		}
		
		public class PostParameter
		{
			public int no;
			public string ucId;
			public string name;
			public string uwId;
			public string[] uaIds;
			public string[] ufIds;
			
			public static SaveModel.PostParameter Create(SetDataModel setData, int accessoryNum)
			{
				SaveModel.PostParameter postParameter = new SaveModel.PostParameter();
				postParameter.no = setData.SlotNo;
				postParameter.name = setData.Name;
				postParameter.uwId = setData.Weapon.weapon.uwId;
				// Reads the first accessoryNum accessories, so accessoryNum must not exceed the
				// number of entries in the accessory set.
				postParameter.uaIds = new string[accessoryNum];
				SaveModel.PostParameter postParameter2 = postParameter;
				for (int i = 0; i < accessoryNum; i++) {
					postParameter2.uaIds[i] = setData.AccessorySet.accessories[i].accessory.uaId;
				}
				int num = Util.Size(setData.ExBoardSet.exBoards);
				postParameter2.ufIds = new string[num];
				for (int j = 0; j < num; j++) {
					ExBoardData exBoardData = setData.ExBoardSet.exBoards[j];
					// Sends the fragment's ufId only for an origin board that holds a fragment.
					// Every other board sends ExBoardModel.Param.INVALID_UNIQUE_ID, so the array
					// length still matches the board count.
					postParameter2.ufIds[j] = ((!exBoardData.isOrigin || exBoardData.exBoard == null) ? ExBoardModel.Param.INVALID_UNIQUE_ID : exBoardData.exBoard.ufId);
				}
				return postParameter2;
			}
		}
		
		public const string URL = "ajax/deck/save-equipment-set";

		public SaveModel.ReceiveParameter result = new SaveModel.ReceiveParameter();
	}
}
