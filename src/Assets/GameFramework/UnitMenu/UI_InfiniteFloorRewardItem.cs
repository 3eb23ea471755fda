/*
 * Fills one floor reward row: a boss or gate icon picked by level, the section title, the
 * first-clear rewards in fixed slots, and a reached mark when getFirstReward is above zero.
 */
using UnityEngine;

//
//  報酬アイテム
//
public class UI_InfiniteFloorRewardItem : MonoBehaviour
{
	[SerializeField]
	private UISprite m_IconSprite;
	
	[SerializeField]
	private UILabel m_FloorText;
	
	[SerializeField]
	private GameObject m_ReachecdIcon;
	
	[SerializeField]
	private UI_InfiniteRewardItem[] m_RewardItems; 

	//
	//  データセット
	//
	public void Setup( InfiniteTopModel.InfiniteFloorRewardInfo info  )
	{
		if ( info.level > 0 )
		{	// ボス
			m_IconSprite.spriteName =  "icon_monster";
			// Only the monster icon is resized to its native size here.
			m_IconSprite.MakePixelPerfect();
		}
		else
		{	// 移動
			m_IconSprite.spriteName =  "icon_gate";
		}

		m_FloorText.text = info.sectionTitle;
		
		// Rewards beyond the slot count are not shown, and empty slots get null. With 3 slots and
		// 2 rewards, slot 2 is opened with null.
		for ( int i = 0; i < m_RewardItems.Length; i++ )
		{
			if ( info.firstRewards.Count > i )
			{
				m_RewardItems[i].Open( info.firstRewards[i] , false );
			}
			else
			{
				m_RewardItems[i].Open( null , false );
			}
		}
            
		m_ReachecdIcon.SetActive( info.getFirstReward > 0 );
	}
}
