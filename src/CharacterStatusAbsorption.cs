/*
 * Buff status that decodes two absorption rates from hit data, both in thousandths: hit.value for
 * normal attacks and hit.num0 for action skills. Its effect id comes from num2. The getters scale
 * each rate by the owner's BuffBoostRate, and the duration goes through the owner's GetBuffTime.
 */
using UnityEngine;

public class CharacterStatusAbsorption : CharacterStatus
{
	private float normalAbsorptionRate		= 0.0f;
	private float actionSkillAbsorptionRate	= 0.0f;

	public CharacterStatusAbsorption()
	{

	}

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		Refer.Status status = (Refer.Status)hit.effect;
		// Only the Absorption and GenericAbsorption effects run any setup; other effect values
		// skip base Setup entirely.
		switch( status )
		{
		case Refer.Status.Absorption:
		case Refer.Status.GenericAbsorption:
			{
				// 吸収
				if( hit.value > 0 ) {
					// For example, hit.value 250 gives 0.25. Values of zero or less leave the rate
					// at 0.
					normalAbsorptionRate		= hit.value * 0.001f;
				}
				// 必殺技吸収
				if( hit.num0 > 0 ) {
					actionSkillAbsorptionRate	= hit.num0 * 0.001f;
				}
	
				// エフェクトはnum2から持ってこれる
				int effectId	= 0;
				if( hit.num2 > 0 ) {
					effectId	= hit.num2;
				}
				base.Setup( owner, hit, effectId );
				statusId	= (int)status;
			}
			break;
		}
	}

	/// <summary>

	/// 吸収率を取得(通常攻撃)

	/// </summary>
	/// <returns>吸収率</returns>
	public float GetNormalAttackAbsorptionRate()
	{
		// For example, a rate of 0.25 with a BuffBoostRate of 0.2 gives 0.25 × 1.2 = 0.3.
		return normalAbsorptionRate * ( 1f + owner.BuffBoostRate );
	}

	/// <summary>

	/// 吸収率を取得(必殺技)

	/// </summary>
	/// <returns>吸収率</returns>
	public float GetActionSkillAbsorptionRate()
	{
		// Same scaling as the normal-attack rate, applied to the rate taken from num0.
		return actionSkillAbsorptionRate * ( 1f + owner.BuffBoostRate );
	}

	/// <summary>
	/// 悪い状態
	/// </summary>
	public override bool IsBad()
	{
		return false;
	}
	
	/// <summary>
	/// 有効減少時間
	/// </summary>
	protected override float GetEffectTime()
	{
		float baseTime = base.GetEffectTime();
		return owner.GetBuffTime(baseTime);
	}
}
