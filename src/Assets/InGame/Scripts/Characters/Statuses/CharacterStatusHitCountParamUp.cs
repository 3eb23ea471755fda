/*
 * Levels up a parameter boost each time the owner deals positive damage to an enemy-team object,
 * swapping the visual effect for the one of the new level. A cancel provider built from hit.num2
 * decides cancelling and sees damage and updates first. The effect id in num1 plays when the
 * status is destroyed.
 */
using System;
using UnityEngine;

public class CharacterStatusHitCountParamUp : CharacterStatusLevelupParamUp
{
	private int m_endEffectId;
	private CharacterStatusCancelProvider m_cancelProvider = new CharacterStatusCancelProvider();

	protected override int GetStatusId()
	{
		return (int)Refer.Status.HitCountParamUp;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		m_cancelProvider.Setup(this, CharacterStatusCancelProvider.GetCancelTypeFromInt(hit.num2));

		this.m_endEffectId = hit.num1;

		PlayEffect(GetEffectId(this.CurrentLv));
	}

	protected override LevelSettingData CreateLevelSettingData(AttackTable.HitData data)
	{
		return new CustomSettingData(data);
	}

	protected override void PlayEffect(int id)
	{
		esn = id;
		if (esn <= 0)
		{
			return;
		}

		var data = this.GetLevelSettingData(this.CurrentLv) as CustomSettingData;
		if (data == null)
		{
			return;
		}

		Action<int>[] actionTable = new Action<int>[]
		{
			/* 0: 地面 */ (a) =>
			{
				PlayEffectGround(a);
			},
			/* 1: 自分に(頭につけるタイプ) */ (a) =>
			{
				effect = CharacterUtility.PlayEffectSimple(owner, a);
			},
		};

		// effectType comes from statVal2: 0 plays on the ground, 1 attaches to the owner, and any
		// other value plays nothing, though esn is still set.
		if (0 <= data.effectType && data.effectType < actionTable.Length)
		{
			actionTable[data.effectType](esn);
		}
	}

	public override void PreDestroy()
	{
		if (m_endEffectId > 0)
		{
			Singleton<EffectManager>.I.Create(m_endEffectId, owner.transform);
		}

		base.PreDestroy();
	}

	public override void OnHitAttack(StageObject other, DamageData damage)
	{
		base.OnHitAttack(other, damage);

		if (other == null)
		{
			return;
		}

		// Hits on the own team, or with zero or negative damage, give no experience.
		if (InGameDefines.IsEnemyTeam(other.TeamID) == false)
		{
			return;
		}

		if (damage.DamageValue <= 0)
		{
			return;
		}

		this.AddExp();
	}

	protected override void OnLevelUp(int lv)
	{
		base.OnLevelUp(lv);

		// The old effect is destroyed first, so only the current level's effect remains.
		Singleton<EffectManager>.I.Destroy(this.effect, true);
		this.effect = null;

		this.PlayEffect(this.GetEffectId(this.CurrentLv));
	}

	protected override void Update()
	{
		this.m_cancelProvider.Update();
		base.Update();
	}

	public override bool IsCancel()
	{
		return this.m_cancelProvider.IsCancel();
	}

	public override int OnDamage(DamageData damageData)
	{
		m_cancelProvider.OnDamage(damageData);
		return base.OnDamage(damageData);
	}

	/// <summary>
	/// レベルの段階別設定情報を保存するクラス。
	/// </summary>
	protected class CustomSettingData : LevelSettingData
	{
		public int effectType;

		public CustomSettingData(AttackTable.HitData hit)
			: base(hit)
		{
			effectType = hit.statVal2;
		}
	}
}
