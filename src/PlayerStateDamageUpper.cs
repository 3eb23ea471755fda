/*
 * Launches a player straight up and lands them. Start turns off the character controller and sets
 * an upward velocity of 5; Update adds gravity to velocity and position by hand, and once the
 * player falls to y <= 0 after 0.5 s it snaps to the ground and plays the stand-up motion. When
 * that motion stops, the owner idles.
 */
using UnityEngine;

//=========================================================================
// プレイヤーの打ち上げられステート.
//=========================================================================
public class PlayerStateDamageUpper : CharacterStateDamageUpper
{
	bool isStandUpState;
	private Player player;
	
	public PlayerStateDamageUpper(Player p) : base(p)
	{
		player = p;
	}

	public override void Start()
	{
		player.PlayMotionBlast();		
		if (null != owner.characterController) {
			// Update moves the transform directly while the controller is off.
			owner.characterController.enabled = false;
		}
		owner.ActingAction = Character.ActingActionMode.Normal;
		Velocity = Vector3.up * 5.0f;

		var uc = owner.controller as UserController;
		if(uc == null) return;
		uc.NormalAttackIndex = 0;
		uc.IsInvokeNextRolling = false;
	}

	//---------------------------------------------------------
	// スタンディングダウン処理
	public override IState Update()
	{
		if (!isStandUpState) {
			Velocity += Physics.gravity * Singleton<TimeManager>.I.DeltaTime3D;
			owner.myTransform.position += Velocity * Singleton<TimeManager>.I.DeltaTime3D;
			// Landing needs downward velocity and at least 0.5 s, so a launch starting at y <= 0
			// does not land at once.
			if (Velocity.y < 0.0f &&
				owner.myTransform.position.y <= 0.0f &&
				timer > 0.5f) {
				
				var pos = owner.myTransform.position;
				pos.y = 0f;
				owner.myTransform.position = pos;
			
				owner.PlayMotionStandUp();
				isStandUpState = true;
			}
		} 
		else {
			if (!Motion.IsPlaying(owner.GetComponent<Animation>(), owner.currentAnimationName)) {
				owner.Idle(false);
			}
		}

		timer += Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}
}
