namespace CoopPortal
{
	/// <summary>
	/// ルーム参加ステートクラス
	/// </summary>
	public class StateJoinRoom : StateBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateJoinRoom(ModelManager owner)
			: base(owner)
		{
		}

		/// <summary>
		/// このステートのタグを返す
		/// </summary>
		public override int GetID()
		{
			return (int)CoopStateId.JoinRoom;
		}

		/// <summary>
		/// ステートの開始
		/// </summary>
		/// <param name="prev_state">直前のステートクラス</param>
		public override void OnEnter(IState prev_state)
		{
			// Clear the invite code before creating the room.
			m_Owner.Portal.SetInviteCode(string.Empty);
			m_Owner.CreateRoom( OnlineMode.None );
			this.Room.StartRefreshRoomInfo();
		}

		/// <summary>
		/// 次のステートクラス
		/// </summary>
		/// <returns>次のステートクラス</returns>
		protected override IState GetNextState()
		{
			// Moves to StateRoom on the first Update without waiting for the room info refresh.
			return new StateRoom(m_Owner);
		}

		/// <summary>
		/// ルームクラスへのアクセサ
		/// </summary>
		public RoomModel Room
		{
			get
			{
				return this.m_Owner.Room;
			}
		}
	}
}
