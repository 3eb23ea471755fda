// A stand-in for the game's server (not the server itself): the trading card album (ajax/trading-card/...).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// The album's cards: which ones there are and who is on them (TradingCardDetailModel.Param); the account holds the ones it
	// has collected (state.tradingCards: id, rarity, isNew, hasRentalCard)
	static readonly JsonArray s_TradingCards = (JsonArray)JsonNode.Parse(@"[
		{ ""tradingCardId"": 1, ""charaName"": ""アイリス"", ""rarity"": 5, ""cardId"": 10100010, ""elementType"": 5, ""weaponId"": 1, ""evolveStep"": 1 },
		{ ""tradingCardId"": 2, ""charaName"": ""カモメ"", ""rarity"": 3, ""elementType"": 2, ""evolveStep"": 1 },
		{ ""tradingCardId"": 3, ""charaName"": ""ヘレナ"", ""rarity"": 4, ""elementType"": 1, ""evolveStep"": 1 }
	]");
	const int TradingCardsPerPage = 25;	// UI_TradingCardAlbum: 25 icons a page

	// TradingCardListModel (trading-card/list): the page asked of every card, the ones not collected locked
	[Api("ajax/trading-card/list")]
	JsonNode TradingCardList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray owned = call.Account["state"]["tradingCards"]?.AsArray() ?? new JsonArray();
		int maxPage = Math.Max(1, (s_TradingCards.Count + TradingCardsPerPage - 1) / TradingCardsPerPage);
		int page = Math.Clamp((int?)call.Body["page"] ?? 0, 0, maxPage - 1);
		JsonArray cards = new JsonArray();
		foreach (JsonNode card in s_TradingCards.Skip(page * TradingCardsPerPage).Take(TradingCardsPerPage))
		{
			JsonNode mine = owned.FirstOrDefault(c => (int)c["id"] == (int)card["tradingCardId"]);
			cards.Add(new JsonObject { ["id"] = (int)card["tradingCardId"], ["rarity"] = (int)card["rarity"],
				["isNew"] = (int?)mine?["isNew"] ?? 0, ["isLock"] = mine == null ? 1 : 0, ["hasRentalCard"] = (int?)mine?["hasRentalCard"] ?? 0 });
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["page"] = page, ["maxPage"] = maxPage,
			["maxNum"] = s_TradingCards.Count, ["num"] = owned.Count, ["tradingCards"] = cards } };
	}

	// TradingCardDetailModel (trading-card/detail): a collected card, seen from now on (isNew 0)
	[Api("ajax/trading-card/detail")]
	JsonNode TradingCardDetail(Call call)
	{
		if (call.Account == null) return Error(1004);
		int id = (int?)call.Body["tradingCardId"] ?? 0;
		JsonObject mine = call.Account["state"]["tradingCards"]?.AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (int)c["id"] == id);
		JsonNode card = s_TradingCards.FirstOrDefault(c => (int)c["tradingCardId"] == id);
		if (mine == null || card == null) return Error(31001);	// ERR_INVALID_PARAMETER: not a card it has
		mine["isNew"] = 0;
		return new JsonObject { ["error"] = 0, ["result"] = Copy(card) };
	}
}
