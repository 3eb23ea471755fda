/*
 * Deck full-listing model: a request path plus a serializable Param grouping decks, cards,
 * weapons, accessories, fragments, items and advanced-job item info.
 */
using System;
using System.Collections.Generic;

// カード編成: 全リスト取得
public class DeckAllListModel : BaseModel
{
	// リクエストURL保存用変数
	public static string URL = "ajax/deck/alllist";

	[Serializable]
	public class Param
	{
		/// <summary>
		/// Every collection and the advanced-job info start non-null, so a fresh Param reads as
		/// empty; DeckSellCardModel.Param inherits these fields.
		/// </summary>
		public List<DeckModel.Param>       decks       = new List<DeckModel.Param>();
		public List<CardModel.Param>       cards       = new List<CardModel.Param>();
		public List<WeaponModel.Param>     weapons     = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param>  accessories = new List<AccessoryModel.Param>();
		public List<ExBoardModel.Param>    fragments   = new List<ExBoardModel.Param>();
		public List<ItemModel.Param>       items       = new List<ItemModel.Param>();
		public AdvancedJobItemModel.Param  advancedJobItemInfo = new AdvancedJobItemModel.Param();
	}

	public Param result = new Param();
}
