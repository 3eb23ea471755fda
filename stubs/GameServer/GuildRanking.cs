// A stand-in for the game's server (not the server itself): the guild ranking (UI_GuildRanking, UI_GuildRankingReward).
// Computed from the guilds of Guilds.json (Guild.cs): a guild's points are its members' rankingPoint summed, the guilds
// ranked by them; the players' ranking is the account's own guild's members by their points. Guilds.json's "ranking"
// holds the running ranking: its id, banner, end, rule pictures and its rewards (by place, and by the player's points:
// "loop" 1 gives the reward again every loopPoint past its point). The event's state is Guilds.json's "eventStatus".
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	JsonObject GuildRankingData { get { return GuildData["ranking"].AsObject(); } }

	static int GuildPoints(JsonObject guild) { return guild["members"].AsArray().Sum(m => (int)m["rankingPoint"]); }

	// GuildRankingListModel: the guilds by their points, the account's guild's members by theirs, the account's next total reward
	[Api("ajax/guild/rankinglist")]
	JsonNode GuildRankingList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject ranking = GuildRankingData;
		JsonArray guildList = new JsonArray();
		foreach (JsonObject guild in Guilds.OrderByDescending(GuildPoints)) guildList.Add(GuildInfoOf(guild));
		JsonArray userGuildList = new JsonArray();
		int me = UserIdOf(call.Account), myPoint = 0;
		JsonObject myGuild = GuildOfUser(me);
		if (myGuild != null)
		{
			int place = 0;
			foreach (JsonNode member in myGuild["members"].AsArray().OrderByDescending(m => (int)m["rankingPoint"]))
			{
				JsonObject info = UserGuildInfoOf(myGuild, member);
				info["guildInfo"]["ranking"] = ++place;
				userGuildList.Add(info);
				if ((int)member["userId"] == me) myPoint = (int)member["rankingPoint"];
			}
		}
		TimeSpan remain = DateTime.Parse((string)ranking["endTime"]) - DateTime.Now;
		if (remain < TimeSpan.Zero) remain = TimeSpan.Zero;
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["eventStatus"] = (int)GuildData["eventStatus"],
				["rankingId"] = (int)ranking["rankingId"],
				["bannerImg"] = (string)ranking["bannerImg"],
				["remainTime"] = string.Format("{0}d {1:00}:{2:00}", remain.Days, remain.Hours, remain.Minutes),
				["guildList"] = guildList,
				["userGuildList"] = userGuildList,
				["nextTotalReward"] = NextTotalReward(myPoint),
				["ruleImgList"] = Copy(ranking["ruleImgList"]),
			},
		};
	}

	// the first total reward past the player's points (a looping one: its next step); none past them: point 0
	JsonObject NextTotalReward(int current)
	{
		foreach (JsonNode reward in GuildRankingData["totalRewardList"].AsArray())
		{
			int point = (int)reward["point"];
			if (current >= point && (int)reward["loop"] == 1)
				point += ((current - point) / (int)reward["loopPoint"] + 1) * (int)reward["loopPoint"];
			if (current < point)
				return new JsonObject { ["currentPoint"] = current, ["point"] = point, ["boxRarity"] = (int?)reward["boxRarity"] ?? 0, ["rewards"] = Copy(reward["rewards"]) };
		}
		return new JsonObject { ["currentPoint"] = current, ["point"] = 0 };
	}

	// GuildRankingRewardListModel: the rewards of the ranking asked for
	[Api("ajax/guild/rankingrewardlist")]
	JsonNode GuildRankingRewardList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject ranking = GuildRankingData;
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject { ["rankingRewardList"] = Copy(ranking["rankingRewardList"]), ["totalRewardList"] = Copy(ranking["totalRewardList"]) },
		};
	}

	// the ranking's banner and rule pictures (Guild/<name>.png): the art is missing, blank placeholders
	[Asset("Guild/")]
	byte[] GuildArt(Call call) { return BlankArt(call); }
}
