/// <summary>
/// モンスター共通のパラメータ表
/// </summary>
public static class MonsterCommonParameterTable
{
	/// <summary>表のキー（スキルIDのキーは敵スキル番号 Refer.EnemySkillNo）</summary>
	public enum TableKey
	{
		SKILL_ID_2800_SPECIAL = (int)Refer.EnemySkillNo.SKILL12,	// 2800 の最終行動（死亡時）の特殊スキル
	}
}
