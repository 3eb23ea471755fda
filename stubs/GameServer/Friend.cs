// A stand-in for the game's server (not the server itself): the friend screen (UI_Friend): follow and follower counts and
// lists, the search, follow and unfollow between the accounts of Accounts.json (each account's "follows": the user ids it
// follows).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const int FollowerMax = 100;

	static JsonArray FollowsOf(JsonObject account)
	{
		JsonObject state = account["state"].AsObject();
		if (state["follows"] == null) state["follows"] = new JsonArray();
		return state["follows"].AsArray();
	}

	static bool Follows(JsonObject account, int userId) { return FollowsOf(account).Any(id => (int)id == userId); }

	// FriendTopModel: the account's follow and follower counts and their limits
	[Api("ajax/friend/top")]
	JsonNode FriendTop(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["followNum"] = FollowsOf(call.Account).Count,
				["followMaxNum"] = (int?)call.Account["state"]["userStatus"]["maxFollow"] ?? 0,
				["followerNum"] = Accounts.Count(a => a != call.Account && Follows(a, me)),
				["followerMaxNum"] = FollowerMax,
			},
		};
	}

	// FriendModel: one page (all) of the players the account follows, that follow it, or that it may look for (the
	// others; by name: those whose name holds the text asked for)
	[Api("ajax/friend/followlist")]
	[Api("ajax/friend/followerlist")]
	[Api("ajax/friend/searchbylevel")]
	[Api("ajax/friend/searchbyname")]
	JsonNode FriendList(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		IEnumerable<JsonObject> others = Accounts.Where(a => a != call.Account);
		switch (call.Path)
		{
			case "ajax/friend/followlist": others = others.Where(a => Follows(call.Account, UserIdOf(a))); break;
			case "ajax/friend/followerlist": others = others.Where(a => Follows(a, me)); break;
			case "ajax/friend/searchbyname":
				string name = ((string)call.Body["name"] ?? "").Trim();
				others = others.Where(a => ((string)a["state"]["userInfo"]["name"]).Contains(name));
				break;
		}
		// the list has one page: page 1 and on are empty
		JsonArray infos = new JsonArray();
		if (((int?)call.Body["page"] ?? 0) == 0)
			foreach (JsonObject other in others) infos.Add(FriendInfoOf(call.Account, other));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["pageNumMax"] = 1, ["friendInfoList"] = infos } };
	}

	// FriendInfo: the other's name and status, its leader's card and weapon, who follows whom
	static JsonObject FriendInfoOf(JsonObject account, JsonObject other)
	{
		JsonObject state = other["state"].AsObject();
		JsonObject info = new JsonObject
		{
			["userInfo"] = Copy(state["userInfo"]),
			["userStatus"] = Copy(state["userStatus"]),
			["following"] = Follows(account, UserIdOf(other)),
			["follower"] = Follows(other, UserIdOf(account)),
		};
		JsonNode deck = state["decks"]?.AsArray().ElementAtOrDefault((int?)state["userStatus"]["deckNo"] ?? 0);
		JsonNode leader = deck?["units"]?.AsArray().FirstOrDefault(u => (int?)u["odrNo"] == 0);
		JsonNode card = leader == null ? null : state["cards"]?.AsArray().FirstOrDefault(c => (string)c["ucId"] == (string)leader["ucId"]);
		JsonNode weapon = leader == null ? null : state["weapons"]?.AsArray().FirstOrDefault(w => (string)w["uwId"] == (string)leader["uwId"]);
		if (card != null) info["card"] = Copy(card);
		if (weapon != null) info["weapon"] = Copy(weapon);
		return info;
	}

	// FriendFollowModel / FriendUnfollowModel: the player of friendUserId followed or no more (Error: 13001
	// ERR_FRIEND_VALIDATION_FALSE no such player, 13009 ERR_FRIEND_FOLLOW_MAX follows at their limit)
	[Api("ajax/friend/follow")]
	[Api("ajax/friend/unfollow")]
	JsonNode FriendFollow(Call call)
	{
		if (call.Account == null) return Error(1004);
		int friend = (int?)call.Body["friendUserId"] ?? 0;
		JsonObject other = Accounts.FirstOrDefault(a => a != call.Account && UserIdOf(a) == friend);
		if (other == null) return Error(13001);
		JsonArray follows = FollowsOf(call.Account);
		if (call.Path == "ajax/friend/unfollow")
		{
			foreach (JsonNode id in follows.Where(id => (int)id == friend).ToList()) follows.Remove(id);
		}
		else if (!Follows(call.Account, friend))
		{
			if (follows.Count >= ((int?)call.Account["state"]["userStatus"]["maxFollow"] ?? 0)) return Error(13009);
			follows.Add(friend);
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// FriendDeleteFollowModel: the player of friendUserId follows the account no more (a follower removed; Error: 13001
	// ERR_FRIEND_VALIDATION_FALSE no such player)
	[Api("ajax/friend/deletefollower")]
	JsonNode FriendDeleteFollower(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		JsonObject other = Accounts.FirstOrDefault(a => a != call.Account && UserIdOf(a) == ((int?)call.Body["friendUserId"] ?? 0));
		if (other == null) return Error(13001);
		JsonArray follows = FollowsOf(other);
		foreach (JsonNode id in follows.Where(id => (int)id == me).ToList()) follows.Remove(id);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}
}
