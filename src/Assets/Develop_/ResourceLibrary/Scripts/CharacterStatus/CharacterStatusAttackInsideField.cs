/*
 * Status that, on Setup, spawns one area effect per field slot at the owner's position and
 * attaches a ShadowCloneAttackInsideField to each, keeping them in shadowCloneField. Every Setup
 * destroys the previous fields and rebuilds the slot array. OnDestroy tears the fields down again,
 * because they live on separate effect objects rather than on this one. SetSkillId must be called
 * before Setup for the id to reach the fields.
 */
using UnityEngine;
using System.Collections.Generic;

using AttackData = AttackTable.HitData;

/// <summary>
/// 結界（指定範囲内の敵を一定間隔で攻撃する領域）を持ち主の足元に張る状態.
/// hit.Num0: 領域のエフェクトID, hit.Num1: 領域の時間, hit.num2: 領域の数, hit.value: 範囲
/// 領域ごとの攻撃は ShadowCloneAttackInsideField が行う.
/// </summary>
public class CharacterStatusAttackInsideField : CharacterStatus
{
	// 領域のエフェクトID
	protected int fieldEffectId = 0;
	// 領域の時間
	protected int fieldEffectTime = 0;
	// 発動したスキル
	protected int skillId = -1;
	// 張った領域
	protected ShadowCloneAttackInsideField[] shadowCloneField = new ShadowCloneAttackInsideField[0];

	public void SetSkillId(int id)
	{
		skillId = id;
	}

	/// <summary>領域の数を決める（張っていた領域は消す）</summary>
	protected void SettingFieldNum(int num)
	{
		AllDestroyField();
		// There is always at least one slot: a num of 0 or -3 still gives a length of 1.
		shadowCloneField = new ShadowCloneAttackInsideField[Mathf.Max(1, num)];
	}

	protected int GetFieldNum()
	{
		return shadowCloneField.Length;
	}

	/// <summary>張った領域を全部消す</summary>
	protected void AllDestroyField()
	{
		for (int i = 0; i < shadowCloneField.Length; ++i)
		{
			if (shadowCloneField[i] != null)
			{
				Destroy(shadowCloneField[i].gameObject);
				shadowCloneField[i] = null;
			}
		}
	}

	/// <summary>持ち主の足元に領域のエフェクトを出す</summary>
	protected EffectController CreateEffect(int id)
	{
		// The effect is created under the owner; then its parent is cleared and the owner's
		// current position is copied onto it.
		EffectController eff = Singleton<EffectManager>.I.Create(id, owner.myTransform);
		if (eff != null)
		{
			eff.Parent = null;
			eff.transform.position = owner.myTransform.position;
		}
		return eff;
	}

	public override void Setup(Character owner, AttackData hit)
	{
		// A zero or negative Num0 becomes effect id 0.
		fieldEffectId = (hit.Num0 <= 0) ? 0 : ((int)hit.Num0);
		fieldEffectTime = (int)hit.Num1;
		SettingFieldNum(hit.num2);

		base.Setup(owner, hit, 0);
		this.statusId = (int)Refer.Status.AttackInsideField;

		for (int i = 0, max = GetFieldNum(); i < max; ++i)
		{
			EffectController eff = CreateEffect(fieldEffectId);
			// A failed effect leaves this slot null, and AllDestroyField skips null slots.
			if (eff == null)
			{
				continue;
			}
			var builder = new ShadowCloneAttackInsideField.Builder<ShadowCloneAttackInsideField>();
			builder.SetOwner(owner)
				.SetId(i)
				.SetEffectController(eff)
				.SetSkillId(skillId)
				.SetRange(hit.value);
			ShadowCloneAttackInsideField field = builder.AddComponentTo(eff.gameObject);
			field.Setup(hit.attackId, hit.orderId + 1);
			shadowCloneField[i] = field;
		}
	}

	protected override void OnDestroy()
	{
		AllDestroyField();
		base.OnDestroy();
	}

	/// <summary>先読みするSE（領域の攻撃は攻撃表のSEを使うので、ここで足すものは無い）</summary>
	public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
	{
	}
}
