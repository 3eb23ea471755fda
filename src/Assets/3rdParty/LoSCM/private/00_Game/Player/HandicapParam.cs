using System;

// プレイヤーにかかるハンデ
[Serializable]
public class HandicapParam
{
	public int handicapForceSpr;			// SP を毎回この値にする（0 なら無効）
	public int handicapSpr;				// SP 加算値
	public float hpGainDownRate;		// HP 回復量の減少率
	public float spGainDownRate;		// SP 回復量の減少率
	public int notHpRecover;
	public int notSpRecover;
	public List<int> banSkillSlotNos = new List<int>();	// 使用禁止スキルのスロット
	public ReverseHealParam ReverseHeal;	// 回復を反転してダメージにする（null なら無効）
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
		public int damage;			// 固定ダメージ
		public float damageRate;	// 最大 HP に対する割合
		public int GetDamage(Character owner)
		{
			int d = damage;
			if (owner != null && damageRate > 0f) d += (int)(owner.maxHp * damageRate);
			return Math.Max(1, d);
		}
	}
}
