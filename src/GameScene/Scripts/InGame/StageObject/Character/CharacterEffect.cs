/*
 * Handles regeneration effects on a character. When a status id among Regen, PartyRegen or
 * PartySPRegen is passed in, it gathers every live effect of those statuses plus the enabled regen
 * passive skill effect. When two or more are gathered, it calls PlayDefault on each of them in one
 * pass.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>キャラクターの効果に関連した処理.</summary>
public class CharacterEffect : MonoBehaviour
{
	/// <summary>リジェネ効果のステータス.</summary>
	private static readonly Refer.Status[] REGEN_STATUS_LIST = new Refer.Status[] { Refer.Status.Regen, Refer.Status.PartyRegen, Refer.Status.PartySPRegen };

	/// <summary>状態を同期.</summary>
	public static void SyncEffect(Character character, Refer.Status status)
	{
		if (System.Array.Exists(REGEN_STATUS_LIST, s => s == status))
		{
			SyncRegenEffect(character);
		}
	}

	/// <summary>リジェネの状態を同期.</summary>
	public static void SyncRegenEffect(Character character)
	{
		List<EffectController> effectList = new List<EffectController>();

		var charaStatusList = character.GetStatusList();
		foreach (var status in charaStatusList)
		{
			if (status == null)
				continue;

			Refer.Status refStatus = (Refer.Status)status.statusId;

			if (!System.Array.Exists(REGEN_STATUS_LIST, s => s == refStatus))
				continue;

			// リジェネ有効状態
			if (status != null && status.effect != null && !status.effect.IsDestroyed)
			{
				effectList.Add(status.effect);
			}
		}

		var regeAbilityEffect = character.gameObject.GetComponent<PassiveSkillConditionRegen>();
		if (regeAbilityEffect != null && regeAbilityEffect.isEffectEnabled)
		{
			effectList.Add(regeAbilityEffect.effectController);
		}

		// With one or no effects gathered, nothing is called.
		if (1 < effectList.Count)
		{
			for (int i = 0; i < effectList.Count; i++)
			{
				effectList[i].PlayDefault();
			}
		}
	}
}
