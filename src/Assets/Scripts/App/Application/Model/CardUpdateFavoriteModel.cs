/*
 * Response model for the card favorite update. Its result wraps the returned card parameters, and
 * that list starts as an empty list rather than null.
 */
using System.Collections.Generic;

//----------------------------------------------------------------------
// NAME : カードのお気に入りアップデートレスポンスモデル
// CNAME: CardUpdateFavorite
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: カードのお気に入りアップデートレスポンスモデル
public class CardUpdateFavoriteModel : BaseModel
{
	/// <summary>
	/// Initialized up front, so callers can walk result.cards without a null check.
	/// </summary>
	public Param result = new Param();

	//----------------------------------------------------------------------
	// SUMMARY: Param class of CardUpdateFavoriteModel
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();
	}
}
