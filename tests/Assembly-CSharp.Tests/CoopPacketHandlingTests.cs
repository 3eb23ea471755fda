/*
 * Raw socket text is split on '|' and parsed into typed packet objects. Packets handed to
 * ValnetixWebSocket.ReceivePacketAction wait in CoopManager.PacketReceiver and are dispatched on a
 * later frame by dest_object_id. Each room test first joins through CoopRoomTests.Join and calls
 * RegisterPacketRecieveAction before feeding packets. Packets whose destination has no handler
 * stay queued, and the status, invite code and refresh-loop tests check what the handlers keep
 * across packets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Error = App.Network.Error;

// Co-op packets: the socket reading the wire, CoopManager routing them by dest_object_id to the room handlers.
public class CoopPacketHandlingTests : IDisposable
{
	/// <summary>
	/// xUnit calls Dispose after each test, so the room is left even when an assertion fails.
	/// </summary>
	public void Dispose()
	{
		CoopRoomTests.Leave();
	}

	// one packet as the relay server frames it: version, header length, from, to, promise, sequence, JSON
	static string Frame(string from, string to, bool promise, int sequence, string json)
	{
		// The header is from and to padded to 32 characters each, a one-character promise flag and
		// the sequence right-aligned in 16, which makes 81 characters; that length goes out as
		// four hex digits (0051) after the version "00", and the JSON follows.
		string header = from.PadRight(32) + to.PadRight(32) + (promise ? "1" : "0") + sequence.ToString().PadLeft(16);
		return "00" + header.Length.ToString("X4") + header + json;
	}

	static void Receive(Coop_Model_Base packet, string from)
	{
		// Packets built in code carry no sender, so one is set before they go to the socket's
		// receive action.
		packet.from_user_id = from;
		ValnetixWebSocket.I.ReceivePacketAction(packet);
	}

	[Fact]
	public void WireTextBecomesTypedPackets()
	{
		ValnetixWebSocket ws = new GameObject("ws").AddComponent<ValnetixWebSocket>();
		List<Coop_Model_Base> got = new List<Coop_Model_Base>();
		ws.OnReceivePacket = got.Add;
		// Two frames in one stream joined by '|': the first unpromised with sequence -1, the
		// second promised with sequence 10000005.
		string wire = Frame("HOST", "ME", false, -1, "{\"c\":" + (int)PACKET_TYPE.CLIENT_INFO + ",\"id\":1000,\"message\":\"hi\"}")
			+ "|" + Frame("HOST", "ME", true, 10000005, "{\"c\":" + (int)PACKET_TYPE.ROOM_LEAVE + ",\"id\":1000,\"token\":\"X\",\"kick\":true}");

		// The private queued-item type is made by reflection and given the stream, so
		// ProcessPacket parses the text as it would a socket read.
		Type queued = typeof(ValnetixWebSocket).GetNestedType("ReceivePacket", BindingFlags.NonPublic);
		object item = Activator.CreateInstance(queued);
		queued.GetField("stream").SetValue(item, wire);
		CoopRoomTests.Call(ws, "ProcessPacket", item);

		Assert.Equal(2, got.Count);
		Coop_Model_ClientInfo info = Assert.IsType<Coop_Model_ClientInfo>(got[0]);
		Assert.Equal("hi", info.message);
		// The parsed ids keep their 32-character padding.
		Assert.Equal("HOST".PadRight(32), info.from_user_id);
		Assert.Equal("ME".PadRight(32), info.to_user_id);
		Assert.False(info.p);
		Coop_Model_RoomLeave leave = Assert.IsType<Coop_Model_RoomLeave>(got[1]);
		Assert.True(leave.kick);
		Assert.Equal("X", leave.token);
		Assert.Equal(1000, leave.dest_object_id);
		Assert.True(leave.p);
		// The assertions read sequence 10000005 as ClientId 1 and SendNo 5.
		Assert.Equal(1, leave.ClientId);
		Assert.Equal(5, leave.SendNo);
	}

	[Fact]
	public void RoomPacketReachesItsHandler()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);
		coop.RegisterPacketRecieveAction();
		List<Coop_Model_Base> heard = new List<Coop_Model_Base>();
		coop.AddRecvPacketListener(heard.Add);

		Coop_Model_ClientInfo packet = new Coop_Model_ClientInfo { message = "ready?", dest_object_id = 1000 };
		Receive(packet, "HOST");
		// The packet is only queued on receipt; the frame that follows dispatches it, storing its
		// message in HOST's client info and passing the same instance to the listener.
		Assert.Single(coop.PacketReceiver.packets);
		EngineLoop.RunFrame();

		Assert.Equal("ready?", coop.GetClientInfo("HOST").message);
		Assert.Empty(coop.PacketReceiver.packets);
		Assert.Same(packet, Assert.Single(heard));
	}

	[Fact]
	public void PacketsGoWhereTheirDestinationSays()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);
		coop.RegisterPacketRecieveAction();

		// A packet from oneself and a heartbeat are both dropped before queueing, which the empty
		// queue below shows.
		Receive(new Coop_Model_RensenOk { dest_object_id = -1 }, "ME");	// sent to myself
		Receive(new Coop_Model_RensenOk { dest_object_id = 1000, packet_type = PACKET_TYPE.HEARTBEAT }, "HOST");
		Assert.Empty(coop.PacketReceiver.packets);

		Coop_Model_RensenOk stage = new Coop_Model_RensenOk { dest_object_id = 1001 };
		Coop_Model_RensenOk stamp = new Coop_Model_RensenOk { dest_object_id = 1002 };
		Receive(stage, "HOST");
		Receive(stamp, "HOST");
		EngineLoop.RunFrame();
		Assert.Equal(new[] { stage, stamp }, coop.PacketReceiver.packets);	// no stage or stamp manager yet: kept
		Assert.False(coop.SlotList[0].rensenOk);

		// Once the quest is cleared, the kept 1001 and 1002 packets leave the queue too, and this
		// RensenOk marks slot 0 and not slot 1.
		coop.SetInGameCleared();
		Receive(new Coop_Model_RensenOk { dest_object_id = 1000 }, "HOST");
		EngineLoop.RunFrame();
		Assert.Empty(coop.PacketReceiver.packets);	// after the clear only the manager's own are handled
		Assert.True(coop.SlotList[0].rensenOk);
		Assert.False(coop.SlotList[1].rensenOk);
	}

	[Fact]
	public void RematchPacketKeepsTheInviteCode()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);
		coop.RegisterPacketRecieveAction();
		// The request's code reaches GlobalDataManager.CoopRematchInviteCode once a frame
		// dispatches it.
		Receive(new Coop_Model_Rematch(Coop_Model_Rematch.SendType.Request, "AB12") { dest_object_id = 1000 }, "HOST");
		EngineLoop.RunFrame();
		Assert.Equal("AB12", GlobalDataManager.I.CoopRematchInviteCode);
		Receive(new Coop_Model_Rematch(Coop_Model_Rematch.SendType.Ack, string.Empty) { dest_object_id = 1000 }, "HOST");
		EngineLoop.RunFrame();
		Assert.Equal("AB12", GlobalDataManager.I.CoopRematchInviteCode);	// an answer without a code keeps it
		Assert.Empty(coop.PacketReceiver.packets);
	}

	[Fact]
	public void ClientStatusDoesNotGoBackAfterSync()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);
		coop.RegisterPacketRecieveAction();
		CoopManager.ClientInfo host = coop.GetClientInfo("HOST");
		// SETTING_PLAYER after SYNC_COMPLETE would step back, so host.status stays SYNC_COMPLETE
		// for that packet, while PLAY_INGAME is still taken.
		CoopManager.ClientStatus[] sent = { CoopManager.ClientStatus.SETTING_MAP, CoopManager.ClientStatus.SYNC_COMPLETE,
			CoopManager.ClientStatus.SETTING_PLAYER, CoopManager.ClientStatus.PLAY_INGAME };
		CoopManager.ClientStatus[] seen = new CoopManager.ClientStatus[sent.Length];
		for (int i = 0; i < sent.Length; i++)
		{
			Receive(new Coop_Model_ClientStatus { status = (int)sent[i], dest_object_id = 1000 }, "HOST");
			// One frame per packet, so each status is dispatched before it is read.
			EngineLoop.RunFrame();
			seen[i] = host.status;
		}
		Assert.Equal(new[] { CoopManager.ClientStatus.SETTING_MAP, CoopManager.ClientStatus.SYNC_COMPLETE,
			CoopManager.ClientStatus.SYNC_COMPLETE, CoopManager.ClientStatus.PLAY_INGAME }, seen);
	}

	[Fact]
	public void LeavingInTheLobbyTellsTheRoomScreen()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);
		coop.RegisterPacketRecieveAction();
		List<Error> told = new List<Error>();
		// Refresh failures reach the callback; here the refresh request fails with InvalidURL
		// within five frames.
		coop.StartRefreshRoomInfo(told.Add);
		EngineLoop.RunFrames(5);
		Assert.Equal(new[] { Error.InvalidURL }, told);	// the failed refresh reaches the screen

		// The private connect flag is forced on by reflection before the leave packets are sent;
		// the room's owner is HOST.
		typeof(ValnetixWebSocket).GetField("m_IsConnect", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ValnetixWebSocket.I, true);
		Assert.Equal("HOST", coop.GetOwnerAccessId());
		told.Clear();
		// The owner's leave (token HOST) is reported as ERR_COOP_CANCEL_ALREADY and one's own
		// (token ME) as ERR_COOP_SEARCH_NOT_FOUND_LOBBY, in that order.
		Receive(new Coop_Model_RoomLeave { token = "HOST", dest_object_id = 1000 }, "HOST");
		EngineLoop.RunFrame();
		Receive(new Coop_Model_RoomLeave { token = "ME", dest_object_id = 1000 }, "HOST");
		EngineLoop.RunFrame();
		Assert.Equal(new[] { Error.ERR_COOP_CANCEL_ALREADY, Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY }, told);
		Assert.Empty(coop.PacketReceiver.packets);
	}

	[Fact]
	public void RefreshStoppedAndStartedAgainKeepsOneLoop()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);
		coop.IsCoop = true;
		List<Error> told = new List<Error>();
		// A 1 s span: a stop followed by a start within it must leave a single loop, so the list
		// is cleared after the restart and only the next 70 frames count.
		coop.StartRefreshRoomInfo(told.Add, 1f);
		EngineLoop.RunFrames(5);
		coop.StopRefreshRoomInfo();	// the party edit opened in the room, then closed before the next refresh
		coop.StartRefreshRoomInfo(told.Add, 1f);
		EngineLoop.RunFrames(5);
		told.Clear();
		EngineLoop.RunFrames(70);	// one span
		Assert.Equal(new[] { Error.InvalidURL }, told);	// one refresh, not one of the stopped loop too
	}

	[Fact]
	public void GuestSetsItselfUpThenFollowsTheHostsStage()
	{
		CoopManager coop = CoopRoomTests.Join(CoopRoomTests.RoomJson, 20);	// me: a guest
		coop.RegisterPacketRecieveAction();
		coop.IsCoop = true;
		typeof(ValnetixWebSocket).GetField("m_IsConnect", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ValnetixWebSocket.I, true);	// unconnected, one is his own host
		StageManager stage = new GameObject("stage").AddComponent<StageManager>();
		try
		{
			stage.StateContext.SetState(new StageManagerStatePlaying(stage));
			Assert.IsType<StageManagerStateFirstSetting>(stage.StateContext.CurrentState);	// a guest's own stage moves wait for the host

			// A new FirstSetting state is built only to call OnCompleteSetting on the same stage.
			new StageManagerStateFirstSetting(stage).OnCompleteSetting();	// its stage data loaded
			Assert.IsType<StageManagerStateSetting>(stage.StateContext.CurrentState);	// its own setting: then it tells the host

			// Destination 1001 is the stage manager's, so this packet is dispatched to it now that
			// one exists.
			Receive(new Coop_Model_StageManagerPlaying { dest_object_id = 1001 }, "HOST");
			EngineLoop.RunFrame();
			Assert.IsType<StageManagerStatePlaying>(stage.StateContext.CurrentState);	// the host's state reached
			Assert.Empty(coop.PacketReceiver.packets);
		}
		finally { UnityEngine.Object.Destroy(stage.gameObject); }
	}
}
