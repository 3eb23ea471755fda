/*
 * Wraps one campaign message data object for model event receivers; the constructor sets it once,
 * null included, and CampaignMessage only reads it back.
 */
using UnityEngine;

namespace CoopPortal
{
	// <summary>
	// イベント情報取得イベント
	// </summary>
	public class UpdateCampaignMessageEvent : ModelEventBase
	{
		private EventCampaignMessageData m_CampaignMessage = null;
		
		public UpdateCampaignMessageEvent( EventCampaignMessageData data ) { this.m_CampaignMessage = data; }
		
		public EventCampaignMessageData CampaignMessage { get { return m_CampaignMessage; } }

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.UpdateCampaignMessage;
		}
	}
}
