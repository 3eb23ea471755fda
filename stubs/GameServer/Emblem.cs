// A stand-in for the game's server (not the server itself): the emblems of the profile (UI_EmblemList): the account's
// emblems ("emblems": EmblemModel.Info) and the one it has set (userInfo.emblemAsset); the emblem's art is missing.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	static JsonArray EmblemsOf(JsonObject account)
	{
		JsonObject state = account["state"].AsObject();
		if (state["emblems"] == null) state["emblems"] = new JsonArray();
		return state["emblems"].AsArray();
	}

	// EmblemModel: all the account's emblems
	[Api("ajax/emblem/fetch-user-all-emblem")]
	JsonNode EmblemList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["allEmblem"] = Copy(EmblemsOf(call.Account)) } };
	}

	// EmblemSetModel (PostData: emblemId, 0 for none): the account's emblem becomes that one of its emblems (userInfo.emblemAsset)
	[Api("ajax/emblem/update-select-emblem")]
	JsonNode EmblemSet(Call call)
	{
		if (call.Account == null) return Error(1004);
		int id = (int?)call.Body["emblemId"] ?? 0;
		JsonNode emblem = id == 0 ? new JsonObject { ["emblemId"] = 0, ["asset"] = "" } : EmblemsOf(call.Account).FirstOrDefault(e => (int)e["emblemId"] == id);
		if (emblem == null) return Error(1);
		call.Account["state"]["userInfo"]["emblemAsset"] = (string)emblem["asset"];
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userSetEmblem"] = Copy(emblem) } };
	}
}
