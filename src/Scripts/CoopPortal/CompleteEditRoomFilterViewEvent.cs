/*
 * Parameterless view event reporting that room filter editing finished, identified only by
 * CompleteEditRoomFilter.
 */
namespace CoopPortal
{
	/// <summary>
	/// 完了時のイベント
	/// </summary>
	public class CompleteEditRoomFilterViewEvent : ViewEventBase
	{
		// ==============
		// public function
		// ==============
		public CompleteEditRoomFilterViewEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteEditRoomFilter;
		}
	}
}
