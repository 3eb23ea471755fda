/*
 * Fills one reward row. The mission icon is created on the first Apply and reused afterwards. A
 * complete reward shows a fixed message, and any other reward shows the line number formatted into
 * the line message, followed by the reward name.
 */
using UnityEngine;

public class UI_MonsterBingoMissionAchieveRewardItem : MonoBehaviour {


	[SerializeField]
	private UILabel m_lineText;
	[SerializeField]
	private UILabel m_nameText;
	[SerializeField]
	private Transform m_iconRoot;

	private UI_TownMissionIcon m_icon;

	public void Apply(BingoInfoModel.LineRewardInfo lineReward, bool isComplete)
	{
		if (m_icon == null)
		{
			m_icon = UI_Util.CreateUI<UI_TownMissionIcon>(m_iconRoot);
		}
		m_icon.SetTownMission(lineReward.mission);

		if (isComplete)
		{
			m_lineText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MONSTER_BOOK_FILTER_003);
		}
		else
		{
			string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BINGO_TEXT_LINE);
			m_lineText.text = string.Format(msg, lineReward.lineNum);
		}
		m_nameText.text = lineReward.mission.rewardName;
	}
}
