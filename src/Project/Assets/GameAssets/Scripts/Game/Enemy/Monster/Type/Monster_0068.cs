/*
 * An extreme block variant with beat as the effective attribute, guard value 98, effect id 12271
 * and barrier break skill slot 4. Breaking the barrier hides the "body1" node, and running plays
 * the walk motion.
 */
using UnityEngine;

/// <summary>
/// 打撃攻撃で無敵解除するタイプ
/// </summary>
public class Monster_0068 : LowMonsterWithExtremeBlock
{
	private const int GuardValueForExtremeBlock = 98;
	private const int SKILL_INDEX_BARRIER_BREAK = 4;

	protected override int GetGuardValueForExtremeBlock()
	{
		return GuardValueForExtremeBlock;
	}

	protected override Refer.WeaponAttribute GetEffectiveWeaponAttribute()
	{
		return Refer.WeaponAttribute.Beat;
	}

	protected override int GetBarrierBreakSkillIndex()
	{
		return (int)( SKILL_INDEX_BARRIER_BREAK );
	}

	protected override int GetEffectiveDamageEffectId()
	{
		return 12271;
	}

	protected override void OnBarrierBreak()
	{
		SetNodeActive( "body1", false );
	}

	/// <summary>
	/// 移動アニメーションを再生する
	/// </summary>
	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}
}
