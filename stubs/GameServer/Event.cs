// A stand-in for the game's server (not the server itself): the Area's event list (the Area menu's Event button, or a map
// location with an eventListId). The account keeps its event locations under "events" in the shape of
// QuestEventListModel.Param: the locations (LocationEventModel.Param: dungeons, the vote's location ...), their quests and
// the exclusive items of a location (the vote, the vote tournament).
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// QuestEventListModel (LocationEventListSendParam: eventListId, or none for every event): the account's events; an
	// account without any (the Area menu's Event button shows for every player past the tutorial) gets an empty list
	[Api("ajax/quest/eventlist")]
	JsonNode QuestEventList(Call call)
	{
		JsonNode events = call.Account?["state"]?["events"];
		if (events == null) return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
		return new JsonObject { ["error"] = 0, ["result"] = Copy(events) };
	}

	// EventListActionLogModel (its Request's data: the event list or a location's detail opened, from where): a log the
	// server keeps; the model reads no answer (SkipResponse), the stand-in keeps none and answers that it was taken
	[Api("ajax/quest/eventactionlog")]
	JsonNode EventActionLog(Call call) { return new JsonObject { ["error"] = 0 }; }
}
