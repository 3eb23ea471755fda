// A stand-in for the game's server (not the server itself): the guild skill tree (the guild's perks, board 1). Its
// nodes are below in GuildSkillTreeListModel.Skill's shape; the server keeps for each guild (Guilds.json, Guild.cs) the
// numbers of the nodes its members learned. A list shows each node learned (2) or not (1); one can be learned when the node before it is
// (prevNo, 0: none). An apply pays the node's cost from the member's items and learns it for the guild. What the guild adds to its
// members (guildAddParam, guildAddQuestBonus) is the sum of the nodes learned.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// type 1: status up (effectType 1..6: atk, hit, agi, sp, hp, def, as UI_GuildSkillTreeItem's gems), 2: quest bonus
	// (effectType 1..5: bp, soul, money, exp, love); baseVal in per cent; the cost in the items of the pouch
	static readonly JsonArray s_GuildSkillTree = JsonNode.Parse(@"[
		{ ""no"": 1, ""type"": 1, ""typeName"": ""Status Up"", ""effectType"": 1, ""effectTypeName"": ""ATK Up"", ""baseVal"": 3,
		  ""posX"": 0, ""posZ"": 200, ""prevNo"": 0, ""itemCost"": [ { ""iId"": 2, ""num"": 1, ""name"": ""Rune Stone"" } ] },
		{ ""no"": 2, ""type"": 1, ""typeName"": ""Status Up"", ""effectType"": 5, ""effectTypeName"": ""HP Up"", ""baseVal"": 5,
		  ""posX"": 0, ""posZ"": 400, ""prevNo"": 1, ""itemCost"": [ { ""iId"": 2, ""num"": 2, ""name"": ""Rune Stone"" } ] },
		{ ""no"": 3, ""type"": 1, ""typeName"": ""Status Up"", ""effectType"": 6, ""effectTypeName"": ""DEF Up"", ""baseVal"": 3,
		  ""posX"": 200, ""posZ"": 0, ""prevNo"": 0, ""itemCost"": [ { ""iId"": 3, ""num"": 2, ""name"": ""Fire Rune"" } ] },
		{ ""no"": 4, ""type"": 2, ""typeName"": ""Quest Bonus"", ""effectType"": 2, ""effectTypeName"": ""Soul Bonus"", ""baseVal"": 5,
		  ""posX"": -200, ""posZ"": 0, ""prevNo"": 0, ""itemCost"": [ { ""iId"": 3, ""num"": 1, ""name"": ""Fire Rune"" } ] },
		{ ""no"": 5, ""type"": 2, ""typeName"": ""Quest Bonus"", ""effectType"": 3, ""effectTypeName"": ""Gold Bonus"", ""baseVal"": 5,
		  ""posX"": -400, ""posZ"": 0, ""prevNo"": 4, ""itemCost"": [ { ""iId"": 2, ""num"": 1, ""name"": ""Rune Stone"" }, { ""iId"": 3, ""num"": 1, ""name"": ""Fire Rune"" } ] }
	]").AsArray();
	static readonly string[] s_GuildParams = { null, "atk", "hit", "agi", "sp", "hp", "def" };
	static readonly string[] s_GuildQuestBonuses = { null, "bp", "soul", "money", "exp", "love" };

	// GuildSkillTreeListModel: the board's nodes as the guild has them, and what they add
	[Api("ajax/guildskilltree/list")]
	JsonNode GuildSkillTreeList(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (!(GuildOfUser(UserIdOf(call.Account)) is JsonObject guild)) return Error(24004);	// ERR_GUILD_NOT_JOIN
		JsonObject result = GuildSkillTreeResult(guild);
		return new JsonObject { ["result"] = result };
	}

	// GuildSkillTreeApplyModel: the node (no) learned for the guild, its cost taken from the member's items
	[Api("ajax/guildskilltree/apply")]
	JsonNode GuildSkillTreeApply(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (!(GuildOfUser(UserIdOf(call.Account)) is JsonObject guild)) return Error(24004);
		JsonNode node = s_GuildSkillTree.FirstOrDefault(n => (int)n["no"] == ((int?)call.Body["no"] ?? 0));
		if (node == null) return Error(17002);	// ERR_SKILL_UPDATE_ERROR
		JsonArray learned = GuildLearned(guild);
		if (learned.Any(n => (int)n == (int)node["no"])) return Error(17003);	// ERR_SKILL_LEARN_SKILL
		if (!GuildSkillOpen(node, learned)) return Error(17004);	// ERR_SKILL_NOT_LEARN: the node before it not learned
		JsonArray items = call.Account["state"]["items"].AsArray();
		foreach (JsonNode cost in node["itemCost"].AsArray())
			if (!(items.FirstOrDefault(i => (int)i["iId"] == (int)cost["iId"]) is JsonNode have) || (int)have["num"] < (int)cost["num"])
				return Error(17006);	// ERR_SKILL_NOT_ENOUGH_ITEM
		foreach (JsonNode cost in node["itemCost"].AsArray())
		{
			JsonNode have = items.First(i => (int)i["iId"] == (int)cost["iId"]);
			have["num"] = (int)have["num"] - (int)cost["num"];
			if ((int)have["num"] <= 0) items.Remove(have);
		}
		learned.Add((int)node["no"]);
		JsonObject result = GuildSkillTreeResult(guild);
		result["items"] = Copy(items);
		result["isSkillLearn"] = true;
		result["guildLevel"] = (int?)guild["level"] ?? 1;
		return new JsonObject { ["result"] = result };
	}

	// the gems of the board (SoulBoard/Prefabs/*.prefab): art, a blank placeholder
	[Asset("SoulBoard/")]
	byte[] SoulBoardArt(Call call) { return BlankArt(call); }

	/// <summary>The nodes each guild learned (by the guild's id), in memory as the accounts are.</summary>
	readonly System.Collections.Generic.Dictionary<int, JsonArray> m_GuildLearned = new System.Collections.Generic.Dictionary<int, JsonArray>();

	JsonArray GuildLearned(JsonObject guild)
	{
		if (!m_GuildLearned.TryGetValue((int)guild["id"], out JsonArray learned)) m_GuildLearned[(int)guild["id"]] = learned = new JsonArray();
		return learned;
	}

	// 2 learned, 1 not yet (0 is a node the board does not show: the tree makes no gem for it, and an apply's answer must
	// hold no shown node the list did not). Whether the node before it is learned the tree reads from that node.
	static int GuildSkillStatus(JsonNode node, JsonArray learned)
	{
		return learned.Any(n => (int)n == (int)node["no"]) ? 2 : 1;
	}

	static bool GuildSkillOpen(JsonNode node, JsonArray learned)
	{
		return (int)node["prevNo"] == 0 || learned.Any(n => (int)n == (int)node["prevNo"]);
	}

	JsonObject GuildSkillTreeResult(JsonObject guild)
	{
		JsonArray learned = GuildLearned(guild);
		JsonArray tree = new JsonArray();
		JsonObject addParam = new JsonObject(), questBonus = new JsonObject();
		foreach (JsonNode node in s_GuildSkillTree)
		{
			JsonObject skill = Copy(node).AsObject();
			skill.Remove("itemCost");
			skill["learnStatus"] = GuildSkillStatus(node, learned);
			skill["learnCost"] = new JsonObject { ["itemCost"] = Copy(node["itemCost"]) };
			tree.Add(skill);
			if ((int)skill["learnStatus"] != 2) continue;
			JsonObject sum = (int)node["type"] == 1 ? addParam : questBonus;
			string key = ((int)node["type"] == 1 ? s_GuildParams : s_GuildQuestBonuses)[(int)node["effectType"]];
			sum[key] = ((float?)sum[key] ?? 0f) + (float)node["baseVal"];
		}
		return new JsonObject { ["skillTree"] = tree, ["guildAddParam"] = addParam, ["guildAddQuestBonus"] = questBonus };
	}
}
