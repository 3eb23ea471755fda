/*
 * Event from the confirm screen: OK carries the slot number, and EDIT_NAME carries the entered
 * name.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class SaveConfirmViewEvent : IViewEvent
	{
		public enum EventType
		{
			OK,
			EDIT_NAME,
		}

		public EventType eventType;

		public int slotNo;

		/// <summary>
		/// 名前更新時の入力名
		/// </summary>
		public string nextName;
	}
}
