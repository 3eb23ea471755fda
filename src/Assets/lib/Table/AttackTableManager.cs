/*
 * Looks up attack data by ID in AttackTable.Datas and returns null instead of throwing when the ID
 * is absent.
 */
using UnityEngine;

/// <summary>
/// 攻撃テーブル（AttackTable）の参照窓口
/// </summary>
public class AttackTableManager : Singleton<AttackTableManager>
{
	/// <summary>攻撃IDの攻撃データ（無ければnull）</summary>
	public AttackTable.Data GetAttackData(int attackId)
	{
		AttackTable.Data data;
		return AttackTable.Datas.TryGetValue(attackId, out data) ? data : null;
	}
}
