/*
 * Parameterless view event for moving to the search condition screen, identified by
 * RequestEditRoomFilter.
 */
namespace CoopPortal
{
	/// <summary>
	/// 検索条件指定指定画面に飛ぶ用
	/// </summary>
	public class RequestEditRoomFilterViewEvent : ViewEventBase
	{
		// ==============
		// public function
		// ==============
		public RequestEditRoomFilterViewEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.RequestEditRoomFilter;
		}
	}
}
