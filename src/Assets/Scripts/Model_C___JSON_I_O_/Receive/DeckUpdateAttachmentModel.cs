/*
 * Response for updating a unit's accessories; the result reuses the full deck-list shape.
 */
using System;

public class DeckUpdateAttachmentModel : BaseModel
{
	[Serializable]
	public class Param : DeckAllListModel.Param
	{
	}

	public DeckUpdateAttachmentModel.Param result = new DeckUpdateAttachmentModel.Param();

	public static string URL = "ajax/deck/updateattachment";
}
