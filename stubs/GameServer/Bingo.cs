// A stand-in for the game's server (not the server itself): the Area's bingo mission (UI_EventBingoMission), opened from
// the Area's event button of type BingoMission (area 1's "areaButtonInfo", value: the bingo's id).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// BingoInfoModel (BingoInfoSendParam: bingoId): the account's sheets of that bingo ("bingo", each in the shape of
	// BingoInfoModel.SheetInfo: its squares' missions, the line and sheet rewards); none (an account without the bingo):
	// an empty list, which the screen reads as nothing to show and closes. The sheet's own buttons send nothing
	// (their confirm dialogs only show the missions), and nothing sends bingo/result.
	[Api("ajax/bingo/info")]
	JsonNode BingoInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		int bingoId = (int?)call.Body["bingoId"] ?? 0;
		JsonArray sheets = call.Account["state"]["bingo"]?.AsArray() ?? new JsonArray();
		JsonArray info = new JsonArray(sheets.Where(s => (int)s["bingoId"] == bingoId).Select(s => Copy(s)).ToArray());
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["bingoInfo"] = info } };
	}
}
