using UnityEngine;

namespace CoopPortal
{
	// <summary>
	// ルーム情報更新
	// </summary>
	public class RefreshRoomInfoEvent : ModelEventBase
	{
		/// <summary>
		/// Holds the room by reference, so receivers see its current state.
		/// </summary>
		public RefreshRoomInfoEvent( RoomModel room )
		{
			this.Room = room;
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.RefreshRoomInfo;
		}
		
		/// <summary>
		/// ルーム情報
		/// </summary>
		public RoomModel Room{ get; private set; }
	}
}
