/*
 * View event carrying a unit id as UcId; EquipmentSetView sends it from OnClose when the unit menu
 * closes.
 */
namespace CoopPortal
{
	/// <summary>
	/// 編成セット表示画面が閉じた時のイベント
	/// </summary>
	public class CompleteEquipmentSetEditEvent : ViewEventBase
	{
		public CompleteEquipmentSetEditEvent(ulong ucId)
		{
			UcId = ucId;
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteEquipmentSetEdit;
		}


		public ulong UcId { get; private set; }
	}

}
