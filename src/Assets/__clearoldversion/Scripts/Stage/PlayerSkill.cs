/// <summary>
/// プレイヤースキルの定義
/// </summary>
public class PlayerSkill
{
	/// <summary>スキル種別 (ActionSkillTable.Data.type の値、Refer.ActionType と同じ並び)</summary>
	public enum eType
	{
		sweep = (int)ActionSkillTable.TYPE.DEFENSE + 1,	// 値は src/ から不明（ActionSkillTable.TYPE.DEFENSE と重ならない値）
	}
}
