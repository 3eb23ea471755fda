/*
 * Drives a player's knock-back after a blast hit. Start plays the blast motion and slides the
 * owner along Velocity; Update stops the slide when IsValidMove fails or after 0.8 s, starts
 * standing up after 1.6 s, and returns to idle when the stand-up motion ends. IsValidMove checks
 * for walls ahead, ground below and stage geometry on all four sides. Animation culling is forced
 * to always animate during the state and restored on exit.
 */
using UnityEngine;

//=========================================================
// プレイヤーの吹っ飛びステート（主人公用）.
//=========================================================
public class PlayerStateDamageBlast : CharacterStateDamageBlast
{
	private bool   isStandUpState;
	private Player player;
	/// <summary>
	/// When false, the next stand-up skips the 1.5 s invincibility; Update sets it back to true
	/// afterward.
	/// </summary>
	private bool   isSetNoDamageAfterBlast = true;

	public PlayerStateDamageBlast(Player p) : base(p)
	{
		player = p;
	}

	public PlayerStateDamageBlast(Player p, bool isSetNoDamage) : base(p)
	{
		player = p;
		isSetNoDamageAfterBlast = isSetNoDamage;
	}
	
	//---------------------------------------------------------
	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
	}

	public override void Start()
	{
		player.PlayMotionBlast();
		owner.ActingAction = Character.ActingActionMode.Normal;
		// Velocity's length becomes the speed and dividing by it gives a unit direction; the
		// epsilon check avoids dividing by zero.
		owner.MoveSpeed = Velocity.magnitude;
		if (Mathf.Abs(owner.MoveSpeed) <= GlobalDataManager.Epsilon) {
			owner.MoveDirection = Vector3.zero;
		} else {
			owner.MoveDirection = Velocity / owner.MoveSpeed;
		}
		owner.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;

		// しゃがみ中にダメージを受けるとしゃがままだったので強制的にキャンセル
		var uc = owner.controller as UserController;
		if(uc == null) return;
		// Clears charge, combo index and queued roll; owners whose controller is not a
		// UserController return before this.
		uc.ResetCharge(false);
		uc.NormalAttackIndex = 0;
		uc.IsInvokeNextRolling = false;
	}

	public override IState Update()
	{
		// Example: at timer 0.9 the slide stops even on open ground.
		if (!IsValidMove() || 0.8f < timer) {
			owner.MoveSpeed = 0.0f;
		}

		if (1.6f < timer) {
			if (!isStandUpState) {
				// A dead owner skips the stand-up motion, but the flag is still set.
				if (0 < owner.Hp) {
					owner.PlayMotionStandUp();
				}
				isStandUpState = true;
			}
			if (isStandUpState
			&& !Motion.IsPlaying(owner.GetComponent<Animation>(), owner.currentAnimationName)) {

				if (isSetNoDamageAfterBlast) {
					player.SetNoDamage(1.5f);
				}
				owner.Idle(false);
				isSetNoDamageAfterBlast = true;
			}
		}

		timer += Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}

	protected bool IsValidMove()
	{
		if (owner.MoveSpeed <= 0) {
			return true;
		}

		// The probe point sits one unit beyond the character radius ahead, flattened to y = 0; the
		// wall ray from there reaches MoveSpeed + 0.5.
		var pos = owner.myTransform.position + (owner.MoveDirection * (owner.characterController.radius + 1));
		pos.y = 0;

		// 進行方向に壁がないか.
		int layerMask = 0;
		// Masking with 0x1f keeps each shift within 0 to 31.
		layerMask |= 1 << (LayerMask.NameToLayer("Stage")                & 0x1f); // ステージ
		layerMask |= 1 << (LayerMask.NameToLayer("StageAction")          & 0x1f); // ステージ
		layerMask |= 1 << (LayerMask.NameToLayer("StageObject")          & 0x1f); // ステージオブジェクト
		layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 0x1f); // がれき
		layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit")        & 0x1f); // キャラすり抜け地形
		layerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly")		 & 0x1f); // ステージの常駐ヒット(壁配慮なし)
		if (Physics.Raycast(new Ray(pos, owner.MoveDirection), owner.MoveSpeed + 0.5f, layerMask)) {
			return false;
		}

		// 足場のない位置に落ちないか.
		layerMask = 0;
		layerMask |= 1 << (LayerMask.NameToLayer("Stage")         & 0x1f); // ステージ
		layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1f); // キャラすり抜け地形
		// No ground below on the Stage or StageCharaHit layers stops the slide.
		if (!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.down), Mathf.Infinity, layerMask)) {
			return false;
		}

		// 画面外に出ないように.
		if (!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.forward), Mathf.Infinity, layerMask) ||
			!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.back), Mathf.Infinity, layerMask) ||
			!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.right), Mathf.Infinity, layerMask) ||
			!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.left), Mathf.Infinity, layerMask)) {

			// Each of the four horizontal rays must hit stage geometry; an open side in any
			// direction stops the slide.
			return false;
		}

		return true;
	}

	public override void OnExit(IState next_state)
	{
		// Restores the culling mode that Start set to AlwaysAnimate.
		owner.GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;

		base.OnExit(next_state);
	}
}
