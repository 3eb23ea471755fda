/*
 * Boss whose HP bar is created as an EndPoint-type gauge, with false passed as the second
 * argument.
 */
using UnityEngine;

//-------------------------------------------
// 2106:ボス：盾男（ArmMonster_2105の子）
//-------------------------------------------
public class Monster_2106 : BossMonster
{
//---

	public override void SetupHpBar()
	{
		this.CreateHpGauge(Refer.MonsterHpGaugeType.EndPoint, false);
	}

	//---
}
