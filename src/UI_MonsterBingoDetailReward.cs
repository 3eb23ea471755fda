/*
 * Builds the reward display for a square: each Setup destroys the previous icon, creates a new one
 * from the square's mission, and writes the reward name followed by the formatted count.
 */
using UnityEngine;

public class UI_MonsterBingoDetailReward : MonoBehaviour {

	[SerializeField]
	private Transform m_RewardRoot;

	[SerializeField]
	private UILabel m_RewardText;

	private UI_PresentIcon m_RewardIcon;

	public void Setup(BingoInfoModel.SquareInfo squareInfo)
	{
		if (m_RewardIcon != null)
		{
			Destroy(m_RewardIcon.gameObject);
		}
		m_RewardIcon = UI_Util.CreateUI<UI_PresentIcon>(m_RewardRoot);
		m_RewardIcon.SetPresent(UI_TownMissionIcon.ToIconInfo(squareInfo.mission), 0);
		// 「報酬名前テキスト」および「報酬数」
		string countText  =string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X ), squareInfo.mission.Num);
		m_RewardText.text = squareInfo.mission.rewardName + " " + countText; 

		// Passes an increment of 21 to NGUITools.AdjustDepth for the widgets under the reward
		// root.
		NGUITools.AdjustDepth(m_RewardRoot.gameObject, 21);
	}
}
