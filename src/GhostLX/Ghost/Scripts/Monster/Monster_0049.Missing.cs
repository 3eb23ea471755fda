/// <summary>
/// 敵スキル番号（Refer.EnemySkillNo）
/// </summary>
public partial class Monster_0049
{
	private static class ENEMY_SKILLINDEX
	{
		/// <summary> ドレインスピリット（ウィザーフォース） </summary>
		public const int WITHERFORCE = (int)Refer.EnemySkillNo.SKILL1;
		public const int MORTALGAZE = (int)Refer.EnemySkillNo.SKILL2;
	}
}
