/*
 * Endpoint path and response shape for the party message list: the returned messages plus unread
 * counts for guild and party.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// チャット情報を取得用Model
/// </summary>
public class BoardPartyListModel : BaseModel
{
	public static string URL = "ajax/board/partylist";

	public BoardPartyListModel.Param result = new BoardPartyListModel.Param();

	[Serializable]
	public class Param
	{
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
		public int guildUnreadCount;
		public int partyUnreadCount;
	}
}
