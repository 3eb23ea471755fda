// A stand-in for the game's server (not the server itself): a citizen's awakening in the Town (ajax/city/evolveidlist,
// evolvecost, evolution) and the card's detail the awakening screen shows (ajax/deck/usercarddetail).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// What an awakening (the friend evolution, evolveStep 0 -> 1) costs: TownModel.EvoluCosts of the account's items
	static readonly JsonArray s_AwakeCosts = (JsonArray)JsonNode.Parse(@"[ { ""iId"": 1, ""name"": ""Potion"", ""num"": 3 } ]");

	// a card ready to awaken: its love full and not awakened yet (CardModel.GetNextEvolveStep)
	static bool CanAwake(JsonNode card) { return (int?)card["evolveStep"] == null || (int)card["evolveStep"] < 1 ? (int?)card["love"] >= (int?)card["loveMax"] && card["loveMax"] != null : false; }

	static JsonObject StockCard(JsonObject account, string ucId)
	{
		return account["state"]["cards"]?.AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (string)c["ucId"] == ucId);
	}

	// TownCharacterEvolveList (city/evolveidlist): the cards that can awaken
	[Api("ajax/city/evolveidlist")]
	JsonNode CityEvolveIdList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray list = new JsonArray();
		foreach (JsonNode card in call.Account["state"]["cards"]?.AsArray() ?? new JsonArray())
			if (CanAwake(card)) list.Add(new JsonObject { ["ucId"] = Copy(card["ucId"]) });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["evolveCardArr"] = list } };
	}

	// TownCharacterEvolveCost (city/evolvecost): the card's next step and its cost
	[Api("ajax/city/evolvecost")]
	JsonNode CityEvolveCost(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject card = StockCard(call.Account, (string)call.Body["ucId"]);
		if (card == null) return Error(12016);	// ERR_CITY_EVOLUTION
		JsonArray steps = new JsonArray(new JsonObject { ["can"] = CanAwake(card), ["costs"] = Copy(s_AwakeCosts) });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["evolveCost"] = new JsonObject { ["ucId"] = Copy(card["ucId"]), ["evolveDataList"] = steps } } };
	}

	// TownCitizenAwakeModel (city/evolution): the card awakens (evolveStep 1) for its cost in items (ERR_CITY_EVOLUTION 12016
	// when it cannot or the items are short); the card, its walker and the items after it
	[Api("ajax/city/evolution")]
	JsonNode CityEvolution(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject card = StockCard(call.Account, (string)call.Body["ucId"]);
		JsonArray items = call.Account["state"]["items"]?.AsArray() ?? new JsonArray();
		if (card == null || !CanAwake(card)) return Error(12016);
		foreach (JsonNode cost in s_AwakeCosts)
		{
			JsonNode item = items.FirstOrDefault(i => (int)i["iId"] == (int)cost["iId"]);
			if (item == null || (int)item["num"] < (int)cost["num"]) return Error(12016);
		}
		foreach (JsonNode cost in s_AwakeCosts)
		{
			JsonObject item = items.First(i => (int)i["iId"] == (int)cost["iId"]).AsObject();
			item["num"] = (int)item["num"] - (int)cost["num"];
		}
		card["evolveStep"] = 1;
		card["awakeFlag"] = 1;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["card"] = Copy(card),
			["walkCard"] = new JsonObject { ["ucId"] = Copy(card["ucId"]), ["card"] = Copy(card) }, ["items"] = Copy(items) } };
	}

	// DeckUserCardDetailModel (deck/usercarddetail): the card's detail as the account holds it, or another player's (a helper
	// or friend row's unit), or a quest's helper (npc 1)
	[Api("ajax/deck/usercarddetail")]
	JsonNode DeckUserCardDetail(Call call)
	{
		if (call.Account == null) return Error(1004);
		string ucId = (string)call.Body["ucId"];
		JsonObject card = StockCard(call.Account, ucId) ?? Accounts.Select(a => StockCard(a, ucId)).FirstOrDefault(c => c != null)
			?? m_Data["areas"]?.AsArray().SelectMany(a => a["quests"].AsArray()).SelectMany(q => q["npc"]?.AsArray() ?? new JsonArray())
				.Select(n => n["card"] as JsonObject).FirstOrDefault(c => c != null && (string)c["ucId"] == ucId);
		if (card == null) return Error(31001);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["cardDetail"] = new JsonObject { ["cId"] = Copy(card["cId"]),
			["text"] = Copy(card["name"]) } } };
	}
}
