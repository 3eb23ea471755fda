/*
 * Warps a monster in stages. It plays a vanish animation, hides and stops taking hits, waits
 * moveTime while optionally moving, then reappears with an appear animation and goes idle. Update
 * steps through Vanish, Move, AppearBegin and Appear. OnExit restores render, hits, targeting and
 * speed from whichever step it leaves.
 */
using UnityEngine;

public class MonsterStateWarp : StateBase<Monster>
{
	private Step step;

	// アニメーション 暗転、出現
	public string startAnimationName;
	public string endAnimationName;

	// ワープ時の移動
	public float warpDistance = 5.0f;
	public float moveTime = 2.0f;
	public float moveSpeed;
	public Vector3 moveDirection;

	// 暗転後に移動するか
	private float elapsedTime = 0;
	public bool stepMove = false;

	private enum Step
	{
		Vanish = 0,
		Move = 1,
		AppearBegin = 2,
		Appear = 3
	}

	public MonsterStateWarp(Monster m) : base(m) { }

	public override int GetID() { return 20; }

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
	}

	public override void Start()
	{
		// Both animation names must be set before entry; otherwise the warp is skipped and the
		// monster goes idle.
		if (string.IsNullOrEmpty(startAnimationName) || string.IsNullOrEmpty(endAnimationName))
		{
			owner.Idle();
		}
		else
		{
			// ターゲニングされない
			owner.IsTargetable = false;
			// 行動なし 動きなし
			owner.currentAttack = null;
			owner.ActingAction = Character.ActingActionMode.None;
			owner.MoveState = Character.MoveStateType.Stop;
			owner.MoveSpeed = 0f;

			owner.OnWarpStartAnimationBegin();

			owner.animation.Play(startAnimationName);
			// AlwaysAnimate keeps the animation advancing while renderers are hidden, so the
			// IsPlaying checks can still finish; OnExit restores BasedOnRenderers.
			owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			step = Step.Vanish;
		}
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.Vanish:
			if (!Motion.IsPlaying(owner.animation, startAnimationName))
			{
				// 暗転の終了
				owner.SetHitMode(false);
				owner.HideHpBar();
				owner.SetShowRender(false);
				owner.ShadowRoot.SetActive(false);
				elapsedTime = 0f;

				owner.OnWarpStartAnimationFinish();

				step = Step.Move;
			}
			break;

		case Step.Move:
			elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
			if (stepMove)
			{
				owner.MoveSpeed = moveSpeed;
				owner.MoveDirection = moveDirection;
			}

			if (moveTime < elapsedTime)
			{
				// 出現
				if (!stepMove)
				{
					// Without stepMove, the whole move is a single frame's burst; e.g. moveSpeed 5
					// with a 0.02 s delta gives a speed of 250.
					owner.MoveSpeed = moveSpeed / Singleton<TimeManager>.I.DeltaTime3D;
					owner.MoveDirection = moveDirection;
				}
				owner.SetShowRender(true);
				owner.SetHitMode(true);
				owner.animation.CrossFade(endAnimationName);
				step = Step.AppearBegin;
			}
			break;

		case Step.AppearBegin:
			// ワープ終了時の演出
			owner.OnWarpEndAnimationBegin();
			owner.ShadowRoot.SetActive(true);
			step = Step.Appear;
			break;

		case Step.Appear:
			// Zeroed every frame so that a burst from the Move step does not carry on.
			owner.MoveSpeed = 0;

			// モーションが終わったら待機などに戻る
			if (!Motion.IsPlaying(owner.animation, endAnimationName))
			{
				owner.Idle();
			}
			break;
		}
		return this;
	}

	public override void OnExit(IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		owner.OnWarpEndAnimationFinish();

		owner.MoveSpeed = 0f; // WarpState終了時にMoveSpeedがとんでいってしまうのを防止
		owner.SetShowRender(true);
		owner.SetHitMode(true);
		owner.IsTargetable = true;

		base.OnExit(next_state);
	}
}
