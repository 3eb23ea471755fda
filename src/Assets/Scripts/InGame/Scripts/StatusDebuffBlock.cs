/*
 * Holds per-debuff block counters for a battle unit and answers queries keyed by abnormal state.
 * GetBlockValue maps a state to its counter, and Copy overwrites all eight counters from another
 * instance. GetWeakDebuffState walks the shared abnormal state array from the index returned by
 * InGameManager's bad-state count. It picks the state with the smallest nonzero counter and breaks
 * ties with GetWeakPriority.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class StatusDebuffBlock
{
	//====================================
	//戦闘中のデバフ状態を防止する
	//====================================
	public int atkDown = 0;
	public int defDown = 0;
	public int allElementDown = 0;
	public int sprDown = 0;
	public int allStatusDown = 0;
	public int paramDown = 0;
	public int healAndEnhanceBlock = 0;
	public int weakBlockDown = 0;

	/// <summary>
	/// Gets the block value.
	/// </summary>
	/// <returns>The block value.</returns>
	/// <param name="abnormalState">Abnormal state.</param>
	public int GetBlockValue(Refer.AbnormalState abnormalState)
	{
		// States not in the switch, such as None, yield 0, which GetWeakDebuffState treats as
		// unblocked.
		var result = 0;
		switch(abnormalState)
		{
		case Refer.AbnormalState.DebuffAtkDown:			result = atkDown;break;
		case Refer.AbnormalState.DebuffDefDown:			result = defDown;break;
		case Refer.AbnormalState.DebuffAllElementDown:	result = allElementDown;break;
		case Refer.AbnormalState.DebuffSprDown:			result = sprDown;break;
		case Refer.AbnormalState.DebuffAllStatusDown:	result = allStatusDown;break;
		case Refer.AbnormalState.DebuffParamDown:		result = paramDown;break;
		case Refer.AbnormalState.DebuffHealEnhanceBlock:result = healAndEnhanceBlock;break;
		case Refer.AbnormalState.DebuffWeakBlockDown:	result = weakBlockDown;break;
		}
		return result;
	}

	/// <summary>
	/// Copy the specified _debuff.
	/// </summary>
	/// <param name="_debuff">Debuff.</param>
	public void Copy(StatusDebuffBlock _debuff)
	{
		// A null argument throws NullReferenceException before any field changes.
		this.atkDown 			= _debuff.atkDown;
		this.defDown 			= _debuff.defDown;
		this.allElementDown 	= _debuff.allElementDown;
		this.sprDown 			= _debuff.sprDown;
		this.allStatusDown 		= _debuff.allStatusDown;
		this.paramDown 			= _debuff.paramDown;
		this.healAndEnhanceBlock= _debuff.healAndEnhanceBlock;
		this.weakBlockDown 		= _debuff.weakBlockDown;
	}

	/// <summary>
	/// ときアクの優先度を返す
	/// </summary>
	/// <returns>優先度</returns>
	private int GetWeakPriority(Refer.AbnormalState target)
	{
		// A higher number wins ties; unlisted states, including None, score 0, so they can never
		// replace an equal-valued pick.
		var result = 0;
		switch (target) {
		case Refer.AbnormalState.DebuffAtkDown:
			result = 5;
			break;
		case Refer.AbnormalState.DebuffDefDown:
			result = 4;
			break;
		case Refer.AbnormalState.DebuffAllElementDown:
			result = 3;
			break;
		case Refer.AbnormalState.DebuffAllStatusDown:
			result = 2;
			break;
		case Refer.AbnormalState.DebuffWeakBlockDown:
			result = 1;
			break;
		default:
			result = 0;
			break;
		}
		return result;
	}

	/// <summary>
	/// ときアクの状態を取得する
	/// </summary>
	/// <returns>ときアクの状態</returns>
	public Refer.AbnormalState GetWeakDebuffState()
	{
		var result = Refer.AbnormalState.None;

		var abnormalStateArray = InGameManager.I.AbnormalStateArray;
		// arrayIndex restarts at 0 from here, so it lines up with both player weak-debuff lists.
		var startIndex = InGameManager.I.GetBadStateCount();
		// Starting at int.MaxValue lets the first nonzero counter be accepted.
		var blockValue = int.MaxValue;

		for (var index = startIndex; index < abnormalStateArray.Length; ++index)
		{
			var curState = abnormalStateArray[index];
			var arrayIndex = index - startIndex;
			if (GlobalDataManager.I.m_Player.info.weakDebuffStat1.Count <= arrayIndex ||
				GlobalDataManager.I.m_Player.info.weakDebuffStat2.Count <= arrayIndex)
			{
				continue;
			}

			var value = GetBlockValue(curState);
			if (value == 0)
				continue;
			if (value > blockValue)
				continue;

			//既に設定されているときアクよりも優先度が低いなら設定しない
			if ((value == blockValue) &&
				(GetWeakPriority(curState) <= GetWeakPriority(result)))
				continue;

			blockValue = value;
			result = curState;
		}

		// Stays None when every counter in range is 0.
		return result;
	}
}
