/*
 * An extreme block variant with magic as the effective attribute, guard value 98, effect id 12272
 * and barrier break skill slot 4. Awake caches the body renderer's material, and GetDefaultShader
 * returns that material's shader. Breaking the barrier swaps it for the silhouetted toon shader,
 * so the default shader changes with it. Running plays the walk motion.
 */
using UnityEngine;

/// <summary>
/// 魔法攻撃で無敵解除するタイプ
/// </summary>
public class Monster_0067 : LowMonsterWithExtremeBlock
{
	private const int SKILL_INDEX_BARRIER_BREAK = 4;
	private const int GuardValueForExtremeBlock = 98;

	private Material m_BodyMaterial;

	protected override void Awake()
	{
		base.Awake();
		var body = SearchTransform( "body", true );
		m_BodyMaterial = body.renderer.material;
	}

	public override UnityEngine.Shader GetDefaultShader()
	{
		return m_BodyMaterial.shader;
	}

	protected override int GetGuardValueForExtremeBlock()
	{
		return GuardValueForExtremeBlock;
	}

	protected override Refer.WeaponAttribute GetEffectiveWeaponAttribute()
	{
		return Refer.WeaponAttribute.Magic;
	}

	protected override int GetEffectiveDamageEffectId()
	{
		return 12272;
	}

	protected override int GetBarrierBreakSkillIndex()
	{
		return (int)( SKILL_INDEX_BARRIER_BREAK );
	}

	protected override void OnBarrierBreak()
	{
		BreakBarrierShader();
	}

	private void BreakBarrierShader()
	{
		m_BodyMaterial.shader = Shader.Find( "Custom/Outlined/Silhouetted Toon(Floor Supported)" );
	}

	/// <summary>
	/// 移動アニメーションを再生する
	/// </summary>
	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}
}
