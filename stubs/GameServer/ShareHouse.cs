// A stand-in for the game's server (not the server itself): the Town's missions (ajax/citymission/...), its jukebox
// (ajax/jukebox/...), the album and illustration buildings (ajax/sharehouse/albumlist, ajax/illust/list) and the jewel
// generator (ajax/town/jewelgenerator/generate); the share house of an Area (ajax/sharehouse/getstatus, buildinglevelup,
// buildingboost, inviteinfo, inviteboost, invite, buyrenovationitem, renovation).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const int MissionsAPage = 10;

	// The account's missions (state.townMissions: TownMissionModel.Param and its category, 1 daily, 2 event, 3 normal); the
	// list's tab shows those not received yet (isAchieved 0), the log those received
	static JsonArray MissionsOf(JsonObject account)
	{
		JsonObject state = account["state"].AsObject();
		if (state["townMissions"] == null) state["townMissions"] = new JsonArray();
		return state["townMissions"].AsArray();
	}

	static JsonObject[] MissionsShown(JsonObject account, int category, bool log)
	{
		return MissionsOf(account).Select(m => m.AsObject())
			.Where(m => (category == 0 || (int)m["category"] == category) && ((int?)m["isAchieved"] == 1) == log).ToArray();
	}

	// the page's missions, their count and pages, and the counts of each tab (CategorizedData: daily, event, normal)
	static void MissionPage(JsonObject account, JsonObject result, int category, bool log, int page)
	{
		JsonObject[] shown = MissionsShown(account, category, log);
		JsonArray missions = new JsonArray();
		foreach (JsonObject m in shown.Skip(page * MissionsAPage).Take(MissionsAPage)) missions.Add(Copy(m));
		JsonArray categories = new JsonArray();
		for (int c = 1; c <= 3; c++)
		{
			JsonObject[] open = MissionsShown(account, c, false);
			categories.Add(new JsonObject { ["num"] = open.Length, ["newNum"] = open.Count(m => (int?)m["isNew"] == 1),
				["clearNum"] = open.Count(m => (int?)m["isCleared"] == 1), ["beginnerNum"] = open.Count(m => (int?)m["beginnerFlag"] == 1) });
		}
		result["userTownMissions"] = missions;
		result["userTownMissionNum"] = shown.Length;
		result["pageNumMax"] = (shown.Length + MissionsAPage - 1) / MissionsAPage;
		result["userTownCategorizedData"] = categories;
	}

	// TownMissionListModel (citymission/list): a tab's page, or the log of those received; the account's flags of missions open,
	// new and cleared (read by the Town's mission board's balloon)
	[Api("ajax/citymission/list")]
	JsonNode CityMissionList(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (((int?)call.Body["areaId"] ?? 0) > 0) return ShareHouseMissionList(call);	// an Area's share house (ShareHouseSns.cs)
		bool log = (bool?)call.Body["isLog"] ?? false;
		JsonObject result = new JsonObject { ["isLog"] = log, ["logWarn"] = "" };
		MissionPage(call.Account, result, (int?)call.Body["category"] ?? 0, log, (int?)call.Body["page"] ?? 0);
		JsonObject flags = MissionFlags(call.Account);
		foreach (var (key, value) in flags) result[key] = Copy(value);
		foreach (JsonObject m in MissionsShown(call.Account, 0, false)) m["isNew"] = 0;	// seen
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// the flags of missions open, new and cleared, kept in the town (city/info's TownModel carries them to the mission board's
	// balloon) and in the user's status (each answer's userStatus replaces the player's, UI_PurchaseWithResources.cs:175),
	// read again by the list
	static JsonObject MissionFlags(JsonObject account)
	{
		JsonObject[] open = MissionsShown(account, 0, false);
		JsonObject town = account["state"]["town"].AsObject();
		town["hasTownMission"] = open.Length > 0 ? 1 : 0;
		town["hasTownMissionNew"] = open.Any(m => (int?)m["isNew"] == 1) ? 1 : 0;
		town["hasTownMissionClear"] = open.Any(m => (int?)m["isCleared"] == 1) ? 1 : 0;
		foreach (string key in new[] { "hasTownMission", "hasTownMissionNew", "hasTownMissionClear" }) account["state"]["userStatus"][key] = (int)town[key];
		return new JsonObject { ["hasTownMission"] = (int)town["hasTownMission"], ["hasTownMissionNew"] = (int)town["hasTownMissionNew"],
			["hasTownMissionClear"] = (int)town["hasTownMissionClear"], ["townMissionClearExpire"] = new JsonObject { ["date"] = "" },
			["townMissionNewExpire"] = new JsonObject { ["date"] = "" } };
	}

	// a reward (PresentModel.Param.TypeIndex: 2 gold, 5 crystals, 8 an item "iId,num") given to the account
	static void GiveReward(JsonObject state, int type, string val)
	{
		JsonObject status = state["userStatus"].AsObject();
		string[] parts = (val ?? "0").Split(',');
		switch (type)
		{
			case 2: AddTo(status, "money", int.Parse(parts[0])); break;
			case 5: AddTo(status, "crystal", int.Parse(parts[0])); break;
			case 8:
				JsonNode item = state["items"].AsArray().FirstOrDefault(i => (int)i["iId"] == int.Parse(parts[0]));
				if (item != null) AddTo(item, "num", int.Parse(parts[1]));
				else state["items"].AsArray().Add(new JsonObject { ["iId"] = int.Parse(parts[0]), ["num"] = int.Parse(parts[1]) });
				break;
		}
	}

	// TownMissionCompleteModel (citymission/complete): the cleared missions asked are received: their rewards given, moved to
	// the log; the tab's page again. ERR_TOWN_MISSION_COMPLETE_RECEIVED 23001: one of them received already (or not cleared)
	[Api("ajax/citymission/complete")]
	JsonNode CityMissionComplete(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (((int?)call.Body["areaId"] ?? 0) > 0) return ShareHouseMissionComplete(call);	// an Area's share house (ShareHouseSns.cs)
		JsonObject state = call.Account["state"].AsObject();
		JsonObject[] asked = (call.Body["ids"]?.AsArray() ?? new JsonArray())
			.Select(id => MissionsOf(call.Account).Select(m => m.AsObject()).FirstOrDefault(m => (string)m["id"] == (string)id)).ToArray();
		if (asked.Length == 0 || asked.Any(m => m == null || (int?)m["isCleared"] != 1 || (int?)m["isAchieved"] == 1)) return Error(23001);
		foreach (JsonObject m in asked)
		{
			GiveReward(state, (int?)m["type"] ?? 0, (string)m["val"]);
			m["isAchieved"] = 1;
		}
		JsonObject result = new JsonObject { ["completeTownMissionNum"] = asked.Length };
		MissionPage(call.Account, result, (int?)call.Body["category"] ?? 0, false, (int?)call.Body["page"] ?? 0);
		MissionFlags(call.Account);
		result["userStatus"] = Copy(state["userStatus"]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// The jukebox's albums and their music (state.jukebox: JukeBoxAlbumListModel.Album with its musicList of
	// JukeBoxMusicListModel.Music, status 0 new, 1 locked until bought with its cost's items, 2 open). An album is locked (0)
	// when all its music is, complete (3) when none is, else not complete (2)
	static JsonArray JukeboxOf(JsonObject account) { return account["state"]["jukebox"]?.AsArray() ?? new JsonArray(); }

	// JukeBoxAlbumListModel (jukebox/albumlist)
	[Api("ajax/jukebox/albumlist")]
	JsonNode JukeboxAlbumList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonArray albums = new JsonArray();
		foreach (JsonNode a in JukeboxOf(call.Account))
		{
			JsonArray musics = a["musicList"].AsArray();
			int locked = musics.Count(m => (int)m["status"] == 1);
			albums.Add(new JsonObject { ["albumId"] = (int)a["albumId"], ["name"] = (string)a["name"], ["jacketImg"] = (string)a["jacketImg"],
				["status"] = locked == musics.Count ? 0 : locked == 0 ? 3 : 2 });
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["albumList"] = albums } };
	}

	// JukeBoxMusicListModel (jukebox/musiclist): the album's music
	[Api("ajax/jukebox/musiclist")]
	JsonNode JukeboxMusicList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode album = JukeboxOf(call.Account).FirstOrDefault(a => (int)a["albumId"] == (int?)call.Body["albumId"]);
		if (album == null) return Error(12031);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["albumId"] = (int)album["albumId"], ["musicList"] = Copy(album["musicList"]) } };
	}

	// JukeBoxBuyMusicModel (jukebox/buymusic): a locked piece of music bought with its cost's items (then new, 0).
	// ERR_TRADE_ITEM_NOT_ENOUGH 12031: not locked, or too few of the items
	[Api("ajax/jukebox/buymusic")]
	JsonNode JukeboxBuyMusic(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonObject music = JukeboxOf(call.Account).SelectMany(a => a["musicList"].AsArray()).Select(m => m.AsObject())
			.FirstOrDefault(m => (int)m["musicId"] == (int?)call.Body["musicId"]);
		if (music == null || (int)music["status"] != 1) return Error(12031);
		JsonArray costs = music["cost"]?["itemList"]?.AsArray() ?? new JsonArray();
		JsonNode ItemOf(JsonNode cost) => state["items"].AsArray().FirstOrDefault(i => (int)i["iId"] == (int)cost["iId"]);
		if (costs.Any(c => ((int?)ItemOf(c)?["num"] ?? 0) < (int)c["num"])) return Error(12031);
		foreach (JsonNode c in costs) AddTo(ItemOf(c), "num", -(int)c["num"]);
		music["status"] = 0;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["userStatus"] = Copy(state["userStatus"]), ["itemList"] = Copy(state["items"]) } };
	}

	// ShareHouseAlbumModel (sharehouse/albumlist): the stills of the album building asked (buildingId) or of the share house of
	// the area asked (areaId), as the account keeps them (state.shareHouseAlbums: buildingId or areaId, stillList)
	[Api("ajax/sharehouse/albumlist")]
	JsonNode ShareHouseAlbumList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode album = (call.Account["state"]["shareHouseAlbums"]?.AsArray() ?? new JsonArray()).FirstOrDefault(a =>
			call.Body["buildingId"] != null ? (int?)a["buildingId"] == (int)call.Body["buildingId"] : (int?)a["areaId"] == (int?)call.Body["areaId"]);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["stillList"] = Copy(album?["stillList"]) ?? new JsonArray() } };
	}

	// DivaIllustrationGalleryModel (illust/list): the illustrations the building asked shows (state.illustrations: buildingId,
	// illustList of IllustrationGalleryModel.Illust)
	[Api("ajax/illust/list")]
	JsonNode IllustList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonNode gallery = (call.Account["state"]["illustrations"]?.AsArray() ?? new JsonArray()).FirstOrDefault(g => (int)g["buildingId"] == (int?)call.Body["buildingId"]);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["illustList"] = Copy(gallery?["illustList"]) ?? new JsonArray() } };
	}

	// The jewel generator (a town's building 158) makes its jewels (state.jewelGenerator.jewelNum) once every 12 hours
	static readonly TimeSpan s_JewelCoolTime = TimeSpan.FromHours(12);

	static TimeSpan JewelCoolRest(JsonObject account)
	{
		DateTime? made = (DateTime?)account["state"]["jewelGenerator"]?["generatedAt"];
		return made == null ? TimeSpan.Zero : s_JewelCoolTime - (DateTime.Now - made.Value);
	}

	// JewelGeneratorInfoModel.Param: JewelGenerator.UserStatus 0 no generator in the town, 2 ready, 3 cooling down until
	// coolEndTime (the time left)
	static JsonObject JewelGeneratorStatus(JsonObject account)
	{
		if (!account["state"]["town"]["userCityBuildingArr"].AsArray().Any(b => (int)b["bId"] == 158)) return new JsonObject { ["userStatus"] = 0 };
		TimeSpan rest = JewelCoolRest(account);
		return rest > TimeSpan.Zero ? new JsonObject { ["userStatus"] = 3, ["coolEndTime"] = rest.ToString(@"hh\:mm\:ss") } : new JsonObject { ["userStatus"] = 2 };
	}

	// JewelGeneratorGenerateModel (town/jewelgenerator/generate): the generator's jewels sent to the present box (crystals);
	// ERR_JEWEL_GENERATOR_NOT_AVAILABLE 12040: no generator, or cooling down
	[Api("ajax/town/jewelgenerator/generate")]
	JsonNode JewelGeneratorGenerate(Call call)
	{
		if (call.Account == null) return Error(1004);
		if ((int)JewelGeneratorStatus(call.Account)["userStatus"] != 2) return Error(12040);
		JsonObject state = call.Account["state"].AsObject(), generator = state["jewelGenerator"].AsObject();
		int jewels = (int)generator["jewelNum"];
		generator["generatedAt"] = DateTime.Now;
		JsonArray presents = PresentsOf(call.Account);
		presents.Add(new JsonObject { ["id"] = "jewel" + DateTime.Now.Ticks, ["type"] = 5, ["num"] = jewels, ["name"] = "Crystal x" + jewels, ["comment"] = "Jewel generator" });
		state["userStatus"]["presentNum"] = presents.Count;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["jewelNum"] = jewels, ["presentNum"] = presents.Count, ["userBoostStatus"] = 0, ["dialogText"] = "" } };
	}

	// The share house of an area (ShareHouseStatusModel.Param, state.shareHouses: areaId and the status): its building's
	// level-up is under way until building.buildEndsAt, the time left answered as buildingRestTime
	static JsonObject ShareHouseOf(JsonObject account, Func<JsonObject, bool> which)
	{
		return (account["state"]["shareHouses"]?.AsArray() ?? new JsonArray()).Select(h => h.AsObject()).FirstOrDefault(which);
	}

	static TimeSpan BuildRest(JsonObject house)
	{
		DateTime? ends = (DateTime?)house["building"]["buildEndsAt"];
		return ends == null || ends.Value <= DateTime.Now ? TimeSpan.Zero : ends.Value - DateTime.Now;
	}

	static JsonObject ShareHouseStatus(JsonObject house)
	{
		JsonObject status = Copy(house).AsObject();
		status["building"]["buildingRestTime"] = BuildRest(house).ToString(@"hh\:mm\:ss");
		status["building"].AsObject().Remove("buildEndsAt");
		return status;
	}

	// the status of the area's share house, in quest/list's answer (GlobalDataManager.ShareHouseStatus reads it)
	static void AddShareHouseStatus(JsonObject account, JsonObject area)
	{
		JsonObject house = ShareHouseOf(account, h => (int)h["areaId"] == (int)area["areaId"]);
		if (house != null) area["shareHouseStatus"] = ShareHouseStatus(house);
	}

	// ShareHouseStatusModel (sharehouse/getstatus): the status of the area asked's share house
	[Api("ajax/sharehouse/getstatus")]
	JsonNode ShareHouseGetStatus(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"]);
		if (house == null) return Error(12031);
		return new JsonObject { ["error"] = 0, ["result"] = ShareHouseStatus(house) };
	}

	// ShareHouseLevelupBuildModel (sharehouse/buildinglevelup): the building of the share house at the level before nextLevel
	// starts its level-up for its event money (useMoney, the level's levelupNeedMoney); it stands built after buildingTime
	[Api("ajax/sharehouse/buildinglevelup")]
	JsonNode ShareHouseBuildingLevelUp(Call call)
	{
		if (call.Account == null) return Error(1004);
		int next = (int?)call.Body["nextLevel"] ?? 0;
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["building"]["level"] + 1 == next && BuildRest(h) == TimeSpan.Zero);
		if (house == null) return Error(12031);
		JsonObject building = house["building"].AsObject();
		int need = (int)building["levelupNeedMoney"];
		if (next > (int)building["maxLevel"] || (int?)call.Body["useMoney"] != need || (int)house["eventMoney"] < need) return Error(12031);
		house["eventMoney"] = (int)house["eventMoney"] - need;
		building["level"] = next;
		building["buildEndsAt"] = DateTime.Now + TimeSpan.Parse((string)building["buildingTime"]);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["dialogText"] = "" } };
	}

	// ShareHouseSkipBuildModel (sharehouse/buildingboost): the level-up under way finished at once for skipEventMoneyPerHour an
	// hour left (useMoney); the answer is the share house's status
	[Api("ajax/sharehouse/buildingboost")]
	JsonNode ShareHouseBuildingBoost(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => BuildRest(h) > TimeSpan.Zero);
		if (house == null) return Error(12031);
		int need = (int)house["building"]["skipEventMoneyPerHour"] * (int)Math.Ceiling(BuildRest(house).TotalHours);
		if ((int?)call.Body["useMoney"] != need || (int)house["eventMoney"] < need) return Error(12031);
		house["eventMoney"] = (int)house["eventMoney"] - need;
		house["building"].AsObject().Remove("buildEndsAt");
		return new JsonObject { ["error"] = 0, ["result"] = ShareHouseStatus(house) };
	}

	// ShareHouseInviteInfoModel (sharehouse/inviteinfo): the invites of the area asked's share house (invite: its people, the
	// times left to the next invite and premium invite, and its renovation)
	[Api("ajax/sharehouse/inviteinfo")]
	JsonNode ShareHouseInviteInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"] && h["invite"] != null);
		if (house == null) return Error(12031);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(house["invite"]) };
	}

	// ShareHouseInviteBoostModel (sharehouse/inviteboost): the premium invite's wait skipped for premiumSkipMoneyPerHour an hour
	// left (useMoney) of the house's event money; the answer is the invites again
	[Api("ajax/sharehouse/inviteboost")]
	JsonNode ShareHouseInviteBoost(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"] && h["invite"] != null);
		if (house == null) return Error(12031);
		JsonObject people = house["invite"]["people"].AsObject();
		int need = (int)people["premiumSkipMoneyPerHour"] * (int)Math.Ceiling(TimeSpan.Parse((string)people["premiumInviteRestTime"]).TotalHours);
		if (need <= 0 || (int?)call.Body["useMoney"] != need || (int)house["eventMoney"] < need) return Error(12031);
		house["eventMoney"] = (int)house["eventMoney"] - need;
		people["premiumInviteRestTime"] = "00:00:00";
		return new JsonObject { ["error"] = 0, ["result"] = Copy(house["invite"]) };
	}

	// ShareHouseInviteModel (sharehouse/invite): a visitor invited for the house's event money (useMoney: inviteNeedMoney, or
	// invitePremiumNeedMoney for the premium invite, type 1, open only when enablePremiumInvite and its wait is over). The
	// visitor is the first of the invite's people (items) not met yet (the random invite brings the first again when all have
	// come: no new resident); met, it is kept (have) and counted in the house's people. The answer is ShareHouseInviteModel.Param:
	// the visitor's name, model and scene (the item's own), the people before and added; the Area stays (areaReload 0)
	[Api("ajax/sharehouse/invite")]
	JsonNode ShareHouseInvite(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"] && h["invite"] != null);
		if (house == null) return Error(12031);
		JsonObject people = house["invite"]["people"].AsObject();
		bool premium = (int?)call.Body["type"] == 1;
		int need = (int)people[premium ? "invitePremiumNeedMoney" : "inviteNeedMoney"];
		if ((premium && !(bool)people["enablePremiumInvite"]) || TimeSpan.Parse((string)people[premium ? "premiumInviteRestTime" : "inviteRestTime"]) > TimeSpan.Zero
			|| (int?)call.Body["useMoney"] != need || (int)house["eventMoney"] < need) return Error(12031);
		JsonObject[] items = people["items"].AsArray().Select(i => i.AsObject()).ToArray();
		JsonObject visitor = items.FirstOrDefault(i => !(bool)i["have"]) ?? (premium ? null : items.FirstOrDefault());
		if (visitor == null) return Error(12031);
		bool isNew = !(bool)visitor["have"];
		int now = (int?)house["eventPeople"] ?? 0;
		house["eventMoney"] = (int)house["eventMoney"] - need;
		house["eventPeople"] = now + (isNew ? 1 : 0);
		visitor["have"] = true;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["name"] = (string)visitor["name"], ["modelPosition"] = Copy(visitor["modelPosition"]),
			["nowPeople"] = now, ["addPeople"] = isNew ? 1 : 0, ["isNew"] = isNew, ["sceneAsset"] = (string)visitor["sceneAsset"], ["areaReload"] = 0 } };
	}

	// the house's renovation item asked (RenobationItemModel: its row is its type, Wall, Floor or Furniture)
	static JsonObject RenovationItem(JsonObject house, int id)
	{
		return house["invite"]["renovation"]["items"].AsArray().Select(i => i.AsObject()).FirstOrDefault(i => (int)i["id"] == id);
	}

	// ShareHouseBuyRenovationItemModel (sharehouse/buyrenovationitem): a renovation item not had yet bought for its money (the
	// house's event money); ERR 12031: had already, or too little money
	[Api("ajax/sharehouse/buyrenovationitem")]
	JsonNode ShareHouseBuyRenovationItem(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"] && h["invite"] != null);
		JsonObject item = house == null ? null : RenovationItem(house, (int?)call.Body["itemId"] ?? 0);
		if (item == null || (bool)item["have"] || (int)house["eventMoney"] < (int)item["money"]) return Error(12031);
		house["eventMoney"] = (int)house["eventMoney"] - (int)item["money"];
		item["have"] = true;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// ShareHouseRenovationModel (sharehouse/renovation): the items asked (one a row) are shown, the others of their rows no
	// longer; ERR 12031: an item not had, or two of one row
	[Api("ajax/sharehouse/renovation")]
	JsonNode ShareHouseRenovation(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject house = ShareHouseOf(call.Account, h => (int)h["areaId"] == (int?)call.Body["areaId"] && h["invite"] != null);
		if (house == null) return Error(12031);
		JsonObject[] chosen = (call.Body["items"]?.AsArray() ?? new JsonArray()).Select(id => RenovationItem(house, (int)id)).ToArray();
		if (chosen.Length == 0 || chosen.Any(i => i == null || !(bool)i["have"]) || chosen.Select(i => (string)i["type"]).Distinct().Count() != chosen.Length) return Error(12031);
		foreach (JsonObject item in house["invite"]["renovation"]["items"].AsArray().Select(i => i.AsObject()))
			if (chosen.Any(c => (string)c["type"] == (string)item["type"])) item["show"] = chosen.Contains(item);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}
}
