using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// CoopManager rooms: the server's room answer filling the slots, owner and member rules of the room.
public class CoopRoomTests : IDisposable
{
	// a room of host 10 (slot 0) and me, 20 (slot 1); slots 2 and 3 wait
	public const string RoomJson = @"{""result"":{""gameType"":0,
		""selfKick"":{""alert"":30,""disconnect"":10},
		""publishInfo"":{""availableNum"":2,""slotState1"":1,""slotState2"":0,""slotState3"":1},
		""userLobby"":{""id"":""R77"",""hostUserId"":10,""hostComment"":""let's go"",""slotInfos"":[
		{""status"":2,""crdGrpEffct"":{""effectId"":5,""seName"":""se_a""},""userInfo"":{""userId"":10,""token"":""HOST"",""name"":""Aki"",""level"":40,""card"":{},""equipment"":{""eid"":""e1""}}},
		{""status"":2,""crdGrpEffct"":{""effectId"":-1},""userInfo"":{""userId"":20,""token"":""ME"",""name"":""Ren"",""level"":12,""card"":{},""equipment"":{""eid"":""e2""}}},
		{""status"":1},{""status"":1}]}}}";

	/// <summary>
	/// A later answer: slot 0 is empty, 20 is host, 30 is in slot 2, and there is no publishInfo.
	/// </summary>
	const string LaterRoomJson = @"{""result"":{""gameType"":0,""userLobby"":{""id"":""R77"",""hostUserId"":20,""slotInfos"":[
		{""status"":1},
		{""status"":2,""crdGrpEffct"":{""effectId"":-1},""userInfo"":{""userId"":20,""token"":""ME"",""card"":{}}},
		{""status"":2,""crdGrpEffct"":{""effectId"":-1},""userInfo"":{""userId"":30,""token"":""NEW"",""card"":{}}},
		{""status"":1}]}}}";

	public static CoopManager Join(string json, int myUserId)
	{
		new GameObject("net").AddComponent<NetworkManager>();	// no server address: requests fail at once
		GlobalDataManager data = new GameObject("data").AddComponent<GlobalDataManager>();
		data.m_Player.info = new UserInfoModel.Param { id = myUserId, comment = "mine" };
		new GameObject("ws").AddComponent<ValnetixWebSocket>();
		CoopManager coop = new GameObject("coop").AddComponent<CoopManager>();

		// what the join answer does (RequestCoroutineJoinRoom, Error.None) before it connects the socket
		Call(coop, "ClearAllSlotInfo");
		Refresh(coop, json);
		return coop;
	}

	public static object Call(object target, string name, params object[] args)
	{
		// The method is found by the arguments' runtime types, so no argument may be null, and
		// overloads are picked by those types.
		return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
			Array.ConvertAll(args, a => a.GetType()), null).Invoke(target, args);
	}

	// what a room answer does (RefreshRoomInfoOnce, Error.None): the room, publish slots and members
	public static void Refresh(CoopManager coop, string json)
	{
		// RoomInfo is set before the publish info and the client info are updated from the answer.
		RoomModel ret = JSONSerializer.Deserialize<RoomModel>(json);
		typeof(CoopManager).GetProperty("RoomInfo").SetValue(coop, ret.result);
		coop.SetPubishInfo(ret.result.publishInfo, true);
		Call(coop, "UpdateClientInfo");
	}

	public static void Leave()
	{
		// Objects missing from a test are skipped.
		foreach (string name in new[] { "data", "ws", "coop", "net" })
		{
			GameObject go = GameObject.Find(name);
			if (go != null) UnityEngine.Object.Destroy(go);
		}
		// Destroy is deferred, so a frame removes them before the next test.
		EngineLoop.RunFrame();
	}

	public void Dispose()
	{
		Leave();
	}

	[Fact]
	public void RoomAnswerFillsTheSlots()
	{
		CoopManager coop = Join(RoomJson, 20);

		Assert.Equal("R77", coop.GetRoomId());
		Assert.Equal("ME", coop.GetLocalAccessId());
		Assert.Equal("HOST", coop.GetOwnerAccessIdWithoutConnectCheck());
		Assert.False(coop.IsRoomOwnerWithoutConnectCheck());
		Assert.True(coop.IsInLobby());

		CoopManager.ClientInfo host = coop.GetClientInfo("HOST");
		Assert.True(host.isOwner);
		Assert.Equal(CoopManager.ClientStatus.READY, host.status);
		Assert.Equal("let's go", host.message);	// the host speaks the room's comment
		Assert.Equal(5, host.resonanceEffectId);
		CoopManager.ClientInfo me = coop.GetLocalClientInfo();
		Assert.Equal(1, me.slotIndex);
		Assert.Equal(CoopManager.ClientStatus.WAIT, me.status);
		Assert.Equal("mine", me.message);
		Assert.Equal("Ren", me.userName);
		Assert.Equal(RoomModel.SlotInfo.Status.WAITING, coop.SlotList[2].status);
		Assert.Null(coop.SlotList[3].clientInfo);
		// Host and me; the waiting slots 2 and 3 do not count.
		Assert.Equal(2, coop.GetValidClientCount());
		// Slot 0 is 0; slots 1 to 3 take slotState1 to slotState3 (1, 0, 1).
		Assert.Equal(new[] { 0, 1, 0, 1 }, coop.slotPublish);
		Assert.Equal(2, coop.availableNum);
	}

	[Fact]
	public void LaterAnswersMoveMembersAndHost()
	{
		CoopManager coop = Join(RoomJson, 20);
		CoopManager.ClientInfo me = coop.GetLocalClientInfo();
		me.status = CoopManager.ClientStatus.READY;
		Assert.True(coop.IsRoomOwner());	// no socket: the game acts as the owner
		Assert.Equal("ME", coop.GetOwnerAccessId());

		// the host has left, 30 came in, I hold the room now
		Refresh(coop, LaterRoomJson);

		Assert.Null(coop.GetClientInfo("HOST"));
		Assert.Same(me, coop.GetLocalClientInfo());	// a member already in keeps his state
		Assert.Equal(CoopManager.ClientStatus.READY, me.status);
		CoopManager.ClientInfo guest = coop.GetClientInfo("NEW");
		Assert.Equal(2, guest.slotIndex);
		Assert.Equal(CoopManager.ClientStatus.WAIT, guest.status);
		Assert.True(coop.IsRoomOwnerWithoutConnectCheck());
		Assert.Equal("ME", coop.GetOwnerAccessIdWithoutConnectCheck());
		Assert.Equal(new[] { 0, 0, 0, 0 }, coop.slotPublish);	// no publish info: cleared

		// The count holds the others only: guest 30.
		Assert.Equal(1, coop.GetAccessUserNum());
		Assert.False(coop.IsSinglePlayer());
		guest.status = CoopManager.ClientStatus.LEAVE;
		Assert.Equal(0, coop.GetAccessUserNum());
		Assert.True(coop.IsSinglePlayer());
		Assert.True(coop.IsSinglePlay);
	}

	[Fact]
	public void RematchHostFollowsTheOrder()
	{
		CoopManager coop = Join(RoomJson, 20);
		Assert.False(coop.IsRematchHost);	// no quest yet
		// 20 comes first in the order, then 10.
		QuestGenerateModel.Param quest = new QuestGenerateModel.Param { stabilityOrder = new[] { 20, 10 } };
		typeof(CoopManager).GetProperty("QuestData").SetValue(coop, quest);
		CoopManager.SlotInfo host = coop.SlotList[0], mine = coop.SlotList[1];

		Assert.False(coop.IsRematchHost);	// the host is still there
		mine.rensenOk = true;
		host.rensenOk = true;
		Assert.False(coop.IsRematchHost);	// the host wants the rematch too
		host.clientInfo.status = CoopManager.ClientStatus.LEAVE;
		// The host has left, so 20 is first in the order still present and wanting the rematch.
		Assert.True(coop.IsRematchHost);	// the host has gone: next in the order who wants it
		mine.rensenOk = false;
		Assert.True(coop.IsRematchHost);	// nobody left wants it: next in the order still
		// 20 is no longer in the order.
		quest.stabilityOrder = new[] { 10 };
		Assert.False(coop.IsRematchHost);	// not in the order
	}
}
