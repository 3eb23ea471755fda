// A stand-in for the game's server (not the server itself): the Town (ajax/city/...) and the masters it reads.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using MessagePack;

public sealed partial class GameServer
{
	// The town master (TownManager.LoadTownMasterImpl: MsgPack ObjectPacker into TownMasterModel.Param) and each building's
	// master (Data/Building/<bId>.bytes: BuildingModel.Param) are MessagePack maps of the model's fields: written here as
	// JSON (Assets/Data/TownMaster_v2.json, its cityBuildingMasterArr the buildings) and sent in MessagePack.
	JsonObject TownMaster
	{
		get { return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Data", "TownMaster_v2.json"))).AsObject(); }
	}

	static byte[] Packed(JsonNode json) { return MessagePackSerializer.ConvertFromJson(json.ToJsonString()); }

	[Asset("Data/TownMaster_v2.bytes")]
	byte[] TownMasterAsset(Call call) { return Packed(TownMaster); }

	[Asset("Data/Building/")]
	byte[] BuildingMaster(Call call)
	{
		int bId = int.Parse(Path.GetFileNameWithoutExtension(call.Path));
		JsonNode building = TownMaster["cityBuildingMasterArr"].AsArray().FirstOrDefault(b => (int)b["bId"] == bId);
		return building == null ? null : Packed(building);
	}

	// The town's art (models, skies, ships, fields) is missing: a blank placeholder. Its extend data (town_exd_*.json: BGM,
	// theme colours, environment effects) an empty object: the code's defaults (white, no effect).
	[Asset("Town/")]
	[Asset("Building/")]
	[Asset("OutGame/")]
	[Asset("TexturesDL/")]
	byte[] TownArt(Call call) { return call.Path.EndsWith(".json") ? Encoding.UTF8.GetBytes("{}") : new byte[0]; }

	// TownModel (city/info): the account's town as it stands, on the floor (basement), room and theme the request asks
	// (TownModel.ChangeTheme: -1 keeps the one it had); a production building's spendTime the time since it was collected
	[Api("ajax/city/info")]
	JsonNode CityInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject town = call.Account["state"]["town"].AsObject();
		foreach (string key in new[] { "basement", "roomNo", "shipThemeOrder" })
			if ((int?)call.Body[key] >= 0) town[key] = (int)call.Body[key];
		foreach (JsonObject built in town["userCityBuildingArr"].AsArray().Select(b => b.AsObject())) Produced(built);	// the production buildings' time
		return new JsonObject { ["error"] = 0, ["result"] = Copy(call.Account["state"]["town"]) };
	}

	// TownShopModel (city/shoplist): the buildings the master sells (shop != 0)
	[Api("ajax/city/shoplist")]
	JsonNode CityShopList(Call call)
	{
		JsonArray bIds = new JsonArray();
		foreach (JsonNode b in TownMaster["cityBuildingMasterArr"].AsArray())
			if ((int?)b["shop"] > 0) bIds.Add((int)b["bId"]);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["bIds"] = bIds } };
	}

	static JsonObject BuiltBuilding(JsonObject account, int ubId)
	{
		return account["state"]["town"]["userCityBuildingArr"].AsArray().Select(b => b.AsObject()).FirstOrDefault(b => (int)b["ubId"] == ubId);
	}

	JsonObject LevelMaster(int bId, int level)
	{
		JsonNode building = TownMaster["cityBuildingMasterArr"].AsArray().FirstOrDefault(b => (int)b["bId"] == bId);
		return building?["cityBuildlingLevelMasterArr"].AsArray().Select(l => l.AsObject()).FirstOrDefault(l => (int)l["bLevel"] == level);
	}

	// A level-up takes the next level's money (ERR_CITY_MONEY 12008 when short, ERR_CITY_BUILDING_NOTFOUND 12017 / ERR_CITY_LEVELUP
	// 12005 for no such building or level); the building stands at the new level
	JsonObject LevelUp(Call call, out JsonObject built, out JsonObject next)
	{
		built = next = null;
		if (call.Account == null) return Error(1004);
		built = BuiltBuilding(call.Account, (int)call.Body["ubId"]);
		if (built == null) return Error(12017);
		next = LevelMaster((int)built["bId"], (int)built["bLevel"] + 1);
		if (next == null) return Error(12005);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		int money = (int?)status["money"] ?? 0, cost = (int?)next["money"] ?? 0;
		if (money < cost) return Error(12008);
		status["money"] = money - cost;
		built["bLevel"] = (int)next["bLevel"];
		return null;
	}

	// BuildingLevelUpAndCompleteModel (city/levelupandcomplete, a level with no build time): built at once
	[Api("ajax/city/levelupandcomplete")]
	JsonNode CityLevelUpAndComplete(Call call)
	{
		JsonObject error = LevelUp(call, out JsonObject built, out JsonObject next);
		if (error != null) return error;
		built["buildRestTime"] = "00:00:00";
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["userStatus"] = Copy(call.Account["state"]["userStatus"]), ["regionId"] = Copy(call.Account["state"]["town"]["regionId"]),
			["items"] = Copy(call.Account["state"]["items"]) ?? new JsonArray() } };
	}

	// BuiltBuildingModel (city/levelup): the building under construction at its new level for the level's time (status 0 + 10 * basement)
	[Api("ajax/city/levelup")]
	JsonNode CityLevelUp(Call call)
	{
		JsonObject error = LevelUp(call, out JsonObject built, out JsonObject next);
		if (error != null) return error;
		built["status"] = (int)built["status"] / 10 * 10;
		built["buildRestTime"] = TimeSpan.FromSeconds((int?)next["time"] ?? 0).ToString();
		built["useCarpenterNum"] = (int?)call.Body["useCarpenterNum"] ?? 1;
		built["updatedTime"] = DateTime.Now;
		JsonObject result = Copy(built).AsObject();
		result["userStatus"] = Copy(call.Account["state"]["userStatus"]);
		result["items"] = Copy(call.Account["state"]["items"]) ?? new JsonArray();
		result["regionId"] = Copy(call.Account["state"]["town"]["regionId"]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// BuildingCompleteModel (city/completeall): the buildings asked whose construction time has passed stand built
	// (ERR_CITY_COMPLETE 12004 when one has not); the floor's and the basement's region
	[Api("ajax/city/completeall")]
	JsonNode CityCompleteAll(Call call)
	{
		if (call.Account == null) return Error(1004);
		foreach (JsonNode ubId in call.Body["ubId"]?.AsArray() ?? new JsonArray())
		{
			JsonObject built = BuiltBuilding(call.Account, (int)ubId);
			if (built == null) return Error(12017);
			DateTime start = (DateTime?)built["updatedTime"] ?? DateTime.MinValue;
			if ((int)built["status"] % 10 == 0 && start + TimeSpan.Parse((string)built["buildRestTime"] ?? "0") > DateTime.Now) return Error(12004);
		}
		foreach (JsonNode ubId in call.Body["ubId"]?.AsArray() ?? new JsonArray())
		{
			JsonObject built = BuiltBuilding(call.Account, (int)ubId);
			built["status"] = (int)built["status"] / 10 * 10 + 1;
			built["buildRestTime"] = "00:00:00";
		}
		JsonNode regionId = call.Account["state"]["town"]["regionId"];
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["userStatus"] = Copy(call.Account["state"]["userStatus"]), ["regionIds"] = new JsonArray(Copy(regionId), Copy(regionId)) } };
	}

	// BuildingCompleteModel (city/complete): one building stands built once its construction time has passed (ERR_CITY_COMPLETE
	// 12004 before), or at once for the crystals of the time left (bUseCrystal: the master's skipCrystalPerSecond,
	// ERR_CRYSTAL_NOT_ENOUGH 1008 when short)
	[Api("ajax/city/complete")]
	JsonNode CityComplete(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject built = BuiltBuilding(call.Account, (int)call.Body["ubId"]);
		if (built == null) return Error(12017);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		TimeSpan rest = (int)built["status"] % 10 != 0 ? TimeSpan.Zero
			: ((DateTime?)built["updatedTime"] ?? DateTime.MinValue) + TimeSpan.Parse((string)built["buildRestTime"] ?? "0") - DateTime.Now;
		if (rest > TimeSpan.Zero && (int?)call.Body["bUseCrystal"] != 1) return Error(12004);
		int price = rest > TimeSpan.Zero ? (int)Math.Ceiling(rest.TotalSeconds) * (int)TownMaster["skipCrystalPerSecond"] : 0;
		if (((int?)status["crystal"] ?? 0) < price) return Error(1008);
		status["crystal"] = ((int?)status["crystal"] ?? 0) - price;
		built["status"] = (int)built["status"] / 10 * 10 + 1;
		built["buildRestTime"] = "00:00:00";
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["userStatus"] = Copy(status), ["regionId"] = Copy(call.Account["state"]["town"]["regionId"]) } };
	}

	// BuildingComposeModel (city/union): the buildings the union master asks (materialIds, each at its last level; what they lack
	// from the keep list for the ids in useKeepBuildingIds), its money and items make the new building (buildingId) where the
	// base (baseId) stood; the materials count in the town's materialList. ERR_CITY_UNION_BUILDING_NOT_FOUND 12025 (no such
	// union or building), _BUILDING_NOT_ENOUGH 12026, _GOLD_NOT_ENOUGH 12027, _ITEM_NOT_ENOUGH 12028
	[Api("ajax/city/union")]
	JsonNode CityUnion(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject(), town = state["town"].AsObject(), status = state["userStatus"].AsObject();
		JsonNode union = TownMaster["cityBuildingUnionMasterArr"].AsArray().FirstOrDefault(u => (int)u["bId"] == (int)call.Body["buildingId"]);
		JsonObject[] materials = (call.Body["materialIds"]?.AsArray() ?? new JsonArray()).Select(ubId => BuiltBuilding(call.Account, (int)ubId)).ToArray();
		JsonObject baseBuilding = BuiltBuilding(call.Account, (int?)call.Body["baseId"] ?? -1);
		if (union == null || materials.Contains(null)) return Error(12025);
		JsonArray keeps = town["keepList"]?.AsArray() ?? new JsonArray(), subKeeps = new JsonArray();
		foreach (JsonNode need in union["build"].AsArray())
		{
			int bId = (int)need["id"], last = LastLevel(bId);
			int lack = (int)need["num"] - materials.Count(m => (int)m["bId"] == bId && (int)m["bLevel"] == last);
			JsonObject keep = keeps.Select(k => k.AsObject()).FirstOrDefault(k => (int)k["bId"] == bId && (int)k["bLevel"] == last);
			bool fromKeep = call.Body["useKeepBuildingIds"]?.AsArray().Any(id => (int)id == bId) == true;
			if (lack > 0 && fromKeep && keep != null && (int)keep["num"] >= lack) subKeeps.Add(new JsonObject { ["bId"] = bId, ["num"] = lack });
			else if (lack > 0) return Error(12026);
		}
		if (((int?)status["money"] ?? 0) < (int)union["money"]) return Error(12027);
		JsonArray items = state["items"]?.AsArray() ?? new JsonArray();
		foreach (JsonNode need in union["item"]?.AsArray() ?? new JsonArray())
			if (!(items.FirstOrDefault(i => (int)i["iId"] == (int)need["id"]) is JsonNode item) || (int)item["num"] < (int)need["num"]) return Error(12028);

		status["money"] = (int)status["money"] - (int)union["money"];
		foreach (JsonNode need in union["item"]?.AsArray() ?? new JsonArray())
		{
			JsonObject item = items.First(i => (int)i["iId"] == (int)need["id"]).AsObject();
			item["num"] = (int)item["num"] - (int)need["num"];
		}
		JsonArray built = town["userCityBuildingArr"].AsArray(), used = new JsonArray();
		if (town["materialList"] == null) town["materialList"] = new JsonArray();
		foreach (JsonObject m in materials)
		{
			built.Remove(m);
			Count(town["materialList"].AsArray(), (int)m["bId"], 1);
		}
		foreach (JsonNode sub in subKeeps)
		{
			JsonObject keep = keeps.Select(k => k.AsObject()).First(k => (int)k["bId"] == (int)sub["bId"] && (int)k["bLevel"] == LastLevel((int)sub["bId"]));
			keep["num"] = (int)keep["num"] - (int)sub["num"];
			if ((int)keep["num"] <= 0) keeps.Remove(keep);
			Count(town["materialList"].AsArray(), (int)sub["bId"], (int)sub["num"]);
		}
		JsonObject made = new JsonObject { ["ubId"] = built.Concat(materials).Max(b => (int)b["ubId"]) + 1, ["bId"] = (int)union["bId"], ["bLevel"] = 1,
			["posX"] = (int?)baseBuilding?["posX"] ?? 0, ["posZ"] = (int?)baseBuilding?["posZ"] ?? 0, ["status"] = ((int?)baseBuilding?["status"] ?? 0) / 10 * 10 + 1,
			["buildRestTime"] = "00:00:00" };
		built.Add(made);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userStatus"] = Copy(status), ["afterItems"] = Copy(items),
			["materialIds"] = new JsonArray(materials.Select(m => (JsonNode)(int)m["ubId"]).ToArray()), ["addUserCityBuilding"] = new JsonArray(Copy(made)),
			["subKeepBuildings"] = subKeeps } };
	}

	int LastLevel(int bId)
	{
		return TownMaster["cityBuildingMasterArr"].AsArray().Where(b => (int)b["bId"] == bId).SelectMany(b => b["cityBuildlingLevelMasterArr"].AsArray()).Max(l => (int)l["bLevel"]);
	}

	// a { bId, num } list (TownModel.MaterialInfo) counting num more of bId
	static void Count(JsonArray list, int bId, int num)
	{
		JsonObject entry = list.Select(e => e.AsObject()).FirstOrDefault(e => (int)e["bId"] == bId);
		if (entry == null) list.Add(entry = new JsonObject { ["bId"] = bId, ["num"] = 0 });
		entry["num"] = (int)entry["num"] + num;
	}
}
