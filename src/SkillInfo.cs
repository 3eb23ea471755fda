/// <summary>
/// スキル情報（効果コードの定義）
/// </summary>
public class SkillInfo
{
	public class SkillEffectData
	{
		/// <summary>効果種別 (HitData.effect の値、Refer.Status と同じ並び)</summary>
		public enum SKILL_EFFECT_CODE
		{
			/// <summary>
			/// Placed one past Refer.Status.StopTime so it follows that enum's values.
			/// </summary>
			COMMON_DELETE_ATTACK = (int)Refer.Status.StopTime + 1,	// 値は src/ から不明（Refer.Status のどれとも重ならない値）
		}

		/// <summary>COMMON_DELETE_ATTACK の消去対象 (HitData.statVal1 の値)</summary>
		public enum COMMON_DELETE_CODE
		{
			BROKEN_ENEMY_BULLET,	// 値は src/ から不明
		}
	}
}
