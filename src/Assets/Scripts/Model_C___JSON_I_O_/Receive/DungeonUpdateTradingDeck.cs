/*
 * Response for updating a dungeon trading deck. It returns the decks and the changed cards.
 * UpdateDeck writes those cards back into the units of one chosen deck.
 */
using System;
using System.Collections.Generic;

public class DungeonUpdateTradingDeck : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();

		public List<CardModel.Param> cards = new List<CardModel.Param>();
	}

	public DungeonUpdateTradingDeck.Param result = new DungeonUpdateTradingDeck.Param();

	public static string URL = "ajax/dungeon/update-trading-deck";

	public void UpdateDeck(int deckIndex)
	{
		List<DeckModel.Param> decks = this.result.decks;
		// An index at or past the end, or an empty list, leaves every unit unchanged.
		if (decks.Count == 0 || decks.Count <= deckIndex) {
			return;
		}
		DeckModel.Param param = decks[deckIndex];
		List<UnitModel.Param> units = param.units;
		int i = 0;
		int count = this.result.cards.Count;
		// Each returned card replaces the Card of the unit with the same ucId. Cards that match no
		// unit in this deck are skipped.
		while (i < count) {
			CardModel.Param card = this.result.cards[i];
			UnitModel.Param param2 = units.Find((UnitModel.Param it) => it.ucId == card.ucId);
			if (param2 != null) {
				param2.Card = card;
			}
			i++;
		}
	}
}
