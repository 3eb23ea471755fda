// A stand-in for the game's server (not the server itself): the dungeons of event locations (UI_InfinitePortal, and the
// fixed-party and summon-battle kinds UI_PartyFixDungeon, UI_SummonBattle). The account keeps them under "dungeons", one a
// location: its locationId, its top in the shape of InfiniteTopModel.Param (info, progress, talks ...) and the battle of its
// floor (a quest of Quests.json); the parties shown are the account's own decks and cards, a fixed-party dungeon's its parties
// (their units the account's, by ueId) and a summon battle's its own deck (the leader one of the account's units, the
// trading cards the dungeon's rental cards).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// InfiniteTopModel: the dungeon of the location (lid) with its decks
	[Api("ajax/infinite/top")]
	JsonNode InfiniteTop(Call call)
	{
		JsonObject dungeon = DungeonOf(call.Account, (int?)call.Body["lid"] ?? 0);
		if (dungeon == null) return Error(1);
		JsonObject top = Copy(dungeon["top"]).AsObject();
		JsonObject state = call.Account["state"].AsObject();
		top["decks"] = DungeonDecks(call.Account, dungeon);
		top["cards"] = Copy(state["cards"]) ?? new JsonArray();
		return new JsonObject { ["error"] = 0, ["result"] = top };
	}

	// InfiniteRefreshDeck: the decks of the dungeon of the quest (qid, else the account's) and the account's cards again (after a
	// deck was changed)
	[Api("ajax/dungeon/refreshdeck")]
	JsonNode DungeonRefreshDeck(Call call)
	{
		JsonObject state = call.Account?["state"] as JsonObject;
		if (state == null) return Error(1);
		JsonObject dungeon = DungeonOfQuest(call.Account, (int?)call.Body["qid"] ?? 0);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["decks"] = dungeon != null ? DungeonDecks(call.Account, dungeon) : Copy(state["decks"]) ?? new JsonArray(), ["cards"] = Copy(state["cards"]) ?? new JsonArray() } };
	}

	// the decks the dungeon's screen shows: a fixed-party dungeon's parties, the summon battle's own deck, else the account's
	static JsonArray DungeonDecks(JsonObject account, JsonObject dungeon)
	{
		if (dungeon["parties"] is JsonArray parties)
			return new JsonArray(parties.Select(p => PartyDeck(account, p.AsObject())).ToArray());
		return (Copy(dungeon["top"]["decks"] ?? account["state"]["decks"]) ?? new JsonArray()).AsArray();
	}

	// a fixed party's deck: its units (hand) and the account's other units not in it (odrNo -1: the ones its edit can add)
	static JsonNode PartyDeck(JsonObject account, JsonObject party)
	{
		JsonArray units = Copy(party["deck"][0]["units"]).AsArray();
		foreach (JsonNode unit in account["state"]["decks"].AsArray().SelectMany(d => d["units"].AsArray()))
			if (!units.Any(u => (string)u["ucId"] == (string)unit["ucId"]))
			{
				JsonObject stock = Copy(unit).AsObject();
				stock["odrNo"] = -1;
				units.Add(stock);
			}
		return new JsonObject { ["units"] = units };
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
		return PartyList(call.Account, dungeon);
	}

	JsonNode PartyList(JsonObject account, JsonObject dungeon)
	{
		JsonArray parties = Copy(dungeon["parties"])?.AsArray() ?? new JsonArray();
		foreach (JsonObject party in parties.Select(p => p.AsObject()))
			party["deck"] = new JsonArray(PartyDeck(account, party));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["dungeonInfo"] = parties, ["cards"] = Copy(account["state"]["cards"]) ?? new JsonArray(),
			["rentalCardList"] = new JsonArray(), ["rentalWeaponList"] = new JsonArray(), ["helpButtonText"] = "Fixed parties" } };
	}

	// DungeonFixPartyUpdateModel (lid, hard, dn: the party's eventDeckId, ueid0..3: the account's units by ueId, "-1" none; the
	// rental flags: the dungeon has no rental units): the party's units are those, in their order; the answer is the parties
	// again (DungeonDeckListModel). ERR_INVALID_PARAMETER 31001: no such party, a unit the account has not or named twice, none
	[Api("ajax/dungeon/update-event-deck")]
	JsonNode DungeonUpdateEventDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject dungeon = DungeonOf(call.Account, (int?)call.Body["lid"] ?? 0);
		JsonObject party = (dungeon?["parties"] as JsonArray)?.Select(p => p.AsObject()).FirstOrDefault(p => (int)p["eventDeckId"] == ((int?)call.Body["dn"] ?? -1));
		if (party == null) return Error(31001);
		JsonArray units = ExploreUnits(call);
		int named = Enumerable.Range(0, 4).Count(i => (string)call.Body["ueid" + i] is string ueId && ueId != "-1");
		if (units.Count == 0 || units.Count != named || units.Select(u => (string)u["ucId"]).Distinct().Count() != units.Count) return Error(31001);
		party["deck"] = new JsonArray(new JsonObject { ["units"] = units });
		return PartyList(call.Account, dungeon);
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

	// DungeonUpdateTradingDeck (qid, hard, ueid0..3 of the deck's units, "-1" kept): the summon battle's deck, its leader (ueid0:
	// one of the account's units, UI_LeaderUnitSelectList) or its three trading cards (ueid1..3: the rental units,
	// UI_RentalUnitSelectList) put in those places, the ones there before back to the stock (odrNo -1); the answer is the deck
	// and the account's cards. ERR_INVALID_PARAMETER 31001: no such dungeon or unit, a unit of the other kind or named twice
	[Api("ajax/dungeon/update-trading-deck")]
	JsonNode DungeonUpdateTradingDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject top = DungeonOfQuest(call.Account, (int?)call.Body["qid"] ?? 0)?["top"].AsObject();
		JsonArray units = top?["decks"]?[0]?["units"] as JsonArray;
		if (units == null) return Error(31001);
		Dictionary<int, JsonObject> named = new Dictionary<int, JsonObject>();
		for (int i = 0; i < 4; i++)
		{
			string ueId = (string)call.Body["ueid" + i];
			if (ueId == null || ueId == "-1") continue;
			JsonObject unit = units.Select(u => u.AsObject()).FirstOrDefault(u => (string)u["ueId"] == ueId);
			if (unit == null || (((int?)unit["isRental"] ?? 0) != 0) != (i > 0) || named.ContainsValue(unit)) return Error(31001);
			named[i] = unit;
		}
		foreach (JsonObject unit in units.Select(u => u.AsObject()))
			if (named.ContainsKey((int)unit["odrNo"])) unit["odrNo"] = -1;
		foreach (KeyValuePair<int, JsonObject> place in named) place.Value["odrNo"] = place.Key;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["decks"] = Copy(top["decks"]), ["cards"] = Copy(call.Account["state"]["cards"]) ?? new JsonArray() } };
	}

	// InfiniteTalkReadModel (scriptCd): a talk of the dungeon's top (talkScriptInfo, the one the screen plays on opening) read:
	// it goes to the talks read (passedTalkScriptInfo, the diary: its button's list plays them again);
	// the answer is the talks left to play, no reward (ERR_INVALID_PARAMETER 31001: no dungeon has that talk to read)
	[Api("ajax/dungeon/talkread")]
	JsonNode DungeonTalkRead(Call call)
	{
		if (call.Account == null) return Error(1004);
		string scriptCd = (string)call.Body["scriptCd"];
		foreach (JsonObject dungeon in (call.Account["state"]["dungeons"] as JsonArray ?? new JsonArray()).Select(d => d.AsObject()))
		{
			JsonObject top = dungeon["top"].AsObject();
			JsonArray talks = top["talkScriptInfo"]?["talkScripts"] as JsonArray;
			JsonNode talk = talks?.FirstOrDefault(t => (string)t["scriptCd"] == scriptCd);
			if (talk == null) continue;
			talks.Remove(talk);
			(top["passedTalkScriptInfo"]?["talkScripts"] as JsonArray)?.Add(new JsonObject { ["scriptName"] = Copy(talk["scriptName"]), ["title"] = Copy(talk["title"]) });
			return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["talkScriptInfo"] = Copy(top["talkScriptInfo"]) } };
		}
		return Error(31001);
	}

	// InfiniteTalkReadLogModel (scriptCd, skipFlg): a log the server keeps; the model reads no answer (SkipResponse)
	[Api("ajax/dungeon/logtalkread")]
	JsonNode DungeonTalkReadLog(Call call) { return new JsonObject { ["error"] = 0 }; }

	static JsonObject DungeonOfQuest(JsonObject account, int questId)
	{
		return (account?["state"]?["dungeons"] as JsonArray)?.Select(d => d.AsObject()).FirstOrDefault(d => (int?)d["top"]["qid"] == questId);
	}
}
