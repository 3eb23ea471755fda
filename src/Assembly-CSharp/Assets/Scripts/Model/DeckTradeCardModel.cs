/*
 * Card trade model: the result holds decks, cards, weapons, items and the traded card.
 */
using System;
using System.Collections.Generic;

// カード編成 カードトレード実行モデルクラス
public class DeckTradeCardModel : BaseModel
{
	public static string URL = "ajax/deck/execardtrade";

	// param
	[Serializable]
	public class Param
	{
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		/// <summary>
		/// Unlike the lists, which start empty, tradeCard starts as a new, empty CardModel.Param.
		/// </summary>
		public CardModel.Param tradeCard = new CardModel.Param();
	}

	public Param result = new Param();
}
