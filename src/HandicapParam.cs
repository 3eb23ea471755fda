/*
 * Holds the handicaps a quest puts on a player: a forced SP value, an added SP amount, HP and SP
 * gain reduction rates, HP and SP heal bans, banned skill slots and an optional heal-to-damage
 * conversion. The second constructor fills these from the quest's handicap data, and the getters
 * expose them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// プレイヤーにかかるハンデ
[Serializable]
public class HandicapParam
{
	public int handicapForceSpr;			// SP を毎回この値にする（0 なら無効）
	public int handicapSpr;				// SP 加算値
	public float hpGainDownRate;		// HP 回復量の減少率
	public float spGainDownRate;		// SP 回復量の減少率
	/// <summary>
	/// A value of 1 means HP recovery is banned, since IsHandicapNotHpRecover checks for exactly 1.
	/// </summary>
	public int notHpRecover;
	public int notSpRecover;
	public List<int> banSkillSlotNos = new List<int>();	// 使用禁止スキルのスロット
	public ReverseHealParam ReverseHeal;	// 回復を反転してダメージにする（null なら無効）

	public HandicapParam() {}

	// クエストのハンデ情報から作る
	public HandicapParam(Character owner, QuestGenerateModel.Handicap handicap)
	{
		// With null data every field keeps its default: zero rates, no bans, an empty slot list
		// and a null ReverseHeal.
		if (handicap == null) return;
		handicapSpr = (int)handicap.AddSPR;
		handicapForceSpr = handicap.IsHandicapSP ? (int)handicap.InitSP : 0;
		notHpRecover = handicap.IsBanOnHeal ? 1 : 0;
		notSpRecover = handicap.IsBanSpHealAll ? 1 : 0;
		foreach (var d in handicap.data)
		{
			switch ((Refer.HandicapType)d.effect)
			{
			// Percent values add up across entries, so two HpGainDown entries of 20 and 30 give a
			// rate of 0.5.
			case Refer.HandicapType.HpGainDown: hpGainDownRate += d.val1 / 100f; break;
			case Refer.HandicapType.SpGainDown: spGainDownRate += d.val1 / 100f; break;
			// A later ReverseHeal entry replaces any earlier one.
			case Refer.HandicapType.ReverseHeal: ReverseHeal = new ReverseHealParam { damage = d.val1 }; break;
			}
		}
	}

	public int GetHandicapForceSpr { get { return handicapForceSpr; } }
	public int GetHandicapSpr { get { return handicapSpr; } }
	public float GetHpGainDownRate { get { return hpGainDownRate; } }
	public float GetSpGainDownRate { get { return spGainDownRate; } }
	public bool IsHandicapNotHpRecover { get { return notHpRecover == 1; } }
	public bool IsHandicapNotSpRecover { get { return notSpRecover == 1; } }
	public bool IsHandicapSkillBanned { get { return banSkillSlotNos.Count > 0; } }
	public bool IsBanSkillBySlotNo(int slotNo) { return banSkillSlotNos.Contains(slotNo); }

	[Serializable]
	public class ReverseHealParam
	{
		public int damage;			// 回復の代わりに受けるダメージ

		public int GetDamage(Character owner)
		{
			// Clamps to at least 1, so a configured damage of 0 or less still deals 1.
			return Math.Max(1, damage);
		}
	}
}
