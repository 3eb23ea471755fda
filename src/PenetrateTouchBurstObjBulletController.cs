/*
 * Widens the parent's burst trigger so that contacts on the StageObject and BreakableStageObject
 * layers count as burstable, alongside the monster layer. The layer numbers are looked up once and
 * kept in static fields.
 */
using UnityEngine;

/// <summary>
/// 貫通＆ヒットキャラとオブジェクトに反応するバースト弾
/// </summary>
public class PenetrateTouchBurstObjBulletController : PenetrateTouchBurstBulletController
{
	/// <summary>ステージオブジェクトレイヤー番号</summary>
	protected static readonly int hitLayerObject = LayerMask.NameToLayer("StageObject");
	/// <summary>破壊オブジェクトレイヤー番号</summary>
	protected static readonly int hitLayerBreakableObject = LayerMask.NameToLayer("BreakableStageObject");

	/// <summary>バーストさせる対象か</summary>
	protected override bool BurstableTarget(int hitObjLayerId)
	{
		return hitObjLayerId == hitLayerMonster || hitObjLayerId == hitLayerObject || hitObjLayerId == hitLayerBreakableObject;
	}
}
