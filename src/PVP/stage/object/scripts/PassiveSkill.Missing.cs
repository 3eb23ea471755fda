public partial class PassiveSkill
{
	/// <summary>
	/// 数値の扱い (ValueType の値)
	/// </summary>
	public enum ValueTypeEnum
	{
		ABS		= 0, // 固定値
		RATE	= 1, // 割合
	}

	/// <summary>
	/// パッシブ効果を解除するタイミング (RemovePassiveSkill の type)
	/// </summary>
	public enum ClearType
	{
		None				= 0,
		StageClear			= 1, // 全て解除
		CharacterSwitching	= 2, // 撃破Buff
		TakeDamage			= 3, // ダメージ効果Buff
		Extend				= 4, // ActionSkillBuff
		Hit					= 5, // AtkHitBuff
		NormalChain			= 6, // Chainバフ
		SwitchWeapone		= 7, // Dashバフ
	}

	/// <summary>
	/// HP/SP割合で上がるパラメータ (HpSpRatioUpParam.types の値)
	/// </summary>
	public enum HpSpRatioUpType
	{
		None					= 0,
		Atk						= 1,
		Def,
		Hit,
		AtkSpeed,
		DamageCut,
		SPRate,
		ReduceCt,
		CriticalUp,
		ElementalFireAtk,
		ElementalWaterAtk,
		ElementalThunderAtk,
		ElementalDarkAtk,
		ElementalLightAtk,
		ActionSkillDamage,
		MoveSpd,
		NormAtkDamage,
		ActionSkillDamageRate,
	}
}
