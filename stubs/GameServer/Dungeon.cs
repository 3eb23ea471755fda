// A stand-in for the game's server (not the server itself): the dungeons of event locations (UI_InfinitePortal, and the
// fixed-party and summon-battle kinds UI_PartyFixDungeon, UI_SummonBattle). The account keeps them under "dungeons", one a
// location: its locationId, its top in the shape of InfiniteTopModel.Param (info, progress, talks ...) and the battle of its
// floor (a quest of Quests.json); the parties shown are the account's own decks and cards.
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

	// DungeonDeckListModel: the fixed parties of the dungeon of the quest (qid), "parties" of the dungeon (eventDeckId, deck ...)
	[Api("ajax/dungeon/challenge-deck-list")]
	JsonNode DungeonChallengeDeckList(Call call)
	{
		JsonObject dungeon = DungeonOfQuest(call.Account, (int?)call.Body["qid"] ?? 0);
		if (dungeon == null) return Error(1);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["dungeonInfo"] = Copy(dungeon["parties"]) ?? new JsonArray(), ["cards"] = Copy(call.Account["state"]["cards"]) ?? new JsonArray(),
			["rentalCardList"] = new JsonArray(), ["rentalWeaponList"] = new JsonArray(), ["helpButtonText"] = "Fixed parties" } };
	}

	// DungeonDeckDecideModel (a DeckUpdateDeck answer): the parties are fixed; the dungeon's top says so from now on
	[Api("ajax/dungeon/decision-event-deck")]
	JsonNode DungeonDecideDeck(Call call)
	{
		JsonObject dungeon = DungeonOfQuest(call.Account, (int?)call.Body["qid"] ?? 0);
		if (dungeon == null) return Error(1);
		dungeon["top"]["partyDecision"] = 1;
		return new JsonObject { ["error"] = 0 };
	}

	// InfiniteQuestGenerateModel (QuestGenerateModel's shape): the floor's battle is a solo quest the server knows (the dungeon's
	// "battle", a quest of Quests.json), generated as ajax/quest/generate does; its complete is the quest's
	[Api("ajax/dungeon/generate")]
	JsonNode DungeonGenerate(Call call)
	{
		JsonObject dungeon = DungeonOfQuest(call.Account, (int?)call.Body["qid"] ?? 0);
		if (dungeon?["battle"] == null) return Error(5017);	// ERR_QUEST_NOT_OPEN
		JsonObject body = Copy(call.Body).AsObject();
		body["qid"] = (int)dungeon["battle"];
		return QuestGenerate(new Call { Path = call.Path, Body = body, Account = call.Account });
	}

	static JsonObject DungeonOfQuest(JsonObject account, int questId)
	{
		return (account?["state"]?["dungeons"] as JsonArray)?.Select(d => d.AsObject()).FirstOrDefault(d => (int?)d["top"]["qid"] == questId);
	}
}
