/*
 * Builds a position sync packet with the owner's world position, its yaw in degrees from the Euler
 * y angle, and its stage object id.
 */
using UnityEngine;

public class SyncPositionEventEmitter : CoopEventEmitter
{
	protected override Coop_Model_Base CreateCoopEvent ()
	{
		// 移動同期
		var model = new Coop_Model_Position();
		model.position = owner.myTransform.position;
		model.direction = owner.myTransform.rotation.eulerAngles.y;
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
		return model;
	}
}
