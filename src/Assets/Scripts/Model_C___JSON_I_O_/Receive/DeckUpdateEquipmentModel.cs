/*
 * Response for changing a unit's weapon; the result reuses the full deck-list shape.
 */
using System;

public class DeckUpdateEquipmentModel : BaseModel
{
	[Serializable]
	public class Param : DeckAllListModel.Param
	{
	}

	public DeckUpdateEquipmentModel.Param result = new DeckUpdateEquipmentModel.Param();

	public static string URL = "ajax/deck/updateequipment";
}
