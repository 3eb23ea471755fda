/*
 * Turns a passive skill's two numbers into HP and SP recovery caps, stored as either rates or flat
 * amounts depending on the skill's value type. A cap that ends up at -1 is replaced with null.
 */
using UnityEngine;

public class HpSpRecoveryLimit
{
	public class HpRecoveryLimitParam
	{
		public bool isRate;
		public int hpCutVol = -1;
		public int hpCutRate = -1;
	}

	public class SpRecoveryLimitParam
	{
		public bool isRate;
		public int spCutVol = -1;
		public int spCutRate = -1;
	}

	public HpRecoveryLimitParam hpRecoveryLimitParam= new HpRecoveryLimitParam();
	public SpRecoveryLimitParam spRecoveryLimitParam= new SpRecoveryLimitParam();

	public void Setup(PassiveSkill ps)
	{
		// 単位の計算
		if( ps.ValueType == 1 )
		{
			// ValueType 1 fills the rate fields; any other value fills the volume fields, and the
			// unused field of each pair stays -1.
			hpRecoveryLimitParam.isRate = true;
			hpRecoveryLimitParam.hpCutRate = ps.Nums[0];
			spRecoveryLimitParam.isRate = true;
			spRecoveryLimitParam.spCutRate = ps.Nums[1];
		}
		else
		{
			hpRecoveryLimitParam.isRate = false;
			hpRecoveryLimitParam.hpCutVol = ps.Nums[0];
			spRecoveryLimitParam.isRate = false;
			spRecoveryLimitParam.spCutVol = ps.Nums[1];
		}

		// どちらもマイナスならそもそも機能を使う理由がないので、最初からnullを突っ込んでおく
		if( hpRecoveryLimitParam.hpCutVol == -1 && hpRecoveryLimitParam.hpCutRate == -1 )
		{
			// For example, Nums = {-1, 20} nulls the HP cap and keeps an SP cap of 20. Callers
			// must null-check both fields after Setup.
			hpRecoveryLimitParam = null;
		}
		if( spRecoveryLimitParam.spCutVol == -1 && spRecoveryLimitParam.spCutRate == -1 )
		{
			spRecoveryLimitParam = null;
		}
	}

}
