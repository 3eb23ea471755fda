using UnityEngine;

/// <summary>
/// 移動速度アップ. hit.value: 上がる割合（%）
/// </summary>
public class CharacterStatusSpeedUp : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		statusId = (int)Refer.Status.SpeedUp;
	}

	public override float GetRate()
	{
		return (hit != null) ? hit.value * 0.01f : 0f;
	}

	public override bool IsBad()
	{
		return false;
	}
}
