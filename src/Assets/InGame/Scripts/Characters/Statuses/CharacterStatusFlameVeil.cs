/*
 * Stacks a parameter boost up to a limit and scales the rate by the stack count. Once the limit is
 * reached, further hits only restart the timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusFlameVeil : CharacterStatusParamUp
{
	[SerializeField]
	private int setupNum;
	[SerializeField]
	private int setupLimit = 3;

	#region method
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		if (0 < hit.num1)
		{
			this.setupLimit = hit.num1;
		}
		if (this.setupLimit <= this.setupNum)
		{
			// 重ねがけ上限を超えていたら更新
			this.ResetTimer();
			return;
		}
		// Incremented before base.Setup, so a CreateParamUpData call made during it sees the new
		// count.
		++this.setupNum;
		base.Setup(owner, hit, hit.num2);
	}
	#endregion method

	protected override int GetStatusId()
	{
		return (int)Refer.Status.FlameVeil;
	}

	protected override ParamUpData CreateParamUpData(AttackTable.HitData hit)
	{
		var data = new ParamUpData(hit);
		// E.g. rate 10 at 3 stacks becomes 30.
		data.rate = data.rate * this.setupNum;
		return data;
	}

	public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
	{
		if (0 < hitInfo.num2)
		{
			ids.Add(hitInfo.num2);
		}
	}

	public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
	{
	}
}
