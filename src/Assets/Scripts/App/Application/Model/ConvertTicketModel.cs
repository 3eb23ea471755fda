//======================================================================
// NAME : アイテムチケットへの交換モデル
// CNAME: Ticket
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: モデル本体.
public class ConvertTicketModel : BaseModel
{
	/// <summary>
	/// A readonly static field, whereas several sibling models expose an assignable URL.
	/// </summary>
	public static readonly string URL = "ajax/gacha/convert-ticket";

	/// <summary>
	/// Has no initializer, so it is null until a response is applied.
	/// </summary>
	public Response result;

	//----------------------------------------------------------------------
	// SUMMARY: POSTパラメータ
	public class PostParameter
	{
		public int[] gIds;

		//----------------------------------------------------------------------
		// SUMMARY: 交換情報からパラメータを生成
		public static ConvertTicketModel.PostParameter Create( ConvertTicketInfo info )
		{
			// Copies only the array reference from info.gIds, so the request and the info share
			// one array. A null gIds passes through as null.
			var param = new ConvertTicketModel.PostParameter();
			param.gIds = info.gIds;
			return param;
		}
	}

	//----------------------------------------------------------------------
	// SUMMARY: response data
	public class Response
	{
		/// <summary>
		/// Holds the count returned after the conversion and the text to show in a dialog.
		/// </summary>
		public int presentNum;
		public string dialogText;
	}
}
