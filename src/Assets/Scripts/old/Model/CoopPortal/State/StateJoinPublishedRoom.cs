namespace CoopPortal
{
	/// <summary>
	/// ルーム参加(公開)ステートクラス
	/// </summary>
	public class StateJoinPublishedRoom : StateJoinRoom
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateJoinPublishedRoom(ModelManager owner) : base(owner)
		{
		}

		/// <summary>
		/// ステートの開始
		/// </summary>
		/// <param name="prev_state">直前のステートクラス</param>
		public override void OnEnter(IState prev_state)
		{
			m_Owner.Portal.SetInviteCode(string.Empty);
			// Same as StateJoinRoom, except the room is created with OnlineMode.Random. The next
			// state is still StateRoom.
			m_Owner.CreateRoom( OnlineMode.Random );
			this.Room.StartRefreshRoomInfo();
		}
	}
}
