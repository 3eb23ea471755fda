// A stand-in for the game's server (not the server itself): the inn (UI_Inn): its top's info and the party edited.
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

	// WeaponCustomListModel (the weapon shop's combine, its list): the account's weapons; no accessories, no rune costs
	[Api("ajax/deck/combineweaponlist")]
	JsonNode CombineWeaponList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weapons"] = Copy(call.Account["state"]["weapons"]) ?? new JsonArray(),
			["accessories"] = new JsonArray(), ["costs"] = new JsonArray(), ["maxLockable"] = 1 } };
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
}
