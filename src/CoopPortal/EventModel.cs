/*
 * Builds the portal's event state from coop quest data. Each optional section (campaign banner,
 * raid boss, raid reward, monthly boss) is wrapped only when it is present, so a null field means
 * that section is absent. Callers check the Has members, or check for null, before reading a
 * section. ClearRaidReward drops the reward wrapper, so later HasRaidReward calls report false.
 */
namespace CoopPortal {
	using Assets.App.Scripts.UI.Coop.Model;
	public class EventModel : ModelBase {
		private EventCampaignBannerData m_CampaignBanner;
		private EventRaidRewardData m_RaidRewardData;
		private EventRaidBossData m_RaidBoss;
		private EventMonthlyBossData m_monthlyBoss;
		private EventCampaignMessageData m_CampaignMessage
		;
		public EventModel(ModelManager owner, CoopQuestModel.Param rootData)
		: base (owner) {
			Parse(rootData);
		}
		private void Parse(CoopQuestModel.Param rootData) {
			if (rootData.HasCampaignBannerList()) {
				m_CampaignBanner = new EventCampaignBannerData(rootData.campaignBannerList);
			}
			if (rootData.HasRaidBoss()) {
				m_RaidBoss = new EventRaidBossData(m_Owner, rootData.raidBoss);
			}
			if (rootData.HasRaidReward()) {
				m_RaidRewardData = new EventRaidRewardData(rootData.raidReward);
			}
			if( rootData.monthlyBoss != null ){
				m_monthlyBoss = new EventMonthlyBossData(rootData.monthlyBoss);
			}
		}
		
		/// <summary>
		/// Creates the campaign message holder only the first time room data carries campaign
		/// message data. The holder starts empty and is filled through its own Update. Later room
		/// data never replaces it here.
		/// </summary>
		public void Parse( global::RoomModel.Param rootData )
		{
			if( rootData == null){
				return ;
			}
			if( rootData.campaignMessageData != null && m_CampaignMessage == null ){
				m_CampaignMessage =  new EventCampaignMessageData( m_Owner );
			}
		}
		

		
		public bool HasCampaignBanner { get { return m_CampaignBanner != null; } }
		public EventCampaignBannerData CampaignBanner { get { return m_CampaignBanner; } }
		public bool HasRaidBoss { get { return m_RaidBoss != null; } }
		public EventRaidBossData RaidBoss { get { return m_RaidBoss; } }
		public bool HasRaidReward() { return m_RaidRewardData != null; }
		public EventRaidRewardData GetRaidRewardData() { return m_RaidRewardData; }
		public void ClearRaidReward() { m_RaidRewardData = null; }

		public EventMonthlyBossData MonthlyBoss { get{ return m_monthlyBoss; }}
		public EventCampaignMessageData CampaignMessage { get{ return m_CampaignMessage; } } 
	}
}
