// A stand-in for the game's server (not the server itself): the guilds. Guilds.json holds them (GuildInfoModel.Param's
// shape, each with its "members": userId, role (UserGuildRole), ranking, rankingPoint), the players in them that are no
// account here ("users": userInfo, userStatus), the countries and the cost of a new guild. A member is an account of
// Accounts.json or one of those users; an account is in the guild whose members hold its user id.
// The answers: the account's own guild (showmyguild), the guild list and a search by name, one guild's page and a join.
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

	// GuildInfoModel.Param: the guild's own keys, its member count, country and master
	JsonObject GuildInfoOf(JsonObject guild)
	{
		JsonObject info = new JsonObject();
		foreach (var pair in guild)
			if (pair.Key != "members") info[pair.Key] = Copy(pair.Value);
		JsonArray members = guild["members"].AsArray();
		info["memberCount"] = members.Count;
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
}
