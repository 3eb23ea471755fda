//======================================================================
// NAME : チケットへの交換情報
// CNAME: ConvertTicketInfo
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: クラス本体
public class ConvertTicketInfo
{
	public int gId;
	/// <summary>
	/// gIds is the array that ConvertTicketModel.PostParameter.Create copies into the request. The
	/// single gId is not used there.
	/// </summary>
	public int[] gIds;
	public string asset;

	public string text;
	/// <summary>
	/// Starts empty rather than null, unlike text.
	/// </summary>
	public string dialogText = string.Empty;
}
