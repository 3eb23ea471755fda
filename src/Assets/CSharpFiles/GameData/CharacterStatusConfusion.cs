/*
 * Applies confusion and sets the owner idle. The duration comes from hit.Num1, then hit.statVal2,
 * then 10 seconds, or from weaponParamStatVal2 in the extended overload. Both paths end in the
 * private Setup, which stores the time and uses effect 3325.
 */
using UnityEngine;

public class CharacterStatusConfusion : CharacterStatus
{
//変数
	//混乱時間
	private const float effectTimeDefault = 10f;

	//混乱効果時間
	private float effectTime;


//メソッド
	//セットアップ
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		float time = effectTimeDefault;
		if( hit != null )
		{
			if( hit.Num1 > 0f )
			{
				time = (float)hit.Num1;
			}
			else if( hit.statVal2 > 0 )
			{
				time = hit.statVal2;
			}
		}

		//セットアップ
		Setup( owner, time );
	}


	//拡張セットアップ
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		float time = effectTimeDefault;
		if(weaponParamStatVal2 > 0)
		{
			time = weaponParamStatVal2;
		}

		//セットアップ
		Setup( owner, time );
	}



	//セットアップ
	private void Setup( Character owner, float time )
	{
		effectTime = time;

		base.Setup( owner,  hit, 3325);

		statusId = (int)Refer.Status.CON;

		this.owner.Idle( false );
	}


	//効果時間取得
	protected override float GetEffectTime()
	{
		// Any stored time below 1 second, zero included, falls back to 10. For example, Num1 = 0.5
		// gives 10 seconds.
		return (effectTime < 1f) ? effectTimeDefault : effectTime;
	}

	//効果時間取得
	protected override float GetDefaultTime()
	{
		return (effectTime < 1f) ? effectTimeDefault : effectTime;
	}

	//コルーチン破棄
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
