/*
 * Parameterless view event identified only by CompleteShowRaidDestroyAct; it carries no data.
 */
namespace CoopPortal
{
	/// <summary>
	/// エピックボスの撃破演出の編集が完了した時に呼ばれるViewイベント
	/// </summary>
	public class CompleteShowRaidDestroyActEvent : ViewEventBase
	{
		public CompleteShowRaidDestroyActEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteShowRaidDestroyAct;
		}
	}
}
