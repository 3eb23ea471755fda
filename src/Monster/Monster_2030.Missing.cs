/// <summary>
/// 敵スキル番号・モーション番号・出現条件
/// </summary>
public partial class Monster_2030
{
	/// <summary> 敵スキル番号（Refer.EnemySkillNo） </summary>
	private enum ActionSkillId
	{
		ActionEnd = (int)Refer.EnemySkillNo.SKILL1,
	}

	private static class MotionId
	{
		public const int DIE = (int)DefaultMotionId.Die;
	}

	/// <summary> 出現データの出現条件（appear 列） </summary>
	private static class Enemy
	{
		public enum AppearCondition
		{
			/// <summary> 本体の周りに随伴して出現（clusterId が本体の次） </summary>
			Satellite = 6,
		}
	}
}
