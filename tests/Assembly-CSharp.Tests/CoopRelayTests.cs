using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;
using Error = App.Network.Error;

// Co-op rooms against the server stand-in and its relay: the game's CoopManager (player A) makes a room, a second
// player (B, a bare socket) joins it by its number, and packets pass both ways through the relay.
public class CoopRelayTests : IDisposable
{
	const string TokenA = "token-a", TokenB = "token-b";
	const int UserA = 100001, UserB = 100002;
	readonly string m_Accounts = Path.GetTempFileName();
	readonly GameServer m_Server;
	readonly string m_Host;
	string m_StartupList;

	// a free port below the range the system gives outgoing connections, so that none of them takes it before the server binds it
	internal static int FreePort()
	{
		const string Range = "/proc/sys/net/ipv4/ip_local_port_range";
		int low = File.Exists(Range) ? int.Parse(File.ReadAllText(Range).Split('\t', ' ')[0]) : 49152;
		while (true)
		{
			int port = System.Random.Shared.Next(10000, low);
			try
			{
				TcpListener listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
				listener.Stop();
				return port;
			}
			catch (SocketException) { }
		}
	}

	static string Account(string token, int id, string name)
	{
		return @"{""token"":""" + token + @""",""state"":{""userInfo"":{""id"":" + id + @",""name"":""" + name + @"""},
			""coopLists"":[{""locationId"":1,""questCountMap"":{""0"":1}}],""coopQuests"":[{""questId"":9001,""listId"":1}]}}";
	}

	public CoopRelayTests()
	{
		File.WriteAllText(m_Accounts, @"{""accounts"":[" + Account(TokenA, UserA, "Aki") + "," + Account(TokenB, UserB, "Ren") + "]}");
		m_Host = "http://127.0.0.1:" + FreePort() + "/";
		m_Server = new GameServer(m_Host, s => { }, m_Accounts) { RelayPort = FreePort() };
		m_Server.Start();

		// player A: the start's resident managers at the server, logged in; the startup bundles downloaded before
		TitleScreenTests.ClearScene();
		Program.StartCommon(m_Host);
		EngineLoop.RunFrame();
		NetworkManager.I.m_Token = TokenA;
		GlobalDataManager.I.m_Player.info.id = UserA;
		string list = AssetModel.List.BulkDownload.GetStartupAssetPath();
		NetworkManager.IsVersionCached(NetworkManager.GetRequestURL(list), NetworkManager.GetAssetVersion(list), out m_StartupList);
		Directory.CreateDirectory(NetworkManager.CacheDirectory);
		File.WriteAllBytes(m_StartupList, new byte[0]);
	}

	public void Dispose()
	{
		if (ValnetixWebSocket.I != null && ValnetixWebSocket.I.IsConnected()) ValnetixWebSocket.I.Close();
		EngineLoop.RunFrames(2);
		TitleScreenTests.ClearScene();
		Application.sceneLoader = null;
		Resources.prefabBuilder = null;
		m_Server.Dispose();
		File.Delete(m_Accounts);
		if (m_StartupList != null) File.Delete(m_StartupList);
	}

	// frames at the phone's pace (each frame its frameTime of real time: the requests and the socket answer on other
	// threads, and the game's own time-outs count game time) until done, 20 s at most
	internal static bool RunUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		for (int i = 0; !done() && clock.Elapsed.TotalSeconds < 20; i++)
		{
			EngineLoop.RunFrame();
			int ahead = (int)((i + 1) * EngineLoop.frameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		return done();
	}

	// a frame as ValnetixWebSocket writes it
	static string Frame(string from, string to, bool promise, int sequence, string json)
	{
		string header = from + to + (promise ? "1" : "0") + sequence.ToString().PadLeft(16);
		return "00" + header.Length.ToString("X4") + header + json;
	}

	internal static JsonObject Post(string url, string token, string body)
	{
		using HttpClient client = new HttpClient();
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
		request.Headers.Add("Cookie", "token=" + token);
		return JsonNode.Parse(client.Send(request).Content.ReadAsStringAsync().Result).AsObject();
	}

	[Fact]
	public void SecondPlayerJoinsByTheRoomNumberAndPacketsPassBothWays()
	{
		CoopManager coop = CoopManager.I;
		Error wrong = Error.None;
		bool answered = false;
		coop.JoinRoomDirect("99999", RoomModel.SlotInfo.Status.WAITING, e => { wrong = e; answered = true; });
		Assert.True(RunUntil(() => answered));
		Assert.Equal(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY, wrong);	// no such room: the game's own message follows

		bool? created = null;
		coop.CreateRoom(9001, ok => created = ok);
		Assert.True(RunUntil(() => created.HasValue));
		Assert.True(created.Value);	// the relay took the room join and acknowledged it
		Assert.True(ValnetixWebSocket.I.IsConnected());
		Assert.True(coop.IsInLobby());
		string number = coop.RoomInfo.userLobby.partyNumber;
		Assert.Equal(5, number.Length);
		string tokenA = coop.GetLocalAccessId();

		// player B joins by that number and comes onto the relay
		JsonObject joined = Post(m_Host + "ajax/room/joindirect", TokenB, "{\"partyNumber\":\"" + number + "\"}");
		JsonObject lobby = joined["result"]["userLobby"].AsObject();
		Assert.Equal(UserA, (int)lobby["hostUserId"]);
		string tokenB = (string)lobby["slotInfos"][1]["userInfo"]["token"];
		using ClientWebSocket socketB = new ClientWebSocket();
		socketB.ConnectAsync(new Uri((string)lobby["wsHost"]), CancellationToken.None).Wait();
		ConcurrentQueue<string> heardB = new ConcurrentQueue<string>();
		_ = Listen(socketB, heardB);
		Send(socketB, Frame(tokenB, ValnetixWebSocket.SERVER_TOKEN, true, 10000001, "{\"c\":" + (int)PACKET_TYPE.ROOM_JOIN + ",\"roomId\":\"" + lobby["id"] + "\"}"));
		Assert.True(RunUntil(() => heardB.ToArray().Length > 0));
		Assert.Contains("\"positive\":true", Assert.Single(heardB));

		// A's room refresh (as the portal's room starts it) finds B and greets him through the relay
		coop.IsCoop = true;
		coop.StartRefreshRoomInfo();
		Assert.True(RunUntil(() => coop.GetClientInfo(tokenB) != null && Array.Exists(heardB.ToArray(), f => f.StartsWith("00" + "0051" + tokenA + tokenB))));
		Assert.Equal(2, coop.GetValidClientCount());

		// B's word reaches A's room
		Send(socketB, Frame(tokenB, tokenA, true, 10000002, "{\"c\":" + (int)PACKET_TYPE.CLIENT_INFO + ",\"id\":1000,\"message\":\"hi from B\"}"));
		Assert.True(RunUntil(() => coop.GetClientInfo(tokenB).message == "hi from B"));
		coop.StopRefreshRoomInfo();
	}

	static void Send(ClientWebSocket socket, string frame)
	{
		socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
	}

	static async System.Threading.Tasks.Task Listen(ClientWebSocket socket, ConcurrentQueue<string> heard)
	{
		byte[] buffer = new byte[65536];
		try
		{
			while (socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult got = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (got.MessageType == WebSocketMessageType.Close) return;
				heard.Enqueue(Encoding.UTF8.GetString(buffer, 0, got.Count));
			}
		}
		catch (WebSocketException) { }
	}
}
