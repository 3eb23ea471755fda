/*
 * Runs a guard stand beside the owner that absorbs a share of incoming damage into its own HP.
 * Setup records the skill and status ids and, when overlap is enabled, fills HP from rateHitEffect
 * and the absorb share from rate. OnDamage splits each hit between the stand and the owner and
 * updates the HP bar. Update destroys the status with a finish effect once HP runs out.
 */
using System;
using UnityEngine;

public partial class CharacterStatusGuardInStand : CharacterStatusShadowCloneAutoStand
{
	#region Enum
	public enum EEffect : int
	{
		ePlayerDamageEffect = 7283,
		eMonsterDamageEffect = 7284,
	}
	#endregion Enum

	private float mDisplaceDamageRate;
	private ShadowCloneGuardStand shadowCloneGuardStand;
	protected DamageData.VictimInfo m_cachedDamageEffectInfo = null;
	protected readonly float DamageDispUp = 0.7f;

	#region Variable
	public int baseSkillId
	{
		get;
		set;
	}

	public int Hp
	{
		get;
		set;
	}

	public int MaxHp
	{
		get;
		set;
	}
	#endregion Variable

	#region method
	public Vector3 GetCenterPosition()
	{
		if (owner != null)
		{
			// DamageDispUp lifts the damage pop-up point 0.7 units above the owner, or above this
			// object when there is no owner.
			return owner.myTransform.position + Vector3.up * DamageDispUp;
		}

		return this.gameObject.transform.position + Vector3.up * DamageDispUp;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		baseSkillId = hit.attackId;
		statusId = hit.effect;
		if (isEnableOverlap == true)
		{
			GuardStandSetup(hit);
		}
	}

	private void GuardStandSetup(AttackTable.HitData hit)
	{
		if (shadowCloneGuardStand == null)
		{
			// The stand is cast only once; if it is not a ShadowCloneGuardStand, the field stays
			// null and the OnDamage, rotation and HP bar calls do nothing.
			shadowCloneGuardStand = stand as ShadowCloneGuardStand;
		}

		Hp = hit.rateHitEffect;
		MaxHp = hit.rateHitEffect;
		// E.g. rate 30 gives 0.3 of each hit to the stand.
		mDisplaceDamageRate = hit.rate * 0.01f;
	}

	protected override ShadowCloneStand CreateStand()
	{
		return this.owner.gameObject.AddComponent<ShadowCloneGuardStand>();
	}

	protected override void Update()
	{
		base.Update();

		UpdateLifeGauge();
	}

	private void UpdateLifeGauge()
	{
		if (Hp <= 0)
		{
			if (stand != null)
			{
				stand.PlayFinishEffect();
			}
			GameObject.Destroy(this);
		}
	}

	public override bool CanUpdateRotation()
	{
		if (shadowCloneGuardStand == null)
		{
			return false;
		}

		return shadowCloneGuardStand.IsCharge();
	}

	public void Guard(int statusId = 0, int targetSkillId = 0)
	{
		if (stand != null)
		{
			if (targetSkillId == 0)
			{
				// A target skill id of 0 passes statusId straight to the stand; otherwise a
				// matching baseSkillId gives a perfect guard.
				stand.PlayGuard(statusId);
			}
			else
			{
				var diff = baseSkillId - targetSkillId;

				if (diff == 0)
				{
					// 完全ガード
					stand.PlayGuard((int)ShadowCloneGuardStand.Guard.Perfect, true);
				}
				else
				{
					// 不完全ガード
					stand.PlayGuard((int)ShadowCloneGuardStand.Guard.Unperfect, true);
				}
			}

		}
	}

	public void SetHpSlider()
	{
		if (shadowCloneGuardStand == null)
		{
			return;
		}
		shadowCloneGuardStand.SetHpSlider(Hp, MaxHp);
	}

	public void HideHpBar()
	{
		if (shadowCloneGuardStand == null)
		{
			return;
		}
		shadowCloneGuardStand.HideHpBar();
	}

	public void ShowHpBar()
	{
		if (shadowCloneGuardStand == null)
		{
			return;
		}
		shadowCloneGuardStand.ShowHpBar();
	}

	public override int OnDamage(DamageData damageData)
	{
		if (shadowCloneGuardStand != null && mDisplaceDamageRate > 0f)
		{
			var bdm = damageData.DamageValue;
			var edm = damageData.ElementDamageValue;

			// E.g. 100 damage and 50 element damage at 0.3: the stand loses 30 + 15 = 45 HP, and
			// the owner keeps 70 and 35.
			damageData.DamageValue = Util.Ftoi(bdm * mDisplaceDamageRate);
			damageData.ElementDamageValue = Util.Ftoi(edm * mDisplaceDamageRate);
			ReceiveDamage(damageData);
			SetHpSlider();
			ShowHpBar();

			damageData.DamageValue = Util.Ftoi(bdm * (1f - mDisplaceDamageRate));
			damageData.ElementDamageValue = Util.Ftoi(edm * (1f - mDisplaceDamageRate));

			// Returns 1 when the damage was split and 0 when it passed through untouched.
			return 1;
		}

		return 0;
	}

	private void ReceiveDamage(DamageData damageData)
	{
		Singleton<EffectManager>.I.Create((int)EEffect.ePlayerDamageEffect, owner.statusTransform);

		var damage = (damageData.DamageValue + damageData.ElementDamageValue);
		Hp -= damage;

		// Without mAlma the HP still drops, but no hit effect is shown.
		if (shadowCloneGuardStand.mAlma == null)
		{
			return;
		}
		damageData.PlayHitEffect(damageData.DamageValue, damageData.ElementDamageValue,
			GetCenterPosition(), damageData.AttackerPosition, shadowCloneGuardStand.mAlma, true, PopDamageEffectInfo());
	}

	protected DamageData.VictimInfo PopDamageEffectInfo()
	{
		// The victim info is created once and reused, with its count raised on each later hit.
		if (m_cachedDamageEffectInfo == null)
		{
			m_cachedDamageEffectInfo = DamageData.VictimInfo.Create(shadowCloneGuardStand.mAlma);
			return m_cachedDamageEffectInfo;
		}
		else
		{
			m_cachedDamageEffectInfo.IncreaseCount();
			return m_cachedDamageEffectInfo;
		}
	}
	#endregion method

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
