/*
 * Describes the response of the cardtradelist endpoint. Its result holds a material count, the
 * tradable card parameters, a description text and the material item ids, and both lists start out
 * empty rather than null.
 */
using System;
using System.Collections.Generic;

//======================================================================
// NAME : ジーンクッキーリスト情報
// CNAME: CardTradeList
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: モデル本体.
public class CardTradeListModel : BaseModel
{
	// アクセスするエンドポイント
	public static string URL = "ajax/deck/cardtradelist";

	/// <summary>
	/// Starts as an empty Param, so reading it before a response is applied gives default values
	/// instead of a null reference.
	/// </summary>
	public Param result = new Param();

	//----------------------------------------------------------------------
	// SUMMARY: レスポンスするパラメータ.
	[Serializable]
	public class Param
	{
		public int materialCnt;
		public List<CardModel.Param> tradeList = new List<CardModel.Param>();
		public string description;
		public List<int> materialItemIds = new List<int>();
	}
}
