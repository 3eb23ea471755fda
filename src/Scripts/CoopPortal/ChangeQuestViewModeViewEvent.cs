/*
 * Parameterless view event whose only content is its ChangeQuestViewMode id.
 */
namespace CoopPortal
{
	/// <summary>
	/// 募集中、チャット中などのモード変更用
	/// </summary>
	public class ChangeQuestViewModeViewEvent : ViewEventBase
	{
		public ChangeQuestViewModeViewEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.ChangeQuestViewMode;
		}
	}

}
