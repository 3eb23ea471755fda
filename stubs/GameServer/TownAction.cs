// A stand-in for the game's server (not the server itself): the Town's other actions (ajax/city/...): a building built from
// the shop, moved, rotated, stored in the keep list and placed back, a construction cancelled, a carpenter added for crystals,
// the friends whose towns an outing visits, and the production buildings' money collected.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	JsonNode BuildingMaster(int bId) { return TownMaster["cityBuildingMasterArr"].AsArray().FirstOrDefault(b => (int)b["bId"] == bId); }

	// BuiltBuildingModel.GetStatusInteger: 0 under construction / 1 built, + 10 a floor (the gallery: + 30 + 2 a room)
	static int BuildingStatus(int basement, int roomNo, bool built)
	{
		return (built ? 1 : 0) + (basement == 3 ? 30 + roomNo * 2 : 10 * basement);
	}

	static int NewUbId(JsonObject town)
	{
		return town["userCityBuildingArr"].AsArray().Select(b => (int)b["ubId"]).DefaultIfEmpty(0).Max() + 1;
	}

	// what the answers that change the town also carry (TownMoveModel.Param, TownStorageModel.Param): the status, nothing added
	JsonObject StatusResult(JsonObject account)
	{
		return new JsonObject { ["userStatus"] = Copy(account["state"]["userStatus"]), ["addParameter"] = new JsonObject(), ["cards"] = new JsonArray() };
	}

	// BuiltBuildingModel (city/build): a building of the shop's at level 1 for its money and crystals, under construction for the
	// level's time where it was placed. ERR_CITY_BUILD 12003 (not sold, or as many as the buildable master allows at the
	// player's level), ERR_CITY_MONEY 12008, ERR_CRYSTAL_NOT_ENOUGH 1008
	[Api("ajax/city/build")]
	JsonNode CityBuild(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject(), town = state["town"].AsObject(), status = state["userStatus"].AsObject();
		int bId = (int)call.Body["bId"], level = (int?)status["level"] ?? 1;
		JsonObject first = LevelMaster(bId, 1);
		JsonNode buildable = TownMaster["cityBuildableMasterArr"].AsArray().Where(b => (int)b["bId"] == bId && (int)b["level"] <= level)
			.OrderBy(b => (int)b["level"]).LastOrDefault();
		int have = town["userCityBuildingArr"].AsArray().Count(b => (int)b["bId"] == bId)
			+ (town["keepList"]?.AsArray() ?? new JsonArray()).Where(k => (int)k["bId"] == bId).Sum(k => (int)k["num"])
			+ (town["materialList"]?.AsArray() ?? new JsonArray()).Where(m => (int)m["bId"] == bId).Sum(m => (int)m["num"]);
		if (first == null || buildable == null || have >= (int)buildable["bNum"]) return Error(12003);
		int money = (int?)first["money"] ?? 0, crystal = (int?)first["crystal"] ?? 0;
		if (((int?)status["money"] ?? 0) < money) return Error(12008);
		if (((int?)status["crystal"] ?? 0) < crystal) return Error(1008);
		status["money"] = (int)status["money"] - money;
		status["crystal"] = ((int?)status["crystal"] ?? 0) - crystal;
		int basement = (int?)call.Body["basement"] ?? 0, roomNo = (int?)call.Body["roomNo"] ?? 0;
		JsonObject built = new JsonObject { ["ubId"] = NewUbId(town), ["bId"] = bId, ["bLevel"] = 1, ["posX"] = (int)call.Body["posX"], ["posZ"] = (int)call.Body["posZ"],
			["status"] = BuildingStatus(basement, roomNo, false), ["buildRestTime"] = TimeSpan.FromSeconds((int?)first["time"] ?? 0).ToString(),
			["useCarpenterNum"] = (int?)call.Body["useCarpenterNum"] ?? 1, ["updatedTime"] = DateTime.Now };
		town["userCityBuildingArr"].AsArray().Add(built);
		JsonObject result = Copy(built).AsObject();
		result["userStatus"] = Copy(status);
		result["items"] = Copy(state["items"]) ?? new JsonArray();
		result["regionId"] = Copy(town["regionId"]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// TownMoveModel (city/move): a building of the town to its new place; or, for ubId 0, one of the keep list's (bId, bLevel)
	// placed back as a new building, the keep list counting one less (buildingRestNum: how many are left). ERR_CITY_MOVE 12006
	[Api("ajax/city/move")]
	JsonNode CityMove(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject town = call.Account["state"]["town"].AsObject();
		int ubId = (int?)call.Body["ubId"] ?? 0, restNum = 0;
		JsonObject built = BuiltBuilding(call.Account, ubId);
		if (built == null)
		{
			JsonArray keeps = town["keepList"]?.AsArray() ?? new JsonArray();
			JsonObject keep = keeps.Select(k => k.AsObject()).FirstOrDefault(k => (int)k["bId"] == (int?)call.Body["bId"] && (int)k["bLevel"] == (int?)call.Body["bLevel"]);
			if (ubId != 0 || keep == null) return Error(12006);
			restNum = (int)keep["num"] - 1;
			if (restNum > 0) keep["num"] = restNum;
			else keeps.Remove(keep);
			built = new JsonObject { ["ubId"] = NewUbId(town), ["bId"] = (int)keep["bId"], ["bLevel"] = (int)keep["bLevel"], ["buildRestTime"] = "00:00:00" };
			town["userCityBuildingArr"].AsArray().Add(built);
		}
		built["posX"] = (int)call.Body["posX"];
		built["posZ"] = (int)call.Body["posZ"];
		built["status"] = BuildingStatus((int?)call.Body["basement"] ?? 0, (int?)call.Body["roomNo"] ?? 0, true);
		JsonObject result = StatusResult(call.Account);
		result["buildingInfo"] = Copy(built);
		result["buildingRestNum"] = restNum;
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// TownRotateModel (city/setrotation): each building asked turned to its direction (Refer.TownDirectionType 0..3)
	[Api("ajax/city/setrotation")]
	JsonNode CitySetRotation(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray ubIds = call.Body["ubId"]?.AsArray() ?? new JsonArray(), rotations = call.Body["rotation"]?.AsArray() ?? new JsonArray();
		if (ubIds.Count != rotations.Count || ubIds.Any(ubId => BuiltBuilding(call.Account, (int)ubId) == null)) return Error(12017);
		for (int i = 0; i < ubIds.Count; i++) BuiltBuilding(call.Account, (int)ubIds[i])["rotation"] = (int)rotations[i];
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1 } };
	}

	// TownStorageModel (city/keep, city/multiplekeep): the buildings taken from the town into the keep list, counted by building
	// and level (sortId: the last one's ubId); ERR_CITY_KEEP 12007 for one the master does not let be stored or not built
	[Api("ajax/city/keep")]
	[Api("ajax/city/multiplekeep")]
	JsonNode CityKeep(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject town = call.Account["state"]["town"].AsObject();
		JsonNode asked = call.Body["ubId"];
		JsonObject[] kept = (asked is JsonArray many ? many.Select(id => (int)id) : new[] { (int?)asked ?? -1 }).Select(id => BuiltBuilding(call.Account, id)).ToArray();
		if (kept.Any(b => b == null || (int?)BuildingMaster((int)b["bId"])?["keep"] != 1 || (int)b["status"] % 2 != 1)) return Error(12007);
		if (town["keepList"] == null) town["keepList"] = new JsonArray();
		foreach (JsonObject b in kept)
		{
			town["userCityBuildingArr"].AsArray().Remove(b);
			JsonObject keep = town["keepList"].AsArray().Select(k => k.AsObject()).FirstOrDefault(k => (int)k["bId"] == (int)b["bId"] && (int)k["bLevel"] == (int)b["bLevel"]);
			if (keep == null) town["keepList"].AsArray().Add(keep = new JsonObject { ["bId"] = (int)b["bId"], ["bLevel"] = (int)b["bLevel"], ["num"] = 0 });
			keep["num"] = (int)keep["num"] + 1;
			keep["sortId"] = Math.Max((int?)keep["sortId"] ?? 0, (int)b["ubId"]);
		}
		JsonObject result = StatusResult(call.Account);
		result["userCityStorableArr"] = new JsonArray();
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// TownStorableListModel (city/storablelist): the buildings of the floor asked (basementId) that the keep list takes, built
	[Api("ajax/city/storablelist")]
	JsonNode CityStorableList(Call call)
	{
		if (call.Account == null) return Error(1004);
		int basement = (int?)call.Body["basementId"] ?? 0;
		JsonArray storable = new JsonArray();
		foreach (JsonObject b in call.Account["state"]["town"]["userCityBuildingArr"].AsArray().Select(b => b.AsObject()))
			if ((int?)BuildingMaster((int)b["bId"])?["keep"] == 1 && (int)b["status"] % 2 == 1 && (int)b["status"] / 10 == basement)
				storable.Add(new JsonObject { ["ubId"] = (int)b["ubId"], ["bId"] = (int)b["bId"], ["bLevel"] = (int)b["bLevel"] });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["hasBasement"] = false, ["hasGallery"] = false,
			["userCityStorableArr"] = storable, ["listNumPerPage"] = 10, ["multipleKeepLimit"] = 10 } };
	}

	// TownCancelModel (city/cancel): a construction stopped: its level's money and crystals back (addMoney), a level-up back at
	// the level it had, a new building gone. ERR_CITY_CANCEL 12011 when it is not under construction
	[Api("ajax/city/cancel")]
	JsonNode CityCancel(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject built = BuiltBuilding(call.Account, (int?)call.Body["ubId"] ?? -1);
		if (built == null) return Error(12017);
		if ((int)built["status"] % 2 != 0) return Error(12011);
		JsonObject level = LevelMaster((int)built["bId"], (int)built["bLevel"]), status = call.Account["state"]["userStatus"].AsObject();
		int money = (int?)level?["money"] ?? 0;
		status["money"] = ((int?)status["money"] ?? 0) + money;
		status["crystal"] = ((int?)status["crystal"] ?? 0) + ((int?)level?["crystal"] ?? 0);
		if ((int)built["bLevel"] > 1)
		{
			built["bLevel"] = (int)built["bLevel"] - 1;
			built["status"] = (int)built["status"] + 1;
			built["buildRestTime"] = "00:00:00";
		}
		else call.Account["state"]["town"]["userCityBuildingArr"].AsArray().Remove(built);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userStatus"] = Copy(status), ["addMoney"] = money } };
	}

	// TownCarpenterModel (city/carpenter): one more carpenter for the town's price in crystals (the price stays). ERR_CITY_CARPENTER_MAX
	// 12022 at the master's most, ERR_CRYSTAL_NOT_ENOUGH 1008
	[Api("ajax/city/carpenter")]
	JsonNode CityCarpenter(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject town = call.Account["state"]["town"].AsObject(), status = call.Account["state"]["userStatus"].AsObject();
		int carpenters = (int?)town["carpenterNum"] ?? 0, price = (int?)town["crystalForCarpenter"] ?? 0, crystal = (int?)status["crystal"] ?? 0;
		if (carpenters >= (int)TownMaster["carpenterNumMax"]) return Error(12022);
		if (crystal < price) return Error(1008);
		status["crystal"] = crystal - price;
		town["carpenterNum"] = carpenters + 1;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["carpenterNum"] = carpenters + 1, ["crystal"] = crystal - price, ["crystalForCarpenter"] = price } };
	}

	// TownFriendModel (city/friendlist): the players the account follows, whose towns an outing visits (one page)
	[Api("ajax/city/friendlist")]
	JsonNode CityFriendList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray infos = new JsonArray();
		if (((int?)call.Body["page"] ?? 0) == 0)
			foreach (JsonObject other in Accounts.Where(a => a != call.Account && Follows(call.Account, UserIdOf(a)))) infos.Add(FriendInfoOf(call.Account, other));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["pageNumMax"] = 1, ["favoriteOpen"] = 0, ["friendInfoList"] = infos } };
	}

	// A production building (its master's resourceType 1 money, 2 soul) makes its level's addMoney / addSoul a second up to the
	// level's addMoneyMax / addSoulMax since it was last collected (the server keeps that time as "producedFrom"; the building's
	// spendTime, as city/info sends it, is the time since)
	TimeSpan Produced(JsonObject built)
	{
		if ((int?)BuildingMaster((int)built["bId"])?["resourceType"] is not (1 or 2) || (int)built["status"] % 2 != 1) return TimeSpan.Zero;
		if (built["producedFrom"] == null) built["producedFrom"] = DateTime.Now - TimeSpan.Parse((string)built["spendTime"] ?? "0");
		TimeSpan spent = DateTime.Now - (DateTime)built["producedFrom"];
		built["spendTime"] = spent.ToString(@"hh\:mm\:ss");
		return spent;
	}

	// TownGetGoldsModel (city/bulk-moneys-all, city/bulkmoneys): every production building's money and soul collected, or those
	// of the ubIds asked (a building touched)
	[Api("ajax/city/bulk-moneys-all")]
	[Api("ajax/city/bulkmoneys")]
	JsonNode CityBulkMoneys(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		JsonArray asked = call.Body["ubIds"]?.AsArray();
		foreach (JsonObject built in call.Account["state"]["town"]["userCityBuildingArr"].AsArray().Select(b => b.AsObject())
			.Where(b => asked == null || asked.Any(id => (int)id == (int)b["ubId"])))
		{
			TimeSpan spent = Produced(built);
			if (spent <= TimeSpan.Zero) continue;
			bool soul = (int)BuildingMaster((int)built["bId"])["resourceType"] == 2;
			JsonObject level = LevelMaster((int)built["bId"], (int)built["bLevel"]);
			int made = Math.Min((int?)level[soul ? "addSoulMax" : "addMoneyMax"] ?? 0, (int)(spent.TotalSeconds * ((double?)level[soul ? "addSoul" : "addMoney"] ?? 0)));
			status[soul ? "soul" : "money"] = ((int?)status[soul ? "soul" : "money"] ?? 0) + made;
			built["producedFrom"] = DateTime.Now;
			built["spendTime"] = "00:00:00";
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userStatus"] = Copy(status) } };
	}

	// JewelGeneratorInfoModel (city/jewel-generator-info): the town has no jewel generator (JewelGenerator.UserStatus.None)
	[Api("ajax/city/jewel-generator-info")]
	JsonNode CityJewelGeneratorInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userStatus"] = 0 } };
	}
}
