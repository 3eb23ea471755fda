/*
 * Fills one line-reward row of the confirmation grid: GetState compares the row's line number with
 * the cleared count, and that state picks the base sprite and the cleared or next marker,
 * alongside the mission icon and texts.
 */
using UnityEngine;

public class UI_EventBingoMissionConfirmItem : MonoBehaviour 
{
	[SerializeField] UISprite m_baseSprite = null;
	[SerializeField] UILabel m_lineText = null;
	[SerializeField] UILabel m_nameText = null;
	[SerializeField] Transform m_iconRoot = null;
	[SerializeField] GameObject m_newObj = null;
	[SerializeField] GameObject m_clearObj = null;

	protected enum State {
		Cleared = 1,
		Next,
		Def
	}

	private static readonly string BASE_SPRITE_NAME = "bingo_nextbase_{0}";
	private static readonly string LINE_TEXT = "{0}條賓果";

	private UI_TownMissionIcon m_icon = null;

	public void Apply(BingoInfoModel.LineRewardInfo lineReward, int currentLineNum)
	{
		var state = GetState(currentLineNum, lineReward.lineNum);
		m_baseSprite.spriteName = this.GetBaseSpriteName(state);
		m_clearObj.TrySetActive(state == State.Cleared);
		m_newObj.TrySetActive(state == State.Next);

		// The icon is created once and reused if Apply runs again.
		if (m_icon == null) {
			m_icon = UI_Util.CreateUI<UI_TownMissionIcon>(m_iconRoot);
		}

		m_icon.SetTownMission(lineReward.mission);

		m_lineText.text = string.Format(LINE_TEXT, lineReward.lineNum);
		m_nameText.text = lineReward.mission.rewardName;
	}
	private State GetState(int currentLineNum, int lineNum)
	{
		if (lineNum <= currentLineNum) {
			return State.Cleared;
		}
		else if (currentLineNum+1 == lineNum) {
			return State.Next;
		}
		return State.Def;
	}

	protected virtual string GetBaseSpriteName(State state)
	{
		// Cleared starts at 1, so the three states map to sprite names ending in 1, 2 and 3.
		return string.Format(BASE_SPRITE_NAME, ((int)state));
	}

}
