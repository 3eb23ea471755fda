/*
 * Parameterless view event carrying only the RequestDeckEdit id.
 */
namespace CoopPortal
{
	/// <summary>
	/// ユニット編成画面に飛ぶ用
	/// </summary>
	public class RequestEditDeckViewEvent : ViewEventBase
	{
		public RequestEditDeckViewEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.RequestDeckEdit;
		}
	}
}
