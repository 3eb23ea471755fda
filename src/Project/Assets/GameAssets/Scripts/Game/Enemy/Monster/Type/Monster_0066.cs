/*
 * A shell variant of the extreme block monster, with guard value 98, stab as the effective weapon
 * attribute, effect id 12273 and barrier break skill slot 4. Breaking the barrier hides the
 * "shell" node. Start checks the shader of every toon renderer, and running plays the walk motion.
 */
using UnityEngine;

public class Monster_0066 : LowMonsterWithExtremeBlock
{
	private const int SKILL_INDEX_BARRIER_BREAK = 4;
	private const int GuardValueForExtremeBlock = 98;

	/// <summary>
	/// シェルズにはバリア無いので関係ない
	/// </summary>
	protected override int GetGuardValueForExtremeBlock()
	{
		return ( GuardValueForExtremeBlock );
	}

	protected override Refer.WeaponAttribute GetEffectiveWeaponAttribute()
	{
		return Refer.WeaponAttribute.Stab;
	}

	protected override int GetEffectiveDamageEffectId()
	{
		return 12273;
	}

	protected override void Start()
	{
		base.Start();
		foreach( var r in toonRenderers ) {
			CharacterUtility.CheckShader( r );
		}
	}

	protected override int GetBarrierBreakSkillIndex()
	{
		return (int)( SKILL_INDEX_BARRIER_BREAK );
	}

	protected override void OnBarrierBreak()
	{
		SetNodeActive( "shell", false );
	}

	/// <summary>
	/// 移動アニメーションを再生する
	/// </summary>
	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}
}
