// A stand-in for the game's server (not the server itself): the Quest footer's MEMORY (UI_JetTravel, the trips back to past
// events) and WORLD (UI_RuneDriver, the world map of areas). The account keeps its trips under "jetTravel" (the list's events,
// groupData, and each trip's detail by its id, JetTravelLocationModel.JetTravelDetailInfo; none: an empty list) and its worlds under "worlds".
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// JetTravelTopModel: the events and their trips
	[Api("ajax/jet-travel/list")]
	JsonNode JetTravelList(Call call)
	{
		JsonObject travel = call.Account?["state"]?["jetTravel"] as JsonObject;
		if (travel == null) return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["groupData"] = new JsonArray() } };	// no trips: the empty list
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["helpLink"] = Copy(travel["helpLink"]), ["groupData"] = Copy(travel["groupData"]) } };
	}

	// JetTravelLocationModel: a trip's detail (eid)
	[Api("ajax/jet-travel/show-event")]
	JsonNode JetTravelShowEvent(Call call)
	{
		JsonNode trip = JetTravelTrip(call);
		if (trip == null) return Error(1);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["eventData"] = Copy(trip) } };
	}

	// JetTravelPurchaseModel: the trip bought with the account's money (gold, its price), open from then on
	[Api("ajax/jet-travel/buy")]
	JsonNode JetTravelBuy(Call call)
	{
		JsonNode trip = JetTravelTrip(call);
		JsonObject status = call.Account?["state"]?["userStatus"] as JsonObject;
		if (trip == null || status == null) return Error(1);
		int price = (bool?)call.Body["isZeroPrice"] == true ? 0 : int.Parse((string)trip["price"]["val"]);
		int gold = (int?)status["money"] ?? 0;
		if ((int)trip["buyStatus"] != 1 || gold < price) return Error(1);	// JetTravelBuyStatus.EnableBuy; the game checks the gold first
		status["money"] = gold - price;
		trip["buyStatus"] = 2;	// AllreadyBuy
		trip["limitTimeInfo"] = System.DateTime.Now.AddDays(7).ToString("yyyy/MM/dd HH:mm");	// open for a week
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["userData"] = new JsonObject { ["gold"] = gold - price }, ["eventData"] = Copy(trip) } };
	}

	JsonNode JetTravelTrip(Call call)
	{
		return (call.Account?["state"]?["jetTravel"]?["trips"] as JsonArray)?.FirstOrDefault(t => (int)t["id"] == ((int?)call.Body["eid"] ?? 0));
	}

	// WorldListModel: the account's worlds ("worlds": id, worldId, areas)
	[Api("ajax/world/list")]
	JsonNode WorldList(Call call)
	{
		JsonArray worlds = call.Account?["state"]?["worlds"] as JsonArray;
		if (worlds == null || worlds.Count == 0) return Error(1);
		JsonArray list = new JsonArray();
		foreach (JsonNode w in worlds) list.Add(new JsonObject { ["id"] = Copy(w["id"]), ["worldId"] = Copy(w["worldId"]) });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["worlds"] = list } };
	}

	// RuneDriverModel: the areas of a world (wid) and the worlds either side of it (-1: none)
	[Api("ajax/area/list")]
	JsonNode AreaList(Call call)
	{
		JsonArray worlds = call.Account?["state"]?["worlds"] as JsonArray;
		int index = worlds?.Select(w => (int)w["worldId"]).ToList().IndexOf((int?)call.Body["wid"] ?? 0) ?? -1;
		if (index < 0) return Error(1);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["areas"] = Copy(worlds[index]["areas"]),
			["prevWorldId"] = index > 0 ? (int)worlds[index - 1]["id"] : -1, ["nextWorldId"] = index + 1 < worlds.Count ? (int)worlds[index + 1]["id"] : -1 } };
	}

	// an area's last quest (its areaEndFlag) cleared (quest/complete): the area cleared in the account's worlds
	// (AreaModel.Param.Status.Cleared, 3: hasAreaCleard, the World's mark), as area/list answers it from then on
	void AreaCleared(JsonObject account, int qid)
	{
		if ((int?)QuestData(account, qid, out JsonObject area)?["areaEndFlag"] != 1 || area == null) return;
		foreach (JsonNode a in (account["state"]["worlds"] as JsonArray ?? new JsonArray()).SelectMany(w => w["areas"].AsArray()))
			if ((int)a["areaId"] == (int)area["areaId"] && ((int?)a["areaStatus"] ?? 0) < 3) a["areaStatus"] = 3;
	}
}
