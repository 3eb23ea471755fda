// A stand-in for the game's server (not the server itself): the bid game of a location (UI_BidGame). The account keeps its
// board under "gambleBoard": the bid quest's id, the reward a fresh board starts at ("startReward") and the board in the
// shape of GambleQuestModel.Top.Param (gambleInfo, enemyLevel, monsterList, strongFlags, handicapTexts ...).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GambleQuestModel.Top: the board of the bid quest (questId)
	[Api("ajax/gamble-board/top")]
	JsonNode GambleBoardTop(Call call)
	{
		JsonObject board = GambleBoard(call);
		if (board == null) return Error(1);
		JsonObject top = Copy(board).AsObject();
		top.Remove("questId");
		top.Remove("startReward");
		return new JsonObject { ["error"] = 0, ["result"] = top };
	}

	// GambleQuestModel.Retire: the player stops and takes the reward so far (gold); the board starts again
	[Api("ajax/gamble-board/retire")]
	JsonNode GambleBoardRetire(Call call)
	{
		JsonObject board = GambleBoard(call);
		JsonObject status = call.Account?["state"]?["userStatus"] as JsonObject;
		if (board == null || status == null) return Error(1);
		JsonObject info = board["gambleInfo"].AsObject();
		status["money"] = ((int?)status["money"] ?? 0) + (int)info["currentReward"];
		int start = (int)board["startReward"];
		info["status"] = 10;	// STATUS_REFRESHED
		info["challengeCount"] = 1;
		info["currentReward"] = start;
		info["nextReward"] = (int)(start * double.Parse((string)info["nextRewardRate"], System.Globalization.CultureInfo.InvariantCulture));
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["gambleInfo"] = Copy(info) } };
	}

	// a bid quest won (its complete): the board's next challenge, its reward grown by the rate
	static void GambleBoardWon(JsonObject account, int questId)
	{
		JsonObject board = account["state"]?["gambleBoard"] as JsonObject;
		if (board == null || (int)board["questId"] != questId) return;
		JsonObject info = board["gambleInfo"].AsObject();
		info["status"] = 30;	// STATUS_START
		info["challengeCount"] = (int)info["challengeCount"] + 1;
		info["currentReward"] = (int)info["nextReward"];
		info["nextReward"] = (int)((int)info["nextReward"] * double.Parse((string)info["nextRewardRate"], System.Globalization.CultureInfo.InvariantCulture));
	}

	JsonObject GambleBoard(Call call)
	{
		JsonObject board = call.Account?["state"]?["gambleBoard"] as JsonObject;
		return board != null && (int)board["questId"] == ((int?)call.Body["questId"] ?? 0) ? board : null;
	}
}
