/*
 * This state handles a deck edit requested from the portal. On entry it disables the frontal
 * collider, clears the pending edit request and registers for out-game scene changes; it
 * unregisters on exit. Each frame it waits until the deck list unlocks, which marks editing as
 * started. When the list locks again, it returns to a selection state chosen by the current join
 * mode, unless an out-game scene change was seen. The order of transitions is therefore locked,
 * then unlocked, then locked again.
 */
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// ステート「制限付きデッキ編集」クラス。
	/// </summary>
	public class StateDeckEditRestrict : StateBase
	{
		/// <summary>
		/// Becomes true once an unlocked deck list is seen. It separates "not started yet" from
		/// "finished" when the list is locked.
		/// </summary>
		bool	m_IsEditing		= false;
		/// <summary>
		/// Set by the scene change listener and stops the return to a selection state.
		/// </summary>
		bool	m_IsGoToOutGame = false;

		public StateDeckEditRestrict(ModelManager owner) : base(owner)
		{

		}

		/// <summary>
		/// 現在のクエスト情報 LocationModelをくっつける。
		/// </summary>
		public LocationModel CurrentLocation
		{
			get
			{
				return m_Owner.CurrentLocation;
			}
		}

		/// <summary>
		/// このステートのタグを返す帝
		/// </summary>
		public override int GetID()
		{
			return (int)CoopStateId.DeckEditRestrict;
		}

		/// <summary>
		/// ステートの開始時に呼ばれる。
		/// </summary>
		/// <param name="prev_state">直前のステートクラス</param>
		public override void OnEnter(IState prev_state)
		{
			// 当たり判定を無効化する。
			m_Owner.SetFrontalCollider(false);
			// Clears the request so that StateCreateRoom, which checks IsRequestDeckEdit, does not
			// send control back here straight away.
			m_Owner.Portal.ClearRequestDeckEdit();

			m_Owner.SceneChangeListener.Add(OnOutGameChangeScene);
		}

		void OnOutGameChangeScene(SceneChangeListener.OnComplete onComplete)
		{
			m_IsGoToOutGame = true;
			// Calls onComplete so the scene change can continue.
			if (onComplete != null) onComplete();
		}

		public override void OnExit(IState next_state)
		{
			m_Owner.SceneChangeListener.Remove(OnOutGameChangeScene);
		}

		/// <summary>
		/// 次のステートを返す帝
		/// </summary>
		protected override IState GetNextState()
		{
			// デッキをいじってたのにロック状態に戻ったら終了
			if (this.m_IsEditing && m_Owner.User.DeckList.IsLock && !m_IsGoToOutGame)
			{
				// The list must have been unlocked first, or the initial locked state would end
				// the edit immediately.
				return GetBackState();
			}

			// デッキがロックされてないことを確認して、Editingフラグを立てる。
			if( !m_Owner.User.DeckList.IsLock && !m_IsEditing )
			{
				m_IsEditing = true;
			}

			return this;
		}

		private StateBase GetBackState()
		{
			// CreateRoom and RandomRoom both go back to join mode selection. Any mode not listed
			// keeps this state.
			switch (m_Owner.Portal.CurrentJoinMode)
			{
				case PortalModel.JoinMode.CreateRoom:
					return new StateSelectJoinMode(m_Owner);
				case PortalModel.JoinMode.RandomRoom:
					return new StateSelectJoinMode(m_Owner);
				case PortalModel.JoinMode.SpecificRoom:
					return new StateSelectSpecificRoom(m_Owner);
				case PortalModel.JoinMode.Invite:
					return new StateSelectInviteRoom(m_Owner);
				case PortalModel.JoinMode.RandomRoomNoQuest:
					return new StateSelectQuest(m_Owner);
				case PortalModel.JoinMode.SpecificRoomNoQuest:
					return new StateSelectSpecificRoom(m_Owner);
				case PortalModel.JoinMode.PublicRoom:
					return new StateSelectInviteRoom(m_Owner);
				case PortalModel.JoinMode.PublicRoomNoQuest:
					return new StateSelectInviteRoom(m_Owner);
				case PortalModel.JoinMode.FollowerRoom:
					return new StateSelectInviteRoom(m_Owner);
				case PortalModel.JoinMode.FollowerRoomNoQuest:
					return new StateSelectInviteRoom(m_Owner);
				case PortalModel.JoinMode.RematchGuest:
					return new StateSelectInviteRoom(m_Owner);
				default:
					return this;
			}
		}
	}
}
