/// <summary>
/// プレイヤーのアクションスキル
/// </summary>
public static class PlayerActionSkill
{
	/// <summary>スキルスロット番号（Player.ActionSkillSlot と同じ並び）</summary>
	public enum SlotNo
	{
		LEADER,		// リーダースキル（キャラのアクションスキル１）
		UNIT,		// 汎用スキル（キャラのアクションスキル２）
		WEAPON1,	// 装備武器タイプ毎アクションスキル１
		WEAPON2,	// 装備武器タイプ毎アクションスキル２

		MAX
	}
}
