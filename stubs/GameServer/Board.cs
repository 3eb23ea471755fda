// A stand-in for the game's server (not the server itself): the chat board (UI_Board): the global room's messages and each
// guild's, kept for the server's run. A message is kept as its poster's user id, text and time; it is answered in
// BoardMessageModel.Param's shape with the poster's name, status, leader card and weapon as the reader sees them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const int BoardMessageDefault = 1;	// BoardMessageModel.MessageType.Default

	readonly List<JsonObject> m_GlobalBoard = new List<JsonObject>();
	readonly Dictionary<int, List<JsonObject>> m_GuildBoards = new Dictionary<int, List<JsonObject>>();

	List<JsonObject> GuildBoard(int guildId)
	{
		if (!m_GuildBoards.TryGetValue(guildId, out List<JsonObject> board)) m_GuildBoards[guildId] = board = new List<JsonObject>();
		return board;
	}

	static JsonObject BoardPost(JsonObject account, string message, int guildId)
	{
		return new JsonObject
		{
			["userId"] = UserIdOf(account), ["message"] = message ?? "", ["guildId"] = guildId,
			["timestamp"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm"),
		};
	}

	// BoardMessageModel.Param of each message, oldest first, as the account reads them
	JsonArray BoardMessages(JsonObject reader, List<JsonObject> board)
	{
		JsonArray messages = new JsonArray();
		foreach (JsonObject post in board)
		{
			JsonObject poster = Accounts.FirstOrDefault(a => UserIdOf(a) == (int)post["userId"]);
			if (poster == null) continue;
			JsonObject message = FriendInfoOf(reader, poster);
			message["timestamp"] = (string)post["timestamp"];
			message["alreadyRead"] = 1;
			message["type"] = BoardMessageDefault;
			message["guildId"] = (int)post["guildId"];
			message["message"] = (string)post["message"];
			messages.Add(message);
		}
		return messages;
	}

	// BoardListModel: the global room's messages
	[Api("ajax/board/list")]
	JsonNode BoardList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["roomId"] = (int?)call.Body["roomId"] ?? 1, ["timestamp"] = DateTimeOffset.Now.ToUnixTimeSeconds(),
				["messages"] = BoardMessages(call.Account, m_GlobalBoard),
			},
		};
	}

	// BoardPostModel: the message posted in the global room, and the room's messages
	[Api("ajax/board/post")]
	JsonNode BoardPostGlobal(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = GuildOfUser(UserIdOf(call.Account));
		m_GlobalBoard.Add(BoardPost(call.Account, (string)call.Body["message"], guild == null ? 0 : (int)guild["id"]));
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject { ["success"] = true, ["messages"] = BoardMessages(call.Account, m_GlobalBoard) },
		};
	}

	// BoardGuildListModel: the messages of the account's guild, with its name and flag (none for an account in no guild)
	[Api("ajax/board/guildlist")]
	JsonNode BoardGuildList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = GuildOfUser(UserIdOf(call.Account));
		JsonObject result = new JsonObject { ["messages"] = new JsonArray() };
		if (guild != null)
		{
			result["guildId"] = (int)guild["id"];
			result["guildName"] = (string)guild["name"];
			result["guildFlagColor"] = (int)guild["flagColor"];
			result["guildFlagDesign"] = (int)guild["flagDesign"];
			result["guildFlagAccessory"] = (int)guild["flagAccessory"];
			result["messages"] = BoardMessages(call.Account, GuildBoard((int)guild["id"]));
		}
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// BoardGuildPostModel: the message posted in the account's guild, and the guild's messages (25002 ERR_BOARD_GUILD_NOT_JOIN:
	// the account is in no guild)
	[Api("ajax/board/guildpost")]
	JsonNode BoardGuildPost(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = GuildOfUser(UserIdOf(call.Account));
		if (guild == null) return Error(25002);
		List<JsonObject> board = GuildBoard((int)guild["id"]);
		board.Add(BoardPost(call.Account, (string)call.Body["message"], (int)guild["id"]));
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject { ["success"] = true, ["messages"] = BoardMessages(call.Account, board) },
		};
	}
}
