/*
 * Applies a shield-level buff. Setup plays a sound, replaces the effect, reads an SPR bonus from
 * num0 and a use count from num2, and reads four ratios from the attack's next hit-data row. The
 * ratios are stored as percentages, and each getter scales by 0.01. Each counted action-skill
 * finish uses one charge, and the last one removes the status from the owner and ends it. A
 * negative Num1 turns off timed expiry.
 */
using UnityEngine;

/////////////////////////////////////////////////
/// <summary>
/// ステータス効果:シールドレベルバフ
/////////////////////////////////////////////////
public class CharacterStatusShieldLevelBuff : CharacterStatus
{
	protected bool isPlaying = false;
	protected bool isStartSkill = false;
	private int addSpr = 0;

	private float damageCutRatio;
	private float actionSkillUpRatio;
	private float moveUpRatio;
	private float atkSpeedUpRatio;

	/// <summary>
	/// Remaining counted action-skill finishes before the buff ends; Setup sets it to at least 1.
	/// </summary>
	private int m_enableCount = 0;

	public CharacterStatusShieldLevelBuff()
		:base()
	{
		
	}

	public float GetDamageCutRatio()
	{
		// For example, a stored 25 returns 0.25.
		return damageCutRatio * .01f;
	}

	public float GetActionSkillUpRatio()
	{
		return actionSkillUpRatio * .01f;
	}

	public float GetMoveUpRatio()
	{
		return moveUpRatio * .01f;
	}

	public float GetAtkSpeedUpRatio()
	{
		return atkSpeedUpRatio * .01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	// Num1 が負の場合は効果時間がないので、時間経過で終了しない
	protected override void UpdateTimer()
	{
		if (hit.Num1 < 0.0f)
		{
			return;
		}

		timer -= TimeManager.I.DeltaTime3D;
		if (timer <= 0f)
		{
			Destroy(this);
		}
	}

	/////////////////////////////////////////////////
	/// <summary>
	///
	/// Setup
	///
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		SoundManager.I.Play(SoundManager.SE.shield_lv_up, false);
		statusId = (int)Refer.Status.ShieldLevelBuff;

		int effectId = GetShieldLevelBufEffectId(owner);
		// 既にステータスを持っている場合に重ね掛けしたときにエフェクトがDestroyされないので対策。
		DestoryEffect();
		base.Setup(owner, hit, effectId);
		AttachEffect();
		addSpr = hit.num0;
		
		// アクションスキルが連続して発動できる回数
		if(1 < hit.num2)
		{
			// A num2 of 1 or lower gives a single use; 3 gives three uses.
			m_enableCount = hit.num2;
		}
		else
		{
			m_enableCount = 1;
		}
		
		int nextOrderId = hit.orderId + 1;
		// The attack must have a row at orderId + 1. That row's value, num0, num1 and num2 become
		// the four ratios.
		AttackTable.HitData h = AttackTable.Datas[hit.attackId].hitDatas[nextOrderId];
		damageCutRatio = h.value;
		actionSkillUpRatio = h.num0;
		moveUpRatio = h.num1;
		atkSpeedUpRatio = h.num2;
	}

	protected override void PlayEffect(int id)
	{
		if (!gameObject.activeInHierarchy)
			return;
		// The ground effect plays only when esn is positive, and the effect is then re-parented.
		if (0 < esn)
		{
			PlayEffectGroundNonScale(esn);
		}
		AttachEffect();
	}

	public override void OnActionSkillRestart()
	{
		isPlaying = false;
	}

	public override void OnActionSkillStart()
	{
		isPlaying = true;
		isStartSkill = true;
	}

	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		if (!base.OnActionSkillFinish(skill))
		{
			isPlaying = false;
			isStartSkill = false;
			return false;
		}
		//入力とスキル発行のネットワークラグにより、カウントが噛み合わなくなる可能性があるので修正
		if (owner.IsPuppet)
		{
			if (!isPlaying && isStartSkill == true)
			{
				return false;
			}
		}
		else
		{
			if (!isPlaying)
			{
				return false;
			}
		}

		// For example, with a count of 2 the first finish leaves 1 and returns false. The second
		// finish reaches 0, removes the status, ends it and returns true.
		m_enableCount--;
		if (0 < m_enableCount)
		{
			return false;
		}
		if (owner != null)
			owner.RemoveStatus(Refer.Status.ShieldLevelBuff);
		End();
		return true;
	}

	protected override void OnEnable()
	{
		// Plays the effect again when the object is re-enabled, if esn is not negative.
		if (0 <= esn)
		{
			PlayEffect(esn);
		}

	}
	public int GetSprByShieldLevelBuff()
	{
		return addSpr;
	}

	protected void AttachEffect()
	{
		// Attaches the effect under a named transform of the owner, with zero offset and rotation
		// and unit scale. A missing effect, name or transform leaves it as it is.
		if (effect == null)
		{
			return;
		}
		string parentName = GetShieldLevelBufEffectParent(owner);
		if (string.IsNullOrEmpty(parentName))
		{
			return;
		}
		Transform parent = owner.SearchTransform(parentName);
		if (parent == null)
		{
			return;
		}
		effect.Parent = parent;
		effect.LocalPosition = Vector3.zero;
		effect.LocalRotation = Quaternion.identity;
		effect.LocalScale = Vector3.one;

		effect.isDependRotation = false;
	}


	protected int GetShieldLevelBufEffectId(Character owner)
	{
		Player p = owner as Player;
		if(p != null)
		{
			return p.GetShieldLevelBufEffectId();
		}

		// Owners that are not Players get this fixed effect id and an empty parent name, so
		// AttachEffect does nothing for them.
		return 4180;
	}

	protected string GetShieldLevelBufEffectParent(Character owner)
	{
		Player p = owner as Player;
		if(p != null)
		{
			return p.GetShieldLevelBufEffectParent();
		}

		return string.Empty;
	}

}
