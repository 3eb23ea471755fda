/*
 * Fills a share-house rank panel with the resource amount in grouped digits (1234567 shows as
 * 1,234,567 where commas group), plus the rank's progress value, next-point comment and rank name.
 */
using UnityEngine;
using Message;



public class UI_ShareHouseLocationEventPoint : MonoBehaviour
{
	[SerializeField]
	private UILabel		m_ResourceLabel;

	[SerializeField]
	private UILabel		m_RankNameLabel;

	[SerializeField]
	private UILabel		m_NextPointLabel;
	
	[SerializeField]
	private UISlider	m_PointProgress;

	public void Setup( LocationModel.ShareHouseRank data, int respurce)
	{
		m_ResourceLabel.text = string.Format("{0:#,0}", respurce);
		
		m_PointProgress.value = data.progress;
		
		m_NextPointLabel.text = data.nextComment;
		m_RankNameLabel.text = data.rankName;
	}
}
