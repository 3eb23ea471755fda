// A stand-in for the game's server (not the server itself): a ranking quest's ranking (ajax/quest/ranking), asked by the
// battle's result (TournamentStateResult) of a quest whose generate has relayFlag and rankingFlag 1. Quests.json's
// "rankings" hold each such quest's ranked players (FriendInfo: userInfo, userStatus, card; their total time in ms) and the
// result's assets; the account keeps its best total time under "questRankings" by the quest's id, which the next ranking
// reads back.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// QuestRankingModel (SendParam: qt, stageClearTimes: each floor's clear time in ms): the run's total time, whether it
	// beats the one the account kept, the player's place by its best, and the ranked players with the player among them
	[Api("ajax/quest/ranking")]
	JsonNode QuestRanking(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (!m_Playing.TryGetValue((string)call.Body["qt"] ?? "", out int qid) || !(s_Quests["rankings"]?[qid.ToString()] is JsonObject ranking))
			return Error(5017);	// ERR_QUEST_NOT_OPEN
		JsonObject state = call.Account["state"].AsObject();
		int time = call.Body["stageClearTimes"]?.AsArray().Sum(t => (int)t) ?? 0;
		JsonObject kept = (state["questRankings"] ??= new JsonObject()).AsObject();
		int? best = (int?)kept[qid.ToString()];
		bool isNewRecord = best == null || time < best;
		if (isNewRecord) kept[qid.ToString()] = best = time;

		JsonObject me = new JsonObject { ["userInfo"] = new JsonObject { ["id"] = (int)state["userInfo"]["id"], ["name"] = (string)state["userInfo"]["name"] },
			["userStatus"] = new JsonObject { ["level"] = (int)state["userStatus"]["level"] }, ["time"] = best };
		string leader = (string)state["decks"]?[0]?["units"]?.AsArray().FirstOrDefault(u => (int)u["odrNo"] == 0)?["ucId"];
		JsonNode card = state["cards"]?.AsArray().FirstOrDefault(c => (string)c["ucId"] == leader);
		if (card != null) me["card"] = Copy(card);
		JsonArray ranked = new JsonArray(ranking["ranking"].AsArray().Select(Copy).Append(me)
			.OrderBy(r => (int)r["time"]).ThenBy(r => r == me ? 1 : 0).ToArray());
		for (int i = 0; i < ranked.Count; i++) ranked[i]["rank"] = i + 1;

		JsonObject result = new JsonObject { ["rank"] = (int)me["rank"], ["time"] = time, ["isNewRecord"] = isNewRecord ? 1 : 0, ["ranking"] = ranked };
		foreach (string asset in new[] { "camAsset", "bgAssetList", "logoAsset" }) result[asset] = Copy(ranking[asset]);
		return new JsonObject { ["result"] = result };
	}
}
