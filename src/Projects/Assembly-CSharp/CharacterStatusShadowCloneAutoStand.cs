/*
 * Orb-stand status variant that fixes the status id to 158 and supplies a ShadowCloneAutoStand,
 * added to the owner's GameObject, as its stand. Everything else is inherited.
 */
using UnityEngine;

/// <summary>
/// 残像ステータス.
/// 本体に「バスター」効果
/// 残像に「オート」攻撃
/// </summary>
public class CharacterStatusShadowCloneAutoStand : CharacterStatusShadowCloneOrbStand {

	public override void Setup( Character owner, AttackTable.HitData hit ){
		base.Setup( owner, hit );
		statusId	= 158;
	}

	protected override ShadowCloneStand CreateStand(){
		return owner.gameObject.AddComponent<ShadowCloneAutoStand>();
	}
}
