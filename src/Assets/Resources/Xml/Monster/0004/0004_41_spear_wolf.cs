/*
 * Spear-wolf monster behaviour. It has a move state with fixed parameters, a caution-idle state, a
 * straight charge toward where the target stood, and a down of random length whose start, loop and
 * recovery each cross-fade to a fixed animation.
 */
using System;
using UnityEngine;

public class Monster_0004 : LowMonster
{
	public Monster_0004()
	{
	}

	/// <summary>
	/// 移動する.
	/// </summary>
	public override void Move()
	{
		StateContext.SetState(new MonsterStateMove(this, 0.5f, 1.5f));
	}

	/// <summary>
	/// 直線で移動する.
	/// </summary>
	private void LinearMove()
	{
		if (TargetObject == null) {
			Idle(false);
			return;
		}
		// 標的の位置.
		Vector3 targetPos = TargetObject.myTransform.position - myTransform.position;
		// 横回転用.
		targetPos.y = 0f;
		// The direction is flattened and normalised, so the charge point lies ten units away
		// horizontally whatever the target's distance, and the charge may overshoot the target.
		targetPos.Normalize();
		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
		Vector3 moveTargetPos = myTransform.position + targetPos * 10f;
		state.paths.Add(moveTargetPos);
		StateContext.SetState(state);
	}

	/// <summary>
	/// 警戒移動
	/// </summary>
	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1f, 1.5f, 0f, 1f, false));
	}

	private void Down()
	{
		// The down length is drawn at random from 1 to 1.5.
		Down(UnityEngine.Random.Range(1f, 1.5f));
	}

	public override void PlayMotionDownStart()
	{
		// ダウン開始.
		currentAnimationName = "anm_10004005_s";
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionDown()
	{
		// ダウン中.
		currentAnimationName = "anm_10004005_l";
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionDownEnd()
	{
		// ダウン復帰.
		currentAnimationName = "anm_10004005_e";
		Motion.CrossFade(animation, currentAnimationName);
	}
}
