// A stand-in for the game's server (not the server itself): the unit detail (UI_UnitDetail): the favorite cards, sent
// when the detail closes after its favorite was toggled.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// CardUpdateFavoriteModel (CardUpdateFavoriteSendParam: userCardIds, all the favorite cards): each of the account's cards
	// is a favorite or no more; the cards come back (the game takes them as its own)
	[Api("ajax/deck/updatecardfavorite")]
	JsonNode DeckUpdateCardFavorite(Call call)
	{
		if (call.Account == null) return Error(1004);
		string[] favorites = call.Body["userCardIds"]?.AsArray().Select(id => (string)id).ToArray() ?? new string[0];
		JsonArray cards = call.Account["state"]["cards"].AsArray();
		foreach (JsonNode card in cards) card["favorite"] = favorites.Contains((string)card["ucId"]);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["cards"] = Copy(cards) } };
	}
}
