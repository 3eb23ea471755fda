/// <summary>
/// 攻撃ヒットの定義
/// </summary>
public class AttackHit
{
	/// <summary>計算方法 (HitData.type の値、Refer.ValueType と同じ並び)</summary>
	public enum Type
	{
		HP_DAMAGE = (int)Refer.ValueType.HEAL_RELATIVE_SP + 1,	// 値は src/ から不明
		HP_DRAIN,											// 値は src/ から不明
	}

	/// <summary>攻撃対象 (HitData.target の値、Refer.AttackTarget と同じ並び)</summary>
	public static class Target
	{
		public const int AddEmplumentMonster = HitTarget.Monster + 1;	// 値は src/ から不明（HitTarget.Monster と重ならない値）
		public const int MonsterAndMonsterAddEmplument = AddEmplumentMonster + 1;						// 値は src/ から不明
	}
}
