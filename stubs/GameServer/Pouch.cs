// A stand-in for the game's server (not the server itself): the pouch's other screens (UI_ItemList's consumption tab):
// the Catora shop's list and a lucky bag opened; and the Inn's costume change (UI_ChangeCostumeMenu): its photo studio and a costume worn.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// CatoraShopItemModel: the Catora shop's items (the account's "catoraShopList", in the model's shape); the screen
	// (UI_CatoraShop) only lists them: it sends no exchange
	[Api("ajax/catorashop/shopitemlist")]
	JsonNode CatoraShopItemList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode list = call.Account["state"]["catoraShopList"] ?? new JsonArray();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["catoraShopList"] = Copy(list) } };
	}

	// LuckyBagResultModel (iId): one bag (cId 102000) opened: what it holds (the item's "bag": rank, name, type, value
	// "id,num", viewType) goes into the account: gold (type 2, "gold,1") or items (8, "iId,num"); the answer is the bag's
	// contents (the game takes one bag from its own stock). Error: 16001 no such item, 16004 ERR_ITEM_NOT_USE none left
	[Api("ajax/item/useluckybag")]
	JsonNode UseLuckyBag(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonArray items = state["items"].AsArray();
		JsonNode bag = items.FirstOrDefault(x => (int)x["iId"] == (int?)call.Body["iId"] && (int?)x["cId"] == 102000);
		if (bag == null) return Error(16001);
		if ((int)bag["num"] <= 0) return Error(16004);
		JsonNode result = bag["bag"];
		string[] value = ((string)result["value"]).Split(',');
		int id = int.Parse(value[0]), num = value.Length > 1 ? int.Parse(value[1]) : 1;
		AddTo(bag, "num", -1);
		if ((int)bag["num"] <= 0) items.Remove(bag);
		switch ((int)result["type"])
		{
			case 2: AddTo(state["userStatus"], "money", id * num); break;
			case 8:
				JsonNode item = items.FirstOrDefault(x => (int)x["iId"] == id);
				if (item != null) AddTo(item, "num", num);
				break;
		}
		return new JsonObject { ["error"] = 0, ["result"] = Copy(result) };
	}

	// PhotoStudioInfoModel (cId): the costume change's photo studio for the card (UI_ChangeCostumeMenu.Open): the card's
	// "photoStudio" (isActive, actionList), none when it has no such entry
	[Api("ajax/photo-studio/info")]
	JsonNode PhotoStudioInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode card = call.Account["state"]["cards"].AsArray().FirstOrDefault(c => (int)c["cId"] == (int?)call.Body["cId"]);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(card?["photoStudio"]) ?? new JsonObject() };
	}

	// DeckCardChangeModel (ucId, cId): the card dressed in one of its costumes (its "changeCardInfo": the costume's cardId
	// and modelId become the card's); the card comes back and the decks are left to the game (RefreshDecks).
	// A costume the card does not hold or one still locked: 6030 ERR_DECK_NOT_CHANGE_CARD
	[Api("ajax/deck/change-card")]
	JsonNode DeckChangeCard(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode card = call.Account["state"]["cards"].AsArray().FirstOrDefault(c => (string)c["ucId"] == (string)call.Body["ucId"]);
		int cId = int.TryParse((string)call.Body["cId"], out int id) ? id : 0;
		JsonNode costume = card?["changeCardInfo"]?.AsArray().FirstOrDefault(c => (int)c["cardId"] == cId);
		if (costume == null || ((int?)costume["isLocked"] ?? 0) != 0) return Error(6030);
		card["cId"] = cId;
		card["modelId"] = (int)costume["modelId"];
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["card"] = Copy(card) } };
	}

	// ChangeCardLockModel (ucId, cId): why a locked costume cannot be worn yet (the dialog's text)
	[Api("ajax/deck/change-card-lock-text")]
	JsonNode DeckChangeCardLockText(Call call)
	{
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["lockText"] = "Not yet unlocked." } };
	}
}
