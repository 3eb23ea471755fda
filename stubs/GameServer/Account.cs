// A stand-in for the game's server (not the server itself): the account screens: the birthday (UI_InputBirthday, asked
// before the store and the friend messages), the invite code of the serial screen (UI_InputSerial), the elite ranking's
// rewards of the guild screen (UI_EliteInfo, Accounts.json "eliteRankingRewards"), and the friend messages (UI_Friend's
// message pages: the messages between the accounts, kept for the server's run).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// UserBirthdayModel (UserRegisterBirthdaySendParam: year, month, day): the account's birthday (userInfo.birthday
	// YYYY-MM-DD); the answer is the userInfo, which the game takes as the player's
	[Api("ajax/user/birthday")]
	JsonNode UserBirthday(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject info = call.Account["state"]["userInfo"].AsObject();
		int.TryParse((string)call.Body["year"], out int year);
		int.TryParse((string)call.Body["month"], out int month);
		int.TryParse((string)call.Body["day"], out int day);
		info["birthday"] = year.ToString("D4") + "-" + month.ToString("D2") + "-" + day.ToString("D2");
		return new JsonObject { ["error"] = 0, ["result"] = Copy(info) };
	}

	// UserInfoModel.RequestInputInviteCode (inviteCode): another account's invite code, once (userInfo.inputInviteFlag: the
	// serial screen shows the invite row no more); the answer is the userInfo. Error: 19017 ERR_USER_CODE_NOT_FOUND no other
	// account's code, 19019 ERR_USER_ALREADY_EXIST_INVITE_CODE one already put in
	[Api("ajax/user/inputinvitecode")]
	JsonNode InputInviteCode(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject info = call.Account["state"]["userInfo"].AsObject();
		if ((bool?)info["inputInviteFlag"] == true) return Error(19019);
		string code = ((string)call.Body["inviteCode"] ?? "").Trim();
		if (!Accounts.Any(a => a != call.Account && string.Equals((string)a["state"]["userInfo"]["inviteCode"], code, StringComparison.OrdinalIgnoreCase)))
			return Error(19017);
		info["inputInviteFlag"] = true;
		return new JsonObject { ["error"] = 0, ["result"] = Copy(info) };
	}

	// EliteRankingRewardInfoModel: the elite ranks' thresholds and rewards (EliteRewardRank: rank, threshold, rankName, rewards)
	[Api("ajax/user/eliterankingrewardinfo")]
	JsonNode EliteRankingRewardInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["rewardRanks"] = Copy(m_Data["eliteRankingRewards"]) ?? new JsonArray() } };
	}

	const int MessagesPerPage = 10;	// UI_FriendMessageList.m_PageItemNumMax

	// the messages sent between the accounts: { from, to, message, createdAt, read }
	JsonArray Messages
	{
		get
		{
			if (m_Data["messages"] == null) m_Data["messages"] = new JsonArray();
			return m_Data["messages"].AsArray();
		}
	}

	// FriendModel (UI_Friend.ListPost): the players the account can write to, those it follows or that follow it, each with
	// the number of its messages not read yet (FriendInfo.noReadNum); one page as the other lists
	[Api("ajax/friend/messagelist")]
	JsonNode MessageList(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		JsonArray infos = new JsonArray();
		if (((int?)call.Body["page"] ?? 0) == 0)
			foreach (JsonObject other in Accounts.Where(a => a != call.Account && (Follows(call.Account, UserIdOf(a)) || Follows(a, me))))
			{
				JsonObject info = FriendInfoOf(call.Account, other);
				info["noReadNum"] = Messages.Count(m => (int)m["from"] == UserIdOf(other) && (int)m["to"] == me && !(bool)m["read"]);
				infos.Add(info);
			}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["pageNumMax"] = 1, ["friendInfoList"] = infos } };
	}

	// MessageModel (UI_Friend.MessageDetailPost: friendUserId, page): the page of the messages between the account and that
	// player, the newest first (MessageInfo: the sender's id, name and level, the text, when); the other's messages are read
	// now: the account's unread count (userStatus.noReadNum) falls by them
	[Api("ajax/friend/messagedetaillist")]
	JsonNode MessageDetailList(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account), friend = (int?)call.Body["friendUserId"] ?? 0, page = (int?)call.Body["page"] ?? 0;
		List<JsonNode> between = Messages.Where(m => ((int)m["from"] == me && (int)m["to"] == friend) || ((int)m["from"] == friend && (int)m["to"] == me)).Reverse().ToList();
		JsonArray infos = new JsonArray();
		foreach (JsonNode m in between.Skip(page * MessagesPerPage).Take(MessagesPerPage))
		{
			JsonObject sender = Accounts.First(a => UserIdOf(a) == (int)m["from"]);
			infos.Add(new JsonObject
			{
				["userId"] = (int)m["from"],
				["name"] = (string)sender["state"]["userInfo"]["name"],
				["level"] = (int?)sender["state"]["userStatus"]["level"] ?? 1,
				["message"] = (string)m["message"],
				["createdAt"] = (string)m["createdAt"],
			});
		}
		int read = 0;
		foreach (JsonNode m in between.Where(m => (int)m["from"] == friend && !(bool)m["read"]))
		{
			m["read"] = true;
			read++;
		}
		JsonNode status = call.Account["state"]["userStatus"];
		status["noReadNum"] = Math.Max(0, ((int?)status["noReadNum"] ?? 0) - read);
		int pages = Math.Max(1, (between.Count + MessagesPerPage - 1) / MessagesPerPage);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["pageNumMax"] = pages, ["messageInfoList"] = infos } };
	}

	// FriendModel (UI_Friend.MessagePost: friendUserIdList, message): the message to each of those accounts, unread in
	// their count (userStatus.noReadNum). Error: 13001 ERR_FRIEND_VALIDATION_FALSE no such player
	[Api("ajax/friend/sendmessage")]
	JsonNode SendMessage(Call call)
	{
		if (call.Account == null) return Error(1004);
		List<JsonObject> to = new List<JsonObject>();
		foreach (JsonNode id in call.Body["friendUserIdList"]?.AsArray() ?? new JsonArray())
		{
			JsonObject other = Accounts.FirstOrDefault(a => a != call.Account && UserIdOf(a) == (int)id);
			if (other == null) return Error(13001);
			to.Add(other);
		}
		foreach (JsonObject other in to)
		{
			Messages.Add(new JsonObject
			{
				["from"] = UserIdOf(call.Account), ["to"] = UserIdOf(other), ["message"] = (string)call.Body["message"] ?? "",
				["createdAt"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["read"] = false,
			});
			AddTo(other["state"]["userStatus"], "noReadNum", 1);
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["pageNumMax"] = 0, ["friendInfoList"] = new JsonArray() } };
	}
}
