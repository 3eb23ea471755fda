// A stand-in for the game's server (not the server itself): an Area's object raised with items (ajax/object-level/...): a
// map location whose locationDialogParam opens its menu (UI_EventLocationMenu) and the enhance dialog of its status
// (UI_UseItemEnhanceDialog). The area's "objectLevels" hold each object's levels (value, the items a level-up from it takes);
// the account keeps the levels it reached under "objectLevels" (areaId, statusType, lv).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	static JsonObject ObjectOf(int areaId, int statusType, JsonObject data)
	{
		JsonNode area = data["areas"].AsArray().FirstOrDefault(a => (int)a["areaId"] == areaId);
		return area?["objectLevels"]?.AsArray().Select(o => o.AsObject()).FirstOrDefault(o => (int)o["statusType"] == statusType);
	}

	static int ObjectLevel(JsonObject account, int areaId, int statusType)
	{
		JsonNode own = account["state"]["objectLevels"]?.AsArray().FirstOrDefault(o => (int)o["areaId"] == areaId && (int)o["statusType"] == statusType);
		return own == null ? 0 : (int)own["lv"];
	}

	// quest/list: the area's object levels are not the model's; each location's objectLevelInfo reads the account's level
	static void AddObjectLevels(JsonObject account, JsonObject area)
	{
		JsonNode objects = area["objectLevels"];
		area.Remove("objectLevels");
		if (objects == null) return;
		foreach (JsonNode location in area["locations"].AsArray())
			if (location["locationDialogParam"] != null) ObjectLevelInfo(account, (int)area["areaId"], location["locationDialogParam"].AsObject(), objects.AsArray());
	}

	static void ObjectLevelInfo(JsonObject account, int areaId, JsonObject dialog, JsonArray objects)
	{
		JsonArray info = dialog["objectLevelInfo"].AsArray();
		for (int i = 0; i < info.Count && i < objects.Count; i++)
		{
			int lv = ObjectLevel(account, areaId, (int)objects[i]["statusType"]);
			info[i]["currentLv"] = lv;
			info[i]["val"] = Copy(objects[i]["levels"].AsArray().First(l => (int)l["lv"] == lv)["val"]);
		}
	}

	// the location's dialog as quest/list gives it, with the account's levels
	JsonObject LocationDialogOf(JsonObject account, int areaId, int locationId)
	{
		JsonNode area = m_Data["areas"].AsArray().First(a => (int)a["areaId"] == areaId);
		JsonObject dialog = Copy(area["locations"].AsArray().First(l => (int)l["locationId"] == locationId)["locationDialogParam"]).AsObject();
		ObjectLevelInfo(account, areaId, dialog, area["objectLevels"].AsArray());
		return dialog;
	}

	// ObjectLevelModel.DisplayObjectStatus (eventId: the area, statusType: the menu's button, locationId: the object's
	// location): the object's levels and values, the items each level-up takes, the account's level
	[Api("ajax/object-level/displayobjectstatus")]
	JsonNode DisplayObjectStatus(Call call)
	{
		if (call.Account == null) return Error(1004);
		int areaId = (int?)call.Body["eventId"] ?? 0, statusType = (int?)call.Body["statusType"] ?? 0;
		JsonObject obj = ObjectOf(areaId, statusType, m_Data);
		if (obj == null) return Error(1);
		JsonArray levels = obj["levels"].AsArray();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject
		{
			["stageObjectStatusList"] = new JsonArray(levels.Select(l => (JsonNode)new JsonObject { ["lv"] = Copy(l["lv"]), ["val"] = Copy(l["val"]) }).ToArray()),
			["maxValue"] = Copy(obj["maxValue"]),
			["shopTradeSourceList"] = new JsonArray(levels.Select(l => (JsonNode)new JsonObject { ["lv"] = Copy(l["lv"]), ["sourceList"] = Copy(l["sourceList"]) }).ToArray()),
			["userEventStatusLv"] = ObjectLevel(call.Account, areaId, statusType),
			["locationDialogParam"] = LocationDialogOf(call.Account, areaId, (int)obj["locationId"]),
			["supplement"] = new JsonObject { ["title"] = Copy(obj["title"]), ["displayParam"] = Copy(obj["displayParam"]) },
		} };
	}

	// ObjectLevelModel.TradeItem (lv: the level asked for): the items of each level-up from the account's level to lv taken
	// from the pouch, the level kept; the pouch after it, the location's dialog with the new level. Too few items: refused
	[Api("ajax/object-level/tradeitem")]
	JsonNode TradeItem(Call call)
	{
		if (call.Account == null) return Error(1004);
		int areaId = (int?)call.Body["eventId"] ?? 0, statusType = (int?)call.Body["statusType"] ?? 0, target = (int?)call.Body["lv"] ?? 0;
		JsonObject obj = ObjectOf(areaId, statusType, m_Data);
		int lv = ObjectLevel(call.Account, areaId, statusType);
		if (obj == null || target <= lv || target > (int)obj["maxValue"]) return Error(1);
		JsonArray items = call.Account["state"]["items"].AsArray();
		var costs = obj["levels"].AsArray().Where(l => (int)l["lv"] >= lv && (int)l["lv"] < target).SelectMany(l => l["sourceList"].AsArray())
			.GroupBy(s => (int)s["id"]).Select(g => (id: g.Key, num: g.Sum(s => (int)s["num"]))).ToArray();
		if (costs.Any(c => ((int?)items.FirstOrDefault(i => (int)i["iId"] == c.id)?["num"] ?? 0) < c.num)) return Error(1008);
		foreach (var (id, num) in costs)
		{
			JsonNode item = items.First(i => (int)i["iId"] == id);
			item["num"] = (int)item["num"] - num;
			if ((int)item["num"] == 0) items.Remove(item);
		}
		JsonObject state = call.Account["state"].AsObject();
		if (state["objectLevels"] == null) state["objectLevels"] = new JsonArray();
		JsonNode own = state["objectLevels"].AsArray().FirstOrDefault(o => (int)o["areaId"] == areaId && (int)o["statusType"] == statusType);
		if (own == null) state["objectLevels"].AsArray().Add(own = new JsonObject { ["areaId"] = areaId, ["statusType"] = statusType });
		own["lv"] = target;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject
		{
			["tradeFlag"] = true,
			["locationDialogParam"] = LocationDialogOf(call.Account, areaId, (int)obj["locationId"]),
			["items"] = Copy(items),
			["specialLocationActs"] = new JsonArray(),
		} };
	}
}
