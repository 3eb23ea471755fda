/*
 * View event requesting a change of the prepared state to the IsPrepared value given at
 * construction.
 */
namespace CoopPortal
{
	/// <summary>
	/// 準備状態変更リクエスト
	/// </summary>
	public class RequestChangePrepareViewEvent : ViewEventBase
	{
		public RequestChangePrepareViewEvent(bool isPrepared)
		{
			IsPrepared	= isPrepared;
		}

		public bool IsPrepared { get; private set; }

		public override ViewEventId GetEventId()
		{
			return ViewEventId.RequestChangePrepare;
		}
	}

}
