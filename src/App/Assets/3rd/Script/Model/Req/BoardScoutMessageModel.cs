/*
 * Endpoint path and response shape for a scout message: the message text and the party unread
 * count.
 */
using System;

/// <summary>
/// 斥候メッセージ情報を取得用Model
/// </summary>
public class BoardScoutMessageModel : BaseModel
{
	public static string URL = "ajax/board/scout";

	public BoardScoutMessageModel.Param result = new BoardScoutMessageModel.Param();

	[Serializable]
	public class Param
	{
		public string message;
		public int partyUnreadCount;
	}
}
