/*
 * Wraps an event status record and lets callers test for it and read it. UpdateEventStatus copies
 * four fields into the existing record instead of replacing it, so every holder of that same
 * record sees the new values.
 */
using CoopPortal;

namespace CoopPortal
{
	// eventStatusの状況を確認するためのModel
	public class EventStatusModel {
		private global::LocationModel.EventStatusParam m_EventStatus;
		
		public EventStatusModel(global::LocationModel.EventStatusParam eventStatus) {
			m_EventStatus = eventStatus;
		}
		
		public bool IsValid() {
			return m_EventStatus != null;
		}
		
		public global::LocationModel.EventStatusParam Data {
			get {
				return m_EventStatus;
			}
		}

		public void UpdateEventStatus(global::LocationModel.EventStatusParam eventStatus) {
			m_EventStatus.assetName = eventStatus.assetName;
			m_EventStatus.statusValue = eventStatus.statusValue;
			m_EventStatus.value = eventStatus.value;
			m_EventStatus.unit = eventStatus.unit;
		}
	}
}
