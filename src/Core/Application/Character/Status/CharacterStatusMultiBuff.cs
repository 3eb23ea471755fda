/*
 * Bundles several statuses under one. Setup creates buffNum child statuses from consecutive hit
 * entries of the same attack, beginning after orderId, through the owner's status setup. The
 * owner's status list is cleared meanwhile and a copy taken beforehand is put back afterwards.
 * Children get this status's duration, are flagged as contained and lose their own effects. This
 * object ticks them, forwards action-skill and character-change callbacks, and destroys them when
 * it ends. statVal1 picks what cancels the bundle, and statVal2 spawns extra effects at numbered
 * Effect_pos bones.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusMultiBuff : ComparableStatus
{
	public enum CancelType
	{
		Normal,
		KnockDown,
		ChangeSubWeaponType,
		ResistReinforcedInvalidAtk,
		BadStatuses,
		OnDamaged
	}

	/// <summary>
	/// Null until the first SetupImpl. A slot stays null when the owner's setup returned no status.
	/// </summary>
	private CharacterStatus[] addBuffStatus;

	private int attackId = -1;

	private int buffEffectId = -1;

	private int buffNum;

	private float upRate;

	private float healUpRate;

	private CancelType cancelType;

	private List<EffectController> optionalEffects;

	private int optionalEffectNum;

	public CharacterStatus[] ContainedBuffs => addBuffStatus;

	protected override bool Compare(AttackTable.HitData hit_1, AttackTable.HitData hit_2)
	{
		// A hit with higher or equal statGain ranks at or above the other.
		return hit_1.statGain >= hit_2.statGain;
	}

	protected override bool Equals(AttackTable.HitData hit_1, AttackTable.HitData hit_2)
	{
		// Hits from the same attack count as the same buff.
		return hit_1.attackId == hit_2.attackId;
	}

	public void Setup(Character owner, AttackTable.HitData hit, int skillId, float upRate)
	{
		this.upRate = upRate;
		Setup(owner, hit, skillId);
	}

	protected override void OverwriteSetUp(ComparableStatus.StockData data)
	{
		// SetupImpl gives the bundle and its children a full duration, so the stored remaining
		// time is reapplied to all of them afterwards.
		float _timer = data.timer;
		SetupImpl(data.owner, data.hitData, data.skillId);
		timer = _timer;
		foreach (CharacterStatus characterStatus in addBuffStatus)
		{
			if (characterStatus != null)
			{
				characterStatus.timer = _timer;
			}
		}
	}

	protected override void SetupImpl(Character _owner, AttackTable.HitData _hit, int _effectId)
	{
		buffEffectId = _hit.num0;
		// The hit's num0 is passed as the effect id in place of _effectId.
		base.SetupImpl(_owner, _hit, buffEffectId);
		statusId = (int)Refer.Status.MultiBuff;
		attackId = hit.attackId;
		buffEffectId = hit.num0;
		buffNum = hit.num2;
		// Zero leaves the previous cancel type in place.
		if (hit.statVal1 > 0)
		{
			cancelType = (CancelType)hit.statVal1;
		}
		if (hit.statVal2 > 0)
		{
			optionalEffectNum = hit.statVal2;
			PlayOptionalEffect(buffEffectId, optionalEffectNum);
		}
		// On a repeat setup the old children are destroyed. Cancel callbacks are subscribed only
		// on the first setup.
		if (addBuffStatus != null)
		{
			RemoveAllStatus();
		}
		else
		{
			SetCancelCondition();
		}
		addBuffStatus = new CharacterStatus[buffNum];
		healUpRate = _owner.GetHealUpRate();
		// The copy keeps the owner's original entries. Every slot is nulled while children are
		// created, and the copy is restored at the end, so the list looks as it did before.
		CharacterStatus[] savedStatusList = (CharacterStatus[])_owner.GetStatusList().Clone();
		CharacterStatus[] statusList = _owner.GetStatusList();
		for (int i = 0; i < _owner.GetStatusList().Length; i++)
		{
			statusList[i] = null;
		}
		int orderId = hit.orderId;
		int buffIndex = 0;
		// For example, orderId 2 and buffNum 3 build children from hit entries 3, 4 and 5.
		for (int j = orderId; j < orderId + buffNum; j++)
		{
			if (addBuffStatus.Length <= buffIndex)
			{
				break;
			}
			float statusUpRate = upRate;
			// Regen children get the owner's heal-up rate added. For example, upRate 0.1 and
			// healUpRate 0.2 give 0.3.
			if (healUpRate != 0f && AttackTable.Datas.ContainsKey(attackId) && j + 1 < AttackTable.Datas[attackId].hitDatas.Count)
			{
				int statId = AttackTable.Datas[attackId].hitDatas[j + 1].effect;
				if (IsRegen(statId))
				{
					statusUpRate += healUpRate;
				}
			}
			addBuffStatus[buffIndex] = _owner.SetupStatusImpl(_owner, statusUpRate, attackId, j + 1, _effectId);
			if (addBuffStatus[buffIndex] != null)
			{
				addBuffStatus[buffIndex].timer = GetEffectTime();
				addBuffStatus[buffIndex].IsMultiBuffContained = true;
				addBuffStatus[buffIndex].DeleteEffect();
			}
			buffIndex++;
		}
		_owner.SetStatusList(savedStatusList);
	}

	public CharacterStatus GetStatus(Refer.Status status)
	{
		foreach (CharacterStatus characterStatus in addBuffStatus)
		{
			if (characterStatus != null && characterStatus.statusId == (int)status)
			{
				return characterStatus;
			}
		}
		return null;
	}

	protected override void Update()
	{
		// Children are advanced here through MultiStatusUpdate after this status's own update.
		base.Update();
		for (int i = 0; i < addBuffStatus.Length; i++)
		{
			CharacterStatus characterStatus = addBuffStatus[i];
			if (addBuffStatus[i] != null)
			{
				characterStatus.MultiStatusUpdate();
			}
		}
	}

	protected override void UpdateTimer()
	{
		base.UpdateTimer();
		if (cancelType == CancelType.KnockDown && owner != null && owner.IsKnockDownState())
		{
			End();
		}
	}

	public override bool IsCancel()
	{
		// Sub-weapon and resist cancel types make the bundle non-cancellable; every other type is
		// cancellable.
		if (cancelType == CancelType.ChangeSubWeaponType || cancelType == CancelType.ResistReinforcedInvalidAtk)
		{
			return false;
		}
		return true;
	}

	public override void OnChangeSubWeaponType()
	{
		if (cancelType == CancelType.ChangeSubWeaponType)
		{
			End();
		}
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void OnDestroy()
	{
		// Children, extra effects and cancel subscriptions are torn down before base cleanup.
		RemoveAllStatus();
		if (optionalEffects != null)
		{
			for (int i = 0; i < optionalEffects.Count; i++)
			{
				Singleton<EffectManager>.I.Destroy(optionalEffects[i]);
			}
			optionalEffects.Clear();
		}
		ResetCancelCondition();
		base.OnDestroy();
	}

	private void RemoveAllStatus()
	{
		for (int i = 0; i < addBuffStatus.Length; i++)
		{
			if (addBuffStatus[i] != null)
			{
				// Each child gets PreDestroy before its component is destroyed.
				addBuffStatus[i].PreDestroy();
				Object.Destroy(addBuffStatus[i]);
			}
		}
	}

	private bool IsRegen(int id)
	{
		switch (id)
		{
		case (int)Refer.Status.Regen:
		case (int)Refer.Status.PartyRegen:
		case (int)Refer.Status.SimpleRegen:
			return true;
		default:
			return false;
		}
	}

	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		// True only if every non-null child returns true. An empty bundle returns true.
		bool flag = true;
		for (int i = 0; i < addBuffStatus.Length; i++)
		{
			CharacterStatus characterStatus = addBuffStatus[i];
			if (characterStatus != null)
			{
				flag &= characterStatus.OnActionSkillFinish(skill);
			}
		}
		return flag;
	}

	public override void OnCompleteCharaChangeApper()
	{
		for (int i = 0; i < addBuffStatus.Length; i++)
		{
			CharacterStatus characterStatus = addBuffStatus[i];
			if (characterStatus != null)
			{
				characterStatus.OnCompleteCharaChangeApper();
			}
		}
	}

	public override void OnCompleteCharaChangeDisapper()
	{
		for (int i = 0; i < addBuffStatus.Length; i++)
		{
			CharacterStatus characterStatus = addBuffStatus[i];
			if (characterStatus != null)
			{
				characterStatus.OnCompleteCharaChangeDisapper();
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Re-enabling recreates the extra effects, which PlayOptionalEffect first clears.
		if (buffEffectId > 0)
		{
			PlayOptionalEffect(buffEffectId, optionalEffectNum);
		}
	}

	private void PlayOptionalEffect(int id, int effectCount)
	{
		// Inactive objects spawn nothing, and the existing list is left untouched.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (optionalEffects == null)
		{
			optionalEffects = new List<EffectController>(effectCount);
		}
		else
		{
			for (int i = 0; i < optionalEffects.Count; i++)
			{
				Singleton<EffectManager>.I.Destroy(optionalEffects[i]);
			}
			optionalEffects.Clear();
		}
		// Effect n uses id + n at bone "Effectn_pos". For example, count 2 creates id + 1 at
		// Effect1_pos and id + 2 at Effect2_pos. Missing bones are skipped.
		for (int j = 0; j < effectCount; j++)
		{
			int effectNo = j + 1;
			Transform effectParent = owner.SearchTransform("Effect" + effectNo + "_pos");
			if (!(effectParent != null))
			{
				continue;
			}
			EffectController effectController = Singleton<EffectManager>.I.Create(id + effectNo, effectParent);
			if (effectController != null)
			{
				effectController.Parent = effectParent;
				effectController.LocalPosition = Vector3.zero;
				effectController.LocalScale = Vector3.one;
				optionalEffects.Add(effectController);
			}
		}
	}

	private void SetCancelCondition()
	{
		// Subscribes End, so damage or a bad status on the owner ends the bundle.
		// ResetCancelCondition must see the same cancelType to unsubscribe.
		if (cancelType == CancelType.OnDamaged)
		{
			owner.OnDamageCallback += End;
		}
		else if (cancelType == CancelType.BadStatuses)
		{
			owner.OnBadStatusCallback += End;
		}
	}

	private void ResetCancelCondition()
	{
		if (cancelType == CancelType.OnDamaged)
		{
			owner.OnDamageCallback -= End;
		}
		else if (cancelType == CancelType.BadStatuses)
		{
			owner.OnBadStatusCallback -= End;
		}
	}
}
