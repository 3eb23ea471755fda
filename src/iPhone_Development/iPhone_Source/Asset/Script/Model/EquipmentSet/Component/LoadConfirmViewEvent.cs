/*
 * Event raised when a load is confirmed.
 */
namespace EquipmentSet
{
	public class LoadConfirmViewEvent : IViewEvent
	{
		public enum EventType
		{
			OK
		}

		public LoadConfirmViewEvent.EventType eventType;

		public int slotNo;
	}
}
