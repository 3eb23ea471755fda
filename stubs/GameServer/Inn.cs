// A stand-in for the game's server (not the server itself): the inn (UI_Inn): its top's info and the party edited.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// DeckInfoModel: no banners
	[Api("ajax/deck/info")]
	JsonNode DeckInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// DeckUpdateDeck: deck dn's party becomes the units ueid0..ueid3 (the leader first), its other units out of the party;
	// the account's deck no. is dn. The answer: the account's stock (DeckAllListModel.Param)
	[Api("ajax/deck/updatedeck")]
	JsonNode UpdateDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		int dn = (int?)call.Body["dn"] ?? 0;
		JsonNode deck = state["decks"]?.AsArray().ElementAtOrDefault(dn);
		if (deck == null) return Error(6001);	// ERR_DECK_EMPTY_DECK_NO
		string[] party = Enumerable.Range(0, 4).Select(i => (string)call.Body["ueid" + i]).ToArray();
		foreach (JsonNode unit in deck["units"].AsArray().Where(u => u["ueId"] != null)) unit["odrNo"] = System.Array.IndexOf(party, (string)unit["ueId"]);
		state["userStatus"]["deckNo"] = dn;
		return new JsonObject { ["error"] = 0, ["result"] = StockOf(state) };
	}
}
