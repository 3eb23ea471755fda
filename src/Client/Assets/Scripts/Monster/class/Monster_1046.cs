/*
 * Makes the majin base absorb dark element, with one skin effect and three skin skills.
 */
using UnityEngine;

/// <summary>
/// 闇属性を吸収するモンスター(MonsterID=1046)
/// </summary>
public class Monster_1046 : Monster_MajinBase
{
	protected override void SetupMajinInfo()
	{
		absorbElement = Refer.ElementType.Dark;
		skinEffectId = 9172;
		enemySkinSkillNum = 3;
	}
}
