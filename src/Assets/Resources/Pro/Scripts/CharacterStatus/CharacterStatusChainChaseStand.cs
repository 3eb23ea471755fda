/*
 * A shadow clone stand variant that registers status id 224 and creates a
 * ShadowCloneChainChaseStand component as its stand.
 */
using UnityEngine;

// スタンド.
public class CharacterStatusChainChaseStand : CharacterStatusShadowCloneStand
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		
		statusId = 224;
	}

	protected override ShadowCloneStand CreateStand()
	{
		return owner.gameObject.AddComponent<ShadowCloneChainChaseStand>();
	}
}
