using UnityEngine;

public class UI_MonsterBingoMissionConfirmItem : UI_EventBingoMissionConfirmItem
{
	private static readonly string MONSTER_BASE_SPRITE_NAME = "bingo_bg_reward_{0}";

	/// <summary>
	/// Builds the sprite name from the state's integer value; for example, value 2 gives
	/// "bingo_bg_reward_2".
	/// </summary>
	protected override string GetBaseSpriteName(State state)
	{
		return string.Format(MONSTER_BASE_SPRITE_NAME, (int)state);
	}
}
