/*
 * Halts the carpenter on entry, zeroing its move speed, and plays the building motion once.
 */
using UnityEngine;

public class CarpenterStateWorking : CharacterState
{
	public CarpenterStateWorking(Character p) : base(p)
	{
	}
	
	public override int GetID()
	{
		return (int)Refer.State.Working;
	}

	public override void Start()
	{
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
		owner.PlayMotionDirect( (int)TownUtil.MotionType.BUILDING );
	}
}
