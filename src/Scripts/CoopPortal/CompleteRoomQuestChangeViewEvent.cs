/*
 * Parameterless view event for completion on the board selection screen, identified by
 * CompleteRoomQuestChange.
 */
namespace CoopPortal
{
	/// <summary>
	/// 掲示板選択画面での完了時のイベント
	/// </summary>
	public class CompleteRoomQuestChangeViewEvent : ViewEventBase
	{
		// ==============
		// public function
		// ==============
		public CompleteRoomQuestChangeViewEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteRoomQuestChange;
		}
	}
}
