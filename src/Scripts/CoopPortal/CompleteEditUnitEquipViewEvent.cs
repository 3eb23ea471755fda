/*
 * View event carrying a ulong UcID; its id is CompleteEquipEdit, not a name matching the class.
 */
namespace CoopPortal
{
	/// <summary>
	/// 編集が完了した時に呼ばれるViewイベント
	/// </summary>
	public class CompleteEditUnitEquipViewEvent : ViewEventBase
	{
		public CompleteEditUnitEquipViewEvent(ulong ucid)
		{
			UcID = ucid;
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteEquipEdit;
		}
		
		public ulong UcID { get; private set; }
	}
}
