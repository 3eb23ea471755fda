// A stand-in for the game's server (not the server itself): the inn's weapon shop (UI_Inn's weapon states): enhance, evolve,
// sell, the ticket trade, the storage and the custom skills. A weapon's level table is its own data: each level up adds its
// "grow" (atk, def, hit, agi) and costs its cMoney; an evolution makes it its "evolved" weapon, for its eMoney and itemCost.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	static JsonArray WeaponsOf(JsonNode state) { return state["weapons"].AsArray(); }

	static JsonNode WeaponOf(JsonNode state, string uwId) { return WeaponsOf(state).FirstOrDefault(w => (string)w["uwId"] == uwId); }

	static int Money(JsonNode state) { return (int?)state["userStatus"]["money"] ?? 0; }

	// the weapon's level up by n: its level and stats (by its grow), as its level table has it
	static void LevelUp(JsonNode weapon, int n)
	{
		weapon["level"] = (int)weapon["level"] + n;
		foreach (string stat in new[] { "atk", "def", "hit", "agi" }) AddTo(weapon, stat, n * ((int?)weapon["grow"]?[stat] ?? 0));
	}

	// DeckGetCompoWeaponDataListModel (wId): the level table of the weapon wId, level 1 to its levelMax: its stats at each level
	// and the cost (cMoney) of the level up from it
	[Api("ajax/deck/getcompoweapondatalist")]
	JsonNode CompoWeaponDataList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode weapon = WeaponsOf(call.Account["state"]).FirstOrDefault(w => (int)w["wId"] == ((int?)call.Body["wId"] ?? -1));
		if (weapon == null) return Error(6016);	// ERR_DECK_NOT_FOUND_COMPO_WEAPON
		JsonArray levels = new JsonArray();
		for (int lv = 1; lv <= ((int?)weapon["levelMax"] ?? 1); lv++)
		{
			JsonNode at = Copy(weapon);
			LevelUp(at, lv - (int)weapon["level"]);
			levels.Add(new JsonObject { ["wId"] = (int)weapon["wId"], ["level"] = lv, ["cMoney"] = (int?)weapon["cMoney"] ?? 0,
				["atk"] = (int)at["atk"], ["def"] = (int)at["def"], ["hit"] = (int)at["hit"], ["agi"] = (int)at["agi"] });
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["compoWeapons"] = levels } };
	}

	// DeckCompoWeaponModel (uwId, up): the weapon's level up by up (to its levelMax at most), for up times its cMoney. The answer:
	// the weapon and the gold. Too little gold: ERR_DECK_NO_COMPO_WEAPON (the game checks it before it asks)
	[Api("ajax/deck/compoweapon")]
	JsonNode CompoWeapon(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonNode weapon = WeaponOf(state, (string)call.Body["uwId"]);
		if (weapon == null) return Error(6016);	// ERR_DECK_NOT_FOUND_COMPO_WEAPON
		int up = System.Math.Min((int?)call.Body["up"] ?? 1, (int)weapon["levelMax"] - (int)weapon["level"]);
		int cost = up * ((int?)weapon["cMoney"] ?? 0);
		if (up <= 0 || Money(state) < cost) return Error(6013);	// ERR_DECK_NO_COMPO_WEAPON
		AddTo(state["userStatus"], "money", -cost);
		LevelUp(weapon, up);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["money"] = Money(state), ["weapon"] = Copy(weapon) } };
	}

	// DeckEvolveWeaponModel (uwId, isAutoLevelUp): the weapon at its levelMax (isAutoLevelUp: levelled up to it first, for its
	// level ups' cMoney) becomes its "evolved" weapon (the same uwId, its custom skills kept), for its eMoney and the items of
	// its itemCost. The answer: the weapon, the gold and the account's items. Not at its levelMax, no evolution, too little gold
	// or too few items: ERR_DECK_NO_EVOLVE_WEAPON
	[Api("ajax/deck/evolveweapon")]
	JsonNode EvolveWeapon(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonNode weapon = WeaponOf(state, (string)call.Body["uwId"]);
		if (weapon == null) return Error(6016);	// ERR_DECK_NOT_FOUND_COMPO_WEAPON
		int levels = (int)weapon["levelMax"] - (int)weapon["level"];
		if ((bool?)call.Body["isAutoLevelUp"] != true && levels > 0) return Error(6014);	// ERR_DECK_NO_EVOLVE_WEAPON
		int cost = levels * ((int?)weapon["cMoney"] ?? 0) + ((int?)weapon["eMoney"] ?? 0);
		JsonArray items = state["items"].AsArray();
		JsonNode[] itemCost = weapon["itemCost"]?.AsArray().ToArray() ?? new JsonNode[0];
		bool enoughItems = itemCost.All(c => items.Any(i => (int)i["iId"] == (int)c["iId"] && (int)i["num"] >= (int)c["num"]));
		if (weapon["evolved"] == null || Money(state) < cost || !enoughItems) return Error(6014);	// ERR_DECK_NO_EVOLVE_WEAPON
		AddTo(state["userStatus"], "money", -cost);
		foreach (JsonNode c in itemCost) AddTo(items.First(i => (int)i["iId"] == (int)c["iId"]), "num", -(int)c["num"]);
		JsonObject evolved = Copy(weapon["evolved"]).AsObject();
		evolved["uwId"] = (string)weapon["uwId"];
		if (weapon["combine"] != null) evolved["combine"] = Copy(weapon["combine"]);
		WeaponsOf(state)[WeaponsOf(state).IndexOf(weapon)] = evolved;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["money"] = Money(state), ["weapon"] = Copy(evolved), ["items"] = Copy(items) } };
	}

	// the weapons in a deck's party or stock (a unit's uwId)
	static bool Equipped(JsonNode state, string uwId)
	{
		return state["decks"].AsArray().Any(d => d["units"].AsArray().Any(u => (string)u["uwId"] == uwId));
	}

	// the weapons of a warehouse: 0 the stock, 1 the storage
	static JsonArray WarehouseOf(JsonNode state, int warehouseId)
	{
		if (warehouseId == 0) return WeaponsOf(state);
		if (state["warehouse"] == null) state["warehouse"] = new JsonArray();
		return state["warehouse"].AsArray();
	}

	// DeckSellWeaponModel (warehouseId, uwid0..uwid9; "-1" for none): the weapons leave that warehouse for their sMoney. The
	// answer: the gold sold for, the gold and the warehouse's weapons. None: ERR_DECK_EMPTY_WEAPON_ID; one not there or in a
	// party: ERR_DECK_NOT_SELL_WEAPON
	[Api("ajax/deck/sellweapon")]
	JsonNode SellWeapon(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonArray weapons = WarehouseOf(state, (int?)call.Body["warehouseId"] ?? 0);
		string[] ids = Enumerable.Range(0, 10).Select(i => (string)call.Body["uwid" + i]).Where(id => id != null && id != "-1").ToArray();
		if (ids.Length == 0) return Error(6007);	// ERR_DECK_EMPTY_WEAPON_ID
		JsonNode[] sold = weapons.Where(w => ids.Contains((string)w["uwId"])).ToArray();
		if (sold.Length != ids.Length || ids.Any(id => Equipped(state, id))) return Error(6017);	// ERR_DECK_NOT_SELL_WEAPON
		int sellMoney = sold.Sum(w => (int?)w["sMoney"] ?? 0);
		foreach (JsonNode w in sold) weapons.Remove(w);
		AddTo(state["userStatus"], "money", sellMoney);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["sellMoney"] = sellMoney, ["money"] = Money(state), ["weapons"] = Copy(weapons) } };
	}

	// WarehouseListModel (warehouseId, dataType): the storage's weapons; no accessories
	[Api("ajax/weapon-warehouse/list")]
	JsonNode WarehouseList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weaponList"] = Copy(WarehouseOf(call.Account["state"], 1)), ["accessoryList"] = new JsonArray() } };
	}

	// WarehouseMoveWeaponModel (from, to, uwIds): the weapons move from the warehouse from to the warehouse to (0 the stock, 1 the
	// storage). The answer: both warehouses' weapons. One not there or in a party: ERR_DECK_NOT_UPDATE
	[Api("ajax/weapon-warehouse/move-weapon")]
	JsonNode WarehouseMoveWeapon(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonArray from = WarehouseOf(state, (int?)call.Body["from"] ?? 0), to = WarehouseOf(state, (int?)call.Body["to"] ?? 1);
		string[] ids = call.Body["uwIds"]?.AsArray().Select(id => id.ToString()).ToArray() ?? new string[0];
		JsonNode[] moved = from.Where(w => ids.Contains((string)w["uwId"])).ToArray();
		if (from == to || moved.Length == 0 || moved.Length != ids.Length || ids.Any(id => Equipped(state, id))) return Error(6002);	// ERR_DECK_NOT_UPDATE
		foreach (JsonNode w in moved) { from.Remove(w); to.Add(w); }
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["fromWarehouse"] = new JsonObject { ["weaponList"] = Copy(from) },
			["toWarehouse"] = new JsonObject { ["weaponList"] = Copy(to) } } };
	}

	// WeaponTradeListForItemModel: the weapons traded for items (Accounts.json "weaponTradesForItem", each with its requiredItems)
	[Api("ajax/deck/weapon-trade-list-for-item")]
	JsonNode WeaponTradeListForItem(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["tradeList"] = Copy(m_Data["weaponTradesForItem"]) ?? new JsonArray() } };
	}

	// ExeWeaponTradeListForItemModel (wId, itemIds, itemNums): the weapon wId of the trade list joins the stock for its
	// requiredItems. The answer: the items, the weapon and the stock. No such trade or too few items: ERR_DECK_NOT_TRADE_WEAPON
	[Api("ajax/deck/exe-weapon-trade-for-item")]
	JsonNode ExeWeaponTradeForItem(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonArray items = state["items"].AsArray();
		JsonNode trade = m_Data["weaponTradesForItem"]?.AsArray().FirstOrDefault(t => (int)t["wId"] == ((int?)call.Body["wId"] ?? -1));
		JsonNode[] required = trade?["requiredItems"]?.AsArray().ToArray() ?? new JsonNode[0];
		if (trade == null || !required.All(r => items.Any(i => (int)i["iId"] == (int)r["id"] && (int)i["num"] >= (int)r["num"]))) return Error(6019);	// ERR_DECK_NOT_TRADE_WEAPON
		foreach (JsonNode r in required) AddTo(items.First(i => (int)i["iId"] == (int)r["id"]), "num", -(int)r["num"]);
		JsonObject weapon = Copy(trade).AsObject();
		weapon.Remove("requiredItems");
		weapon["uwId"] = NewId(new JsonArray(WeaponsOf(state).Concat(WarehouseOf(state, 1)).Select(Copy).ToArray()), "uwId");
		WeaponsOf(state).Add(weapon);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["items"] = Copy(items), ["tradeWeapon"] = Copy(weapon), ["weapons"] = Copy(WeaponsOf(state)) } };
	}

	// DeckCustomWeaponSkillModel (uwId): each open slot of the weapon's custom skills (combine.csStatusN) that is not locked
	// (csLockN) takes the next skill of Accounts.json "combineSkills" (its cs* fields), for the costs of the combine list
	// ("combineCosts": gold, type 2, and items, type 8). The answer: the stock, the items and the gold. No open slot, too little
	// gold or too few items: ERR_DECK_NO_COMPO_WEAPON
	[Api("ajax/deck/execombineskill")]
	JsonNode ExeCombineSkill(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode state = call.Account["state"];
		JsonNode combine = WeaponOf(state, (string)call.Body["uwId"])?["combine"];
		JsonArray items = state["items"].AsArray();
		JsonNode[] costs = m_Data["combineCosts"]?.AsArray().ToArray() ?? new JsonNode[0];
		int gold = costs.Where(c => (int)c["type"] == 2).Sum(c => (int)c["num"]);
		JsonNode[] itemCosts = costs.Where(c => (int)c["type"] == 8).ToArray();
		int[] slots = Enumerable.Range(1, 3).Where(n => combine != null && ((int?)combine["csStatus" + n] ?? 0) > 0 && ((int?)combine["csLock" + n] ?? 0) == 0).ToArray();
		if (slots.Length == 0 || Money(state) < gold || !itemCosts.All(c => items.Any(i => (int)i["iId"] == (int)c["id"] && (int)i["num"] >= (int)c["num"])))
			return Error(6013);	// ERR_DECK_NO_COMPO_WEAPON
		AddTo(state["userStatus"], "money", -gold);
		foreach (JsonNode c in itemCosts) AddTo(items.First(i => (int)i["iId"] == (int)c["id"]), "num", -(int)c["num"]);
		JsonNode[] skills = m_Data["combineSkills"].AsArray().ToArray();
		foreach (int n in slots)
		{
			int now = System.Array.FindIndex(skills, k => (int)k["csId"] == ((int?)combine["csId" + n] ?? -1));
			foreach (var field in skills[(now + 1) % skills.Length].AsObject()) combine[field.Key + n] = Copy(field.Value);
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weapons"] = Copy(WeaponsOf(state)), ["items"] = Copy(items), ["money"] = Money(state) } };
	}

	// WeaponCustomLockModel (uwId, lockNo): the weapon's custom skill slots lockNo (1..3) are locked (csLockN 1), the others not.
	// The answer: the weapon. A slot not open: ERR_DECK_NOT_UPDATE
	[Api("ajax/deck/combine-skill-lock")]
	JsonNode CombineSkillLock(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode weapon = WeaponOf(call.Account["state"], (string)call.Body["uwId"]);
		int[] locked = call.Body["lockNo"]?.AsArray().Select(n => (int)n).ToArray() ?? new int[0];
		if (weapon?["combine"] == null || locked.Any(n => ((int?)weapon["combine"]["csStatus" + n] ?? 0) == 0)) return Error(6002);	// ERR_DECK_NOT_UPDATE
		for (int n = 1; n <= 3; n++) weapon["combine"]["csLock" + n] = locked.Contains(n) ? 1 : 0;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weapon"] = Copy(weapon) } };
	}
}
