/*
 * View event carrying a unit id as UcId; EquipmentSetView sends it when the unit menu asks to load
 * an equipment set.
 */
namespace CoopPortal
{
	/// <summary>
	/// 編成セット読み込みのイベント
	/// </summary>
	public class CompleteEquipmentSetLoadEvent : ViewEventBase
	{
		public CompleteEquipmentSetLoadEvent(ulong ucId)
		{
			UcId = ucId;
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteEquipmentSetLoad;
		}


		public ulong UcId { get; private set; }
	}

}
