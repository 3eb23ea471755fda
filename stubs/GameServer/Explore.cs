// A stand-in for the game's server (not the server itself): the exploration (ajax/explore/...): a party of the account's cards
// sent on one of the offers for its time, shortened with crystals, called back, or completed for its reward; the offers of a
// kind drawn again for gold (resetseed).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// The offers (ExploreListModel.Param.ListData with its ExploreModel.Param) and what each brings back; a kind's offers come in
	// sets ("set"), the account's draw of the kind (state.exploreSeeds, its eventId's count of resets) shows one of them
	static readonly JsonArray s_Explores = (JsonArray)JsonNode.Parse(@"[
		{ ""eventId"": 1, ""order"": 1, ""sets"": 2, ""explores"": [
			{ ""id"": 101, ""set"": 0, ""name"": ""薬草探し"", ""duration"": ""00:00:20"", ""description"": ""森で薬草を集める"", ""requester"": ""村の薬師"", ""difficulty"": 1,
			  ""reward"": { ""getMoney"": 500, ""getSoul"": 20, ""item"": 1, ""num"": 1 } },
			{ ""id"": 102, ""set"": 0, ""name"": ""古城の調査"", ""duration"": ""01:00:00"", ""description"": ""古城の奥を調べる"", ""requester"": ""ギルド"", ""difficulty"": 3,
			  ""reward"": { ""getMoney"": 3000, ""getSoul"": 100, ""item"": 2, ""num"": 1 } },
			{ ""id"": 103, ""set"": 1, ""name"": ""鉱石集め"", ""duration"": ""00:00:30"", ""description"": ""洞窟で鉱石を集める"", ""requester"": ""鍛冶屋"", ""difficulty"": 2,
			  ""reward"": { ""getMoney"": 800, ""getSoul"": 30, ""item"": 2, ""num"": 1 } } ] }
	]");
	const int ExploreResetCost = 5000;	// the gold a kind's offers drawn again cost (ExploreListModel.Param.resetCost)
	const int ExploreDecks = 3;			// the parties the account can send at once
	const int ExploreDeckFirst = 100;	// the first party's number (CommonSaveData.exploreDeckNo starts there)
	const int ExploreSecondsPerCrystal = 60;	// a shortening's price: a crystal a minute begun (crystalPerSeconds: ExploreSkipMenu divides the time left by it)

	static JsonNode ExploreOffer(int id) { return s_Explores.SelectMany(e => e["explores"].AsArray()).FirstOrDefault(x => (int)x["id"] == id); }

	// the account's parties (state.userExplores: deckNo, exploreId, status 1 exploring / 2 done / 0 idle, its units and the time
	// it left), each with its time left now
	JsonArray UserExplores(JsonObject account)
	{
		JsonObject state = account["state"].AsObject();
		if (state["userExplores"] == null)
		{
			JsonArray none = new JsonArray();
			for (int i = 0; i < ExploreDecks; i++) none.Add(new JsonObject { ["deckNo"] = ExploreDeckFirst + i, ["status"] = 0, ["deck"] = new JsonObject { ["units"] = new JsonArray() } });
			state["userExplores"] = none;
		}
		JsonArray explores = state["userExplores"].AsArray();
		foreach (JsonObject e in explores.Select(x => x.AsObject()))
		{
			if ((int)e["status"] != 1) continue;
			TimeSpan rest = (DateTime)e["endDate"] - DateTime.Now;
			if (rest <= TimeSpan.Zero) { e["status"] = 2; rest = TimeSpan.Zero; }
			e["restTime"] = rest.ToString(@"hh\:mm\:ss");
			e["spendTime"] = (TimeSpan.Parse((string)ExploreOffer((int)e["exploreId"])["duration"]) - rest).ToString(@"hh\:mm\:ss");
		}
		return explores;
	}

	JsonObject ExploreOf(Call call)
	{
		int dn = (int?)call.Body["dn"] ?? -1;
		return UserExplores(call.Account).Select(x => x.AsObject()).FirstOrDefault(e => (int)e["deckNo"] == dn);
	}

	JsonObject ExploreAnswer(JsonObject account, JsonObject result)
	{
		result["userExplores"] = Copy(UserExplores(account));
		result["cards"] = Copy(account["state"]["cards"]);
		result["userStatus"] = Copy(account["state"]["userStatus"]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// ExploreListModel (explore/list2): the offers (of each kind the set the account drew, and those a party is out on) and the
	// account's parties; the offers can be drawn again for gold
	[Api("ajax/explore/list2")]
	JsonNode ExploreList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray parties = UserExplores(call.Account);
		JsonArray lists = new JsonArray();
		foreach (JsonNode l in s_Explores)
		{
			int set = ((int?)call.Account["state"]["exploreSeeds"]?[((int)l["eventId"]).ToString()] ?? 0) % (int)l["sets"];
			JsonArray explores = new JsonArray();
			foreach (JsonNode x in l["explores"].AsArray())
			{
				if ((int)x["set"] != set && !parties.Any(p => (int)p["status"] != 0 && (int?)p["exploreId"] == (int)x["id"])) continue;
				JsonObject offer = Copy(x).AsObject();
				offer.Remove("reward");
				offer.Remove("set");
				explores.Add(offer);
			}
			lists.Add(new JsonObject { ["eventId"] = Copy(l["eventId"]), ["order"] = Copy(l["order"]), ["explores"] = explores });
		}
		return ExploreAnswer(call.Account, new JsonObject { ["listDatas"] = lists, ["crystalPerSeconds"] = ExploreSecondsPerCrystal, ["weightLv"] = 1, ["weightRarity"] = 1,
			["hasListReset"] = true, ["resetCost"] = ExploreResetCost });
	}

	// ExploreListModel.RequestResetOffer (explore/resetseed: eventId): the kind's offers drawn again (its next set) for the reset's
	// gold; the answer is the list again (ERR_INVALID_PARAMETER 31001: no such kind, or too little gold)
	[Api("ajax/explore/resetseed")]
	JsonNode ExploreResetSeed(Call call)
	{
		if (call.Account == null) return Error(1004);
		int eventId = (int?)call.Body["eventId"] ?? 0;
		JsonObject state = call.Account["state"].AsObject();
		JsonObject status = state["userStatus"].AsObject();
		if (!s_Explores.Any(l => (int)l["eventId"] == eventId) || ((int?)status["money"] ?? 0) < ExploreResetCost) return Error(31001);
		status["money"] = (int)status["money"] - ExploreResetCost;
		if (state["exploreSeeds"] == null) state["exploreSeeds"] = new JsonObject();
		state["exploreSeeds"][eventId.ToString()] = ((int?)state["exploreSeeds"][eventId.ToString()] ?? 0) + 1;
		return ExploreList(call);
	}

	// ExploreStartModel (explore/start): an idle party (dn) of the account's units (ueid0..3, "-1" none) sets out for the offer
	// (exId) for its duration (ERR_INVALID_PARAMETER 31001 for a busy party, no card or no such offer)
	[Api("ajax/explore/start")]
	JsonNode ExploreStart(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject party = ExploreOf(call);
		JsonNode offer = ExploreOffer((int?)call.Body["exId"] ?? 0);
		JsonArray units = ExploreUnits(call);
		if (party == null || offer == null || (int)party["status"] != 0 || units.Count == 0) return Error(31001);
		party["status"] = 1;
		party["exploreId"] = (int)offer["id"];
		party["deck"] = new JsonObject { ["units"] = units };
		party["endDate"] = DateTime.Now + TimeSpan.Parse((string)offer["duration"]);
		return ExploreAnswer(call.Account, new JsonObject { ["decks"] = Copy(call.Account["state"]["decks"]) });
	}

	// the party's units the request names (ueid0..3: a unit of the account's decks, "-1" none), in its order
	static JsonArray ExploreUnits(Call call)
	{
		JsonArray units = new JsonArray();
		for (int i = 0; i < 4; i++)
		{
			string ueId = (string)call.Body["ueid" + i];
			JsonNode unit = call.Account["state"]["decks"].AsArray().SelectMany(d => d["units"].AsArray()).FirstOrDefault(u => (string)u["ueId"] == ueId);
			if (unit == null) continue;
			JsonObject member = Copy(unit).AsObject();
			member["odrNo"] = i;
			units.Add(member);
		}
		return units;
	}

	// UpdateExploreDeck (explore/updatedeck): an idle party's (dn) units chosen (ERR_INVALID_PARAMETER 31001 for a busy party)
	[Api("ajax/explore/updatedeck")]
	JsonNode ExploreUpdateDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject party = ExploreOf(call);
		if (party == null || (int)party["status"] != 0) return Error(31001);
		party["deck"] = new JsonObject { ["units"] = ExploreUnits(call) };
		return ExploreAnswer(call.Account, new JsonObject());
	}

	// ExploreShortenModel (explore/shorten): the party's time left bought with crystals (ERR_CRYSTAL_NOT_ENOUGH 1008 when short)
	[Api("ajax/explore/shorten")]
	JsonNode ExploreShorten(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject party = ExploreOf(call);
		if (party == null || (int)party["status"] != 1) return Error(31001);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		int price = (int)Math.Ceiling(((DateTime)party["endDate"] - DateTime.Now).TotalSeconds / ExploreSecondsPerCrystal);
		if ((int?)status["crystal"] < price) return Error(1008);
		status["crystal"] = (int)status["crystal"] - price;
		party["endDate"] = DateTime.Now;
		return ExploreAnswer(call.Account, new JsonObject());
	}

	// ExploreRetireModel (explore/cancel): the party called back with nothing
	[Api("ajax/explore/cancel")]
	JsonNode ExploreCancel(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject party = ExploreOf(call);
		if (party == null || (int)party["status"] == 0) return Error(31001);
		party["status"] = 0;
		party["deck"] = new JsonObject { ["units"] = new JsonArray() };
		return ExploreAnswer(call.Account, new JsonObject());
	}

	// ExploreCompleteModel (explore/complete): a party back (status 2) brings the offer's reward into the account: money, soul,
	// an item (cancel 1: as explore/cancel)
	[Api("ajax/explore/complete")]
	JsonNode ExploreComplete(Call call)
	{
		if ((int?)call.Body["cancel"] == 1) return ExploreCancel(call);
		if (call.Account == null) return Error(1004);
		JsonObject party = ExploreOf(call);
		if (party == null || (int)party["status"] != 2) return Error(31001);
		JsonNode reward = ExploreOffer((int)party["exploreId"])["reward"];
		JsonObject state = call.Account["state"].AsObject();
		JsonObject status = state["userStatus"].AsObject();
		status["money"] = ((int?)status["money"] ?? 0) + (int)reward["getMoney"];
		status["soul"] = ((int?)status["soul"] ?? 0) + (int)reward["getSoul"];
		JsonArray items = state["items"].AsArray();
		JsonObject item = items.Select(i => i.AsObject()).FirstOrDefault(i => (int)i["iId"] == (int)reward["item"]);
		if (item == null) items.Add(item = new JsonObject { ["iId"] = (int)reward["item"], ["num"] = 0 });
		item["num"] = (int)item["num"] + (int)reward["num"];
		party["status"] = 0;
		party["deck"] = new JsonObject { ["units"] = new JsonArray() };
		JsonObject result = new JsonObject { ["retReward"] = new JsonObject { ["rank"] = 1, ["getMoney"] = Copy(reward["getMoney"]), ["getSoul"] = Copy(reward["getSoul"]),
			["getItems"] = new JsonArray((int)reward["item"]) }, ["items"] = Copy(items), ["weapons"] = Copy(state["weapons"]) };
		return ExploreAnswer(call.Account, result);
	}
}
