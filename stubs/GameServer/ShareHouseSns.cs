// A stand-in for the game's server (not the server itself): the mission talks of an Area's share house (its SNS screen's
// missions: ajax/citymission/list with the area asked, ajax/sharehouse/talkread, ajax/citymission/complete with the area).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// TownMissionListModel (citymission/list with an areaId, UI_ShareHouseMission): all the missions of the area's share house
	// (its status's "mission": TownMissionModel.Param with its sharehouseData, the talk's before and after read)
	JsonNode ShareHouseMissionList(Call call)
	{
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"]);
		if (house == null) return Error(12031);
		JsonArray missions = Copy(house["mission"])?.AsArray() ?? new JsonArray();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["isLog"] = false, ["notification"] = "", ["userTownMissions"] = missions,
			["userTownMissionNum"] = missions.Count, ["pageNumMax"] = 1 } };
	}

	// TownMissionTalkReadModel (sharehouse/talkread: id, abType, areaId): the mission's talk read, as UI_ShareHouseMissionMsg
	// marks it: a cleared mission's talk all read; else its first part (no longer new), or its last
	[Api("ajax/sharehouse/talkread")]
	JsonNode ShareHouseTalkRead(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"]);
		JsonObject mission = (house?["mission"]?.AsArray() ?? new JsonArray()).Select(m => m.AsObject()).FirstOrDefault(m => (string)m["id"] == (string)call.Body["id"]);
		if (mission == null) return Error(12031);
		JsonObject talk = mission["sharehouseData"].AsObject();
		if ((int?)mission["isCleared"] == 1) { talk["beforeRead"] = 1; talk["afterRead"] = 1; }
		else if ((int?)talk["beforeRead"] != 1) { talk["beforeRead"] = 1; mission["isNew"] = 0; }
		else talk["afterRead"] = 1;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// TownMissionCompleteModel (citymission/complete with an areaId: UI_ShareHouseMission.RequestGetTownMission, once a cleared
	// mission's after-talk is read): the house's cleared missions asked are received, their rewards given (as the Town's are)
	// and each kept in the list achieved (its row 合格済み); the house's missions and the user's status again.
	// ERR_TOWN_MISSION_COMPLETE_RECEIVED 23001: one of them received already (or not cleared)
	JsonNode ShareHouseMissionComplete(Call call)
	{
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"]);
		if (house == null) return Error(12031);
		JsonObject state = call.Account["state"].AsObject();
		JsonObject[] asked = (call.Body["ids"]?.AsArray() ?? new JsonArray())
			.Select(id => (house["mission"]?.AsArray() ?? new JsonArray()).Select(m => m.AsObject()).FirstOrDefault(m => (string)m["id"] == (string)id)).ToArray();
		if (asked.Length == 0 || asked.Any(m => m == null || (int?)m["isCleared"] != 1 || (int?)m["isAchieved"] == 1)) return Error(23001);
		foreach (JsonObject m in asked)
		{
			GiveReward(state, (int?)m["type"] ?? 0, (string)m["val"]);
			m["isAchieved"] = 1;
		}
		JsonArray missions = Copy(house["mission"]).AsArray();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["completeTownMissionNum"] = asked.Length, ["userTownMissions"] = missions,
			["userTownMissionNum"] = missions.Count, ["pageNumMax"] = 1, ["userStatus"] = Copy(state["userStatus"]) } };
	}
}
