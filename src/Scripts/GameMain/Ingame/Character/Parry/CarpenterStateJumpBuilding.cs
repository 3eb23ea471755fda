/*
 * Stops a carpenter, plays its jump motion and tweens it onto its target house. When the tween
 * completes, it starts work if the controller is at the MoveToTargetTop step, and otherwise lands
 * back on the ground. Start casts the owner's controller to TownCarpenterController, so the owner
 * must have that controller with targetHouse set.
 */
using System;
using UnityEngine;

public class CarpenterStateJumpBuilding : CharacterState
{
	public CarpenterStateJumpBuilding(Character p) : base(p)
	{
	}
	
	public override int GetID()
	{
		return (int)Refer.State.JumpBuilding;
	}

	public override void Start()
	{
		base.Start();
		TownCarpenterController controller = (TownCarpenterController)owner.controller;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
		owner.PlayMotionDirect( (int)TownUtil.MotionType.JUMP );

		// ゴール地点をセット
		Vector3 goalPos = controller.targetHouse.ModelObject.transform.position + controller.MarginPos;
		// The goal height comes from the BoxCollider's size.y, so the target house model must
		// carry a BoxCollider.
		goalPos.y = controller.targetHouse.ModelObject.GetComponent<BoxCollider>().size.y;

		iTween.MoveTo(owner.gameObject, iTween.Hash(
			"position", goalPos,
			"delay", 0.5f,
			"time", 1.8f,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", new Action( () =>
		
		{
			if (controller.Step == TownCarpenterController.StepID.MoveToTargetTop)
			{
				controller.StartWorking();
			}
			else
			{
				// Landing path: the position shifts by MarginPos again and y is snapped to 0.
				Vector3 pos = owner.myTransform.position + controller.MarginPos;
				pos.y = 0;
				owner.myTransform.position = pos;
			}
		} ) ) );
	}
}
