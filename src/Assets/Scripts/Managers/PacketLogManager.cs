/*
 * Collects sent and received packet records in memory behind a lazily created shared instance. The
 * static SendLog and OnMessageLog tag each record with its direction; GetLogs hands out the stored
 * list and ClearLogs empties it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PacketLogManager {

	#region Members

	private static PacketLogManager _instance;
	private List<PacketLog> packetkLogs = new List<PacketLog>();

	#endregion

	#region Private Methods

	public enum PacketLogType {
		Send,
		OnMessage,
	}
	public class PacketLog {
		public PacketLogType type;
		public PACKET_TYPE packetType;
		public string data;
		public string userId;
	}
	#endregion
	#region Public Method

	public static PacketLogManager instance
	{
		get
		{
			// The shared instance is created on first access and then reused, so logs collect in
			// one list for the life of the program.
			if (_instance == null)
			{
				_instance = new PacketLogManager();
			}
			return _instance;
		}
	}
	public PacketLogManager()
	{
	}
	//송신
	public static void SendLog(PACKET_TYPE packetType,string data,string userId)
	{
		instance.AddLog (PacketLogType.Send, packetType, data, userId);
	}
	//수신
	public static void OnMessageLog(PACKET_TYPE packetType,string data,string userId)
	{
		instance.AddLog (PacketLogType.OnMessage, packetType, data, userId);
	}
	//로그 추가
	private void AddLog(PacketLogType type,PACKET_TYPE packetType,string data,string userId)
	{
		PacketLog log = new PacketLog ();
		log.type = type;
		log.packetType = packetType;
		log.data = data;
		log.userId = userId;
		packetkLogs.Add (log);
	}
	//전송로그
	public List<PacketLog> GetLogs()
	{
		// Returns the stored list itself, so callers see later additions, and ClearLogs empties
		// the list they hold as well.
		return packetkLogs;
	}
	//로그지우기
	public void ClearLogs()
	{
		packetkLogs.Clear ();
	}

	#endregion

}
