// A stand-in for the game's server (not the server itself): a new device. Before it has an account it plays the dream quest
// (Accounts.json "dream": the quest, the card and weapon that play it, the new player's status, terms, town and worlds, the
// tutorial's island), then the Intro registers it: a new account kept in memory for the server's run, with its own token,
// named with the game's unnamed mark until the name entry names it. The tutorial steps it sends (BaseModel's "tutorial",
// Tutorual.Step): the dream quest (10) until the account is made, then the name entry (20), where the account's tutorial
// begins (Tutorial.cs).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const int TutorialQuestDream = 10;		// Tutorual.Step.QuestDream
	const int TutorialUpdateUserName = 20;	// Tutorual.Step.UpdateUserName
	const string UnnamedMark = "/brarovik_wcat";	// UserInfoModel.SYS_DEFAULT_NAME: the name entry opens (IsModiedName false)

	int DreamQuestId { get { return (int)m_Data["dream"]["quest"]["questId"]; } }

	// QuestGetDreamModel: the dream quest and the unit that plays it (card, weapon); the device is at the dream step
	[Api("ajax/quest/getdream")]
	JsonNode QuestGetDream(Call call)
	{
		JsonNode dream = m_Data["dream"];
		return new JsonObject { ["error"] = 0, ["tutorial"] = TutorialQuestDream, ["result"] = new JsonObject {
			["quest"] = Copy(dream["quest"]), ["card"] = Copy(dream["card"]), ["weapon"] = Copy(dream["weapon"]) } };
	}

	// QuestGenerateModel for a device without an account: only the dream quest (else Error.ERR_AUTH_FAILED, 1004)
	JsonNode DreamGenerate(Call call)
	{
		int qid = (int?)call.Body["qid"] ?? 0;
		if (qid != DreamQuestId) return Error(1004);
		return new JsonObject { ["result"] = GeneratedQuest(qid, (string)call.Body["qt"]) };
	}

	// QuestCompleteModel for a device without an account: the dream quest ends with nothing gained; the dream's unit as
	// the device's stock and party (the game replaces its own with them)
	JsonNode DreamComplete(Call call)
	{
		string qt = (string)call.Body["qt"];
		if (qt == null || !m_Playing.TryGetValue(qt, out int qid) || qid != DreamQuestId) return Error(1004);
		m_Playing.Remove(qt);
		JsonObject state = NewPlayerState(0);
		JsonObject result = new JsonObject {
			["userStatus"] = new JsonObject { ["before"] = Copy(state["userStatus"]), ["after"] = Copy(state["userStatus"]) },
			["retRewards"] = new JsonObject { ["questRewards"] = new JsonObject() },
			["monsterBook"] = new JsonObject() };
		foreach (string stock in new[] { "items", "cards", "weapons", "decks" }) result[stock] = Copy(state[stock]);
		return new JsonObject { ["result"] = result };
	}

	// UserRegisterModel (UserRegisterSendParam: d, the device): a new account with a new player id, no name yet, and
	// the dream's card and weapon as its party; its token as the cookie. The account is at the name entry.
	[Api("ajax/regist/create")]
	JsonNode RegistCreate(Call call)
	{
		int id = Accounts.Max(a => (int)a["state"]["userInfo"]["id"]) + 1;
		JsonObject account = new JsonObject { ["token"] = "standin-token-" + id, ["tutorial"] = TutorialUpdateUserName, ["state"] = NewPlayerState(id) };
		m_Data["accounts"].AsArray().Add(account);
		call.SetToken = (string)account["token"];
		JsonObject result = Copy(account["state"]).AsObject();
		result["userId"] = id;
		result["uh"] = "uh" + id;
		result["userIdHash"] = "uih" + id;
		return new JsonObject { ["error"] = 0, ["tutorial"] = TutorialUpdateUserName, ["result"] = result };
	}

	// A new player's state (CheckRegisterModel.Param's shape): the dream's card and weapon, one party of it, no items; the
	// dream's town (its base) and worlds
	JsonObject NewPlayerState(int id)
	{
		JsonNode dream = m_Data["dream"];
		return new JsonObject {
			["userInfo"] = new JsonObject { ["id"] = id, ["name"] = UnnamedMark, ["openEmblemFlag"] = 1 },	// the emblems are open (紋章実装状況)
			["userStatus"] = Copy(dream["userStatus"]),
			["cards"] = new JsonArray(Copy(dream["card"])),
			["weapons"] = new JsonArray(Copy(dream["weapon"])),
			["items"] = new JsonArray(),
			["decks"] = new JsonArray(new JsonObject { ["units"] = new JsonArray(new JsonObject {
				["ueId"] = "1", ["ucId"] = Copy(dream["card"]["ucId"]), ["uwId"] = Copy(dream["weapon"]["uwId"]), ["odrNo"] = 0 }) }),
			["tos"] = Copy(dream["tos"]),
			["quests"] = new JsonArray(),
			["town"] = Copy(dream["town"]), ["worlds"] = Copy(dream["worlds"]) };	// the Town and the World of the tutorial's end
	}
}
