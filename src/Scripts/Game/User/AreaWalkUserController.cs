/*
 * Handles touch input for a player walking in an area. Single-finger touches drive the virtual
 * stick and movement, and releasing the touch returns a character in certain states to idle. Input
 * with two or more touches is ignored.
 */
using UnityEngine;

public class AreaWalkUserController : UserControllerBase
{
	public AreaWalkUserController() : base()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		
		targetMode = TargetMode.FrontFriend;
	}

	// タッチ
	protected override void OnTouch(Vector2 pos)
	{
		if(2 <= Input.touchCount)
		{
			return;
		}

		// コントロール
		ControlOnTouch();
	}

	// タッチ解除
	protected override void OnTouchUp(Vector2 pos)
	{
		if(2 <= Input.touchCount)
		{
			return;
		}

		// コントロール
		ControlOnTouchUp();
	}

	protected override void OnShortTap(Vector2 pos)
	{
		if(2 <= Input.touchCount)
		{
			return;
		}

		// Input領域に反応しているものが無いか（UI 等）
		if (UICamera.lastHit.collider != null)
		{
			return;
		}
		
		// ステート、攻撃中は無効
		if (owner.StateContext == null ||
			owner.StateContext.CurrentState == null)
		{
			return;
		}
		if ((owner.StateContext.CurrentState is CharacterStateIdle) == false)
		{
			return;
		}
	}

	private void ControlOnTouch()
	{
		if(virtualStick == null)
		{
			return;
		}

		// モーション変更中は不可
		if (IsInvalidOnTouch())
		{
			// Hiding the stick here keeps it off screen while touches are rejected.
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		// 20px未満の移動は停止にする
		if (virtualStick.StickDirection.magnitude < 20.0f)
		{
			// A stick offset under 20 pixels counts as no input: a 15-pixel drag stops the player
			// and leaves the stick display as it was.
			player.MoveSpeed = 0.0f;
			return;
		}
		else
		{
			// 移動アクション中は移動操作処理を行わない
			if(player.ActingAction == Character.ActingActionMode.Normal)
			{
				return;
			}

			// 力の強弱で棒を短くする処理込みで返す
			virtualStick.UpdatePowerStick();
			// 移動処理
			Move();
		}

		if (!virtualStick.IsDispVirtualStick)
		{
			virtualStick.SetVirtualStickDisp(true);
		}
	}

	private void ControlOnTouchUp()
	{
		if(virtualStick == null)
		{
			return;
		}

		// 仮想スティックを促す矢印を送る
		virtualStick.OnTouchUpArrowAction();
		
		// 移動入力が無ければ、待機モーションにする
		int stateId = player.StateContext.CurrentState.GetID();
		// Only state IDs 2 and 0 are sent to Idle; any other state keeps running after release.
		if(stateId == 2 ||
		   stateId == 0)
		{
			player.Idle();
		}
	}

	protected override void UpdateTargetEffect()
	{
		base.UpdateTargetEffect();
    }
}
