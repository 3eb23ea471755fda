// A stand-in for the game's server (not the server itself): the Area map's opening sequence and the Area's own requests:
// the daily login bonus (the account's "loginBonus": the day's roulette, RouletteModel.Param; its reward goes to the present
// box once a day) and blank art for the roulette; the event board of a location (the account's "eventBoard": its quest sets,
// one posted at a time, and what posting the next costs in gold), the event tower's floors (the account's "eventTower") and
// the series events' pages (Accounts.json "seriesEvents", the list an area's entry button names); the random drop rewards
// and the weapon enhancement the register check hands the Area (the account's "randomDropRewards", "weaponEnhance"); an
// area's stories (the world map's area info); a trip's completion reward (jet travel).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// DailyBonusModel: the first ask of the day of an account that has a login bonus gets the day's roulette (rouletteReward,
	// the section hit: hitId) and the hit's reward in its present box; any other ask, and an account without one, no bonus
	// (the model's initializers: no roulette, no login events)
	[Api("ajax/user/loginbonus")]
	JsonNode LoginBonus(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonObject bonus = state["loginBonus"] as JsonObject;
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (bonus == null || (string)bonus["day"] == today) return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };

		JsonObject roulette = bonus["roulette"].AsObject();
		JsonNode reward = roulette["sections"].AsArray().First(s => (int)s["id"] == (int)roulette["hitId"])["reward"];
		int count = ((int?)bonus["totalLoginCount"] ?? 0) + 1;
		bonus["day"] = today;
		bonus["totalLoginCount"] = count;
		JsonArray presents = PresentsOf(call.Account);
		JsonObject present = new JsonObject { ["id"] = "lb" + count, ["type"] = (int)reward["rewardType"], ["num"] = (int)reward["rewardNum"],
			["name"] = (string)reward["name"], ["comment"] = "Login bonus" };
		if ((int)reward["rewardType"] == 8) present["iId"] = (int)reward["rewardId"];	// PresentModel.Param.TypeIndex: 8 an item
		presents.Add(present);
		state["userStatus"]["presentNum"] = presents.Count;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["rouletteReward"] = Copy(roulette), ["totalLoginCount"] = count, ["presentNum"] = presents.Count } };
	}

	// EventBoardListModel (EventBoardListSendParam: lid): the board's posted quests, the account's status (the game reads its
	// gold from it), the board's name, rank, texts and what posting new quests costs
	[Api("ajax/event-board/list")]
	JsonNode EventBoardList(Call call)
	{
		JsonObject board = call.Account?["state"]?["eventBoard"] as JsonObject;
		if (board == null || (int)board["locationId"] != ((int?)call.Body["lid"] ?? 0)) return Error(1);
		return EventBoardAnswer(call.Account, board);
	}

	// the same after the board's next quests are posted (reset-seed): their cost taken from the account's gold (the game
	// checks the gold first; ERR_CITY_MONEY, 12008, when short)
	[Api("ajax/event-board/reset-seed")]
	JsonNode EventBoardReset(Call call)
	{
		JsonObject board = call.Account?["state"]?["eventBoard"] as JsonObject;
		if (board == null || (int)board["locationId"] != ((int?)call.Body["lid"] ?? 0)) return Error(1);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		int cost = (int)board["resetMoney"];
		if ((int)status["money"] < cost) return Error(12008);
		status["money"] = (int)status["money"] - cost;
		board["seed"] = ((int)board["seed"] + 1) % board["sets"].AsArray().Count;
		return EventBoardAnswer(call.Account, board);
	}

	JsonNode EventBoardAnswer(JsonObject account, JsonObject board)
	{
		JsonObject result = new JsonObject { ["quests"] = Copy(board["sets"][(int)board["seed"]]), ["userStatus"] = Copy(account["state"]["userStatus"]) };
		foreach (string field in new[] { "boardName", "resetMoney", "userEventBoardRank", "eventBoardText" }) result[field] = Copy(board[field]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// EventTowerModel (SendParam: locationId, mode): the tower's floors, its quests
	[Api("ajax/event-board/tower")]
	JsonNode EventTower(Call call)
	{
		JsonObject tower = call.Account?["state"]?["eventTower"] as JsonObject;
		if (tower == null || (int)tower["locationId"] != ((int?)call.Body["locationId"] ?? 0)) return Error(1);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["questList"] = Copy(tower["questList"]) } };
	}

	// SeriesEventModel (SendParam: listId): the series' pages (Accounts.json "seriesEvents": its news pages and the events
	// each links to)
	[Api("ajax/package-event/list")]
	JsonNode SeriesEventList(Call call)
	{
		JsonNode series = (m_Data["seriesEvents"] as JsonArray)?.FirstOrDefault(e => (int)e["id"] == ((int?)call.Body["listId"] ?? 0));
		if (series == null) return Error(1);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(series) };
	}

	// RandomDropRewardModel.Receive (SendParam: rewardType, randomDropGroupId, rewardId): the accessory picked from the group's
	// drops (the account's "randomDropRewards", which the register check hands the game) joins the account's accessories, and
	// the drops are gone; the account's status, decks and accessories
	[Api("ajax/random-drop-reward/receive")]
	JsonNode RandomDropReceive(Call call)
	{
		JsonObject state = call.Account?["state"] as JsonObject;
		JsonArray drops = RandomDropsOf(state, (int?)call.Body["randomDropGroupId"] ?? 0);
		JsonNode drop = drops?.FirstOrDefault(d => (int)d["aId"] == ((int?)call.Body["rewardId"] ?? 0));
		if (drop == null) return Error(1);
		if (state["accessories"] == null) state["accessories"] = new JsonArray();
		JsonArray accessories = state["accessories"].AsArray();
		JsonObject accessory = Copy(drop).AsObject();
		accessory["uaId"] = (accessories.Count + 1).ToString();
		accessories.Add(accessory);
		return RandomDropsTaken(state, drops);
	}

	// RandomDropRewardModel.Sell (SendParam: rewardType, randomDropGroupId): all the group's drops sold, their price (sMoney)
	// added to the account's gold, and the drops are gone
	[Api("ajax/random-drop-reward/sell-all")]
	JsonNode RandomDropSellAll(Call call)
	{
		JsonObject state = call.Account?["state"] as JsonObject;
		JsonArray drops = RandomDropsOf(state, (int?)call.Body["randomDropGroupId"] ?? 0);
		if (drops == null) return Error(1);
		state["userStatus"]["money"] = (int)state["userStatus"]["money"] + drops.Sum(d => (int?)d["sMoney"] ?? 0);
		return RandomDropsTaken(state, drops);
	}

	// the drops of the group (one of the account's random drop rewards' accessory groups); null: none
	static JsonArray RandomDropsOf(JsonObject state, int group)
	{
		return (state?["randomDropRewards"]?["accessory"] as JsonArray)?.Select(a => a["drops"] as JsonArray)
			.FirstOrDefault(d => d != null && d.Any(x => (int)x["randomDropGroupId"] == group));
	}

	JsonNode RandomDropsTaken(JsonObject state, JsonArray drops)
	{
		JsonArray groups = state["randomDropRewards"]["accessory"].AsArray();
		groups.Remove(groups.First(g => g["drops"] == drops));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userStatus"] = Copy(state["userStatus"]),
			["decks"] = Copy(state["decks"]), ["accessories"] = Copy(state["accessories"]) } };
	}

	// WeaponEnhanceModel (SendExecParam: isUpdate): the account's pending weapon enhancement (its "weaponEnhance", which the
	// register check hands the game) decided: 1 takes the new values (getParam) in place of the ones the weapon holds
	// (prevParam), 0 keeps them; the enhancement is no longer pending. The weapon as it is now
	[Api("ajax/weapon-enhance/exec")]
	JsonNode WeaponEnhanceExec(Call call)
	{
		JsonObject state = call.Account?["state"] as JsonObject;
		JsonObject enhance = state?["weaponEnhance"] as JsonObject;
		JsonObject weapon = enhance == null ? null : state["weapons"].AsArray().FirstOrDefault(w => (string)w["uwId"] == (string)enhance["uwId"]) as JsonObject;
		if (weapon == null) return Error(1);
		if ((int?)call.Body["isUpdate"] == 1)
			foreach (string stat in new[] { "atk", "def", "hit", "elemAtk" })
				weapon[stat] = ((int?)weapon[stat] ?? 0) - ((int?)enhance["prevParam"]?[stat]?["value"] ?? 0) + ((int?)enhance["getParam"][stat]["value"] ?? 0);
		state.Remove("weaponEnhance");
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weapon"] = Copy(weapon) } };
	}

	// AreaTalkModel (AreaTalkListSendParam: aid): the area's stories, by difficulty (the area's "talkList" in Accounts.json;
	// an area without one has none)
	[Api("ajax/area/talklist")]
	JsonNode AreaTalkList(Call call)
	{
		JsonNode area = m_Data["areas"].AsArray().FirstOrDefault(a => (int)a["areaId"] == ((int?)call.Body["aid"] ?? 0));
		return new JsonObject { ["error"] = 0, ["result"] = Copy(area?["talkList"]) ?? new JsonObject() };
	}

	// JetTravelGetRewardModel (PostParameter: eid, qm): a trip's completion reward of the mode (0 normal, 1 hard, 2 nightmare)
	// received once it can be (rewardGetStatus 1, then 2): it goes to the present box; the presents' count
	[Api("ajax/jet-travel/get-complete-reward")]
	JsonNode JetTravelCompleteReward(Call call)
	{
		JsonNode trip = JetTravelTrip(call);
		string mode = new[] { "normalCompData", "hardCompData", "nightmareCompData" }.ElementAtOrDefault((int?)call.Body["qm"] ?? -1);
		JsonObject done = mode == null ? null : trip?[mode] as JsonObject;
		if (done == null || (int)done["rewardGetStatus"] != 1 || done["rewardData"] == null) return Error(1);
		done["rewardGetStatus"] = 2;
		JsonArray presents = PresentsOf(call.Account);
		JsonObject present = Copy(done["rewardData"]).AsObject();
		present["id"] = "jt" + (int)trip["id"] + "_" + (int)call.Body["qm"];
		present["comment"] = "Trip reward";
		presents.Add(present);
		call.Account["state"]["userStatus"]["presentNum"] = presents.Count;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["presentNum"] = presents.Count } };
	}

	// The roulette's model, its back and the rewards' models (Roulette/Models/*.prefab), the accessories' pictures
	// (Accessory/Textures/...), the random drops' screen, its items and result (Event/RandomAccessory/Prefab/...): blank placeholders
	[Asset("Roulette/")]
	[Asset("Accessory/")]
	[Asset("Event/RandomAccessory/")]
	byte[] RouletteArt(Call call) { return new byte[0]; }
}
