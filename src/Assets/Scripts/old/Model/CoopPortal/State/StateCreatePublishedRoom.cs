namespace CoopPortal
{
	/// <summary>
	/// ルーム作成(公開)ステートクラス
	/// </summary>
	public class StateCreatePublishedRoom : StateCreateRoom
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StateCreatePublishedRoom(ModelManager owner) : base(owner)
		{
		}

		/// <summary>
		/// 公開ルームかどうかは、派生クラスで変更する。
		/// </summary>
		/// <returns>
		/// true:公開ルーム
		/// false:非公開ルーム
		/// </returns>
		protected override bool IsPublished()
		{
			// Makes CreateRoom request a published room. On success, the state moves to
			// StateJoinPublishedRoom.
			return true;
		}

		protected override StateBase GetJoinRoomState()
		{
			return new StateJoinPublishedRoom(m_Owner);
		}
	}
}
