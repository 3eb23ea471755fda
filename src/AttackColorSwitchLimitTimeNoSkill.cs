/*
 * A time-limited switch that ignores action skills: hits whose AttackCollision has an action-skill
 * id play a guard sound and effect instead of the base reaction.
 */
using UnityEngine;

/// <summary>
/// AttackColorSwitchLimitTimeのスキルで反応しない割れるスイッチ
/// </summary>
public class AttackColorSwitchLimitTimeNoSkill : AttackColorSwitchLimitTime
{
	EffectController guardEffect;

	protected override void HitReaction(Collider collider)
	{
		// スキルには反応しない
		AttackCollision ac = collider.GetComponent<AttackCollision>();
		// Colliders without an AttackCollision get no reaction at all.
		if (ac == null)
		{
			return;
		}
		// スキルによって反応を変える
		if (InGameUtility.IsActionSkill(ac.skillId))
		{
			PlaySkillAttackReaction();
			return;
		}
		base.HitReaction(collider);
	}

	protected override void HitReaction(AttackCollision ac)
	{
		// スキルによって反応を変える
		if (InGameUtility.IsActionSkill(ac.skillId))
		{
			PlaySkillAttackReaction();
			return;
		}
		base.HitReaction(ac);
	}

	private void PlaySkillAttackReaction()
	{
		// スキル攻撃を受けた時のSEとパーティクルを再生
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard);
		// The previous guard effect is destroyed first, so repeated skill hits keep only one
		// alive.
		if (guardEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(guardEffect);
		}
		guardEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, myTransform);
	}
}
