/*
 * Request and response shapes for the change-style endpoint: SendParam carries the card id with
 * the job and style levels, and result receives the updated card and its detail.
 */
using UnityEngine;

public class ChangeStyleModel : BaseModel
{
	public ChangeStyleModel.Param result = new ChangeStyleModel.Param();

	public static readonly string URL = "ajax/deck/change-style";

	public class SendParam
	{
		public string ucId;
		public int jobLevel;
		public int styleLevel;
	}

	public class Param
	{
		public CardModel.Param card;
		public DeckUserCardDetailModel.CardDetail cardDetail;
	}
}
