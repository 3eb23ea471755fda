// ----------------------------------------------------------------------------
// 蓄積型デバフ:エンチャント付与
// ----------------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// 蓄積型デバフ状態：エンチャント付与.
/// </summary>
public class CharacterStatusDebuffGrantEnchant : CharacterStatusAbnormalAcumulationEnchant
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		
		// Assigned after the base setup, so 165 is the final status id.
		this.statusId = 165;
	}
}
