/*
 * Makes a barrier status that cancels qualifying hits, plays a block effect and sound, and ends
 * after num0 blocks when num0 is positive. Setup takes the effect ids from num2 (block effect = id
 * + 1, end effect = id + 2), the barrier kind from statGain, and the barrier value from either
 * MaxHp or a fixed number. OnDamage decides through IsValidDamage whether a hit is cancelled. The
 * CalculateFinalDamage overloads are a separate path that rewrites normal and element damage
 * according to the barrier kind.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusHpDamageBarrier : CharacterStatusDamageBarrierBase
{
	/// <summary>
	/// A value of -1 means unlimited blocks. OnDamage decrements the count only while it is
	/// positive and calls End only when it reaches exactly 0.
	/// </summary>
	private int hitCount = -1;

	private BarrierType m_BarrierType = BarrierType.Normal;
	private int m_BarrierdEffectId = -1;
	private int m_EndEffectId = -1;
	private int m_BarrierdDamageVal;

	public override bool IsSuperArmor
	{
		get { return false; }
	}

	private static readonly string SE_NAME_BARRIERD = "dl_fixdamage_barrier";
	/// <summary>
	/// Rate values are given in 0.1% steps, so 1000 equals the whole of MaxHp.
	/// </summary>
	private static readonly int hpDamageDenominator = 1000;	// ０．１％単位のため上3桁

	public static int GetBarrierdEffectId(int statusEffectId)
	{
		return statusEffectId + 1;
	}

	public static int GetEndEffectId(int statusEffectId)
	{
		return statusEffectId + 2;
	}

	enum BarrierType
	{
		None = 0,
		Normal,
		Element,
		NormalAndElement,
		Max
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		hitCount = -1;

		statusId = (int)Refer.Status.HpDamageBarrier;
		this.esn = hit.statVal1;
		// A positive num2 replaces statVal1 as the effect number and enables the block and end
		// effects. Otherwise both ids stay -1 and no extra effects are spawned.
		if(0 < hit.num2)
		{
			this.esn = hit.num2;
			m_BarrierdEffectId = GetBarrierdEffectId(this.esn);
			m_EndEffectId = GetEndEffectId(this.esn);
		}

		base.Setup(owner, hit, esn);
		if (0 < hit.num0)
		{
			hitCount = hit.num0;
		}

		// A statGain of 0, a negative value, or Max or above leaves the barrier kind at Normal.
		if (0 < hit.statGain && hit.statGain < (int)BarrierType.Max)
		{
			m_BarrierType = (BarrierType)hit.statGain;
		}

		m_BarrierdDamageVal = GetBarrierDamageValue(owner.MaxHp, hit.type, hit.value);
	}

	/// <summary>
	/// ダメージを受けたときの処理
	/// </summary>
	public override int OnDamage(DamageData damage)
	{
		if (IsValidDamage(damage))
		{
			OnBarrierd();

			// Unlimited barriers (-1) skip the decrement, so they never reach 0 here.
			if (0 < hitCount)
			{
				hitCount--;
			}

			if (hitCount == 0)
			{
				// 無効回数を使い切ったので削除
				End();
			}

			// 無敵扱いで再設定
			return (int)DamageState.CancelDamage;
		}

		return (int)DamageState.Damage;
	}
	
	public override void PreDestroy()
	{
		// Setup assigns the block id and the end id together, so checking the block id also
		// decides whether the end effect is spawned.
		if(0 < m_BarrierdEffectId)
		{
			Singleton<EffectManager>.I.Create(m_EndEffectId, owner.statusTransform);
		}
		base.PreDestroy();
	}

	/// <summary>
	/// 防いだときの処理
	/// </summary>
	private void OnBarrierd()
	{
		if (0 < m_BarrierdEffectId)
		{
			Singleton<EffectManager>.I.Create(m_BarrierdEffectId, owner.statusTransform);
		}
		Singleton<SoundManager>.I.PlaySplitSE(SE_NAME_BARRIERD, false, 0, false, false, -1f);
	}

	private int GetBarrierDamageValue(int maxHp, int valType, int val)
	{
		int baseVal = 0;//抵抗可能最大ダメージ量
		long workVal;

		switch (valType)
		{
			case (int)Refer.ValueType.Rate:
				// MaxHpに対しての割合あるいは固定値
				// 0.1%単位で指定するためこの仕様にしている
				workVal = (long)((long)maxHp * (long)val / (long)hpDamageDenominator);
				// Small MaxHp values can round down to 0, so the result is kept at 1 or more.
				baseVal = Mathf.Max(1, (int)workVal);
				break;
			case (int)Refer.ValueType.Param:
			default:
				// 固定値
				baseVal = val;
				break;
		}
		return baseVal;
	}

	/// <summary>
	/// ダメージが通常の時の処理
	/// </summary>
	public void CalculateFinalDamage(ref int damageValue, ref int elementDamageValue)
	{
		damageValue = (int)GetNormalDamageVal(damageValue);
		elementDamageValue = (int)GetElementDamageVal(elementDamageValue);
	}

	/// <summary>
	/// ダメージがHPダメージの時の処理
	/// </summary>
	public void CalculateFinalDamage(ref long damageValue, ref long elementDamageValue)
	{
		damageValue = GetNormalDamageVal(damageValue);
		elementDamageValue = GetElementDamageVal(elementDamageValue);
	}

	public long GetNormalDamageVal(long normalDamageVal)
	{
		long retNormalDamageVal = normalDamageVal;
		if (0 < normalDamageVal)
		{
			// For Normal kinds, positive damage is replaced by the barrier value. For other kinds
			// the barrier value is added instead. For example, with a barrier value of 600 and
			// kind Element, 100 normal damage becomes 700.
			if (m_BarrierType == BarrierType.Normal || m_BarrierType == BarrierType.NormalAndElement)
			{
				retNormalDamageVal = m_BarrierdDamageVal;
			}
			else
			{
				retNormalDamageVal = normalDamageVal + m_BarrierdDamageVal;
			}
		}
		return retNormalDamageVal;
	}

	public long GetElementDamageVal(long elementDamageVal)
	{
		long retElementDamageVal = elementDamageVal;
		if (0 < retElementDamageVal)
		{
			// Element kinds zero out positive element damage. Zero or negative input is returned
			// unchanged.
			if (m_BarrierType == BarrierType.Element || m_BarrierType == BarrierType.NormalAndElement)
			{
				retElementDamageVal = 0;
			}
			else
			{
				retElementDamageVal = elementDamageVal;
			}
		}
		return retElementDamageVal;
	}

	private bool IsValidDamage(DamageData damage)
	{
		// Slip and fixed damage are never blocked. Kind None falls to the default case and blocks
		// nothing.
		if (damage.IsSlipDamage || damage.IsFixDamage)
		{
			return false;
		}
		bool isValid = true;

		switch (m_BarrierType)
		{
			case BarrierType.Normal:
				isValid = damage.DamageValue > 0;
				break;
			case BarrierType.Element:
				isValid = damage.ElementDamageValue > 0;
				break;
			case BarrierType.NormalAndElement:
				isValid = damage.DamageValue > 0 || damage.ElementDamageValue > 0;
				break;
			default:
				isValid = false;
				break;
		}

		return isValid;
	}

	public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
	{
		// The name is a non-empty constant, so it is added to the list.
		string seName = SE_NAME_BARRIERD;

		if (string.IsNullOrEmpty(seName))
		{
			return;
		}

		o_seNameList.Add(seName);
	}
}
