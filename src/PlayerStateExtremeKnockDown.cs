/*
 * Knocks the player down for a finishing technique. OnEnter plays the down sound and blast motion,
 * slides the owner along Velocity, and disables input on the user controller and globally. Update
 * counts animTimer down to play an effect and stop the slide, then waits for Timer to run out
 * before standing up and finally idling with 1.5 s invincibility. OnExit re-enables input, stops
 * the effect and restores animation culling.
 */
using UnityEngine;

//=========================================================================
// プレイヤーの究極の技用ダウンステート.
//=========================================================================
public class PlayerStateExtremeKnockDown : CharacterState
{
	public override int GetID() { return 38; }
	public override bool IsThinkingValid() { return false; }

	private Player player;
	private bool isStandUp;
	private EffectController effect;
	private int effectId = 25;
	private float animTimer = 0.8f;
	public Vector3 Velocity { get; set; }
	public float Timer { get; set; }
	public int EffectId { get { return effectId; } set { effectId = value; } }

	public PlayerStateExtremeKnockDown(Player c) : base(c)
	{
		player = c;
	}
	
	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		Singleton<SoundManager>.I.Play(SoundManager.SE.down, false, 0f);

		player.PlayMotionBlast();
		owner.ActingAction = Character.ActingActionMode.Normal;
		owner.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
		// Speed is Velocity's length over animTimer, so the slide spans that length in 0.8 s; for
		// example length 4 gives speed 5.
		owner.MoveSpeed = Velocity.magnitude / animTimer;
		if (Mathf.Abs(owner.MoveSpeed) <= GlobalDataManager.Epsilon) {
			owner.MoveDirection = Vector3.zero;
		} else {
			owner.MoveDirection = Velocity.normalized;
		}

		var uc = owner.controller as UserController;
		if (uc != null) {
			uc.enabled = false;
			uc.ResetCharge(false);
			uc.NormalAttackIndex = 0;
			uc.IsInvokeNextRolling = false;
		}
		// 操作を無効に.
		Singleton<InGameManager>.I.IsValidOperation = false;
	}
	
	public override IState Update()
	{
		var dt = Singleton<TimeManager>.I.DeltaTime3D;
		if (0 < animTimer) {
			animTimer -= dt;
			if (animTimer <= 0) {
				animTimer = 0;
				// 爆発.
				effect = player.PlayEffect(EffectId, player.statusTransform, Vector3.zero);
				effect.isDependRotation = false;
				owner.MoveSpeed = 0.0f;
			}
		}

		Timer -= dt;
		// Timer is public and counts down independently of animTimer; left at 0, the stand-up
		// begins on the first Update.
		if (Timer <= 0) {
			if (!isStandUp) {
				isStandUp = true;
				player.PlayMotionStandUp();
				player.StopEffect(effect);
			}
			else if (!Motion.IsPlaying(player.GetComponent<Animation>(), player.currentAnimationName)) {
				player.Idle();
				player.SetNoDamage(1.5f);
			}
		}

		return this;
	}
	
	public override void OnExit(IState next_state)
	{
		Singleton<InGameManager>.I.IsValidOperation = true;
		// Re-enables whatever controller the player has, not only a UserController.
		if (player.controller != null) {
			player.controller.enabled = true;
		}
		player.StopEffect(effect);
		owner.GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
		
		base.OnExit(next_state);
	}
}
