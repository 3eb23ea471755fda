// A stand-in for the game's server (not the server itself): the Area's quest list (the map's locations and their quests,
// the helpers), the lists and the effect table the start downloads, and blank art for the Area.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// QuestListModel (QuestListSendParam: wid, aid, hard): the area of "aid" (the first area when the device has none yet,
	// aid -1) as the data file holds it (QuestListModel.Param: mapPath, locations, quests ...); each quest's questStatus and
	// talks read as the account's "quests" keep them, only the quests the account has opened (Talk.cs: "appear"), in the data
	// file's order (the island's: the latest first, the one to play next, as the tutorial's guides take the list's first), a
	// location's mode-open message as Talk.cs opens it; the helpers (friends) are the other accounts, each with the leader of
	// its deck. The tutorial's island while the account plays it.
	[Api("ajax/quest/list")]
	JsonNode QuestList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray areas = m_Data["areas"].AsArray();
		int aid = (int?)call.Body["aid"] ?? -1;
		JsonObject result = Copy(TutorialArea(call.Account, aid) ?? areas.FirstOrDefault(a => (int)a["areaId"] == aid) ?? areas[0]).AsObject();
		JsonArray played = call.Account["state"]["quests"].AsArray();
		foreach (JsonNode quest in result["quests"].AsArray())
		{
			JsonNode own = played.FirstOrDefault(q => (int)q["questId"] == (int)quest["questId"]);
			if (own != null) foreach (var field in own.AsObject()) quest[field.Key] = Copy(field.Value);
		}
		foreach (JsonNode quest in result["quests"].AsArray().Where(q => !QuestOpens(call.Account, result, q)).ToList()) result["quests"].AsArray().Remove(quest);
		foreach (JsonNode location in result["locations"].AsArray())
			if (location["modeOpenMsg"] != null) location["hasModeOpenMsgFlg"] = ModeOpenPending(call.Account, location) ? 1 : 0;
		result["friends"] = new JsonArray(Accounts.Where(a => a != call.Account).Select(a => (JsonNode)Helper(a["state"])).ToArray());
		AddShareHouseStatus(call.Account, result);
		AddObjectLevels(call.Account, result);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// HelperInfo of an account: its user, status, and the leader of its current deck (order 0) with its weapon
	static JsonObject Helper(JsonNode state)
	{
		JsonNode deck = state["decks"][(int)state["userStatus"]["deckNo"]];
		JsonNode leader = deck["units"].AsArray().First(u => (int)u["odrNo"] == 0);
		return new JsonObject
		{
			["userInfo"] = Copy(state["userInfo"]),
			["userStatus"] = Copy(state["userStatus"]),
			["card"] = Copy(state["cards"].AsArray().First(c => (string)c["ucId"] == (string)leader["ucId"])),
			["weapon"] = Copy(state["weapons"].AsArray().FirstOrDefault(w => (string)w["uwId"] == (string)leader["uwId"])),
		};
	}

	// The effect table (EffectManager.LoadDataAsync): raw float32 life times by effect id; none given, each effect keeps its own
	[Asset("Data/Effect.bytes")]
	byte[] EffectLifeTimes(Call call) { return new byte[0]; }

	// The area's extended map data (AreaExtendData.Param, Area/<id>/exd_area_data.json): none, the model's initializers
	[Asset("Area/")]
	byte[] AreaExtendData(Call call) { return call.Path.EndsWith(".json") ? System.Text.Encoding.UTF8.GetBytes("{}") : BlankArt(call); }

	// Art: blank placeholders (the Area's map, sea, horizon and icons; the locations' atlases, pictures and separators;
	// the cards' pictures; sounds such as the Area's music)
	[Asset("Card/")]
	[Asset("Sound/")]
	[Asset("Location/")]
	[Asset("TexturesDL/Location/")]
	byte[] BlankArt(Call call) { return new byte[0]; }
}
