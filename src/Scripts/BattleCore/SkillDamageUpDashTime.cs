/*
 * Tracks a damage-up bonus that grows with accumulated time up to a cap from a passive skill. It
 * shows one of three escalating effects on the character as the bonus fills. Set must run before
 * the other members, because it builds the Param holding the time and the cap. OnActionSkillStart
 * arms the bonus, and GetRate reports it and marks it as used. OnActionSkillFinish clears the
 * accumulated time only if the bonus was read during that skill.
 */
using UnityEngine;

public class SkillDamageUpDashTime
{
	private Param m_SkillParam;
	private bool m_Activate;
	private int m_effectId;
	private EffectController m_effect;
	public bool IsStart { get; private set; }

	public SkillDamageUpDashTime()
	{
	}

	public void Set(PassiveSkill ps)
	{
		float distance	= ps.Nums[0];
		// e.g. a stored 30 becomes a maximum bonus of 0.3.
		float damageUp	= ps.Nums[1] * 0.01f;		// パーセントの整数値を小数にする
		int	  effectId	= ps.Nums[2];
		m_SkillParam	= new Param(distance, damageUp);
		m_Activate		= false;
		m_effectId		= effectId;
	}

	public void Activate()
	{
		m_Activate = true;
	}

	/// <summary>
	/// Returns zero until OnActionSkillStart. After that the bonus scales linearly, e.g. MaxTime
	/// 10, TotalTime 5 and MaxValue 0.3 give 0.15.
	/// </summary>
	public float GetRate()
	{
		if (!IsStart)
		{
			return 0.0f;
		}

		Activate();
		return m_SkillParam.GetDamageUpRate();
	}

	public void AddTime(Character chara, float time)
	{
		// ダメージUPの加算
		m_SkillParam.AddTime(time);
		SetEffect(chara);

	}
	public void Reset()
	{
		m_SkillParam.ResetTime();
		IsStart		= false;
		m_Activate	= false;
		if (m_effect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_effect, true);
			m_effect = null;
		}
	}

	public void OnActionSkillStart()
	{
		IsStart		= true;
		m_Activate	= false;
	}

	public void OnActionSkillRestart()
	{
		m_Activate	= false;
	}

	public void OnActionSkillFinish()
	{
		if (IsStart && m_Activate)
		{
			Reset();
		}
	}

	/// <summary>
	/// Returns the three consecutive ids used by the fill stages, or an empty array when the skill
	/// sets no effect id.
	/// </summary>
	public static int[] GetEffectIds(PassiveSkill ps)
	{
		if (ps.Nums[2] > 0)
		{
			return new int[] { ps.Nums[2], ps.Nums[2] + 1, ps.Nums[2] + 2 };
		}
		else
		{
			return new int[0];
		}

	}

	private void SetEffect(Character chara)
	{
		int id = GetEffectId();
		if (m_effectId <= 0)
		{
			if (m_effect != null)
			{
				Singleton<EffectManager>.I.Destroy(m_effect, true);
				m_effect = null;
			}
		}
		else if (m_effect == null)
		{
			m_effect = Singleton<EffectManager>.I.Create(id, chara.myTransform);
			if (m_effect != null)
			{
				m_effect.Parent = chara.myTransform;
			}
		}
		else if (id != m_effect.Id)
		{
			Singleton<EffectManager>.I.Destroy(m_effect, true);
			m_effect = Singleton<EffectManager>.I.Create(id, chara.myTransform);
			if (m_effect != null)
			{
				m_effect.Parent = chara.myTransform;
			}
		}
	}

	/// <summary>
	/// Picks the stage by fill fraction: below one third gives -1, from one third the base id, from
	/// two thirds base+1, and full gives base+2. For example, 0.5 selects the base id.
	/// </summary>
	private int GetEffectId()
	{
		if (m_effectId <= 0)
		{
			return -1;
		}

		// エフェクトの割合
		float rate = m_SkillParam.GetRate();
		if (rate >= 1.0f)
		{
			return m_effectId + 2;
		}
		else if (rate >= 2.0f / 3.0f)
		{
			return m_effectId + 1;
		}
		else if (rate >= 1.0f / 3.0f)
		{
			return m_effectId;
		}
		else
		{
			return -1;
		}
	}

	public class Param
	{
		public float TotalTime	{ get; private set; }

		public float MaxTime	{ get; private set; }

		public float MaxValue	{ get; private set; }

		public Param(float distance, float value)
		{
			TotalTime	= 0.0f;
			MaxTime		= distance;
			MaxValue	= value;
		}

		public float GetDamageUpRate()
		{
			float rate		= TotalTime / MaxTime * MaxValue;
			return rate;
		}

		public float GetRate()
		{
			return Mathf.Clamp01(TotalTime / MaxTime);
		}

		public void AddTime(float time)
		{
			// Capped at MaxTime, so further time adds nothing once the bonus is full.
			TotalTime = Mathf.Min(TotalTime + time, MaxTime);
		}

		public void ResetTime()
		{
			TotalTime		= 0.0f;
		}
	}
}
