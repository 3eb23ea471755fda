/*
 * Event raised by the result view; OK is its only type.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class ResultViewEvent : IViewEvent
	{
		public enum EventType
		{
			OK,
		}

		public EventType eventType;

	}
}
