// A stand-in for the game's server (not the server itself): the dungeons of event locations (UI_InfinitePortal, and the
// fixed-party and summon-battle kinds UI_PartyFixDungeon, UI_SummonBattle). The account keeps them under "dungeons", one a
// location: its locationId and its top in the shape of InfiniteTopModel.Param (info, progress, talks ...); the parties shown
// are the account's own decks and cards.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// InfiniteTopModel: the dungeon of the location (lid) with the account's decks
	[Api("ajax/infinite/top")]
	JsonNode InfiniteTop(Call call)
	{
		JsonObject dungeon = DungeonOf(call.Account, (int?)call.Body["lid"] ?? 0);
		if (dungeon == null) return Error(1);
		JsonObject top = Copy(dungeon["top"]).AsObject();
		JsonObject state = call.Account["state"].AsObject();
		top["decks"] = Copy(state["decks"]) ?? new JsonArray();
		top["cards"] = Copy(state["cards"]) ?? new JsonArray();
		return new JsonObject { ["error"] = 0, ["result"] = top };
	}

	// InfiniteRefreshDeck: the account's decks and cards again (after a deck was changed)
	[Api("ajax/dungeon/refreshdeck")]
	JsonNode DungeonRefreshDeck(Call call)
	{
		JsonObject state = call.Account?["state"] as JsonObject;
		if (state == null) return Error(1);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["decks"] = Copy(state["decks"]) ?? new JsonArray(), ["cards"] = Copy(state["cards"]) ?? new JsonArray() } };
	}

	static JsonObject DungeonOf(JsonObject account, int locationId)
	{
		return (account?["state"]?["dungeons"] as JsonArray)?.Select(d => d.AsObject()).FirstOrDefault(d => (int)d["locationId"] == locationId);
	}
}
