/*
 * View event carrying the AdditionalEventButtonInfo of a clicked additional event button;
 * DifficultSelectorView sends it from each button's click callback.
 */
namespace CoopPortal
{
	/// <summary>
	/// 追加イベントボタン用
	/// </summary>
	public class AdditionalEventButtonViewEvent : ViewEventBase
	{
		public AdditionalEventButtonViewEvent(AdditionalEventButtonInfo info)
		{
			Info	= info;
		}


		public override ViewEventId GetEventId()
		{
			return ViewEventId.AdditionalEventButton;
		}

		// ==============
		// public property
		// ==============
		public AdditionalEventButtonInfo	Info			{ get; private set; }
	}

}
