// A stand-in for the game's server (not the server itself): the inn (UI_Inn): its top's info, the party edited, a unit's weapon
// changed and its soul board (the card's "skillTree", in SkillTreeListModel.Skill's shape).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// DeckInfoModel: no banners
	[Api("ajax/deck/info")]
	JsonNode DeckInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// DeckUpdateDeck: deck dn's party becomes the units ueid0..ueid3 (the leader first), its other units out of the party;
	// the account's deck no. is dn. The answer: the account's stock (DeckAllListModel.Param)
	[Api("ajax/deck/updatedeck")]
	JsonNode UpdateDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		int dn = (int?)call.Body["dn"] ?? 0;
		JsonNode deck = state["decks"]?.AsArray().ElementAtOrDefault(dn);
		if (deck == null) return Error(6001);	// ERR_DECK_EMPTY_DECK_NO
		string[] party = Enumerable.Range(0, 4).Select(i => (string)call.Body["ueid" + i]).ToArray();
		foreach (JsonNode unit in deck["units"].AsArray().Where(u => u["ueId"] != null)) unit["odrNo"] = System.Array.IndexOf(party, (string)unit["ueId"]);
		state["userStatus"]["deckNo"] = dn;
		return new JsonObject { ["error"] = 0, ["result"] = StockOf(state) };
	}

	// WeaponCustomListModel (the weapon shop's combine and custom, their list): the account's weapons; no accessories; the custom's
	// costs (Accounts.json "combineCosts")
	[Api("ajax/deck/combineweaponlist")]
	JsonNode CombineWeaponList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weapons"] = Copy(call.Account["state"]["weapons"]) ?? new JsonArray(),
			["accessories"] = new JsonArray(), ["costs"] = Copy(m_Data["combineCosts"]) ?? new JsonArray(), ["maxLockable"] = 1 } };
	}

	// DeckCombineWeaponModel: the base weapon uwId takes in the material weapons cwIds (they leave the account): its combine
	// experience (combine.exp, its levels by combineLvExp) grows by each one's giveExp; the gold (each one's combineCost) is taken. The answer: the account's weapons and gold
	[Api("ajax/deck/combineweapon")]
	JsonNode CombineWeapon(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonArray weapons = state["weapons"].AsArray();
		JsonNode baseWeapon = weapons.FirstOrDefault(w => (string)w["uwId"] == (string)call.Body["uwId"]);
		string[] materials = call.Body["cwIds"]?.AsArray().Select(id => (string)id).ToArray() ?? new string[0];
		JsonNode[] used = weapons.Where(w => materials.Contains((string)w["uwId"])).ToArray();
		if (baseWeapon == null || used.Length == 0 || used.Length != materials.Length || materials.Contains((string)baseWeapon["uwId"])) return Error(6013);	// ERR_DECK_NO_COMPO_WEAPON
		int cost = used.Sum(w => (int?)w["combineCost"] ?? 0);
		if (((int?)state["userStatus"]["money"] ?? 0) < cost) return Error(6013);	// (the game checks the gold before it asks)
		AddTo(state["userStatus"], "money", -cost);
		foreach (JsonNode w in used) weapons.Remove(w);
		if (baseWeapon["combine"] == null) baseWeapon["combine"] = new JsonObject { ["exp"] = 0 };
		AddTo(baseWeapon["combine"], "exp", used.Sum(w => (int?)w["giveExp"] ?? 0));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["money"] = (int)state["userStatus"]["money"], ["weapons"] = Copy(weapons),
			["isExpUp"] = false, ["warehouseList"] = new JsonArray() } };
	}

	// DeckUpdateEquipmentModel (ueid, uwid): the deck unit ueid holds the weapon uwid. The answer: the account's stock
	// (DeckAllListModel.Param). No such unit or weapon: ERR_DECK_NO_SET_WEAPON
	[Api("ajax/deck/updateequipment")]
	JsonNode UpdateEquipment(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		string uwId = (string)call.Body["uwid"];
		JsonNode[] units = state["decks"].AsArray().SelectMany(d => d["units"].AsArray()).Where(u => (string)u["ueId"] == (string)call.Body["ueid"]).ToArray();
		if (units.Length == 0 || (uwId != "0" && WeaponOf(state, uwId) == null)) return Error(6005);	// ERR_DECK_NO_SET_WEAPON
		foreach (JsonNode unit in units) unit["uwId"] = uwId;
		return new JsonObject { ["error"] = 0, ["result"] = StockOf(state) };
	}

	static readonly string[] s_SoulBoardParams = { null, "atk", "hit", "agi", "sp", "hp", "def" };

	static JsonNode CardOf(JsonNode state, string ucId) { return state["cards"].AsArray().FirstOrDefault(c => (string)c["ucId"] == ucId); }

	// SkillTreeListModel (ucId): the card's soul board, its nodes learned (2) or not yet (1)
	[Api("ajax/skilltree/list")]
	JsonNode SkillTreeList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode card = CardOf(call.Account["state"], (string)call.Body["ucId"]);
		if (card == null) return Error(17001);	// ERR_SKILL_NOT_FOUND_CARD
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["skillTree"] = Copy(card["skillTree"]) ?? new JsonArray() } };
	}

	// SkillTreeLearnSkillModel (no, ucId): the card's node no learned, with the nodes before it (prevNo) not yet learned, as
	// UI_UnitEnhanceTreeMenu learns them, for their learnCost (soul and items): each one's parameter (type 1: effectType 1..6
	// atk, hit, agi, sp, hp, def) grows by its baseVal. The answer: the board, the items, the cards and the user's status.
	// Learned already: ERR_SKILL_LEARN_SKILL; too little soul or too few items: ERR_SKILL_NOT_ENOUGH_SOUL /
	// ERR_SKILL_NOT_ENOUGH_ITEM (the game checks them before it asks)
	[Api("ajax/skilltree/learnskill")]
	JsonNode SkillTreeLearnSkill(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonNode card = CardOf(state, (string)call.Body["ucId"]);
		if (card == null) return Error(17001);	// ERR_SKILL_NOT_FOUND_CARD
		JsonArray tree = card["skillTree"]?.AsArray() ?? new JsonArray();
		System.Collections.Generic.List<JsonNode> chain = new System.Collections.Generic.List<JsonNode>();
		for (JsonNode n = tree.FirstOrDefault(x => (int)x["no"] == ((int?)call.Body["no"] ?? 0)); n != null && (int)n["learnStatus"] != 2;
			n = tree.FirstOrDefault(x => (int)x["no"] == (int)n["prevNo"])) chain.Add(n);
		if (chain.Count == 0) return Error(17003);	// ERR_SKILL_LEARN_SKILL
		JsonArray items = state["items"].AsArray();
		int soul = chain.Sum(n => (int?)n["learnCost"]?["soul"] ?? 0);
		var itemCost = chain.SelectMany(n => n["learnCost"]?["itemCost"]?.AsArray() ?? new JsonArray()).GroupBy(c => (int)c["iId"]).Select(g => new { iId = g.Key, num = g.Sum(c => (int)c["num"]) }).ToArray();
		if (((int?)state["userStatus"]["soul"] ?? 0) < soul) return Error(17005);	// ERR_SKILL_NOT_ENOUGH_SOUL
		if (!itemCost.All(c => items.Any(i => (int)i["iId"] == c.iId && (int)i["num"] >= c.num))) return Error(17006);	// ERR_SKILL_NOT_ENOUGH_ITEM
		AddTo(state["userStatus"], "soul", -soul);
		foreach (var c in itemCost) AddTo(items.First(i => (int)i["iId"] == c.iId), "num", -c.num);
		foreach (JsonNode n in chain)
		{
			n["learnStatus"] = 2;
			if ((int?)n["type"] == 1) AddTo(card, s_SoulBoardParams[(int)n["effectType"]], (int?)n["baseVal"] ?? 0);
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["skillTree"] = Copy(tree), ["items"] = Copy(items),
			["cards"] = Copy(state["cards"]), ["userStatus"] = Copy(state["userStatus"]) } };
	}
}
