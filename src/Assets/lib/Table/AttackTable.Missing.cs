public partial class AttackTable {
	/// <summary>
	/// 攻撃対象 (HitData.target の値、Refer.AttackTarget と同じ)
	/// </summary>
	public enum TargetType {
		ALL			= (int)Refer.AttackTarget.All,		// 敵と味方
		SelfAlly	= (int)Refer.AttackTarget.Myself,	// 自分
		Target		= (int)Refer.AttackTarget.Friend,	// 味方
		Enemy		= (int)Refer.AttackTarget.Enemy,	// 敵のみ
	}

	/// <summary>
	/// 回復の計算方法 (HitData.type の値、Refer.ValueType と同じ)
	/// </summary>
	public enum HealType {
		ADD_VALUE	= (int)Refer.ValueType.Value,	// 固定値
	}

	/// <summary>
	/// 攻撃効果 (HitData.effect の値、DamageData と同じ番号)
	/// </summary>
	public enum Effect {
		CarveGround			= 261,	// 背後からの攻撃でダメージアップ、num2 のエフェクトを出す
		SameEnemyHitChain	= 283,	// 同じ敵への連続ヒットでダメージアップ
	}

	/// <summary>
	/// 攻撃の種類 (HitData.effect の値、Refer.Status と同じ番号)
	/// </summary>
	public enum Type {
		REVENGE_INVALID		= (int)SkillInfo.SkillEffectData.SKILL_EFFECT_CODE.COMMON_DELETE_ATTACK + 1,	// 吹き飛び・打ち上げ中にも当たる  値は src/ から不明（Refer.Status と他の効果コードに重ならない値）
		PLAYER_MODE_TARGET,		// ヴァルキリー攻撃（無敵でも当たる）  値は src/ から不明
	}
}
