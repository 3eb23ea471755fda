/*
 * View event for a finished costume change, carrying an optional callback under the
 * CompleteChangeCostume id.
 */
using System;

namespace CoopPortal
{
	/// <summary>
	/// 衣装変更が完了した時に呼ばれるViewイベント
	/// </summary>
	public class CompleteChangeCostumeViewEvent : ViewEventBase
	{
		public CompleteChangeCostumeViewEvent(Action onComplete = null)
		{
			// OnComplete is null when the caller passes nothing.
			OnComplete	= onComplete;
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteChangeCostume;
		}


		public Action	OnComplete	{ get; private set; }
	}

}
