// A stand-in for the game's server (not the server itself): the soul board's EX boards (fragments): a card's four EX slots
// (the card's fSlot1..4: a slot is open when set, its value the ufId of the board set in it, "0" none), the account's boards
// ("fragments", ExBoardModel.Param with the board's own nodes, "skillTree", in SkillTreeListModel.Skill's shape) and their
// nodes learned for soul: each one's parameter (type 1: effectType 1..6 atk, hit, agi, sp, hp, def) grows on the board by its
// baseVal and the board's level by one.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// the boards' pictures, their background, lock and thumbnails (ExSoulBoard/Images, ExSoulBoard/ThumbnailTextures): art, a blank placeholder
	[Asset("ExSoulBoard/")]
	byte[] ExSoulBoardArt(Call call) { return BlankArt(call); }

	static JsonNode FragmentOf(JsonNode state, string ufId)
	{
		return (state["fragments"]?.AsArray() ?? new JsonArray()).FirstOrDefault(f => (string)f["ufId"] == ufId);
	}

	// ExBoardTreeListModel (ucId): the card's four slots, each with the board set in it (an empty one: ufId and eqUcId "0") and
	// that board's nodes; each slot's opening cost (slotOpenItem1..4, one each, as UI_UnitEnhanceTree reads them)
	[Api("ajax/fragment/tree")]
	JsonNode FragmentTree(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonNode card = CardOf(state, (string)call.Body["ucId"]);
		if (card == null) return Error(17001);	// ERR_SKILL_NOT_FOUND_CARD
		JsonObject result = new JsonObject { ["board"] = FragmentBoard(state, card), ["userCard"] = Copy(card) };
		for (int slot = 1; slot <= 4; slot++)
			result["slotOpenItem" + slot] = new JsonArray(new JsonObject { ["setId"] = 1, ["slotNo"] = slot, ["soul"] = 0, ["itemCost"] = new JsonArray() });
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// ExBoardTreeListModel.Board: each slot of the card with the board set in it and that board's nodes
	static JsonObject FragmentBoard(JsonNode state, JsonNode card)
	{
		JsonObject board = new JsonObject();
		for (int slot = 1; slot <= 4; slot++)
		{
			JsonNode fragment = FragmentOf(state, (string)card["fSlot" + slot] ?? "0");
			JsonArray tree = Copy(fragment?["skillTree"])?.AsArray() ?? new JsonArray();
			board["slot" + slot] = new JsonObject { ["userFragment"] = fragment == null ? new JsonObject() : FragmentParam(fragment),
				["skillTree"] = tree, ["skillCnt"] = tree.Count };
		}
		return board;
	}

	// DeckUpdateExBoardModel (ucId, slot, ufId, isOpenSlot): the board ufId set in the card's slot (the one there before and
	// the board's own slot before emptied), "0" the slot emptied; isOpenSlot "1": the slot opened (its opening costs nothing
	// here). The answer: the card, the items, the boards, the card's board and the user's status
	[Api("ajax/deck/updatefragment")]
	JsonNode DeckUpdateFragment(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonNode card = CardOf(state, (string)call.Body["ucId"]);
		string slot = "fSlot" + (string)call.Body["slot"], ufId = (string)call.Body["ufId"] ?? "0";
		JsonNode fragment = FragmentOf(state, ufId);
		if (card == null || (ufId != "0" && fragment == null)) return Error(6002);	// ERR_DECK_NOT_UPDATE
		if ((string)call.Body["isOpenSlot"] == "1") card[slot] = "0";
		else
		{
			foreach (JsonNode held in state["fragments"].AsArray().Where(f => (string)f["ufId"] == (string)card[slot] || f == fragment))
			{
				JsonNode holder = CardOf(state, (string)held["eqUcId"]);
				if (holder != null) foreach (string s in new[] { "fSlot1", "fSlot2", "fSlot3", "fSlot4" }) if ((string)holder[s] == (string)held["ufId"]) holder[s] = "0";
				held["eqUcId"] = "0";
			}
			card[slot] = ufId;
			if (fragment != null) fragment["eqUcId"] = (string)card["ucId"];
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["afterCards"] = Copy(state["cards"]),
			["afterItems"] = Copy(state["items"]), ["fragments"] = new JsonArray(state["fragments"].AsArray().Select(f => (JsonNode)FragmentParam(f)).ToArray()),
			["board"] = FragmentBoard(state, card), ["userStatus"] = Copy(state["userStatus"]) } };
	}

	// ExBoardInfoModel (ufId): the board's nodes
	[Api("ajax/fragment/info")]
	JsonNode FragmentInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode fragment = FragmentOf(call.Account["state"], (string)call.Body["ufId"]);
		if (fragment == null) return Error(26001);	// ERR_FRAGMENT_NOT_LEARN
		JsonArray tree = Copy(fragment["skillTree"])?.AsArray() ?? new JsonArray();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["skillCnt"] = tree.Count, ["skillTree"] = tree } };
	}

	// ExBoardLearnSkillModel (ufId, no): the board's node no learned, with the nodes before it (prevNo) not yet learned, as
	// UI_UnitEnhanceTreeMenu.OpenExBoardDetail learns them
	[Api("ajax/fragment/learnskill")]
	JsonNode FragmentLearnSkill(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode fragment = FragmentOf(call.Account["state"], (string)call.Body["ufId"]);
		JsonArray tree = fragment?["skillTree"]?.AsArray() ?? new JsonArray();
		List<JsonNode> chain = new List<JsonNode>();
		for (JsonNode n = tree.FirstOrDefault(x => (int)x["no"] == ((int?)call.Body["no"] ?? 0)); n != null && (int)n["learnStatus"] != 2;
			n = tree.FirstOrDefault(x => (int)x["no"] == (int)n["prevNo"])) chain.Add(n);
		return LearnFragmentNodes(call.Account["state"], fragment, chain);
	}

	// ExBoardLearnSkillsSendParam (ufId, nos): the board's nodes nos learned together (each one's prevNo learned or among them),
	// as the EX board's full open and the board list's level-up (UI_ExBoard.LevelUpExBoardImpl) learn them
	[Api("ajax/fragment/learnskills")]
	JsonNode FragmentLearnSkills(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode fragment = FragmentOf(call.Account["state"], (string)call.Body["ufId"]);
		JsonArray tree = fragment?["skillTree"]?.AsArray() ?? new JsonArray();
		int[] nos = (call.Body["nos"]?.AsArray() ?? new JsonArray()).Select(n => (int)n).Distinct().ToArray();
		List<JsonNode> chain = nos.Select(no => tree.FirstOrDefault(x => (int)x["no"] == no)).ToList();
		if (chain.Any(n => n == null || (int)n["learnStatus"] == 2
			|| ((int)n["prevNo"] != 0 && !nos.Contains((int)n["prevNo"]) && !tree.Any(x => (int)x["no"] == (int)n["prevNo"] && (int)x["learnStatus"] == 2))))
			return Error(26001);	// ERR_FRAGMENT_NOT_LEARN
		return LearnFragmentNodes(call.Account["state"], fragment, chain);
	}

	// the nodes learned for their learnCost (soul and items). None to learn: ERR_FRAGMENT_NOT_LEARN; too little soul or too few
	// items: ERR_FRAGMENT_NOT_ENOUGH_SOUL / ERR_FRAGMENT_NOT_ENOUGH_ITEM. The answer: the boards, the items, the user's status
	JsonNode LearnFragmentNodes(JsonNode state, JsonNode fragment, List<JsonNode> chain)
	{
		if (fragment == null || chain.Count == 0) return Error(26001);	// ERR_FRAGMENT_NOT_LEARN
		JsonArray items = state["items"].AsArray();
		int soul = chain.Sum(n => (int?)n["learnCost"]?["soul"] ?? 0);
		var itemCost = chain.SelectMany(n => n["learnCost"]?["itemCost"]?.AsArray() ?? new JsonArray()).GroupBy(c => (int)c["iId"]).Select(g => new { iId = g.Key, num = g.Sum(c => (int)c["num"]) }).ToArray();
		if (((int?)state["userStatus"]["soul"] ?? 0) < soul) return Error(26002);	// ERR_FRAGMENT_NOT_ENOUGH_SOUL
		if (!itemCost.All(c => items.Any(i => (int)i["iId"] == c.iId && (int)i["num"] >= c.num))) return Error(26003);	// ERR_FRAGMENT_NOT_ENOUGH_ITEM
		AddTo(state["userStatus"], "soul", -soul);
		foreach (var c in itemCost) AddTo(items.First(i => (int)i["iId"] == c.iId), "num", -c.num);
		foreach (JsonNode n in chain)
		{
			n["learnStatus"] = 2;
			AddTo(fragment, "lv", 1);
			if ((int?)n["type"] == 1) AddTo(fragment, s_SoulBoardParams[(int)n["effectType"]], (int?)n["baseVal"] ?? 0);
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["fragments"] = new JsonArray(state["fragments"].AsArray().Select(f => (JsonNode)FragmentParam(f)).ToArray()),
			["afterItems"] = Copy(items), ["userStatus"] = Copy(state["userStatus"]) } };
	}

	// ExBoardModel.Param of a board: the account's board less its nodes
	static JsonObject FragmentParam(JsonNode fragment)
	{
		JsonObject param = Copy(fragment).AsObject();
		param.Remove("skillTree");
		return param;
	}
}
