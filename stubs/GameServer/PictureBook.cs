// A stand-in for the game's server (not the server itself): the monster book (UI_MonsterBook). The account keeps its
// monsters (MonsterBook.MonsterInfo) and its missions (MonsterBook.MissionModel.Mission, "received" once their reward is taken)
// under "pictureBook"; "monsterBook" is the model's flag of a reward waiting (BaseModel.MonsterBookData).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const int PictureBookPage = 25;	// UI_MonsterBook: 25 icons a page

	// MonsterBook.MonsterListModel: a page of the account's monsters, the pages and how many were met
	[Api("ajax/picture-book/monster-list")]
	JsonNode PictureBookMonsterList(Call call)
	{
		JsonArray monsters = call.Account?["state"]?["pictureBook"]?["monsters"] as JsonArray ?? new JsonArray();
		int maxPage = Math.Max(1, (monsters.Count + PictureBookPage - 1) / PictureBookPage);
		int page = Math.Clamp((int?)call.Body["page"] ?? 0, 0, maxPage - 1);
		int met = monsters.Count(m => (int?)m["destroyNum"] > 0 || (m["infoStateList"] as JsonArray ?? new JsonArray()).Any(s => (int)s["state"] != 0));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["page"] = page, ["maxPage"] = maxPage, ["total"] = monsters.Count, ["collectionNum"] = met,
			["monsterList"] = new JsonArray(monsters.Skip(page * PictureBookPage).Take(PictureBookPage).Select(Copy).ToArray()) } };
	}

	// MonsterBook.DetailModel: the monster's new information read
	[Api("ajax/picture-book/monster-detail")]
	JsonNode PictureBookMonsterDetail(Call call)
	{
		JsonNode monster = (call.Account?["state"]?["pictureBook"]?["monsters"] as JsonArray)?.FirstOrDefault(m => (int)m["id"] == ((int?)call.Body["id"] ?? 0));
		if (monster == null) return Error(1);
		foreach (JsonNode state in monster["infoStateList"] as JsonArray ?? new JsonArray())
			if ((int)state["state"] == 1) state["state"] = 2;	// Unread -> Readed
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// MonsterBook.MissionModel: the missions whose reward is still to take (isReceived 0) or taken (1)
	[Api("ajax/picture-book/reward-list")]
	JsonNode PictureBookRewardList(Call call)
	{
		return new JsonObject { ["error"] = 0, ["result"] = PictureBookMissions(call.Account, (int?)call.Body["isReceived"] == 1) };
	}

	// MonsterBook.AcceptModel: the reward of a mission done goes to the present box; the rest of the list comes back
	[Api("ajax/picture-book/receive-reward")]
	JsonNode PictureBookReceive(Call call)
	{
		return PictureBookTake(call.Account, m => (int)m["id"] == ((int?)call.Body["id"] ?? 0));
	}

	[Api("ajax/picture-book/receive-all-reward")]
	JsonNode PictureBookReceiveAll(Call call)
	{
		return PictureBookTake(call.Account, m => true);
	}

	JsonNode PictureBookTake(JsonObject account, Func<JsonNode, bool> which)
	{
		JsonArray missions = account?["state"]?["pictureBook"]?["missions"] as JsonArray;
		if (missions == null) return Error(1);
		JsonNode[] taken = missions.Where(m => which(m) && (bool?)m["received"] != true && (int)m["progress"] >= (int)m["total"]).ToArray();
		foreach (JsonNode m in taken) m["received"] = true;
		JsonObject status = account["state"]["userStatus"] as JsonObject;
		int presents = ((int?)status?["presentNum"] ?? 0) + taken.Length;
		if (status != null) status["presentNum"] = presents;
		JsonObject list = PictureBookMissions(account, false);
		bool hasReward = missions.Any(m => (bool?)m["received"] != true && (int)m["progress"] >= (int)m["total"]);
		account["state"]["monsterBook"] = new JsonObject { ["hasReward"] = hasReward };
		list["text"] = taken.Length + " reward(s) sent to the present box";
		list["hasReward"] = hasReward;
		list["receivedNum"] = taken.Length;
		list["presentNum"] = presents;
		return new JsonObject { ["error"] = 0, ["result"] = list };
	}

	// a mission done and not taken is Clear (1), a taken one Archive (2), else None (0)
	static JsonObject PictureBookMissions(JsonObject account, bool received)
	{
		JsonArray list = new JsonArray();
		foreach (JsonNode m in account?["state"]?["pictureBook"]?["missions"] as JsonArray ?? new JsonArray())
		{
			if (((bool?)m["received"] == true) != received) continue;
			JsonObject mission = Copy(m).AsObject();
			mission.Remove("received");
			mission["state"] = received ? 2 : (int)m["progress"] >= (int)m["total"] ? 1 : 0;
			list.Add(mission);
		}
		return new JsonObject { ["page"] = 0, ["maxPage"] = 1, ["missionList"] = list };
	}
}
