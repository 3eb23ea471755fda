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
	const int ErrQuestNotOpen = 5017, ErrLobbyNotFound = 14001, ErrLobbyNotFoundTryCreate = 14004, ErrNoSlot = 14204;

	sealed class Room
	{
		public string Id;			// userLobby.id
		public string Number;		// userLobby.partyNumber: the room number a player types in
		public int GameType;		// CoopManager.GameType
		public int QuestId;
		public bool Published;		// in the room list and open to a random join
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
	int m_NextRoomNumber = 10001;

	static int UserIdOf(JsonObject account) { return (int)account["state"]["userInfo"]["id"]; }

	static string NewToken() { return Guid.NewGuid().ToString("N"); }

	// the co-op quests of the account (state.coopLists, state.coopQuests in CoopQuestModel's shapes)
	static JsonObject CoopQuest(JsonObject account, int questId)
	{
		return account["state"]["coopQuests"]?.AsArray().Select(q => q.AsObject()).FirstOrDefault(q => (int)q["questId"] == questId);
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
			["attack"] = new JsonObject { ["SpecialAttackTime"] = new JsonArray(0, 0.5), ["SpecialAttackCancelTime"] = new JsonArray(0, 0.6) } }.ToJsonString());	// the speeds the battle reads too (Quest.cs), a charge's first level 0.5 s in (ChargeAttack1)
	}

	// RoomModel.RequestCreate: a new room of the quest with the account in its first slot, as host
	[Api("ajax/room/create")]
	JsonNode RoomCreate(Call call)
	{
		if (call.Account == null) return Error(1004);
		int questId = (int)call.Body["questId"];
		if (CoopQuest(call.Account, questId) == null) return Error(ErrQuestNotOpen);
		LeaveRooms(call.Account);
		Room room = new Room
		{
			Id = (m_NextRoomNumber - 10000).ToString(),
			Number = (m_NextRoomNumber++).ToString(),
			GameType = (int)call.Body["gameType"],
			QuestId = questId,
			Published = (bool?)call.Body["isPublished"] ?? false,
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
		return Join(call, m_Rooms.Values.FirstOrDefault(r => r.QuestId == questId && r.Published && IsOpen(r)), ErrLobbyNotFoundTryCreate);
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

	// RoomModel.RequestRoomInfo: the room as it is now
	[Api("ajax/room/info")]
	JsonNode RoomInfo(Call call)
	{
		if (!m_Rooms.TryGetValue((string)call.Body["id"] ?? "", out Room room)) return Error(ErrLobbyNotFound);
		return RoomAnswer(room);
	}

	// RoomModel.RequestLeave: the account's slot freed; the next member holds a room its host left; an empty room is gone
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
			Seat next = room.Slots.FirstOrDefault(s => s != null);
			if (next == null) m_Rooms.Remove(room.Id);
			else if (room.HostUserId == UserIdOf(account)) room.HostUserId = UserIdOf(next.Account);
		}
	}

	// PublicRoomListModel: the published rooms still open, of the quests (or the location) asked for
	[Api("ajax/coop2/room-list")]
	JsonNode CoopRoomList(Call call)
	{
		List<int> questIds = call.Body["questIds"] is JsonArray ids ? ids.Select(i => (int)i).ToList() : new List<int>();
		int locationId = (int?)call.Body["locationId"] ?? 0;
		JsonArray lobbies = new JsonArray(), friends = new JsonArray();	// friends: the members (HelperInfo, Area.cs), their units on the list
		foreach (Room room in m_Rooms.Values.Where(r => r.Published && IsOpen(r)))
		{
			Seat host = room.Slots.First(s => s != null && UserIdOf(s.Account) == room.HostUserId);
			JsonObject quest = CoopQuest(host.Account, room.QuestId);
			JsonObject mission = CoopMission(host.Account, (int)quest["listId"]);
			if (questIds.Count > 0 && !questIds.Contains(room.QuestId)) continue;
			if (locationId != 0 && (int)quest["listId"] != locationId) continue;
			JsonObject lobby = new JsonObject
			{
				["hostUserId"] = room.HostUserId,
				["gameType"] = room.GameType,
				["inviteCode"] = room.InviteCode,
				["questInfo"] = new JsonObject { ["questId"] = room.QuestId, ["name"] = Copy(quest["name"]), ["difficulty"] = Copy(quest["difficulty"]) },
				["locationInfo"] = new JsonObject { ["locationId"] = Copy(quest["listId"]), ["name"] = Copy(mission?["name"]), ["bannerImg"] = Copy(mission?["bannerImg"]) },
			};
			Seat[] guests = room.Slots.Where(s => s != null && s != host).ToArray();
			for (int i = 0; i < guests.Length; i++) lobby["guestUserId" + (i + 1)] = UserIdOf(guests[i].Account);
			lobbies.Add(lobby);
			foreach (Seat seat in room.Slots.Where(s => s != null)) friends.Add(Helper(seat.Account["state"]));
		}
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["lobbies"] = lobbies, ["friends"] = friends } };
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
				["coopQuestInfo"] = new JsonObject { ["coopList"] = Copy(CoopMission(host.Account, (int)quest["listId"])), ["coopQuest"] = Copy(quest) },
				["userLobby"] = new JsonObject
				{
					["id"] = room.Id,
					["partyNumber"] = room.Number,
					["hostUserId"] = room.HostUserId,
					["questId"] = room.QuestId,
					["openRandom"] = room.Published ? 1 : 0,
					["isQuestSync"] = true,	// the members end the quest together (the host's FailQuest reaches the guests)
					["wsHost"] = m_RelayHost,
					["wsPorts"] = new JsonArray(RelayPort),
					["slotInfos"] = slots,
				},
			},
		};
	}

	// RoomModel.UserInfo: a member as the others see him, with the leader of his deck (its card and weapon)
	static JsonObject MemberInfo(Seat seat)
	{
		JsonObject state = seat.Account["state"].AsObject();
		int deckNo = (int?)state["userStatus"]?["deckNo"] ?? 0;
		JsonNode leader = state["decks"]?[deckNo]?["units"]?.AsArray().FirstOrDefault();
		JsonNode card = state["cards"]?.AsArray().FirstOrDefault(c => (string)c["ucId"] == (string)leader?["ucId"]);
		JsonNode weapon = state["weapons"]?.AsArray().FirstOrDefault(w => (string)w["uwId"] == (string)leader?["uwId"]);
		JsonObject info = new JsonObject
		{
			["userId"] = UserIdOf(seat.Account),
			["token"] = seat.Token,
			["name"] = Copy(state["userInfo"]["name"]),
			["level"] = Copy(state["userStatus"]?["level"]) ?? 1,
			["card"] = Copy(card) ?? new JsonObject(),
			["equipment"] = new JsonObject { ["ucid"] = Copy(leader?["ucId"]), ["uwid"] = Copy(leader?["uwId"]) },
		};
		if (weapon != null) info["weapon"] = Copy(weapon);
		return info;
	}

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
