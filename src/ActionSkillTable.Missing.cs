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
}
