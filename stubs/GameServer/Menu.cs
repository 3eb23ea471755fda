// A stand-in for the game's server (not the server itself): the screens of the menu (UI_Menu): the profile's name and
// comment, the present box, serial codes, the follow link, selling items from the pouch; and blank art for their icons.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// UserUpdateNameModel: the new name, and the account's stock as DeckAllListModel.Param
	[Api("ajax/user/updatename")]
	JsonNode UpdateName(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		state["userInfo"]["name"] = (string)call.Body["name"];
		JsonObject result = StockOf(state);
		result["userInfo"] = Copy(state["userInfo"]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// UserUpadateCommentModel: result is the userInfo with the new comment
	[Api("ajax/user/updatecomment")]
	JsonNode UpdateComment(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		state["userInfo"]["comment"] = (string)call.Body["comment"];
		return new JsonObject { ["error"] = 0, ["result"] = Copy(state["userInfo"]) };
	}

	// DeckAllListModel: the account's decks and stock
	[Api("ajax/deck/alllist")]
	JsonNode DeckAllList(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = StockOf(call.Account["state"].AsObject()) };
	}

	static JsonObject StockOf(JsonObject state)
	{
		JsonObject stock = new JsonObject();
		foreach (string key in new[] { "decks", "cards", "weapons", "accessories", "fragments", "items", "advancedJobItemInfo" })
			if (state[key] != null) stock[key] = Copy(state[key]);
		return stock;
	}

	const int PresentsPerPage = 10;

	// PresentListModel: the page asked for of the account's presents of the types shown ("filters": "1,2,5"), oldest last
	// when sortOrder is 1 (descending)
	[Api("ajax/present/list")]
	JsonNode PresentList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray presents = PresentsOf(call.Account);
		string[] shown = ((string)call.Body["filters"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
		var filtered = presents.Where(p => shown.Length == 0 || shown.Contains(((int)p["type"]).ToString())).ToList();
		if ((int?)call.Body["sortOrder"] == 1) filtered.Reverse();
		int page = (int?)call.Body["page"] ?? 0;
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["userPresentNum"] = presents.Count,
				["pageNumMax"] = Math.Max(1, (filtered.Count + PresentsPerPage - 1) / PresentsPerPage),
				["filteredPresentNum"] = filtered.Count,
				["userPresents"] = new JsonArray(filtered.Skip(page * PresentsPerPage).Take(PresentsPerPage).Select(Copy).ToArray()),
			},
		};
	}

	// PresentReceiveModel: each present asked for moves into the account (PresentModel.Param.TypeIndex: 2 gold, 5 crystal,
	// 6 weapon, 8 item) and leaves the box
	[Api("ajax/present/receive")]
	JsonNode PresentReceive(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonArray presents = PresentsOf(call.Account);
		JsonArray weapons = new JsonArray();
		int received = 0;
		foreach (JsonNode id in call.Body["ids"]?.AsArray() ?? new JsonArray())
		{
			JsonNode present = presents.FirstOrDefault(p => (string)p["id"] == (string)id);
			if (present == null) continue;
			int num = (int?)present["num"] ?? 1;
			switch ((int)present["type"])
			{
				case 2: AddTo(state["userStatus"], "money", num); break;
				case 5: AddTo(state["userStatus"], "crystal", num); break;
				case 6:
					for (int i = 0; i < num; i++)
					{
						JsonObject weapon = Copy(present["weapon"]) as JsonObject ?? new JsonObject();	// the weapon's data as the present holds it
						weapon["uwId"] = NewId(state["weapons"], "uwId");
						weapon["wId"] = (int)present["wId"];
						weapon["name"] = (string)present["name"];
						state["weapons"].AsArray().Add(weapon);
						weapons.Add(Copy(weapon));
					}
					break;
				case 8:
					JsonNode item = state["items"].AsArray().FirstOrDefault(x => (int)x["iId"] == (int)present["iId"]);
					if (item != null) AddTo(item, "num", num);
					else state["items"].AsArray().Add(new JsonObject { ["iId"] = (int)present["iId"], ["num"] = num, ["name"] = (string)present["name"] });
					break;
			}
			presents.Remove(present);
			received++;
		}
		state["userStatus"]["presentNum"] = presents.Count;
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["userStatus"] = Copy(state["userStatus"]),
				["addParameter"] = Copy(state["addParameter"]) ?? new JsonObject(),
				["userWeapons"] = weapons,
				["receivePresentNum"] = received,
			},
		};
	}

	static JsonArray PresentsOf(JsonObject account)
	{
		JsonObject state = account["state"].AsObject();
		if (state["presents"] == null) state["presents"] = new JsonArray();
		return state["presents"].AsArray();
	}

	static void AddTo(JsonNode owner, string key, int add) { owner[key] = ((int?)owner[key] ?? 0) + add; }

	// the next of the ids (numbers as strings) in a list
	static string NewId(JsonNode list, string key)
	{
		return (list.AsArray().Select(x => long.TryParse((string)x[key], out long n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
	}

	// SerialListModel: the serial campaigns (Accounts.json "serials": id, name, endDate, code, present), without their codes
	[Api("ajax/serial/list")]
	JsonNode SerialList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray serials = new JsonArray();
		foreach (JsonNode s in m_Data["serials"]?.AsArray() ?? new JsonArray())
			serials.Add(new JsonObject { ["id"] = (int)s["id"], ["name"] = (string)s["name"], ["endDate"] = Copy(s["endDate"]) });
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["serials"] = serials } };
	}

	// SerialInputModel: the right code of a campaign sends its present to the box once (Error: 19017 no such campaign,
	// 21005 a wrong code, 21006 already used)
	[Api("ajax/serial/input")]
	JsonNode SerialInput(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode serial = m_Data["serials"]?.AsArray().FirstOrDefault(s => (int)s["id"] == (int?)call.Body["id"]);
		if (serial == null) return Error(19017);
		if (!string.Equals((string)serial["code"], ((string)call.Body["code"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return Error(21005);
		JsonObject state = call.Account["state"].AsObject();
		if (state["usedSerials"] == null) state["usedSerials"] = new JsonArray();
		if (state["usedSerials"].AsArray().Any(id => (int)id == (int)serial["id"])) return Error(21006);
		state["usedSerials"].AsArray().Add((int)serial["id"]);
		JsonArray presents = PresentsOf(call.Account);
		JsonObject present = Copy(serial["present"]).AsObject();
		present["id"] = "serial" + (int)serial["id"];
		presents.Add(present);
		state["userStatus"]["presentNum"] = presents.Count;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["message"] = (string)serial["name"] + ": " + (string)present["name"] + " -> present box" } };
	}

	// FollowLinkModel: the account's follow link (its user id) and follow counts; its title image under TexturesDL/Info/
	[Api("ajax/friend/followlink")]
	JsonNode FollowLink(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["followCnt"] = state["follows"]?.AsArray().Count ?? 0,
				["followMaxCnt"] = (int?)state["userStatus"]["maxFollow"] ?? 0,
				["link"] = "follow/" + (int)state["userInfo"]["id"],
				["imgUrl"] = "followlink",
				["notice"] = "Follow each other with this link.",
				["message"] = "{0}",
				["campaignInfo"] = new JsonObject { ["current"] = 0, ["max"] = 0 },
			},
		};
	}

	// ItemSellItemModel: sellNum of the item sold at its price (Error: 16001 no such item, 16002 nothing to sell,
	// 16007 not for sale)
	[Api("ajax/item/sellitemcheckaddition")]
	JsonNode SellItem(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonArray items = state["items"].AsArray();
		JsonNode item = items.FirstOrDefault(x => (int)x["iId"] == (int?)call.Body["iId"]);
		int sell = (int?)call.Body["sellNum"] ?? 0;
		if (item == null) return Error(16001);
		if (sell <= 0 || sell > (int)item["num"]) return Error(16002);
		if (((int?)item["excludeFlag"] ?? 0) != 0) return Error(16007);
		int money = sell * ((int?)item["price"] ?? 0);
		AddTo(item, "num", -sell);
		if ((int)item["num"] <= 0) items.Remove(item);
		AddTo(state["userStatus"], "money", money);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject { ["sellMoney"] = money, ["money"] = (int)state["userStatus"]["money"], ["items"] = Copy(items) },
		};
	}

	// ItemUseModel: one of the item used from the pouch's consumption tab (Error: 16001 no such item, 16004 ERR_ITEM_NOT_USE
	// none left); the account's status and items after
	[Api("ajax/item/useboost")]
	JsonNode UseItem(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonArray items = state["items"].AsArray();
		JsonNode item = items.FirstOrDefault(x => (int)x["iId"] == (int?)call.Body["iId"]);
		if (item == null) return Error(16001);
		if ((int)item["num"] <= 0) return Error(16004);
		AddTo(item, "num", -1);
		if ((int)item["num"] <= 0) items.Remove(item);
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject { ["userStatus"] = Copy(state["userStatus"]), ["items"] = Copy(items) },
		};
	}

	// SplashVersionModel: the splash image of the Register scene loaded again (the top menu's Title): the default one
	[Api("ajax/regist/get-splash-image")]
	JsonNode SplashImage(Call call) { return new JsonObject { ["error"] = 0, ["splash"] = "default" }; }

	// NotificationImportantNewsModel: when the important news were last updated (the top menu's News); the news pages are the
	// web view's, which loads none here
	[Api("ajax/news/news-info")]
	JsonNode NewsInfo(Call call) { return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["importantLastUpdate"] = "" } }; }

	// NotificationOperationModel: the news' use counted on the server; nothing to keep here
	[Api("ajax/web-analyze/send")]
	JsonNode WebAnalyze(Call call) { return new JsonObject { ["error"] = 0 }; }

	// the art of the menu's screens is missing: a blank placeholder (the engine stand-in loads any bundle as blank assets)
	[Asset("Item/")]
	byte[] MenuArt(Call call) { return new byte[0]; }
}
