/// <summary>
/// Funnel buff that repeats the base setup inline but adds ShadowCloneFunnelAuto components. Every
/// funnel gets the same effect id rather than one offset by its slot, and Attack calls are ignored.
/// </summary>
public class CharacterStatusShadowCloneFunnelAuto : CharacterStatusShadowCloneFunnel
{
	public CharacterStatusShadowCloneFunnelAuto()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		funnelEffectId = (int)hit.Num0;
		finishEffectId = funnelEffectId + 1;

		projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon((int)hit.Num1);

		effectTime = hit.num2;
		base.Setup(owner, hit, 0);

		statusId = (int)Refer.Status.ShadowCloneFunnelAuto;

		for (int funnelLoop = 0, funnelLoopMax = (int)FunnelType.Max; funnelLoop < funnelLoopMax; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] != null)
				continue;

			// Slots fill in FunnelType order, Left then Right, each at its FUNNEL_POSITION offset.
			ShadowCloneFunnelAuto shadowCloneFunnel = owner.gameObject.AddComponent< ShadowCloneFunnelAuto >();
			shadowCloneFunnel.Setup(
				funnelLoop
				, funnelLoopMax
				, owner
				, funnelEffectId
				, FUNNEL_POSITION[funnelLoop]
				, projectileWeapon
				, hit
			);
			shadowCloneFunnels[funnelLoop] = shadowCloneFunnel;
		}
	}

	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		// 通常攻撃しない
	}
} // class CharacterStatusShadowCloneFunnelAuto
