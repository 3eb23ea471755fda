/*
 * Event raised when an ex-board slot icon is pressed.
 */
namespace EquipmentSet
{
	public class ExBoardIconComponentEvent : IViewEvent
	{
		public int slotNo;

		public bool isOpen;
	}
}
