/*
 * View event carrying a quest id and a CoopTalkReadModel.ResultViewMode, both fixed at
 * construction, under the CompleteReadTalk id.
 */
namespace CoopPortal
{
	/// <summary>
	/// 衣装変更をやって、そのやり取りが完了した時に必要なイベント
	/// </summary>
	public class CompleteReadTalkEvent : ViewEventBase
	{
		public CompleteReadTalkEvent(int questId, CoopTalkReadModel.ResultViewMode resultViewMode)
		{
			QuestId			= questId;
			ResultViewMode	= resultViewMode;
		}

		public int									QuestId			{ get; private set; }
		public CoopTalkReadModel.ResultViewMode		ResultViewMode	{ get; private set; }

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteReadTalk;
		}
	}

}
