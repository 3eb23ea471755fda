/*
 * Endpoint path and response shape for posting a message: a success flag, the returned messages,
 * and guild and party unread counts.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// チャット情報を取得用Model
/// </summary>
public class BoardPostModel : BaseModel
{
	public static string URL = "ajax/board/post";

	public BoardPostModel.Param result = new BoardPostModel.Param();

	[Serializable]
	public class Param
	{
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
		public bool success;
		public int guildUnreadCount;
		public int partyUnreadCount;
	}
}
