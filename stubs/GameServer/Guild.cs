// A stand-in for the game's server (not the server itself): the guilds. Guilds.json holds them (GuildInfoModel.Param's
// shape, each with its "members": userId, role (UserGuildRole), ranking, rankingPoint), the players in them that are no
// account here ("users": userInfo, userStatus), the countries and the cost of a new guild. A member is an account of
// Accounts.json or one of those users; an account is in the guild whose members hold its user id.
// The answers: the account's own guild (showmyguild), the guild list and a search by name, one guild's page, a join and a
// request to join (kept in the guild's "requests"); a new guild (its cost in crystals taken), the master's or a submaster's
// edit, a member leaving or dismissed, the guild disbanded, the master's place handed on, submasters appointed and removed.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	JsonObject m_Guilds;

	/// <summary>Guilds.json, read once for this server (joins change it in memory).</summary>
	JsonObject GuildData
	{
		get { return m_Guilds ??= JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Guilds.json"))).AsObject(); }
	}

	System.Collections.Generic.IEnumerable<JsonObject> Guilds { get { return GuildData["guilds"].AsArray().Select(g => g.AsObject()); } }

	JsonObject GuildById(int id) { return Guilds.FirstOrDefault(g => (int)g["id"] == id); }

	JsonObject GuildOfUser(int userId)
	{
		return Guilds.FirstOrDefault(g => g["members"].AsArray().Any(m => (int)m["userId"] == userId));
	}

	// UserGuildInfoModel.Param: the member's place in the guild, its name and status; an account's leader card and weapon
	JsonObject UserGuildInfoOf(JsonObject guild, JsonNode member)
	{
		int userId = (int)member["userId"];
		JsonObject info = new JsonObject
		{
			["guildInfo"] = new JsonObject
			{
				["userId"] = userId,
				["guildId"] = (int)guild["id"],
				["role"] = (int)member["role"],
				["ranking"] = (int)member["ranking"],
				["rankingPoint"] = (int)member["rankingPoint"],
			},
		};
		JsonObject account = Accounts.FirstOrDefault(a => UserIdOf(a) == userId);
		if (account != null)
		{
			JsonObject friend = FriendInfoOf(account, account);
			foreach (string key in new[] { "userInfo", "userStatus", "card", "weapon" })
				if (friend[key] != null) info[key] = friend[key].DeepClone();
		}
		else
		{
			JsonNode user = GuildData["users"].AsArray().First(u => (int)u["userInfo"]["id"] == userId);
			info["userInfo"] = Copy(user["userInfo"]);
			info["userStatus"] = Copy(user["userStatus"]);
		}
		return info;
	}

	// GuildInfoModel.Param: the guild's own keys, its member count, ranking, country and master
	JsonObject GuildInfoOf(JsonObject guild)
	{
		JsonObject info = new JsonObject();
		foreach (var pair in guild)
			if (pair.Key != "members" && pair.Key != "requests") info[pair.Key] = Copy(pair.Value);
		JsonArray members = guild["members"].AsArray();
		info["memberCount"] = members.Count;
		info["currentRankingPoint"] = GuildPoints(guild);	// the running ranking's place and points, from the members' (GuildRanking.cs)
		info["currentRanking"] = 1 + Guilds.Count(g => GuildPoints(g) > GuildPoints(guild));
		info["countryInfo"] = Copy(GuildData["countryInfoList"].AsArray().FirstOrDefault(c => (int)c["id"] == (int)guild["country"]))
			?? new JsonObject { ["id"] = (int)guild["country"], ["name"] = "" };
		JsonNode master = members.FirstOrDefault(m => (int)m["role"] == (int)UserGuildRoleMaster);
		if (master != null) info["masterUser"] = UserGuildInfoOf(guild, master);
		return info;
	}

	const int UserGuildRoleMaster = 1;	// UserGuildInfoModel.UserGuildRole.Master

	// GuildShowModel.Param: the guild and its members
	JsonObject GuildShowOf(JsonObject guild)
	{
		JsonArray list = new JsonArray();
		foreach (JsonNode member in guild["members"].AsArray()) list.Add(UserGuildInfoOf(guild, member));
		return new JsonObject { ["baseInfo"] = GuildInfoOf(guild), ["eventStatus"] = (int)GuildData["eventStatus"], ["userGuildList"] = list };
	}

	// GuildShowMyGuildModel: the account's guild (none: no guildInfo), its place in it, the countries, a new guild's cost
	[Api("ajax/guild/showmyguild")]
	JsonNode GuildShowMyGuild(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		JsonObject guild = GuildOfUser(me);
		JsonObject result = new JsonObject
		{
			["jewelNumForCreate"] = (int)GuildData["jewelNumForCreate"],
			["countryDefaultValue"] = (int)GuildData["countryDefaultValue"],
			["countryInfoList"] = Copy(GuildData["countryInfoList"]),
		};
		if (guild != null)
		{
			result["guildInfo"] = GuildShowOf(guild);
			result["myUserGuild"] = UserGuildInfoOf(guild, guild["members"].AsArray().First(m => (int)m["userId"] == me));
		}
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// GuildSearchModel: the guilds whose name holds the text asked for (all for an empty one)
	[Api("ajax/guild/search")]
	JsonNode GuildSearch(Call call)
	{
		if (call.Account == null) return Error(1004);
		string name = ((string)call.Body["name"] ?? "").Trim();
		JsonArray list = new JsonArray();
		foreach (JsonObject guild in Guilds.Where(g => ((string)g["name"]).Contains(name, StringComparison.OrdinalIgnoreCase)))
			list.Add(GuildInfoOf(guild));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["eventStatus"] = (int)GuildData["eventStatus"], ["guildList"] = list } };
	}

	// GuildShowModel: one guild and its members (24003 ERR_GUILD_NOT_EXIST: no such guild)
	[Api("ajax/guild/show")]
	JsonNode GuildShow(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = GuildById((int?)call.Body["guildId"] ?? 0);
		if (guild == null) return Error(24003);
		return new JsonObject { ["error"] = 0, ["result"] = GuildShowOf(guild) };
	}

	// GuildJoinModel: the account joins an open guild as a member (Error: 24002 ERR_GUILD_ALREADY_JOINED, 24003
	// ERR_GUILD_NOT_EXIST no such guild or not open to all, 24011 ERR_GUILD_MEMBER_MAX_OVER, 24012 ERR_GUILD_RANK_NOT_ENOUGH
	// the account's rank under the guild's needRank)
	[Api("ajax/guild/join")]
	JsonNode GuildJoin(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		JsonObject guild = GuildById((int?)call.Body["guildId"] ?? 0);
		if (GuildOfUser(me) != null) return Error(24002);
		if (guild == null || (int)guild["acceptType"] != 0) return Error(24003);	// GuildAcceptType.Public
		JsonArray members = guild["members"].AsArray();
		if (members.Count >= (int)guild["maxMemberCount"]) return Error(24011);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		if (((int?)status["level"] ?? 0) < (int)guild["needRank"]) return Error(24012);
		members.Add(new JsonObject { ["userId"] = me, ["role"] = 0, ["ranking"] = members.Count + 1, ["rankingPoint"] = 0 });
		status["guildId"] = (int)guild["id"];
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["guildInfo"] = GuildInfoOf(guild) } };
	}

	// GuildRequestJoinModel: the account asks to join a guild that approves its members; the request (its user id and message)
	// waits in the guild's "requests" (Error: 24002 ERR_GUILD_ALREADY_JOINED, 24003 ERR_GUILD_NOT_EXIST no such guild or not
	// one that approves)
	[Api("ajax/guild/requestjoin")]
	JsonNode GuildRequestJoin(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		JsonObject guild = GuildById((int?)call.Body["guildId"] ?? 0);
		if (GuildOfUser(me) != null) return Error(24002);
		if (guild == null || (int)guild["acceptType"] != 1) return Error(24003);	// GuildAcceptType.Approve
		if (guild["requests"] == null) guild["requests"] = new JsonArray();
		JsonArray requests = guild["requests"].AsArray();
		foreach (JsonNode old in requests.Where(r => (int)r["userId"] == me).ToList()) requests.Remove(old);
		requests.Add(new JsonObject { ["userId"] = me, ["message"] = (string)call.Body["message"] ?? "" });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1 } };
	}

	const int UserGuildRoleMember = 0, UserGuildRoleSubMaster = 2;	// UserGuildInfoModel.UserGuildRole

	static JsonNode MemberOf(JsonObject guild, int userId)
	{
		return guild["members"].AsArray().FirstOrDefault(m => (int)m["userId"] == userId);
	}

	// the account of a user id keeps the id of its guild (0: none) in its status
	void SetGuildOfAccount(int userId, int guildId)
	{
		JsonObject account = Accounts.FirstOrDefault(a => UserIdOf(a) == userId);
		if (account != null) account["state"]["userStatus"]["guildId"] = guildId;
	}

	// GuildCreateModel: the account's new guild, of which it is the master; its cost taken from the account's crystals (Error:
	// 24002 ERR_GUILD_ALREADY_JOINED, 24018 ERR_GUILD_ALREADY_EXIST a guild of that name, 1008 ERR_CRYSTAL_NOT_ENOUGH)
	[Api("ajax/guild/create")]
	JsonNode GuildCreate(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		string name = ((string)call.Body["name"] ?? "").Trim();
		if (GuildOfUser(me) != null) return Error(24002);
		if (Guilds.Any(g => string.Equals((string)g["name"], name, StringComparison.OrdinalIgnoreCase))) return Error(24018);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		int cost = (int)GuildData["jewelNumForCreate"];
		if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
		AddTo(status, "crystal", -cost);
		JsonObject guild = new JsonObject
		{
			["id"] = Guilds.Select(g => (int)g["id"]).DefaultIfEmpty(0).Max() + 1, ["name"] = name, ["level"] = 1, ["exp"] = 0,
			["description"] = ((string)call.Body["description"] ?? "").Trim(), ["maxMemberCount"] = 30, ["isActive"] = 1,
			["previousRanking"] = 0, ["previousRankingPoint"] = 0,
			["members"] = new JsonArray(new JsonObject { ["userId"] = me, ["role"] = UserGuildRoleMaster, ["ranking"] = 1, ["rankingPoint"] = 0 }),
		};
		foreach (string key in new[] { "acceptType", "needRank", "country", "flagColor", "flagDesign", "flagAccessory" })
			guild[key] = (int?)call.Body[key] ?? 0;
		guild["minRank"] = (int)guild["needRank"];
		GuildData["guilds"].AsArray().Add(guild);
		status["guildId"] = (int)guild["id"];
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject { ["crystal"] = (int)status["crystal"], ["success"] = 1, ["guildInfo"] = GuildInfoOf(guild) },
		};
	}

	// the account's guild of the request's guildId and the account's role in it; null when it is not in that guild
	JsonObject MyGuild(Call call, out int role)
	{
		JsonObject guild = GuildById((int?)call.Body["guildId"] ?? 0);
		JsonNode me = guild == null ? null : MemberOf(guild, UserIdOf(call.Account));
		role = me == null ? -1 : (int)me["role"];
		return me == null ? null : guild;
	}

	// GuildEditModel: the guild's description, joining, country and flag changed by its master or a submaster (Error: 24004
	// ERR_GUILD_NOT_JOIN, 24005 ERR_GUILD_PERMISSION_DENIED)
	[Api("ajax/guild/edit")]
	JsonNode GuildEdit(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = MyGuild(call, out int role);
		if (guild == null) return Error(24004);
		if (role != UserGuildRoleMaster && role != UserGuildRoleSubMaster) return Error(24005);
		guild["description"] = ((string)call.Body["description"] ?? "").Trim();
		foreach (string key in new[] { "acceptType", "needRank", "country", "flagColor", "flagDesign", "flagAccessory" })
			guild[key] = (int?)call.Body[key] ?? 0;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1, ["guildInfo"] = GuildInfoOf(guild) } };
	}

	// GuildWithdrawModel: the account leaves its guild (targetUserId its own id; the master cannot), or its master or a
	// submaster dismisses a member (Error: 24004 ERR_GUILD_NOT_JOIN, 24005 ERR_GUILD_PERMISSION_DENIED, 24015
	// ERR_GUILD_NOT_MEMBER)
	[Api("ajax/guild/withdraw")]
	JsonNode GuildWithdraw(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = MyGuild(call, out int role);
		if (guild == null) return Error(24004);
		int target = (int?)call.Body["targetUserId"] ?? 0;
		JsonNode member = MemberOf(guild, target);
		if (member == null) return Error(24015);
		bool self = target == UserIdOf(call.Account);
		if (self ? role == UserGuildRoleMaster : (role != UserGuildRoleMaster && role != UserGuildRoleSubMaster) || (int)member["role"] == UserGuildRoleMaster)
			return Error(24005);
		guild["members"].AsArray().Remove(member);
		SetGuildOfAccount(target, 0);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1 } };
	}

	// GuildDisbandModel: the master's guild is no more; its members are in none (Error: 24004 ERR_GUILD_NOT_JOIN, 24005
	// ERR_GUILD_PERMISSION_DENIED)
	[Api("ajax/guild/disband")]
	JsonNode GuildDisband(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = MyGuild(call, out int role);
		if (guild == null) return Error(24004);
		if (role != UserGuildRoleMaster) return Error(24005);
		foreach (JsonNode member in guild["members"].AsArray()) SetGuildOfAccount((int)member["userId"], 0);
		GuildData["guilds"].AsArray().Remove(guild);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1 } };
	}

	// GuildDelegateGuildMasterModel, GuildDelegateGuildSubMasterModel, GuildRemoveGuildSubMasterModel: the master makes a member
	// the master (and is then a member), a member a submaster, a submaster a member again (Error: 24004 ERR_GUILD_NOT_JOIN,
	// 24005 ERR_GUILD_PERMISSION_DENIED, 24015 ERR_GUILD_NOT_MEMBER, 24007 ERR_GUILD_ALREADY_MASTER, 24009
	// ERR_GUILD_SUBMASTER_PARAM_INVALID the role is not one to change so)
	[Api("ajax/guild/delegatemaster")]
	[Api("ajax/guild/delegatesubmaster")]
	[Api("ajax/guild/removesubmaster")]
	JsonNode GuildRole(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject guild = MyGuild(call, out int role);
		if (guild == null) return Error(24004);
		if (role != UserGuildRoleMaster) return Error(24005);
		JsonNode member = MemberOf(guild, (int?)call.Body["targetUserId"] ?? 0);
		if (member == null) return Error(24015);
		int was = (int)member["role"];
		if (was == UserGuildRoleMaster) return Error(24007);
		switch (call.Path)
		{
			case "ajax/guild/delegatemaster":
				MemberOf(guild, UserIdOf(call.Account))["role"] = UserGuildRoleMember;
				member["role"] = UserGuildRoleMaster;
				break;
			case "ajax/guild/delegatesubmaster":
				if (was != UserGuildRoleMember) return Error(24009);
				member["role"] = UserGuildRoleSubMaster;
				break;
			default:
				if (was != UserGuildRoleSubMaster) return Error(24009);
				member["role"] = UserGuildRoleMember;
				break;
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1 } };
	}
}
