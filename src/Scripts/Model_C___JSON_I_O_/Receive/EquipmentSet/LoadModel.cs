/*
 * Request and response for applying a saved equipment set to a card; the response returns the full
 * deck list.
 */
namespace EquipmentSet
{
	public class LoadModel : BaseModel
	{
		public class ReceiveParameter : DeckAllListModel.Param
		{
		}
		
		public class PostParameter
		{
			public int no;
			public string ucId;
		}

		public const string URL = "ajax/deck/reflect-equipment-set";

		public LoadModel.ReceiveParameter result = new LoadModel.ReceiveParameter();
	}
}
