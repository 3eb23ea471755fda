// A stand-in for the game's server (not the server itself): a solo quest. The quests it knows are in Quests.json
// (each one's stages and monsters, and the masters of the styles, action skills and attacks, in QuestGenerateModel's
// shapes); a generate answers the quest asked for with the masters, a complete adds its rewards (the defeated enemies',
// the opened treasure boxes') to the account, a retire ends it with nothing.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	static readonly JsonObject s_Quests = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Quests.json"))).AsObject();

	/// <summary>The quest being played, by its token (qt): the quest's id.</summary>
	readonly System.Collections.Generic.Dictionary<string, int> m_Playing = new System.Collections.Generic.Dictionary<string, int>();

	// QuestGenerateModel: the quest's stage, monsters and attacks for the token the game made (qt)
	[Api("ajax/quest/generate")]
	JsonNode QuestGenerate(Call call)
	{
		if (call.Account == null) return DreamGenerate(call);	// a new device's dream quest (Dream.cs)
		JsonObject result = GeneratedQuest((int?)call.Body["qid"] ?? 0, (string)call.Body["qt"]);
		if (result != null) result["retryInfo"] = new JsonObject { ["enable"] = 1, ["blankTime"] = 0 };	// a solo quest may be retried from the pause at once
		return result == null ? Error(5017) : new JsonObject { ["result"] = result };	// ERR_QUEST_NOT_OPEN
	}

	// The quest's stage, monsters and attacks with the masters, played under the token qt (solo, or a co-op room's member);
	// null: no such quest here
	JsonObject GeneratedQuest(int qid, string qt)
	{
		if (!(s_Quests["quests"]?[qid.ToString()] is JsonObject quest)) return null;
		m_Playing[qt] = qid;
		JsonObject result = Copy(quest).AsObject();
		foreach (string table in new[] { "styles", "actionSkills", "attacks" }) result[table] = Copy(s_Quests[table]);	// the masters
		result["qt"] = qt;
		return result;
	}

	// QuestCompleteModel: the money and soul of the quest's enemies the player defeated (destroyEnemies: the stage enemy's
	// id and how many times) added to the account; the account's status before and after and its stock, as the game
	// replaces its own with them
	[Api("ajax/quest/complete")]
	JsonNode QuestComplete(Call call)
	{
		if (call.Account == null) return DreamComplete(call);	// a new device's dream quest (Dream.cs)
		string qt = (string)call.Body["qt"];
		if (qt == null || !m_Playing.Remove(qt, out int qid)) return Error(5017);
		JsonObject state = call.Account["state"].AsObject();
		JsonObject status = state["userStatus"].AsObject();
		JsonObject before = Copy(status).AsObject();
		int gold = 0, soul = 0;
		foreach (JsonNode defeated in call.Body["destroyEnemies"]?.AsArray() ?? new JsonArray())
			foreach (JsonNode stage in s_Quests["quests"][qid.ToString()]["stageDatas"].AsArray())
			{
				JsonNode enemy = stage["stageEnemies"].AsArray().FirstOrDefault(e => (int)e["id"] == (int)defeated["id"]);
				JsonNode param = enemy == null ? null : stage["stageEnemyParams"].AsArray().FirstOrDefault(p => (int)p["smonId"] == (int)enemy["smonId"]);
				gold += ((int?)param?["gold"] ?? 0) * (int)defeated["value"];
				soul += ((int?)param?["exp"] ?? 0) * (int)defeated["value"];
			}
		foreach (JsonNode opened in call.Body["openTreasureIds"]?.AsArray() ?? new JsonArray())	// the treasure boxes opened: their gold (Refer.ItemType 2) and soul (3)
			foreach (JsonNode stage in s_Quests["quests"][qid.ToString()]["stageDatas"].AsArray())
				foreach (JsonNode box in stage["stageTreasures"]?.AsArray() ?? new JsonArray())
					foreach (JsonNode inside in box["treasureDatas"].AsArray().Where(t => (int)t["id"] == (int)opened))
					{
						if ((int)inside["dropId"] == 2) gold += (int)inside["dropNum"];
						if ((int)inside["dropId"] == 3) soul += (int)inside["dropNum"];
					}
		status["money"] = ((int?)status["money"] ?? 0) + gold;
		status["soul"] = ((int?)status["soul"] ?? 0) + soul;
		GambleBoardWon(call.Account, qid);
		QuestCleared(call.Account, qid);	// its record cleared: the list shows it, its talk after the battle (Talk.cs)
		AreaCleared(call.Account, qid);	// an area's last quest: the area cleared on the World (World.cs)
		JsonObject result = new JsonObject {
			["userStatus"] = new JsonObject { ["before"] = before, ["after"] = Copy(status) },
			["addParameter"] = Copy(state["addParameter"]) ?? new JsonObject(),	// as the login's (the player's, replaced with it)
			["retRewards"] = new JsonObject { ["questRewards"] = new JsonObject { ["getMoney"] = gold, ["getSoul"] = soul,
				["message"] = gold + " gold, " + soul + " soul" } },
			["monsterBook"] = new JsonObject() };	// the monster book: nothing new, no reward
		foreach (string stock in new[] { "items", "cards", "weapons", "accessories", "fragments", "decks" })
			if (state[stock] != null) result[stock] = Copy(state[stock]);
		return new JsonObject { ["result"] = result };
	}

	// QuestContinueModel (QuestContinueSendParam: qt, ct): the quest being played continued once, its continueCostList.one
	// crystals taken from the account (Error 1008 ERR_CRYSTAL_NOT_ENOUGH when short); the crystals left and the next
	// continue's token (ct)
	[Api("ajax/quest/continueone")]
	JsonNode QuestContinueOne(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (!m_Playing.TryGetValue((string)call.Body["qt"] ?? "", out int qid)) return Error(5017);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		int cost = (int?)s_Quests["quests"][qid.ToString()]["continueCostList"]?["one"] ?? 0;
		if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
		AddTo(status, "crystal", -cost);
		return new JsonObject { ["result"] = new JsonObject { ["crystal"] = (int)status["crystal"], ["ct"] = Guid.NewGuid().ToString("N"),
			["userContinueTokens"] = new JsonArray() } };
	}

	// PingModel (the next stage's ping, StageManagerStateStageChange): nothing read back
	[Api("ajax/regist/ping")]
	JsonNode Ping(Call call) { return new JsonObject(); }

	// QuestRetireModel: the quest given up, the account as it was
	[Api("ajax/quest/retire")]
	JsonNode QuestRetire(Call call)
	{
		if (call.Account == null) return Error(1004);
		m_Playing.Remove((string)call.Body["qt"] ?? "");
		return new JsonObject { ["result"] = new JsonObject { ["userStatus"] = Copy(call.Account["state"]["userStatus"]) } };
	}

	// The in-game masters (GlobalDataManager's readers): placement objects as binary rows (grid y, grid x, script name,
	// targetable, breakable, attackable): a plain object at 0/0 (row 0 is read whole) and the treasure box of rarity 0 at 0/1
	// (TreasureBoxSpawnPoint pops rarity + 1), which attacks open; no projectile weapons, no race killers.
	[Asset("Data/PlacementObject.bytes")]
	byte[] PlacementObjectMaster(Call call)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter w = new BinaryWriter(stream))
		{
			foreach ((int x, string name, bool hit) in new[] { (0, "PlacementObject", false), (1, "TreasureBox", true) })
			{
				byte[] script = System.Text.Encoding.UTF8.GetBytes(name);
				w.Write(0); w.Write(x); w.Write(script.Length); w.Write(script);
				w.Write(hit); w.Write(hit); w.Write(hit);
			}
		}
		return stream.ToArray();
	}

	// The battle's art (models, weapons, map chips, stage objects, camera motions; the cards' icons and the sounds in Area.cs): a blank bundle, the engine's placeholder
	[Asset("Character/")]
	[Asset("Weapon/")]
	[Asset("Stage/Camera/")]
	[Asset("MapChip/")]
	[Asset("StagePlacementObject/")]
	[Asset("MapChip_3d_0001_common")]	// the common bundle of the map's chips (0001)
	byte[] BattleArt(Call call) { return new byte[1]; }

	// A monster's AI (an AIController asset): one with no states, the monster keeps still
	[Asset("Data/AISystem/Monster/")]
	byte[] MonsterAI(Call call) { return System.Text.Encoding.UTF8.GetBytes("{\"m_Script\":\"AISystem.AIController\"}"); }

	// A monster's motion list (Data/anim_%08d.bytes: the count, then each name): the motions are art, none listed
	[Asset("Data/")]
	byte[] MonsterMotions(Call call) { return call.Path.StartsWith("Data/anim_") ? new byte[4] : null; }

	// Stage environments: one, plain white light under a grey sky (no screen effect, dome, fog or projector), the
	// environment of every stage whose map names the first category, time zone and weather
	[Asset("Data/Environment.bytes")]
	byte[] EnvironmentMaster(Call call)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter w = new BinaryWriter(stream))
		{
			foreach (int c in new[] { 255, 255, 255, 128, 128, 128, 128, 128, 128 }) w.Write(c);	// mul, top, back (RGB)
			w.Write(0);						// screen prefab name
			w.Write(0);						// space effect
			w.Write(false); w.Write(false); w.Write(false);	// sky dome, cloud dome, fog
			w.Write(0);						// projector name
			w.Write(0f);					// projector speed
			foreach (int c in new[] { 0, 0, 0, 0 }) w.Write(c);	// projector colour
		}
		return stream.ToArray();
	}

	[Asset("Data/ProjectileWeapon.json")]
	byte[] ProjectileWeaponMaster(Call call) { return System.Text.Encoding.UTF8.GetBytes("{\"pw\":[]}"); }

	[Asset("Data/RaceKillerMaster.json")]
	byte[] RaceKillerMaster(Call call) { return System.Text.Encoding.UTF8.GetBytes("{\"groups\":[]}"); }
}
