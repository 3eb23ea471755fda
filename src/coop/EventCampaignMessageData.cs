/*
 * Holds the room's campaign message data and tells the view when it changes. Update compares the
 * incoming data with the stored data by its message sequence. On a difference it stores the new
 * data and sends an UpdateCampaignMessageEvent; a change to or from null also counts as a
 * difference.
 */
using UnityEngine;
using System.Linq;
using CoopPortal;

namespace CoopPortal
{
	//募集文言に変更があった場合に投げるイベントデータ
	public class EventCampaignMessageData : ModelBase 
	{	
		private global::RoomModel.CampaignMessageData m_campaignMessageData;
		
		public EventCampaignMessageData( ModelManager owner ) : base( owner )
		{
			// no-op
		}
		
		/** ゲッター */
		public global::RoomModel.CampaignMessageData Data{
			get {	return m_campaignMessageData; }
		}
		
		public void Update( global::RoomModel.CampaignMessageData data)
		{
			if(IsNeedToUpdateModel(data)){
				m_campaignMessageData = data;
				// イベントを投げる
				SendEventToView(new UpdateCampaignMessageEvent(this));
			}
		}
		

		public bool IsValid()
		{
			return m_campaignMessageData != null;
		}

		/// <summary>
		/// Two non-null values whose messages are equal and in the same order count as unchanged;
		/// for example, a,b against b,a counts as changed.
		/// </summary>
		private bool IsNeedToUpdateModel(global::RoomModel.CampaignMessageData data)
		{
			if( m_campaignMessageData == null && data == null ) return false ;

			if(
				m_campaignMessageData != null 
				&& data != null 
				&& Enumerable.SequenceEqual(m_campaignMessageData.messages, data.messages)
			)
			{
				return false;
			}
			
			return true;
		}
	}
}
