/// <summary>
/// 敵スキル番号（Refer.EnemySkillNo）
/// </summary>
public partial class Monster_2031
{
	/// <summary>
	/// The five actions take the enemy skill numbers SKILL1 through SKILL5, one each, so no two
	/// share a slot.
	/// </summary>
	private enum ActionSkillId
	{
		ContinueMotionParent = (int)Refer.EnemySkillNo.SKILL1,
		Action02 = (int)Refer.EnemySkillNo.SKILL2,
		GarbageColection = (int)Refer.EnemySkillNo.SKILL3,
		AfterGarbageColection = (int)Refer.EnemySkillNo.SKILL4,
		DefenseMotion = (int)Refer.EnemySkillNo.SKILL5,
	}
}
