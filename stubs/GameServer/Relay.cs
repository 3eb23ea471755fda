// A stand-in for the game's co-op relay server (not the server itself): a WebSocket server (websocket-sharp) on this
// machine that passes ValnetixWebSocket's text frames between the members of a room of Coop.cs.
// A frame: version (2), header length (4, hex), from-id (32), to-id (32), promise flag (1), sequence (16), payload.
// To-id: a member's access id -> that member; all '@' -> every other member of the sender's room; all blanks -> the
// relay itself: ROOM_JOIN puts the sender in the room it names, ROOM_STATUS_REQUEST is answered with the members
// connected, an ACK goes back to the sender of the frame it acknowledges (its sequence carries the sender's slot).
// The relay acknowledges a promised frame for itself (ROOM_JOIN, ...) and one that found no member to take it.
// Its own frames come from the member they are for (the game takes frames of strangers as news of the room).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using WebSocketSharp;
using WebSocketSharp.Server;

public sealed partial class GameServer
{
	const string RelayServerId = "                                ";	// ValnetixWebSocket.SERVER_TOKEN
	const string RelayBroadcastId = "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@";	// ValnetixWebSocket.BROADCAST_TOKEN
	const int AckPrefixIndexMul = 10000000;	// ValnetixWebSocket: sequence = slot * this + number
	// PACKET_TYPE
	const int PacketRoomJoin = 1, PacketAck = 2, PacketRoomStatusRequest = 4, PacketRoomStatusResponse = 5;
	const int CoopManagerId = 1000;	// Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID

	/// <summary>The relay's port (0: the API's port + 10), set before Start.</summary>
	public int RelayPort;
	string m_RelayHost;
	WebSocketServer m_Relay;
	/// <summary>The members connected: access id -> their socket and room.</summary>
	readonly Dictionary<string, RelaySession> m_Members = new Dictionary<string, RelaySession>();

	sealed class RelaySession : WebSocketBehavior
	{
		public GameServer Server;
		public string MemberId, RoomId;

		protected override void OnMessage(MessageEventArgs e) { if (e.IsText) Server.Relay(this, e.Data); }
		protected override void OnClose(CloseEventArgs e) { Server.RelayClosed(this); }
		public void SendFrame(string frame) { if (State == WebSocketState.Open) Send(frame); }
	}

	void StartRelay()
	{
		Uri api = new Uri(m_Listener.Prefixes.First().Replace("*", "localhost").Replace("+", "localhost"));
		if (RelayPort == 0) RelayPort = api.Port + 10;
		m_RelayHost = "ws://" + api.Host + ":" + RelayPort + "/";
		m_Relay = new WebSocketServer("ws://" + api.Host + ":" + RelayPort);
		m_Relay.AddWebSocketService<RelaySession>("/", () => new RelaySession { Server = this });
		m_Relay.Start();
	}

	void StopRelay()
	{
		if (m_Relay != null && m_Relay.IsListening) m_Relay.Stop();
	}

	static string RelayFrame(string from, string to, JsonObject payload)
	{
		string header = from + to + "0" + "-1".PadLeft(16);
		return "00" + header.Length.ToString("X4") + header + payload.ToJsonString(s_Json);
	}

	static JsonObject AckPayload(int sequence, bool positive)
	{
		return new JsonObject { ["c"] = PacketAck, ["ack"] = sequence, ["positive"] = positive };
	}

	void Relay(RelaySession session, string frame)
	{
		int body = 6 + Convert.ToInt32(frame.Substring(2, 4), 16);
		string from = frame.Substring(6, 32), to = frame.Substring(38, 32);
		bool promise = frame[70] == '1';
		int sequence = int.Parse(frame.Substring(71, 16));
		string payload = frame.Substring(body);
		List<KeyValuePair<RelaySession, string>> sends = new List<KeyValuePair<RelaySession, string>>();
		lock (m_Lock)
		{
			if (to == RelayServerId)
			{
				JsonObject packet = JsonNode.Parse(payload).AsObject();
				int type = (int)packet["c"];
				if (type == PacketAck)
				{
					// back to the member in the slot the acknowledged sequence names
					int slot = (int)packet["ack"] / AckPrefixIndexMul;
					if (session.RoomId != null && m_Rooms.TryGetValue(session.RoomId, out Room room) && slot < room.Slots.Length
						&& room.Slots[slot] != null && m_Members.TryGetValue(room.Slots[slot].Token, out RelaySession sender))
						sends.Add(new KeyValuePair<RelaySession, string>(sender, frame));
					promise = false;
				}
				else if (type == PacketRoomJoin)
				{
					string roomId = (string)packet["roomId"];
					bool member = roomId != null && m_Rooms.TryGetValue(roomId, out Room room) && room.Slots.Any(s => s != null && s.Token == from);
					if (member)
					{
						session.MemberId = from;
						session.RoomId = roomId;
						m_Members[from] = session;
					}
					if (promise) sends.Add(new KeyValuePair<RelaySession, string>(session, RelayFrame(from, from, AckPayload(sequence, member))));
					promise = false;
				}
				else if (type == PacketRoomStatusRequest)
				{
					JsonArray ids = new JsonArray(m_Members.Values.Where(m => m.RoomId != null && m.RoomId == session.RoomId).Select(m => (JsonNode)m.MemberId).ToArray());
					sends.Add(new KeyValuePair<RelaySession, string>(session, RelayFrame(from, from, new JsonObject { ["c"] = PacketRoomStatusResponse, ["id"] = CoopManagerId, ["ids"] = ids })));
				}
				if (promise) sends.Add(new KeyValuePair<RelaySession, string>(session, RelayFrame(from, from, AckPayload(sequence, true))));
			}
			else
			{
				foreach (RelaySession other in m_Members.Values)
				{
					if (other != session && other.RoomId != null && other.RoomId == session.RoomId && (to == RelayBroadcastId || to == other.MemberId))
						sends.Add(new KeyValuePair<RelaySession, string>(other, frame));
				}
				if (sends.Count == 0 && promise) sends.Add(new KeyValuePair<RelaySession, string>(session, RelayFrame(from, from, AckPayload(sequence, true))));
			}
		}
		m_Log("relay " + Short(from) + " -> " + Short(to) + " c " + System.Text.RegularExpressions.Regex.Match(payload, "\"c\":(\\d+)").Groups[1].Value
			+ " " + (payload.Length > 120 ? payload.Substring(0, 120) + "..." : payload));	// c: the packet's type (PACKET_TYPE)
		foreach (KeyValuePair<RelaySession, string> send in sends) send.Key.SendFrame(send.Value);
	}

	static string Short(string id) { return id == RelayServerId ? "relay" : id == RelayBroadcastId ? "all" : id.Substring(0, 8); }

	void RelayClosed(RelaySession session)
	{
		lock (m_Lock)
		{
			if (session.MemberId != null && m_Members.TryGetValue(session.MemberId, out RelaySession now) && now == session) m_Members.Remove(session.MemberId);
		}
	}
}
