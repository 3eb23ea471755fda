/*
 * Counter-attack buff status that uses hit.num2 as its effect id, reports hit.value as a rate,
 * exposes hit.num0 as an SP-up value and lengthens its time with the owner's buff time.
 */
using UnityEngine;

public class CharacterStatusCounterAttackBuff : CharacterStatus {
    //メソッド
	//拡張ステータス変化
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		int sprUp = 0;
		if( hit.num2 > 0 )
		{
			sprUp = hit.num2;
		}

		//親クラスを先に呼ぶ
		base.Setup(owner, hit, sprUp);

		//ステータスタイプの設定
		statusId = (int)Refer.Status.CBA;
	}

	public override float GetRate()
	{
		// value is a percentage; 25 gives 0.25.
		return hit.value * 0.01f;
	}


	public int GetSprUpValue()
	{
		if( 0 < hit.num0 ) {
			// Zero or a negative num0 reports 0.
			return hit.num0;
		}
		return 0;
	}

	public override bool IsBad()
	{
		return false;
	}


	//エフェクト時間取得
	protected override float GetEffectTime()
	{
		float effectTime = base.GetEffectTime();
		return owner.GetBuffTime( effectTime );
	}
}
