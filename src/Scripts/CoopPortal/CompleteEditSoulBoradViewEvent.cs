/*
 * View event that carries a ulong UcID fixed at construction and reports the CompleteEditSoulBorad
 * id.
 */
namespace CoopPortal
{
	/// <summary>
	/// 編集が完了した時に呼ばれるViewイベント
	/// </summary>
	public class CompleteEditSoulBoradViewEvent : ViewEventBase
	{
		public CompleteEditSoulBoradViewEvent(ulong ucid)
		{
			UcID = ucid;
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteEditSoulBorad;
		}
		
		public ulong UcID { get; private set; }
	}
}
