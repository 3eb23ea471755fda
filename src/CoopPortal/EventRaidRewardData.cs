/*
 * Reads title, detail and reward entries from a raid reward record. A missing reward array counts
 * as zero entries, and any index at or beyond the count yields null.
 */
namespace CoopPortal
{
	public class EventRaidRewardData {
		private CoopQuestModel.RaidReward m_RewardData;
		
		public EventRaidRewardData( CoopQuestModel.RaidReward data)
		{
			m_RewardData = data;
		}
		
		public string GetTitleText() { return m_RewardData.title; }
		public string GetDetailText() { return m_RewardData.detail; }
		public int GetRewardCount() { 
			if (m_RewardData.reward != null) {
				return m_RewardData.reward.Length;
			} else {
				return 0;
			}
		}
		public PresentModel.Param GetRewardData(int index) { 
			if (index < GetRewardCount()) {
				return m_RewardData.reward[index];
			}else{
				return null;
			}
		}
	}
}
