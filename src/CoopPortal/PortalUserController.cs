/*
 * Handles single-finger touch input in the portal lobby. Dragging past the stick threshold moves
 * the player and broadcasts each move to all controllers. Releasing puts a moving or idle player
 * back to idle and broadcasts a zero-speed stop, and a short tap on empty space broadcasts a
 * HighFive emotion. Touches with more than one finger are ignored, camera updates are disabled,
 * and SetViewManager must be called before input arrives.
 */
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	public class PortalUserController : UserControllerBase
	{
		private ViewManager m_Manager;

		public void SetViewManager(ViewManager manager)
		{
			m_Manager = manager;
		}

		protected override void Awake()
		{
			base.Awake();
			this.targetMode = global::ControllerBase.TargetMode.OwnerHandling;
		}

		protected override void OnTouch(Vector2 pos)
		{
			if (Input.touchCount > 1)
			{
				return;
			}
			this.ControlOnTouch();
		}

		protected override void OnTouchUp(Vector2 pos)
		{
			if (Input.touchCount > 1)
			{
				return;
			}
			this.ControlOnTouchUp();
		}

		/// <summary>
		/// OnTouch時の処理
		/// </summary>
		private void ControlOnTouch()
		{
			// When the touch is invalid, the virtual stick is hidden and nothing else happens.
			if (this.IsInvalidOnTouch())
			{
				this.virtualStick.SetVirtualStickDisp(false);
				return;
			}

			if (!this.IsMove())
			{
				player.MoveSpeed = 0;
				return;
			}

			if (!this.CanMove())
			{
				return;
			}

			virtualStick.UpdatePowerStick();
			Move();

			if (!virtualStick.IsDispVirtualStick)
			{
				virtualStick.SetVirtualStickDisp(true);
			}
		}

		private new bool IsMove()
		{
			// The stick must be displaced by at least 20 units; a smaller drag sets the player's
			// speed to zero instead of moving.
			return virtualStick.StickDirection.magnitude >= 20f;
		}

		private bool CanMove()
		{
			if (player.ActingAction == Character.ActingActionMode.Normal)
			{
				return false;
			}
			if (player.controller == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// OnTouchUp時の処理
		/// </summary>
		private void ControlOnTouchUp()
		{
			virtualStick.OnTouchUpArrowAction();

			var type = player.StateContext.CurrentState.GetID();
			// Only a moving or idle player is idled and reported as stopped, with speed 0 at its
			// current position and facing.
			if (type == CharacterState.ID.Move || type == CharacterState.ID.Idle)
			{
				player.Idle();
				m_Manager.SendViewEvent(new SendPlayerMoveViewEvent(isWalk: false, direction: player.transform.forward, speed: 0, position: player.transform.position), ControllerFilter.All);
			}
		}

		protected override void Move()
		{
			base.Move();

			var playerMove = player.StateContext.CurrentState as PlayerStateMove;
			// Movement is broadcast only when the base Move leaves the player in PlayerStateMove,
			// and it uses that state's direction, speed and position.
			if (playerMove == null)
			{
				return;
			}
			m_Manager.SendViewEvent(new SendPlayerMoveViewEvent(isWalk: true, direction: playerMove.Direction, speed: playerMove.Speed, position: playerMove.PlayerPosition), ControllerFilter.All);
		}

		protected override void OnShortTap(Vector2 pos)
		{
			// A tap that hit a UI collider is left to the UI and sends no emotion.
			if (UICamera.lastHit.collider != null)
			{
				return;
			}
			m_Manager.SendViewEvent(new PlayEmotionViewEvent(Refer.EmotionType.HighFive), ControllerFilter.All);
		}

		protected override bool ShouldUpdateCamera()
		{
			return false;
		}
	}
}
