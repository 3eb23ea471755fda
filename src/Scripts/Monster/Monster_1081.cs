// 半球ダームージバリア
public class Monster_1081 : MiddleMonster
{
	#region Method：Override
	/// <summary>
	/// When the hold area vanishes, only the barrier effect is stopped.
	/// </summary>
	protected override void HoldAreaOnVanish()
	{
		StopEffect( (int)EffectIndex.ID_ENEMY_HOLD_AREA_BARRIER );
	}

	bool IsInvalidDamage(int skillId)
	{
		// Damage counts as blocked while the hold area is active or when the skill is not an
		// action skill.
		if( m_holdArea.IsActive() ||
		   ! InGameUtility.IsActionSkill( skillId ) )
		{
			return true;
		}

		return false;
	}

	public override int Damage( DamageData damage )
	{
		if( IsInvalidDamage( damage.SkillId ) )
		{
			// Blocked hits still go to base.Damage with zeroed values, so the guard flag reaches
			// the target side.
			Singleton<SoundManager>.I.Play( SoundManager.SE.guard, false, 0f );
			damage.IsGuard = true;		// ターゲット側にガードしたエフェクトを表示する為フラグを立てる
			damage.DamageValue = 0;		// 物理ダメージ無効
			damage.ElementDamageValue = 0;	// 属性ダメージ無効
		}

		return base.Damage( damage );
	}

	protected override void EvaluateHpRateDamage(DamageData damage)
	{
		if ( IsInvalidDamage( damage.SkillId ) )
		{
			// Same rule as Damage, so HP-rate damage cannot get past the barrier.
			return;
		}

		base.EvaluateHpRateDamage( damage );
	}
	#endregion
}
