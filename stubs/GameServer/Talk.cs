// A stand-in for the game's server (not the server itself): the story talks. Their scripts are files under Assets/Event/
// (UI_Talk's, Event/<name>.txt) and Assets/Location/Talk/ (UI_LocationTalk's route talks); a name no file holds is a 404.
// A quest's talks are named by its data (beforeTalkEventName, afterTalkEventName; a stage's sTalk in Quests.json); the
// account keeps what it has read and cleared in its record of the quest: "quests" (the Area's quests, questId, questStatus,
// beforeRead, afterRead) or its event quests ("events".quests), which the lists read back.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// TalkReadModel.BaTypes: the talk after the battle (else the one before it)
	const int AfterBtlTalk = 1;

	// The quest's data: an Area's quest (with its area; the tutorial's island's, Tutorial.cs) or one of the account's event quests
	JsonObject QuestData(JsonObject account, int qid, out JsonObject area)
	{
		area = m_Data["areas"].AsArray().Append(m_Data["dream"]["area"]).Select(a => a.AsObject()).FirstOrDefault(a => a["quests"].AsArray().Any(q => (int)q["questId"] == qid));
		if (area != null) return area["quests"].AsArray().Select(q => q.AsObject()).First(q => (int)q["questId"] == qid);
		return (account["state"]["events"]?["quests"] as JsonArray)?.Select(q => q.AsObject()).FirstOrDefault(q => (int)q["questId"] == qid);
	}

	// The account's record of the quest: its event quest itself, or its entry in "quests" (made when it has none, or empty)
	static JsonObject OwnQuest(JsonObject account, int qid, bool make = true)
	{
		JsonObject own = (account["state"]["events"]?["quests"] as JsonArray)?.Select(q => q.AsObject()).FirstOrDefault(q => (int)q["questId"] == qid);
		if (own != null) return own;
		JsonArray played = account["state"]["quests"].AsArray();
		own = played.Select(q => q.AsObject()).FirstOrDefault(q => (int)q["questId"] == qid);
		if (own == null && make) played.Add(own = new JsonObject { ["questId"] = qid });
		return own ?? new JsonObject();
	}

	// a quest cleared (quest/complete): its record's questStatus (QuestModel.Param.Status.ClearedComplete)
	static void QuestCleared(JsonObject account, int qid) { OwnQuest(account, qid)["questStatus"] = 4; }

	// QuestModel.Param.IsComplete as the account holds it: cleared, and each talk it has read
	static bool QuestComplete(JsonObject account, JsonObject quest)
	{
		JsonObject own = OwnQuest(account, (int)quest["questId"], false);
		return ((int?)own["questStatus"] ?? 0) >= 3
			&& (string.IsNullOrEmpty((string)quest["beforeTalkEventName"]) || (int?)own["beforeRead"] == 1)
			&& (string.IsNullOrEmpty((string)quest["afterTalkEventName"]) || (int?)own["afterRead"] == 1);
	}

	// A quest with "appear" opens once the quest it names is complete (GlobalDataManager.IsAppearQuest: cleared, its talk after
	// it read); the lists show only the opened quests
	static bool QuestOpens(JsonObject account, JsonNode area, JsonNode quest)
	{
		JsonNode appear = area["quests"].AsArray().FirstOrDefault(q => (int)q["questId"] == ((int?)quest["appear"] ?? 0));
		return appear == null || QuestComplete(account, appear.AsObject());
	}

	// A location with a mode-open message (its data's modeOpenMsg) that the account has not seen (open-location): the list
	// shows its hasModeOpenMsgFlg 1
	static bool ModeOpenPending(JsonObject account, JsonNode location)
	{
		return location != null && !string.IsNullOrEmpty((string)location["modeOpenMsg"])
			&& !(account["state"]["openedLocations"] as JsonArray ?? new JsonArray()).Any(l => (int)l == (int)location["locationId"]);
	}

	// it opens once the area's quests of the location are all complete
	static bool LocationOpens(JsonObject account, JsonObject area, int locationId)
	{
		return ModeOpenPending(account, area["locations"].AsArray().FirstOrDefault(l => (int)l["locationId"] == locationId))
			&& area["quests"].AsArray().Where(q => (int)q["locationId"] == locationId).All(q => QuestComplete(account, q.AsObject()));
	}

	// TalkReadModel (RequestSendForm: qid, baType, hard): the quest's talk read (ERR_QUEST_NOT_OPEN 5017: no such quest,
	// ERR_QUEST_NOT_OPEN_TALK 5022: it has no such talk or, after the battle, is not cleared yet, ERR_QUEST_READED 5023: read
	// already); no reward; the quests the read opens (nextQuestIds); the Area is reloaded when it opens quests or its location
	[Api("ajax/quest/talkread")]
	JsonNode QuestTalkRead(Call call)
	{
		if (call.Account == null) return Error(1004);
		int qid = (int?)call.Body["qid"] ?? 0;
		bool after = (int?)call.Body["baType"] == AfterBtlTalk;
		JsonObject quest = QuestData(call.Account, qid, out JsonObject area);
		if (quest == null) return Error(5017);
		JsonObject own = OwnQuest(call.Account, qid);
		if (string.IsNullOrEmpty((string)quest[after ? "afterTalkEventName" : "beforeTalkEventName"]) || (after && ((int?)own["questStatus"] ?? 0) < 3))
			return Error(5022);
		string read = after ? "afterRead" : "beforeRead";
		if ((int?)own[read] == 1) return Error(5023);
		own[read] = 1;
		JsonNode[] next = area?["quests"].AsArray().Where(q => (int?)q["appear"] == qid && QuestOpens(call.Account, area, q)).Select(q => (JsonNode)(int)q["questId"]).ToArray() ?? new JsonNode[0];
		bool opens = area != null && (LocationOpens(call.Account, area, (int)quest["locationId"]) || next.Length > 0);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["nextQuestIds"] = new JsonArray(next), ["areaReloadFlg"] = opens ? 1 : 0,
			["missionStatus"] = new JsonObject() } };
	}

	// QuestOpenLocationModel (SendParam: lid, warpId, hard): a location whose quests are all complete opens: its message,
	// once (the list's hasModeOpenMsgFlg is 0 after it); any other answers that nothing opens
	[Api("ajax/quest/open-location")]
	JsonNode QuestOpenLocation(Call call)
	{
		if (call.Account == null) return Error(1004);
		int lid = (int?)call.Body["lid"] ?? 0;
		JsonObject area = m_Data["areas"].AsArray().Select(a => a.AsObject()).FirstOrDefault(a => a["locations"].AsArray().Any(l => (int)l["locationId"] == lid));
		JsonObject result = new JsonObject { ["modeOpenMsg"] = "", ["viewOpen"] = false, ["viewMode"] = 0, ["viewWarpId"] = 0 };
		if (area != null && LocationOpens(call.Account, area, lid))
		{
			JsonObject state = call.Account["state"].AsObject();
			if (state["openedLocations"] == null) state["openedLocations"] = new JsonArray();
			state["openedLocations"].AsArray().Add(lid);
			result["modeOpenMsg"] = Copy(area["locations"].AsArray().First(l => (int)l["locationId"] == lid)["modeOpenMsg"]);
		}
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// TalkReadLogModel (quest/logtalkread: a quest's talk read, skipped or not) and QuestTalkReadLogModel (quest/logstagetalk:
	// a stage's talk in the battle): logs the server keeps; the models read no answer (SkipResponse), the stand-in keeps none
	[Api("ajax/quest/logtalkread")]
	[Api("ajax/quest/logstagetalk")]
	[Api("ajax/coop/logtalkread")]
	JsonNode TalkReadLog(Call call) { return new JsonObject { ["error"] = 0 }; }

	// CoopTalkReadModel (coop/talkread: qid): a talk row of the account's co-op quest list (talk 1, its talkEventName) read the
	// first time (ERR_QUEST_NOT_OPEN: no such talk, ERR_QUEST_READED: read already): no longer new (questStatus 4), as the
	// portal's next quest list reads it, and the portal shows its quest list again (resultViewMode SelectQuest); no reward
	[Api("ajax/coop/talkread")]
	JsonNode CoopTalkRead(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject talk = CoopQuest(call.Account, (int?)call.Body["qid"] ?? 0);
		if (talk == null || (int?)talk["talk"] != 1) return Error(5017);
		if ((int?)talk["questStatus"] != 1) return Error(5023);
		talk["questStatus"] = 4;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["resultViewMode"] = 3, ["presentNum"] = PresentsOf(call.Account).Count,
			["reward"] = new JsonObject(), ["missionStatus"] = new JsonObject() } };
	}

	// ReadRouteTalkSendParam (route-talk/read-route-talk: talkId, route): the event location's route talk read with the route
	// chosen; it is the account's (routeTalkRoutes) and the location's talk is gone from the next event list
	[Api("ajax/route-talk/read-route-talk")]
	JsonNode ReadRouteTalk(Call call)
	{
		if (call.Account == null) return Error(1004);
		int talkId = (int?)call.Body["talkId"] ?? 0;
		JsonArray talks = call.Account["state"]["events"]?["routeTalkDataList"] as JsonArray;
		JsonNode talk = talks?.FirstOrDefault(t => (int)t["talkId"] == talkId);
		if (talk == null) return Error(1);
		talks.Remove(talk);
		JsonObject state = call.Account["state"].AsObject();
		if (state["routeTalkRoutes"] == null) state["routeTalkRoutes"] = new JsonArray();
		state["routeTalkRoutes"].AsArray().Add(new JsonObject { ["talkId"] = talkId, ["route"] = (int?)call.Body["route"] ?? 0 });
		return new JsonObject { ["error"] = 0 };
	}
}
