// A stand-in for the game's server (not the server itself): the museum's story viewer (ajax/theater/...), the overlay the Town
// opens on its projector.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// The theater: its categories (MuseumStoryViewerTopModel.Item), each category's locations (MuseumStoryViewerEventListModel.Item)
	// with the price of one of its stories (saleMoney), and each location's stories (MuseumStoryViewerTalkListModel.Item; status
	// 0 locked, 1 to buy, 2 open). The account holds the stories it has bought (state.theaterStories: questId).
	static readonly JsonArray s_Theater = (JsonArray)JsonNode.Parse(@"[
		{ ""category"": 2, ""categoryName"": ""キャラクターのお話"", ""iconImg"": ""icn_chara"", ""locations"": [] },
		{ ""category"": 4, ""categoryName"": ""エリアのお話"", ""iconImg"": ""icn_area"", ""locations"": [
			{ ""locationId"": 101, ""name"": ""はじまりの島"", ""description"": ""島の昔話"", ""bannerImg"": ""bnr_101"", ""hard"": 0, ""saleMoney"": 200,
			  ""talks"": [
				{ ""questId"": 1001, ""talkType"": 1, ""talkEventNameTitle"": ""第1話"", ""talkEventName"": ""theater_1001"", ""status"": 1 },
				{ ""questId"": 1002, ""talkType"": 1, ""talkEventNameTitle"": ""第2話"", ""talkEventName"": ""theater_1002"", ""status"": 1 },
				{ ""questId"": 2001, ""talkType"": 1, ""talkEventNameTitle"": ""島の案内"", ""talkEventName"": ""theater_2001"", ""status"": 2 } ] } ] }
	]");

	static JsonObject TheaterLocation(int locationId)
	{
		return s_Theater.SelectMany(c => c["locations"].AsArray()).Select(l => l.AsObject()).FirstOrDefault(l => (int)l["locationId"] == locationId);
	}

	// the location's stories as the account sees them: the bought ones unlocked (2)
	static JsonArray TheaterTalks(JsonObject account, JsonObject location)
	{
		JsonArray bought = account["state"]["theaterStories"]?.AsArray() ?? new JsonArray();
		JsonArray talks = new JsonArray();
		foreach (JsonNode talk in location["talks"].AsArray())
		{
			JsonObject t = Copy(talk).AsObject();
			if (bought.Any(q => (int)q == (int)talk["questId"])) t["status"] = 2;
			talks.Add(t);
		}
		return talks;
	}

	// MuseumStoryViewerTopModel (theater/list)
	[Api("ajax/theater/list")]
	JsonNode TheaterList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray list = new JsonArray();
		foreach (JsonNode c in s_Theater) list.Add(new JsonObject { ["category"] = Copy(c["category"]), ["categoryName"] = Copy(c["categoryName"]), ["iconImg"] = Copy(c["iconImg"]) });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["categoryList"] = list } };
	}

	// MuseumStoryViewerEventListModel (theater/locationlist): the category's locations, one page; a location whose stories are
	// all bought counts as completed (2), else not completed (1)
	[Api("ajax/theater/locationlist")]
	JsonNode TheaterLocationList(Call call)
	{
		if (call.Account == null) return Error(1004);
		int category = (int?)call.Body["category"] ?? 0;
		JsonNode c = s_Theater.FirstOrDefault(x => (int)x["category"] == category);
		if (c == null) return Error(31001);
		JsonArray list = new JsonArray();
		foreach (JsonNode l in c["locations"].AsArray())
		{
			bool all = TheaterTalks(call.Account, l.AsObject()).All(t => (int)t["status"] >= 2);
			list.Add(new JsonObject { ["locationId"] = Copy(l["locationId"]), ["name"] = Copy(l["name"]), ["description"] = Copy(l["description"]),
				["bannerImg"] = Copy(l["bannerImg"]), ["hard"] = Copy(l["hard"]), ["status"] = all ? 2 : 1 });
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["category"] = category, ["page"] = (int?)call.Body["page"] ?? 1,
			["pageNumMax"] = 1, ["locationListData"] = list } };
	}

	JsonObject TheaterQuestList(JsonObject account, int category, JsonObject location)
	{
		return new JsonObject { ["category"] = category, ["locationId"] = Copy(location["locationId"]), ["hard"] = Copy(location["hard"]),
			["name"] = Copy(location["name"]), ["saleMoney"] = Copy(location["saleMoney"]), ["questListDatas"] = TheaterTalks(account, location) };
	}

	// MuseumStoryViewerTalkListModel (theater/questlist): the location's stories
	[Api("ajax/theater/questlist")]
	JsonNode TheaterStories(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject location = TheaterLocation((int?)call.Body["locationId"] ?? 0);
		if (location == null) return Error(31001);
		return new JsonObject { ["error"] = 0, ["result"] = TheaterQuestList(call.Account, (int?)call.Body["category"] ?? 0, location) };
	}

	// MuseumStoryViewerTalkBuyStoryModel (theater/buystory): a story to buy (status 1) takes the location's price (ERR_CITY_MONEY
	// 12008 when short) and is the account's; the stories and the user's status after it
	[Api("ajax/theater/buystory")]
	JsonNode TheaterBuyStory(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject location = TheaterLocation((int?)call.Body["locationId"] ?? 0);
		int questId = (int?)call.Body["questId"] ?? 0;
		JsonNode talk = location == null ? null : TheaterTalks(call.Account, location).FirstOrDefault(t => (int)t["questId"] == questId);
		if (talk == null || (int)talk["status"] != 1) return Error(31001);
		JsonObject state = call.Account["state"].AsObject();
		JsonObject status = state["userStatus"].AsObject();
		int money = (int?)status["money"] ?? 0, price = (int)location["saleMoney"];
		if (money < price) return Error(12008);
		status["money"] = money - price;
		if (state["theaterStories"] == null) state["theaterStories"] = new JsonArray();
		state["theaterStories"].AsArray().Add(questId);
		JsonObject result = TheaterQuestList(call.Account, (int?)call.Body["category"] ?? 0, location);
		result["userStatus"] = Copy(status);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}
}
