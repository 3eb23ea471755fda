/*
 * Builds the POST body for the favorite update endpoint. The constructor collects the ucId of
 * every favorited card in the player's stock card list, held by GlobalDataManager.
 */
using System.Collections.Generic;

//======================================================================
// NAME : お気に入りカード一括変更リクエスト
// CNAME: CardUpdateFavorite
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: 送信POSTパラメータ
public class CardUpdateFavoriteSendParam
{
	// アクセスするエンドポイント
	public static string URL = "ajax/deck/updatecardfavorite";

	public List<string> userCardIds = new List<string>();

	//----------------------------------------------------------------------
	// SUMMARY: constructor
	public CardUpdateFavoriteSendParam()
	{
		this.userCardIds.Clear();
		// The list captures the favorites only at construction time, so favorites changed later
		// need a new instance.
		foreach (CardModel.Param card in GlobalDataManager.I.m_Player.stockCards)
		{
			// Cards whose favorite flag is false are left out, so the list stays empty when
			// nothing is favorited.
			if (card.favorite)
			{
				this.userCardIds.Add(card.ucId);
			}
		}
	}
}
