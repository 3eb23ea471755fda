namespace CoopPortal
{
	// <summary>
	// 退出実行
	// </summary>
	public class LeaveRoomEvent : ModelEventBase
	{
		/// <summary>
		/// Carries no data; receivers act on the event id alone.
		/// </summary>
		public LeaveRoomEvent()
		{
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.LeaveRoomEvent;
		}
	}
}
