/*
 * Gives this boss the fixed barrier effect id 15471 and lets the enemy AI call one action,
 * RemoveDamageDataParam.
 */
using UnityEngine;

/// <summary>
/// M_2128 オニシガラス
/// </summary>
public class Monster_2128 : BossMonster
{
	// バリア部分のIdを取得する
	public override int GetSqrtBarrierEffectId()
	{
		return 15471;
	}

	// EnemyAIから呼び出されるアクション名
	private string[] execActionObjectName = new string[]{"RemoveDamageDataParam"};
	public override string[] ForceExecActionObjectName(){ return execActionObjectName; }
}
