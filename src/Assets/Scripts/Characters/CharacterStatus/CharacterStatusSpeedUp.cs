/*
 * Raises movement speed by hit.value percent, returned as a positive rate. ResetBaseSpeed removes
 * the boost while the status itself stays.
 */
using UnityEngine;

/// <summary>
/// 移動速度アップ. hit.value: 上がる割合（%）
/// </summary>
public class CharacterStatusSpeedUp : CharacterStatus
{
	private float upRate = 0f;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// A null hit gives no boost.
		upRate = (hit != null) ? hit.value * 0.01f : 0f;
		base.Setup(owner, hit);
		statusId = (int)Refer.Status.SpeedUp;
	}

	public override float GetRate()
	{
		return upRate;
	}

	/// <summary>上げる割合を無くす（他の速度変化で上書きするとき）</summary>
	public void ResetBaseSpeed()
	{
		upRate = 0f;
	}

	public override bool IsBad()
	{
		return false;
	}
}
