// A stand-in for the game's server (not the server itself): the character and weapon gachas (UI_Gacha): the gachas on offer
// (Accounts.json "gachaMasterList", GachaMaster's shape; "weaponGachaMasterList") and a draw, which takes its crystals (a
// ticket gacha its tickets, a prism-stone gacha, isCrystalGacha false, its prism stones) and adds the card or weapon drawn to the
// account.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GachaInfoModel: the gachas on offer (id 0) or those of the revival or ticket gacha of that id (a master's "listId"), the
	// account's items; the revival and ticket gachas listed in their tabs (Accounts.json "revivalGachaInfo", "ticketGachaInfo",
	// GachaRevivalModel's shape) and the rate page (a path on this host, as the game opens it)
	[Api("ajax/gacha/info")]
	[Api("ajax/ticket-gacha/info")]
	JsonNode GachaInfo(Call call) { return GachaInfoOf(call, "gachaMasterList"); }

	JsonNode GachaInfoOf(Call call, string masters)
	{
		if (call.Account == null) return Error(1004);
		int list = (int?)call.Body["id"] ?? 0;
		// in the tutorial the guides point at the list's first gacha (UI_Gacha.TutorialGachaCharaTop, TutorialGachaWeaponTop:
		// m_ObjectListItems[0]), drawn for crystals: the prism-stone gachas (isCrystalGacha false) are not offered then
		bool tutorial = ((int?)call.Account["tutorial"] ?? TutorialComplete) < TutorialComplete;
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["gachaMasterList"] = new JsonArray(m_Data[masters]?.AsArray().Where(g => ((int?)g["listId"] ?? 0) == list && !(tutorial && (bool?)g["isCrystalGacha"] == false)).Select(Copy).ToArray() ?? new JsonNode[0]),
				["items"] = Copy(call.Account["state"]["items"]),
				["revivalGachaInfo"] = Copy(m_Data["revivalGachaInfo"]),
				["ticketGachaInfo"] = Copy(m_Data["ticketGachaInfo"]),
				["rateUrl"] = Copy(m_Data["gachaRateUrl"]),
			},
		};
	}

	// GachaExeModel: the gacha's crystalNum taken (Error 1008 ERR_CRYSTAL_NOT_ENOUGH when short), or for a ticket gacha
	// (TicketGachaExeSendParam) its costItem's num of the tickets from the pouch (Error 39001 ERR_TICKET_GACHA_EXE_INVALID
	// when short); the card drawn (its cardAds in turn, one a draw) joins the account's cards and, as a unit out of the party,
	// each of its decks
	[Api("ajax/gacha/exe")]
	[Api("ajax/ticket-gacha/exe")]
	JsonNode GachaExe(Call call)
	{
		if (call.Account == null) return Error(1004);
		bool ticket = call.Path == "ajax/ticket-gacha/exe";
		JsonNode gacha = m_Data["gachaMasterList"]?.AsArray().FirstOrDefault(g => (int)g["id"] == (int?)call.Body[ticket ? "gId" : "id"]);
		JsonArray ads = gacha?["cardAds"]?.AsArray();
		if (ads == null || ads.Count == 0) return Error(7001);	// ERR_GACHA_EXE_INVALID: no such gacha
		JsonObject state = call.Account["state"].AsObject();
		JsonNode status = state["userStatus"];
		if (ticket)
		{
			int[] kinds = gacha["costItem"]?["iIds"]?.AsArray().Select(i => (int)i).ToArray() ?? new int[0];
			if (!TakeItems(state, kinds, (int?)gacha["costItem"]?["num"] ?? 1)) return Error(39001);
		}
		else
		{
			int cost = (int?)gacha["crystalNum"] ?? 0;
			if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
			AddTo(status, "crystal", -cost);
		}

		JsonObject card = DrawCard(state, ads, out JsonObject unit);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["crystal"] = (int)status["crystal"],
				["presentNum"] = PresentsOf(call.Account).Count,
				["items"] = Copy(state["items"]),
				["userCards"] = new JsonArray(Copy(card)),
				["units"] = new JsonArray(unit),
				["order"] = new JsonArray(new JsonObject { ["cId"] = (int)card["cId"], ["elementType"] = (int?)card["elementType"] ?? 0, ["card"] = Copy(card) }),
			},
		};
	}

	// the card of the gacha's cardAds in turn (one a draw, the account's count of draws) joins the account's cards and, as a unit
	// out of the party, each of its decks
	JsonObject DrawCard(JsonObject state, JsonArray ads, out JsonObject unit)
	{
		int draws = (int?)state["gachaDraws"] ?? 0;
		state["gachaDraws"] = draws + 1;
		JsonNode ad = ads[draws % ads.Count];
		JsonObject card = Copy(ad["card"]) as JsonObject ?? new JsonObject();
		card["ucId"] = NewId(state["cards"], "ucId");
		card["cId"] = (int)ad["cId"];
		state["cards"].AsArray().Add(card);
		JsonArray decks = state["decks"]?.AsArray() ?? new JsonArray();
		unit = new JsonObject { ["ueId"] = NewId(new JsonArray(decks.SelectMany(d => d["units"].AsArray()).Select(Copy).ToArray()), "ueId"),
			["ucId"] = (string)card["ucId"], ["odrNo"] = -1 };
		foreach (JsonNode deck in decks) deck["units"].AsArray().Add(Copy(unit));
		return card;
	}

	// need of the pouch's items of those kinds taken (an item used up leaves the pouch); false, and nothing taken, when short
	static bool TakeItems(JsonObject state, int[] kinds, int need)
	{
		JsonNode[] items = state["items"].AsArray().Where(i => kinds.Contains((int)i["iId"])).ToArray();
		if (items.Sum(i => (int)i["num"]) < need) return false;
		foreach (JsonNode item in items)
		{
			int used = System.Math.Min(need, (int)item["num"]);
			AddTo(item, "num", -used);
			need -= used;
			if ((int)item["num"] == 0) state["items"].AsArray().Remove(item);
		}
		return true;
	}

	// GachaExeModel from UI_Gacha.RequestExeCatoraGacha (a gacha whose isCrystalGacha is false, GachaExeSendParam's id): its
	// crystalNum of prism stones (item 10000010, UI_Gacha.GetCharaPrismStone) taken from the pouch (Error 1008
	// ERR_CRYSTAL_NOT_ENOUGH when short), the card drawn as the crystal gachas draw it; the pouch after it (userItemList, which
	// the game takes as its items)
	[Api("ajax/catoragacha/exe")]
	JsonNode CatoraGachaExe(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode gacha = m_Data["gachaMasterList"]?.AsArray().FirstOrDefault(g => (int)g["id"] == (int?)call.Body["id"] && (bool?)g["isCrystalGacha"] == false);
		JsonArray ads = gacha?["cardAds"]?.AsArray();
		if (ads == null || ads.Count == 0) return Error(7001);
		JsonObject state = call.Account["state"].AsObject();
		if (!TakeItems(state, new[] { 10000010 }, (int?)gacha["crystalNum"] ?? 0)) return Error(1008);
		JsonObject card = DrawCard(state, ads, out JsonObject unit);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["crystal"] = (int)state["userStatus"]["crystal"],
				["presentNum"] = PresentsOf(call.Account).Count,
				["userItemList"] = Copy(state["items"]),
				["userCards"] = new JsonArray(Copy(card)),
				["units"] = new JsonArray(unit),
				["order"] = new JsonArray(new JsonObject { ["cId"] = (int)card["cId"], ["elementType"] = (int?)card["elementType"] ?? 0, ["card"] = Copy(card) }),
			},
		};
	}

	// GachaWeaponInfoModel: the weapon gachas (Accounts.json "weaponGachaMasterList", GachaWeaponInfoModel.Param.Info's
	// shape), as the gachas' info
	[Api("ajax/gacha/weaponinfo")]
	JsonNode GachaWeaponInfo(Call call) { return GachaInfoOf(call, "weaponGachaMasterList"); }

	// GachaWeaponExeModel: the gacha's crystalNum taken (Error 1008 when short); the weapon drawn (its weaponAds in turn,
	// one a draw, the ad's "weapon" its data) joins the account's weapons
	[Api("ajax/gacha/weaponexe")]
	JsonNode GachaWeaponExe(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode gacha = m_Data["weaponGachaMasterList"]?.AsArray().FirstOrDefault(g => (int)g["id"] == (int?)call.Body["gId"]);
		JsonArray ads = gacha?["weaponAds"]?.AsArray();
		if (ads == null || ads.Count == 0) return Error(7001);
		JsonObject state = call.Account["state"].AsObject();
		JsonNode status = state["userStatus"];
		int cost = (int?)gacha["crystalNum"] ?? 0;
		if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
		AddTo(status, "crystal", -cost);

		JsonObject weapon = DrawWeapon(state, ads);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["crystal"] = (int)status["crystal"],
				["presentNum"] = PresentsOf(call.Account).Count,
				["weapons"] = new JsonArray(Copy(weapon)),
			},
		};
	}

	// the weapon of the gacha's weaponAds in turn (one a draw, the ad's "weapon" its data) joins the account's weapons
	static JsonObject DrawWeapon(JsonObject state, JsonArray ads)
	{
		int draws = (int?)state["weaponGachaDraws"] ?? 0;
		state["weaponGachaDraws"] = draws + 1;
		JsonNode ad = ads[draws % ads.Count];
		JsonObject weapon = Copy(ad["weapon"]) as JsonObject ?? new JsonObject();
		weapon["uwId"] = NewId(state["weapons"], "uwId");
		weapon["wId"] = (int)ad["wId"];
		weapon["name"] = (string)ad["name"];
		weapon["rar"] = (int)ad["rar"];
		state["weapons"].AsArray().Add(weapon);
		return weapon;
	}

	// GachaWeaponExeModel from UI_Gacha.RequestExeCatoraGachaWeapon (a weapon gacha whose isCrystalGacha is false,
	// GachaWeaponExeSendParam's gId): its crystalNum of weapon prism stones (item 10000011, UI_Gacha.GetWeaponPrismStone) taken
	// from the pouch (Error 1008 when short), the weapon drawn as the crystal gacha draws it; the pouch after it (userItemList)
	[Api("ajax/catoragacha/weaponexe")]
	JsonNode CatoraGachaWeaponExe(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode gacha = m_Data["weaponGachaMasterList"]?.AsArray().FirstOrDefault(g => (int)g["id"] == (int?)call.Body["gId"] && (bool?)g["isCrystalGacha"] == false);
		JsonArray ads = gacha?["weaponAds"]?.AsArray();
		if (ads == null || ads.Count == 0) return Error(7001);
		JsonObject state = call.Account["state"].AsObject();
		if (!TakeItems(state, new[] { 10000011 }, (int?)gacha["crystalNum"] ?? 0)) return Error(1008);
		JsonObject weapon = DrawWeapon(state, ads);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["crystal"] = (int)state["userStatus"]["crystal"],
				["presentNum"] = PresentsOf(call.Account).Count,
				["userItemList"] = Copy(state["items"]),
				["weapons"] = new JsonArray(Copy(weapon)),
			},
		};
	}

	// MenuFooterDataModel (the footer's data again, asked when the gacha footer's PRESENT page, UI_FooterMainButtonGacha.OnSubButton,
	// closes): the account's "footerData" (BaseModel.FooterData: presentUrl, the page on this host the PRESENT button opens), as
	// the register check and the take-over login give it
	[Api("ajax/footer/list")]
	JsonNode FooterList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(call.Account["state"]["footerData"]) ?? new JsonObject() };
	}

	// UserPurchaseItemListModel (UI_Purchase, opened when the crystals are too few): the crystals the store sells
	// (Accounts.json "purchaseItems"). The purchase itself is the store's (Native.RequestPurchase): none here, so not
	// purchased and nothing granted
	[Api("ajax/gold/purchaseitemlist")]
	JsonNode GoldPurchaseItemList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["shopList"] = Copy(m_Data["purchaseItems"]) ?? new JsonArray() } };
	}

	// UserCanPurchaseModel: the account may buy the item (checked before the store is asked)
	[Api("ajax/gold/canpurchase")]
	JsonNode GoldCanPurchase(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// the gacha screen's art is missing: a blank placeholder
	[Asset("OutGame/CharacterGacha/")]
	[Asset("OutGame/WeaponGacha/")]
	byte[] GachaArt(Call call) { return new byte[0]; }
}
