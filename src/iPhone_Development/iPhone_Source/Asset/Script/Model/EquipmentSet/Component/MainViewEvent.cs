/*
 * Event raised by the main view's buttons and slots.
 */
namespace EquipmentSet
{
	public class MainViewEvent : IViewEvent
	{
		public enum EventType
		{
			SAVE_SET,
			LOAD_SET,
			WEAPON,
			ACCESSORY
		}

		public MainViewEvent.EventType eventType;

		/// <summary>
		/// For ACCESSORY, the index of the pressed accessory slot.
		/// </summary>
		public int miscNum;
	}
}
