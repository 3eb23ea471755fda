/// <summary>
/// 発動条件の定義
/// </summary>
public class Condition
{
	/// <summary>対象 (HitData.target の値、Refer.AttackTarget と同じ)</summary>
	public enum TargetType
	{
		Self = (int)Refer.AttackTarget.Myself,	// 自分
		SelfAll,								// 値は src/ から不明
	}
}
