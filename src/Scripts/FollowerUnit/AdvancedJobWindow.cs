/*
 * Request and response shapes for the relative endpoint in URL: SendParam carries the user card
 * id, and result receives the card, its detail, the user status and the holdings of advanced job
 * items.
 */
using UnityEngine;

public class AdvancedJobModel : BaseModel
{
	public static readonly string URL = "ajax/deck/advanced-job";

	/// <summary> プレイヤーカード詳細一覧取得用のデータ </summary>
	public class SendParam
	{
		public string ucId;
	}
	public Param result = new Param();

	public class Param
	{
		public CardModel.Param card;
		public DeckUserCardDetailModel.CardDetail cardDetail;
		public UserStatusModel.Param userStatus;
		public AdvancedJobItemModel.Param advancedJobItemInfo;
	}
}
