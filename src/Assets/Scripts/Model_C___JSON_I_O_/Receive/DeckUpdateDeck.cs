/*
 * Response for updating a deck's units; the result reuses the full deck-list shape.
 */
using System;

public class DeckUpdateDeck : BaseModel
{
	[Serializable]
	public class Param : DeckAllListModel.Param
	{
	}

	public DeckUpdateDeck.Param result = new DeckUpdateDeck.Param();

	public static string URL = "ajax/deck/updatedeck";
}
