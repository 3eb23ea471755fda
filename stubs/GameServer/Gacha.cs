// A stand-in for the game's server (not the server itself): the character and weapon gachas (UI_Gacha): the gachas on offer
// (Accounts.json "gachaMasterList", GachaMaster's shape; "weaponGachaMasterList") and a draw, which takes its crystals (a
// ticket gacha its tickets) and adds the card or weapon drawn to the account.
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
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["gachaMasterList"] = new JsonArray(m_Data[masters]?.AsArray().Where(g => ((int?)g["listId"] ?? 0) == list).Select(Copy).ToArray() ?? new JsonNode[0]),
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
			JsonNode[] tickets = state["items"].AsArray().Where(i => kinds.Contains((int)i["iId"])).ToArray();
			int need = (int?)gacha["costItem"]?["num"] ?? 1;
			if (tickets.Sum(i => (int)i["num"]) < need) return Error(39001);
			foreach (JsonNode item in tickets)
			{
				int used = System.Math.Min(need, (int)item["num"]);
				AddTo(item, "num", -used);
				need -= used;
				if ((int)item["num"] == 0) state["items"].AsArray().Remove(item);
			}
		}
		else
		{
			int cost = (int?)gacha["crystalNum"] ?? 0;
			if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
			AddTo(status, "crystal", -cost);
		}

		int draws = (int?)state["gachaDraws"] ?? 0;
		state["gachaDraws"] = draws + 1;
		JsonNode ad = ads[draws % ads.Count];
		JsonObject card = Copy(ad["card"]) as JsonObject ?? new JsonObject();
		card["ucId"] = NewId(state["cards"], "ucId");
		card["cId"] = (int)ad["cId"];
		state["cards"].AsArray().Add(card);
		JsonArray decks = state["decks"]?.AsArray() ?? new JsonArray();
		JsonObject unit = new JsonObject { ["ueId"] = NewId(new JsonArray(decks.SelectMany(d => d["units"].AsArray()).Select(Copy).ToArray()), "ueId"),
			["ucId"] = (string)card["ucId"], ["odrNo"] = -1 };
		foreach (JsonNode deck in decks) deck["units"].AsArray().Add(Copy(unit));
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

		int draws = (int?)state["weaponGachaDraws"] ?? 0;
		state["weaponGachaDraws"] = draws + 1;
		JsonNode ad = ads[draws % ads.Count];
		JsonObject weapon = Copy(ad["weapon"]) as JsonObject ?? new JsonObject();
		weapon["uwId"] = NewId(state["weapons"], "uwId");
		weapon["wId"] = (int)ad["wId"];
		weapon["name"] = (string)ad["name"];
		weapon["rar"] = (int)ad["rar"];
		state["weapons"].AsArray().Add(weapon);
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
