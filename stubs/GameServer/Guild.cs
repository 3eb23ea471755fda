// A stand-in for the game's server (not the server itself): the guilds. Guilds.json holds them (GuildInfoModel.Param's
// shape, each with its "members": userId, role (UserGuildRole), ranking, rankingPoint), the players in them that are no
// account here ("users": userInfo, userStatus), the countries and the cost of a new guild. A member is an account of
// Accounts.json or one of those users; an account is in the guild whose members hold its user id.
// The answers: the account's own guild (showmyguild), the guild list and a search by name, one guild's page, a join and a
// request to join (kept in the guild's "requests").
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
}
