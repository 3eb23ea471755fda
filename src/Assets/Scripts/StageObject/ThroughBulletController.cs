/*
 * Reports a valid collision only with stage geometry, or with the StageObject layer when
 * IsInvalidPlayerActionCollisionStageObjects is false. All other colliders pass through.
 */
using UnityEngine;

public class ThroughBulletController : BulletController
{
	protected override bool IsValidCollision(Collider collider)
	{
		//ステージオブジェクトかステージの場合はキャンセル
		if(IsStageCollision(collider))
		{
			return true;
		}

		// プレイヤーの追撃アクション以外は貫通しない
		if(collider.gameObject.layer == LayerMask.NameToLayer("StageObject") && !IsInvalidPlayerActionCollisionStageObjects(collider))
		{
			return true;
		}
		return false;
	}
}
