// A stand-in for the game's server (not the server itself): the character gacha (UI_Gacha): the gachas on offer
// (Accounts.json "gachaMasterList", GachaMaster's shape) and a draw, which takes its crystals and adds the card drawn
// to the account.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GachaInfoModel: the gachas, the account's items
	[Api("ajax/gacha/info")]
	JsonNode GachaInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["gachaMasterList"] = Copy(m_Data["gachaMasterList"]) ?? new JsonArray(),
				["items"] = Copy(call.Account["state"]["items"]),
			},
		};
	}

	// GachaExeModel: the gacha's crystalNum taken (Error 1008 ERR_CRYSTAL_NOT_ENOUGH when short); the card drawn (its
	// cardAds in turn, one a draw) joins the account's cards and, as a unit out of the party, each of its decks
	[Api("ajax/gacha/exe")]
	JsonNode GachaExe(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode gacha = m_Data["gachaMasterList"]?.AsArray().FirstOrDefault(g => (int)g["id"] == (int?)call.Body["id"]);
		JsonArray ads = gacha?["cardAds"]?.AsArray();
		if (ads == null || ads.Count == 0) return Error(7001);	// ERR_GACHA_EXE_INVALID: no such gacha
		JsonObject state = call.Account["state"].AsObject();
		JsonNode status = state["userStatus"];
		int cost = (int?)gacha["crystalNum"] ?? 0;
		if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
		AddTo(status, "crystal", -cost);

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
				["userCards"] = new JsonArray(Copy(card)),
				["units"] = new JsonArray(unit),
				["order"] = new JsonArray(new JsonObject { ["cId"] = (int)card["cId"], ["elementType"] = (int?)card["elementType"] ?? 0, ["card"] = Copy(card) }),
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
