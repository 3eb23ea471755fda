/// <summary>
/// アクションスキルのスロット数
/// </summary>
public static partial class ActionSkillTable
{
	public enum Slot
	{
		MAX_NORMAL_SKILL_NO = 3,	// 通常スキルのスロット数（スウィープ表示のあるスロット）
		MAX = 4,					// スロット数（recastTime の要素数）
	}

	/// <summary>スキル種別 (Data.type の値、Refer.ActionType と同じ並び)</summary>
	public enum TYPE
	{
		DEFENSE = (int)Refer.ActionType.AdventureAttack + 1,	// 値は src/ から不明
	}

	/// <summary>サブタイプ (Data.subType の値、Refer.SpecialActionType と同じ並び)</summary>
	public enum SkillSubType
	{
		CHANGE_STATUS = (int)Refer.SpecialActionType.Max,	// 値は src/ から不明
	}
}
