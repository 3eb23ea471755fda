// A stand-in for the game's server (not the server itself): the co-op portal's quest list and its rooms.
// A room is kept here from its creation to its last member's leave: its number (the one a player types), its host and
// its four slots; the room answers (RoomModel) point the members at the relay (Relay.cs) by userLobby.wsHost / wsPorts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// App.Network.Error
	const int ErrQuestNotOpen = 5017, ErrLobbyNotFound = 14001, ErrLobbyNotFoundTryCreate = 14004, ErrCancelAlready = 14104, ErrNoSlot = 14204, ErrRaiseFailed = 14912, ErrCannotPlayUser = 14913;

	sealed class Room
	{
		public string Id;			// userLobby.id
		public string Number;		// userLobby.partyNumber: the room number a player types in
		public int GameType;		// CoopManager.GameType
		public int QuestId;
		public bool Published;		// in the room list and open to a random join
		public bool FollowersOnly;	// published to the members' mutual followers only (their room list, coop2/publishlist)
		public int FilterTag;		// the room's tags (RoomTag bits) since it was published
		public bool Started;		// the quest generated: no one joins any more
		public int HostUserId;
		public readonly Seat[] Slots = new Seat[4];	// null: waiting for a member
		public string InviteCode { get { return GameType + Number; } }	// the game type first (StateSelectInviteRoom)
	}

	sealed class Seat
	{
		public JsonObject Account;
		public string Token;			// the member's access id on the relay (32 characters)
		public string ContinueToken;
	}

	readonly Dictionary<string, Room> m_Rooms = new Dictionary<string, Room>();
	readonly HashSet<string> m_DissolvedRooms = new HashSet<string>();	// the rooms their hosts left (ERR_COOP_CANCEL_ALREADY)
	int m_NextRoomNumber = 10001;

	static int UserIdOf(JsonObject account) { return (int)account["state"]["userInfo"]["id"]; }

	static string NewToken() { return Guid.NewGuid().ToString("N"); }

	// the co-op quests of the account (state.coopLists, state.coopQuests in CoopQuestModel's shapes)
	static JsonObject CoopQuest(JsonObject account, int questId)
	{
		return account["state"]["coopQuests"]?.AsArray().Select(q => q.AsObject()).FirstOrDefault(q => (int)q["questId"] == questId);
	}

	// a floor of the account's event tower (state.eventTower, AreaSequence.cs): the Area's tower makes its rooms from its deck
	// (UI_Area.CreateCoopRoom), the room answers it as its quest (questInfo: no co-op quest's coopQuestInfo)
	static JsonObject TowerQuest(JsonObject account, int questId)
	{
		return account["state"]["eventTower"]?["questList"]?.AsArray().Select(q => q.AsObject()).FirstOrDefault(q => (int)q["questId"] == questId);
	}

	static JsonObject CoopMission(JsonObject account, int locationId)
	{
		return account["state"]["coopLists"]?.AsArray().Select(l => l.AsObject()).FirstOrDefault(l => (int)l["locationId"] == locationId);
	}

	// CoopQuestModel: the account's locations and quests; the portal's online match and room list open
	[Api("ajax/coop2/questlist")]
	JsonNode CoopQuestList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["coopLists"] = Copy(state["coopLists"]) ?? new JsonArray(),
				["coopQuests"] = Copy(state["coopQuests"]) ?? new JsonArray(),
				["enableOnlineMatch"] = true,
				["publishListOpen"] = true,
				["townMissionAccessToken"] = "",	// none (the portal reads its length)
				["footerData"] = new JsonObject(),	// no banners on the footer
			},
		};
	}

	// the portal's and its room's prefab bundles (StateLoadAsset, the room's background): the art is missing, the engine's stand-in makes blanks of them
	// and their effects (a member coming in or going out; the members' characters and weapons: Quest.cs, sounds: Area.cs)
	[Asset("OutGame/Portal/")]
	[Asset("Effect/")]
	byte[] PortalBundle(Call call) { return new byte[0]; }

	// a character's default data (CardModel.Param.DefaultDataJson of Data/Player/def_NNNNN.json: its speeds and the animation
	// of each motion), read when the room shows its members: not here, the plainest is an animation of its own per motion
	// (Refer.DefaultSettingMotion) and plain walk and run speeds
	[Asset("Data/Player/")]
	byte[] PlayerDefaultData(Call call)
	{
		string digits = new string(call.Path.Where(char.IsDigit).ToArray());
		int id = digits.Length > 0 && digits.Length < 9 ? int.Parse(digits) : 0;
		JsonArray motion = new JsonArray();
		for (int k = 0; k < 64; k++) motion.Add(new JsonObject { ["Key"] = k, ["Value"] = id * 100 + k });
		// its greeting and bow (Refer.DefaultSettingAction emotion1 5, emotion2 6: act_%08d of the Action bundle)
		JsonArray action = new JsonArray { new JsonObject { ["Key"] = 5, ["Value"] = 1 }, new JsonObject { ["Key"] = 6, ["Value"] = 2 } };
		return System.Text.Encoding.UTF8.GetBytes(new JsonObject { ["walkSpeed"] = 2, ["runSpeed"] = 5, ["dashSpeed"] = 5, ["dashingTime"] = 1,
			["sensorRadius"] = 4, ["chargeData"] = new JsonObject(), ["motion"] = motion, ["action"] = action,
			["attack"] = new JsonObject { ["SpecialAttackTime"] = new JsonArray(0, 0.5), ["SpecialAttackCancelTime"] = id / 100 % 100 == 6
				? new JsonArray(0, 0.6, 0, 0, 0, 0, 0, 0, 0, 0, 0.6) : new JsonArray(0, 0.6) } }.ToJsonString());	// the speeds the battle reads too (Quest.cs), a charge's first level 0.5 s in (ChargeAttack1); a rod's (def id motion*10000 + weapon 6 * 100) charge also opens its field (InSkillChargeAttack, 11th)
	}

	// RoomModel.RequestCreate: a new room of the quest with the account in its first slot, as host
	[Api("ajax/room/create")]
	JsonNode RoomCreate(Call call)
	{
		if (call.Account == null) return Error(1004);
		int questId = (int)call.Body["questId"];
		if (CoopQuest(call.Account, questId) == null && TowerQuest(call.Account, questId) == null) return Error(ErrQuestNotOpen);
		LeaveRooms(call.Account);
		Room room = new Room
		{
			Id = (m_NextRoomNumber - 10000).ToString(),
			Number = (m_NextRoomNumber++).ToString(),
			GameType = (int)call.Body["gameType"],
			QuestId = questId,
			Published = (bool?)call.Body["isPublished"] ?? false,
			FilterTag = (int?)call.Body["filterTag"] ?? 0,
			HostUserId = UserIdOf(call.Account),
		};
		room.Slots[0] = new Seat { Account = call.Account, Token = (string)call.Body["token"] ?? NewToken() };
		m_Rooms[room.Id] = room;
		return RoomAnswer(room);
	}

	// RoomModel.RequestJoinDirect: the room of the number typed in
	[Api("ajax/room/joindirect")]
	JsonNode RoomJoinDirect(Call call)
	{
		string number = (string)call.Body["partyNumber"];
		return Join(call, m_Rooms.Values.FirstOrDefault(r => r.Number == number), ErrLobbyNotFound);
	}

	// RoomModel.RequestJoinWithCode: the room of the invite code (the room list's, an invitation's)
	[Api("ajax/room/joinwithcode")]
	JsonNode RoomJoinWithCode(Call call)
	{
		string code = (string)call.Body["inviteMultiCode"];
		return Join(call, m_Rooms.Values.FirstOrDefault(r => r.InviteCode == code), ErrLobbyNotFound);
	}

	// RoomModel.RequestJoin: the room of the number, else an open room of the quest
	[Api("ajax/room/join")]
	JsonNode RoomJoin(Call call)
	{
		string number = (string)call.Body["partyNumber"];
		int questId = (int?)call.Body["questId"] ?? 0;
		Room room = string.IsNullOrEmpty(number)
			? m_Rooms.Values.FirstOrDefault(r => r.QuestId == questId && IsOpen(r))
			: m_Rooms.Values.FirstOrDefault(r => r.Number == number);
		return Join(call, room, ErrLobbyNotFound);
	}

	// RoomModel.RequestJoinRandomQuest: a published room of the quest; none: the player may open one (TRY_CREATE)
	[Api("ajax/room/joinrandomquest")]
	JsonNode RoomJoinRandomQuest(Call call)
	{
		int questId = (int)call.Body["questId"];
		return Join(call, m_Rooms.Values.FirstOrDefault(r => r.QuestId == questId && r.Published && !r.FollowersOnly && IsOpen(r)), ErrLobbyNotFoundTryCreate);
	}

	// RoomModel.RequestJoinRandomDifficulty (locationId, difficulty): a room open to all of a quest of that location and
	// difficulty, with the quest (questInfo) the player joins for
	[Api("ajax/room/joinrandomdifficulty")]
	JsonNode RoomJoinRandomDifficulty(Call call)
	{
		if (call.Account == null) return Error(1004);
		int locationId = (int?)call.Body["locationId"] ?? 0, difficulty = (int?)call.Body["difficulty"] ?? 0;
		Room room = m_Rooms.Values.FirstOrDefault(r => r.Published && !r.FollowersOnly && IsOpen(r)
			&& CoopQuest(HostOf(r).Account, r.QuestId) is JsonObject q && (int)q["listId"] == locationId && ((int?)q["difficulty"] ?? 0) == difficulty);
		JsonNode joined = Join(call, room, ErrLobbyNotFound);
		if ((int)joined["error"] == 0) joined["result"]["questInfo"] = Copy(CoopQuest(call.Account, room.QuestId));
		return joined;
	}

	static bool IsOpen(Room room) { return !room.Started && room.Slots.Any(s => s == null); }

	JsonNode Join(Call call, Room room, int notFound)
	{
		if (call.Account == null) return Error(1004);
		if (room == null || room.Started) return Error(notFound);
		if (room.Slots.Any(s => s != null && s.Account == call.Account)) return RoomAnswer(room);
		int slot = Array.IndexOf(room.Slots, null);
		if (slot < 0) return Error(ErrNoSlot);
		LeaveRooms(call.Account);
		room.Slots[slot] = new Seat { Account = call.Account, Token = NewToken() };
		return RoomAnswer(room);
	}

	// RoomModel.RequestRoomInfo: the room as it is now; a room its host left is dissolved (the members' dialog, back to the portal)
	[Api("ajax/room/info")]
	JsonNode RoomInfo(Call call)
	{
		string id = (string)call.Body["id"] ?? "";
		if (!m_Rooms.TryGetValue(id, out Room room)) return Error(m_DissolvedRooms.Contains(id) ? ErrCancelAlready : ErrLobbyNotFound);
		return RoomAnswer(room);
	}

	// RoomModel.RequestLeave: the account's slot freed; the host's leave dissolves the room (its slot 0 is the leader's, RoomSlotModel.IsLeader)
	[Api("ajax/room/leave")]
	JsonNode RoomLeave(Call call)
	{
		if (call.Account == null) return Error(1004);
		if (!m_Rooms.ContainsKey((string)call.Body["id"] ?? "")) return Error(ErrLobbyNotFound);
		LeaveRooms(call.Account);
		return new JsonObject { ["error"] = 0 };
	}

	void LeaveRooms(JsonObject account)
	{
		foreach (Room room in m_Rooms.Values.ToList())
		{
			int slot = Array.FindIndex(room.Slots, s => s != null && s.Account == account);
			if (slot < 0) continue;
			room.Slots[slot] = null;
			if (room.HostUserId != UserIdOf(account)) continue;
			m_Rooms.Remove(room.Id);
			m_DissolvedRooms.Add(room.Id);
		}
	}

	// PublicRoomListModel: the published rooms still open, of the quests (or the location) asked for
	[Api("ajax/coop2/room-list")]
	JsonNode CoopRoomList(Call call)
	{
		List<int> questIds = call.Body["questIds"] is JsonArray ids ? ids.Select(i => (int)i).ToList() : new List<int>();
		int locationId = (int?)call.Body["locationId"] ?? 0;
		JsonArray lobbies = new JsonArray(), friends = new JsonArray();	// friends: the members (HelperInfo, Area.cs), their units on the list
		foreach (Room room in m_Rooms.Values.Where(r => r.Published && !r.FollowersOnly && IsOpen(r)))
		{
			JsonObject quest = CoopQuest(HostOf(room).Account, room.QuestId);
			if (questIds.Count > 0 && !questIds.Contains(room.QuestId)) continue;
			if (locationId != 0 && (int)quest["listId"] != locationId) continue;
			lobbies.Add(LobbyOf(room));
			foreach (Seat seat in room.Slots.Where(s => s != null)) friends.Add(Helper(seat.Account["state"]));
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["lobbies"] = lobbies, ["friends"] = friends } };
	}

	// MutualFollowerRoomListModel: the published rooms still open that hold a player who follows the account and whom it follows
	[Api("ajax/coop2/publishlist")]
	JsonNode CoopPublishList(Call call)
	{
		if (call.Account == null) return Error(1004);
		int me = UserIdOf(call.Account);
		JsonArray lobbies = new JsonArray(), friends = new JsonArray();
		foreach (Room room in m_Rooms.Values.Where(r => r.Published && IsOpen(r)))
		{
			Seat[] members = room.Slots.Where(s => s != null).ToArray();
			if (members.Any(s => s.Account == call.Account)) continue;
			if (!members.Any(s => Follows(s.Account, me) && Follows(call.Account, UserIdOf(s.Account)))) continue;
			lobbies.Add(LobbyOf(room));
			foreach (Seat seat in members) friends.Add(Helper(seat.Account["state"]));
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["lobbies"] = lobbies, ["friends"] = friends } };
	}

	Seat HostOf(Room room) { return room.Slots.First(s => s != null && UserIdOf(s.Account) == room.HostUserId); }

	// LobbyInfo: a room as the room lists show it, its host and guests, its tags (filterTag), its quest and location
	JsonObject LobbyOf(Room room)
	{
		Seat host = HostOf(room);
		JsonObject quest = CoopQuest(host.Account, room.QuestId);
		JsonObject mission = CoopMission(host.Account, (int)quest["listId"]);
		JsonObject lobby = new JsonObject
		{
			["hostUserId"] = room.HostUserId,
			["gameType"] = room.GameType,
			["inviteCode"] = room.InviteCode,
			["filterTag"] = room.FilterTag,
			["questInfo"] = new JsonObject { ["questId"] = room.QuestId, ["name"] = Copy(quest["name"]), ["difficulty"] = Copy(quest["difficulty"]) },
			["locationInfo"] = new JsonObject { ["locationId"] = Copy(quest["listId"]), ["name"] = Copy(mission?["name"]), ["bannerImg"] = Copy(mission?["bannerImg"]) },
		};
		Seat[] guests = room.Slots.Where(s => s != null && s != host).ToArray();
		for (int i = 0; i < guests.Length; i++) lobby["guestUserId" + (i + 1)] = UserIdOf(guests[i].Account);
		return lobby;
	}

	// CoopPublishModel (CoopPublish: lobbyId, isMutualFollow): the room opened to a random join and the room list, or to the
	// members' mutual followers only; its free slots are open
	[Api("ajax/coop2/publish")]
	JsonNode CoopPublish(Call call)
	{
		if (!m_Rooms.TryGetValue((string)call.Body["lobbyId"] ?? "", out Room room)) return Error(ErrLobbyNotFound);
		room.Published = true;
		room.FollowersOnly = (bool?)call.Body["isMutualFollow"] ?? false;
		room.FilterTag = (int?)call.Body["filterTag"] ?? room.FilterTag;
		JsonObject info = new JsonObject { ["availableNum"] = room.Slots.Count(s => s == null) };
		for (int i = 1; i < room.Slots.Length; i++) info["slotState" + i] = room.Slots[i] == null ? 1 : 0;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["publishInfo"] = info } };
	}

	// CoopChangeQuestListModel (lobbyId): the quests the room's host may change it to, as the portal's quest list (less its
	// talk rows: a talk is no quest a room plays)
	[Api("ajax/coop2/change-quest-list")]
	JsonNode CoopChangeQuestList(Call call)
	{
		if (!m_Rooms.TryGetValue((string)call.Body["lobbyId"] ?? "", out Room room)) return Error(ErrLobbyNotFound);
		JsonObject state = HostOf(room).Account["state"].AsObject();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject
		{
			["coopLists"] = Copy(state["coopLists"]) ?? new JsonArray(),
			["coopQuests"] = new JsonArray((state["coopQuests"] as JsonArray ?? new JsonArray()).Where(q => (int?)q["talk"] != 1).Select(Copy).ToArray()),
			["enableOnlineMatch"] = true,
		} };
	}

	// CoopChangeQuestModel (lobbyId, questId): the room's quest from now on; a member for whom it is not open keeps it
	// (ERR_COOP_EXIST_CANNOT_PLAY_USER)
	[Api("ajax/coop2/change-quest")]
	JsonNode CoopChangeQuest(Call call)
	{
		if (!m_Rooms.TryGetValue((string)call.Body["lobbyId"] ?? "", out Room room)) return Error(ErrLobbyNotFound);
		int questId = (int?)call.Body["questId"] ?? 0;
		if (room.Slots.Any(s => s != null && CoopQuest(s.Account, questId) == null)) return Error(ErrCannotPlayUser);
		room.QuestId = questId;
		return new JsonObject { ["error"] = 0 };
	}

	// RoomModel: the room, its members and where its relay is
	JsonObject RoomAnswer(Room room)
	{
		Seat host = room.Slots.First(s => s != null && UserIdOf(s.Account) == room.HostUserId);
		JsonObject quest = CoopQuest(host.Account, room.QuestId);
		JsonArray slots = new JsonArray();
		foreach (Seat seat in room.Slots)
		{
			slots.Add(seat == null
				? new JsonObject { ["status"] = 1 }	// WAITING
				: new JsonObject { ["status"] = 2, ["crdGrpEffct"] = new JsonObject { ["effectId"] = -1 }, ["userInfo"] = MemberInfo(seat) });	// APPLIED
		}
		return new JsonObject
		{
			["error"] = 0,
			["result"] = new JsonObject
			{
				["gameType"] = room.GameType,
				["coopQuestInfo"] = quest == null ? null : new JsonObject { ["coopList"] = Copy(CoopMission(host.Account, (int)quest["listId"])), ["coopQuest"] = Copy(quest) },
				["questInfo"] = quest == null ? Copy(TowerQuest(host.Account, room.QuestId)) : null,
				["locationInfo"] = quest == null ? Copy(m_Data["areas"].AsArray().SelectMany(a => a["locations"].AsArray())	// the tower, which a member joining by number enters
					.FirstOrDefault(l => (int)l["locationId"] == (int)TowerQuest(host.Account, room.QuestId)["locationId"])) : null,
				["userLobby"] = new JsonObject
				{
					["id"] = room.Id,
					["partyNumber"] = room.Number,
					["hostUserId"] = room.HostUserId,
					["questId"] = room.QuestId,
					["openRandom"] = room.Published ? 1 : 0,
					["filterTag"] = room.FilterTag,
					["isQuestSync"] = true,	// the members end the quest together (the host's FailQuest reaches the guests)
					["wsHost"] = m_RelayHost,
					["wsPorts"] = new JsonArray(RelayPort),
					["slotInfos"] = slots,
				},
			},
		};
	}

	// RoomModel.UserInfo: a member as the others see him, with the leader of his deck (its card and weapon) and his stamp decks
	JsonObject MemberInfo(Seat seat)
	{
		JsonObject state = seat.Account["state"].AsObject();
		int deckNo = (int?)state["userStatus"]?["deckNo"] ?? 0;
		JsonArray units = state["decks"]?[deckNo]?["units"]?.AsArray();	// the unit picked for co-op (coop/updatedeck), else the deck's first
		JsonNode leader = units?.FirstOrDefault(u => (string)u["ueId"] == (string)state["coopUeId"]) ?? units?.FirstOrDefault();
		JsonNode card = state["cards"]?.AsArray().FirstOrDefault(c => (string)c["ucId"] == (string)leader?["ucId"]);
		JsonNode weapon = state["weapons"]?.AsArray().FirstOrDefault(w => (string)w["uwId"] == (string)leader?["uwId"]);
		JsonObject info = new JsonObject
		{
			["userId"] = UserIdOf(seat.Account),
			["token"] = seat.Token,
			["name"] = Copy(state["userInfo"]["name"]),
			["level"] = Copy(state["userStatus"]?["level"]) ?? 1,
			["card"] = Copy(card) ?? new JsonObject(),
			["equipment"] = new JsonObject { ["eid"] = Copy(leader?["ueId"]), ["ucid"] = Copy(leader?["ucId"]), ["uwid"] = Copy(leader?["uwId"]) },
		};
		if (weapon != null) info["weapon"] = Copy(weapon);
		// his party in a two-player room (the Area's: CoopManager.UpdateClientInfo reads its first, the one who plays, and its cards and weapons)
		info["equipments"] = new JsonArray((units ?? new JsonArray()).OrderBy(u => u != leader).Select(u => (JsonNode)new JsonObject
			{ ["eid"] = Copy(u["ueId"]), ["ucid"] = Copy(u["ucId"]), ["uwid"] = Copy(u["uwId"]) }).ToArray());
		info["cards"] = Copy(state["cards"]);
		info["weapons"] = Copy(state["weapons"]);
		info["emblem"] = Copy(EmblemsOf(seat.Account).FirstOrDefault(e => (string)e["asset"] == (string)state["userInfo"]["emblemAsset"]))
			?? new JsonObject { ["emblemId"] = 0, ["asset"] = "" };	// the emblem he has set (Emblem.cs), shown on his place in the room
		info["lobbyStampDeck"] = StampDeck(state, "stampDeck");
		info["ingameStampDeck"] = StampDeck(state, "ingameStampDeck");
		return info;
	}

	// The stamps (StampModel.StampReceiveParam: ustId, stId, img, se): Accounts.json's "stamps", which every account holds; an
	// account's two decks (the room's and the battle's) are six stamp ids each
	JsonArray StampDeck(JsonObject state, string deck)
	{
		JsonArray stamps = m_Data["stamps"]?.AsArray() ?? new JsonArray();
		return new JsonArray(((state[deck] as JsonArray) ?? new JsonArray())
			.Select(id => Copy(stamps.FirstOrDefault(st => (int)st["stId"] == (int)id))).Where(st => st != null).ToArray());
	}

	// StampModel (stamp/alllist): the stamps held and the two decks
	[Api("ajax/stamp/alllist")]
	JsonNode StampAllList(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["stampList"] = Copy(m_Data["stamps"]) ?? new JsonArray(),
			["stampDeck"] = StampDeck(state, "stampDeck"), ["ingameStampDeck"] = StampDeck(state, "ingameStampDeck") } };
	}

	// StampModel.StampSendParam (stamp/updatedeck: stIds, igStIds): the two decks set, read back by the room's next answer
	[Api("ajax/stamp/updatedeck")]
	JsonNode StampUpdateDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		foreach (var (sent, deck) in new[] { ("stIds", "stampDeck"), ("igStIds", "ingameStampDeck") })
			if (call.Body[sent] is JsonArray ids) state[deck] = Copy(ids);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject() };
	}

	// a stamp's picture (StampMaker: Stamp/Icon/<img>.png): the art is missing, a blank
	[Asset("Stamp/")]
	byte[] StampArt(Call call) { return new byte[0]; }

	// QuestGenerateModel.RequestCoop: the room's quest (its stages as a solo quest's, Quest.cs) for each member under his
	// own token; the room takes no one more
	[Api("ajax/coop2/coopgenerate")]
	JsonNode CoopGenerate(Call call)
	{
		if (!m_Rooms.TryGetValue((string)call.Body["id"] ?? "", out Room room)) return Error(ErrLobbyNotFound);
		JsonObject result = GeneratedQuest(room.QuestId, (string)call.Body["questToken"]);
		if (result == null) return Error(ErrQuestNotOpen);
		room.Started = true;
		JsonArray tokens = new JsonArray();
		foreach (Seat seat in room.Slots.Where(s => s != null))
		{
			seat.ContinueToken ??= NewToken();
			tokens.Add(new JsonObject { ["userId"] = UserIdOf(seat.Account), ["continueToken"] = seat.ContinueToken });
		}
		result["slotInfo"] = Copy(RoomAnswer(room)["result"]["userLobby"]["slotInfos"]);
		result["userContinueTokens"] = tokens;
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}

	// CoopUpdateDeck (ueid): the unit of the account's deck it plays in co-op rooms from now on, as the room's next answer
	// shows it
	[Api("ajax/coop/updatedeck")]
	JsonNode CoopUpdateDeck(Call call)
	{
		if (call.Account == null) return Error(1004);
		call.Account["state"]["coopUeId"] = (string)call.Body["ueid"];
		return new JsonObject { ["error"] = 0 };
	}

	// QuestContinueModel (QuestContinueSendParam: qt, targetUserId): a fallen member of the room's battle continued for the
	// quest's continueCostList.one crystals of the account (too few: ERR_CRYSTAL_NOT_ENOUGH); the crystals left, the
	// continue token of the one continued (the battle carries it on)
	[Api("ajax/coop2/continueone")]
	JsonNode CoopContinueOne(Call call)
	{
		if (call.Account == null) return Error(1004);
		Room room = m_Rooms.Values.FirstOrDefault(r => r.Started && r.Slots.Any(s => s != null && s.Account == call.Account));
		if (room == null) return Error(ErrLobbyNotFound);
		int target = (int?)call.Body["targetUserId"] ?? -1;
		Seat seat = room.Slots.FirstOrDefault(s => s != null && UserIdOf(s.Account) == target) ?? room.Slots.First(s => s != null && s.Account == call.Account);
		JsonObject status = call.Account["state"]["userStatus"].AsObject();
		int cost = (int?)s_Quests["quests"][room.QuestId.ToString()]?["continueCostList"]?["one"] ?? 0;
		if (((int?)status["crystal"] ?? 0) < cost) return Error(1008);
		AddTo(status, "crystal", -cost);
		seat.ContinueToken = NewToken();
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["crystal"] = (int)status["crystal"], ["ct"] = NewToken(),
			["userContinueTokens"] = new JsonArray(new JsonObject { ["userId"] = UserIdOf(seat.Account), ["continueToken"] = seat.ContinueToken }) } };
	}

	// QuestContinueModel (QuestActionContinueSendParam: qt, ct, targetUserIds, targetCts): fallen members raised by a rod
	// wielder's field, for no crystals; a member whose continue token is not the one sent (continued or raised since) is
	// not raised again, and none raised is ERR_COOP_RAISE_FAILED; the new continue tokens of those raised
	[Api("ajax/coop2/raise")]
	JsonNode CoopRaise(Call call)
	{
		if (call.Account == null) return Error(1004);
		Room room = m_Rooms.Values.FirstOrDefault(r => r.Started && r.Slots.Any(s => s != null && s.Account == call.Account));
		if (room == null) return Error(ErrLobbyNotFound);
		JsonArray ids = call.Body["targetUserIds"] as JsonArray ?? new JsonArray(), cts = call.Body["targetCts"] as JsonArray ?? new JsonArray();
		JsonArray tokens = new JsonArray();
		for (int i = 0; i < ids.Count && i < cts.Count; i++)
		{
			Seat seat = room.Slots.FirstOrDefault(s => s != null && UserIdOf(s.Account) == (int)ids[i]);
			if (seat == null || seat.ContinueToken != (string)cts[i]) continue;
			seat.ContinueToken = NewToken();
			tokens.Add(new JsonObject { ["userId"] = UserIdOf(seat.Account), ["continueToken"] = seat.ContinueToken });
		}
		if (tokens.Count == 0) return Error(ErrRaiseFailed);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["crystal"] = Copy(call.Account["state"]["userStatus"]["crystal"]),
			["ct"] = NewToken(), ["userContinueTokens"] = tokens } };
	}

	// QuestRetireModel: the account's status and items as they are (a retired quest gives nothing)
	[Api("ajax/coop2/retire")]
	JsonNode CoopRetire(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject state = call.Account["state"].AsObject();
		JsonObject result = new JsonObject();
		if (state["userStatus"] != null) result["userStatus"] = Copy(state["userStatus"]);
		if (state["items"] != null) result["items"] = Copy(state["items"]);
		return new JsonObject { ["error"] = 0, ["result"] = result };
	}
}
