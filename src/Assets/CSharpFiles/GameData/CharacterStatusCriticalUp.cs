/*
 * Critical-up buff whose rate is hit.Num0 percent plus the owner's buff boost. It can be cancelled
 * when hit.type is positive.
 */
using UnityEngine;

public class CharacterStatusCriticalUp : ComparableStatus
{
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
		this.statusId = (int)Refer.Status.CRU;

		// A positive type makes IsCancel return true.
		this.cancelFlag = hit.type > 0;
	}

	public override float GetRate()
	{
		// For example, Num0 = 20 with BuffBoostRate 0.05 gives 0.25.
		return hit.Num0 * 0.01f + owner.BuffBoostRate;
	}

	//悪い効果化どうか
	public override bool IsBad()
	{
		return false;
	}

	//途中で解除が可能かどうか
	public override bool IsCancel()
	{
		return cancelFlag;
	}



	//変数
	private bool cancelFlag;
}
