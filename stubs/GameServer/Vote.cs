// A stand-in for the game's server (not the server itself): the popularity vote of an event location (UI_Vote) and its
// tournament (UI_VoteMatchUp). The account keeps them under "vote" and "voteTournament" in the models' own shapes.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// VoteTopModel: the vote of the account ("vote": bgAsset, collectDate, hasTicketNum, boarder, candidates, rank[npcUserId, voteNum,
	// voteMyNum]); the ranks and the top three (topNpcIds) counted from the votes
	[Api("ajax/ranking/top")]
	JsonNode RankingTop(Call call)
	{
		JsonObject vote = call.Account?["state"]?["vote"] as JsonObject;
		if (vote == null) return Error(29010);	// no vote open (NETWORK_ERROR_VOTE_NOT_OPEN)
		CountVotes(vote);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(vote) };
	}

	// VoteCharacterModel: the tickets go to the candidate (its votes and the player's own), the account keeps the rest
	[Api("ajax/ranking/ballot")]
	JsonNode RankingBallot(Call call)
	{
		JsonObject vote = call.Account?["state"]?["vote"] as JsonObject;
		if (vote == null) return Error(29010);
		int num = (int?)call.Body["ticketNum"] ?? 0;
		int have = (int)vote["hasTicketNum"];
		JsonObject rank = vote["rank"].AsArray().Select(r => r.AsObject()).FirstOrDefault(r => (int)r["npcUserId"] == ((int?)call.Body["npcUserId"] ?? 0));
		if (rank == null || num <= 0 || num > have) return Error(29006);
		vote["hasTicketNum"] = have - num;
		rank["voteNum"] = (int)rank["voteNum"] + num;
		rank["voteMyNum"] = ((int?)rank["voteMyNum"] ?? 0) + num;
		CountVotes(vote);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject {
			["status"] = 1, ["level"] = 1, ["remainingNum"] = Copy(vote["remainingNum"]), ["hasTicketNum"] = vote["hasTicketNum"].GetValue<int>(), ["rank"] = Copy(vote["rank"]) } };
	}

	// the most votes first: rank 1, 2, ...; the first three are the top shown
	static void CountVotes(JsonObject vote)
	{
		JsonObject[] order = vote["rank"].AsArray().Select(r => r.AsObject()).OrderByDescending(r => (int)r["voteNum"]).ToArray();
		JsonArray top = new JsonArray();
		for (int i = 0; i < order.Length; i++)
		{
			order[i]["rank"] = i + 1;
			if (i < 3) top.Add((int)order[i]["npcUserId"]);
		}
		vote["topNpcIds"] = top;
	}

	// VoteTournamentModel: the tournament of the account ("voteTournament": voteId, isEventVote, sectionList[current, historyList, entryList])
	[Api("ajax/ranking-tournament/top")]
	JsonNode RankingTournamentTop(Call call)
	{
		JsonNode tournament = call.Account?["state"]?["voteTournament"];
		if (tournament == null) return Error(29010);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(tournament) };
	}

	// VoteTournamentExecModel: a ticket's vote goes to the entry (no) in its match of the section's current round; the round keeps
	// the entries voted for and one vote less to cast
	[Api("ajax/ranking-tournament/ticket-exe-vote")]
	JsonNode RankingTournamentVote(Call call)
	{
		JsonObject section = call.Account?["state"]?["voteTournament"]?["sectionList"]?.AsArray().Select(s => s.AsObject()).FirstOrDefault(s => (int)s["id"] == ((int?)call.Body["section"] ?? 0));
		if (section == null) return Error(29010);
		JsonObject current = section["current"].AsObject();
		int no = (int?)call.Body["no"] ?? 0, use = (int?)call.Body["useNum"] ?? 1;
		JsonObject chara = current["matchUpInfoList"].AsArray().SelectMany(m => m["matchUpCharaInfoList"].AsArray()).Select(c => c.AsObject()).FirstOrDefault(c => (int)c["no"] == no);
		JsonArray voted = current["voteNoList"] as JsonArray ?? new JsonArray();
		if (chara == null || (int)current["remainingNum"] < use || voted.Any(v => (int)v == no)) return Error(29006);
		chara["votes"] = (int)chara["votes"] + use;
		current["remainingNum"] = (int)current["remainingNum"] - use;
		voted.Add(no);
		current["voteNoList"] = voted;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["current"] = Copy(current) } };
	}
}
