/*
 * Rename request from a set panel; text holds the entered name.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class SetContentsViewEvent : IViewEvent
	{
		public enum EventType
		{
			EDIT_NAME,
		}

		public EventType eventType;

		public string text;
	}
}
