/*
 * View event carrying a ulong UcID, fixed at construction, under the RequestEditSoulBorad id.
 */
namespace CoopPortal
{
	/// <summary>
	/// ソウル編成画面に飛ぶ用
	/// </summary>
	public class RequestEditSoulBoradViewEvent : ViewEventBase
	{
		public RequestEditSoulBoradViewEvent(ulong ucid)
		{
			UcID = ucid;				
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.RequestEditSoulBorad;
		}
		
		public ulong UcID { get; private set; }
	}

}
