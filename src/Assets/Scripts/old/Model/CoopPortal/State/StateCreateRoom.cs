namespace CoopPortal
{
	/// <summary>
	/// ルーム作成ステートクラス
	/// </summary>
	public class StateCreateRoom : StateBase
	{
		/// <summary>
		/// Stays null until the create-room callback sets it. Until then the state keeps returning
		/// itself.
		/// </summary>
		private StateBase m_NextState;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateCreateRoom(ModelManager owner)
			: base(owner)
		{
		}

		/// <summary>
		/// このステートのタグを返す帝
		/// </summary>
		public override int GetID()
		{
			return (int)CoopStateId.CreateRoom;
		}

		/// <summary>
		/// ステートの開始処理
		/// </summary>
		/// <param name="prev_state">直前のステートクラス</param>
		public override void OnEnter(IState prev_state)
		{
			this.RequestCreateRoom();
		}

		/// <summary>
		/// 次のステートクラスを返す
		/// </summary>
		/// <returns>次のステートクラス</returns>
		protected override IState GetNextState()
		{
			// 編集系のリクエストを受けていたら、標準編集シーンに遷移させる。
			if( this.m_Owner.Portal.IsRequestDeckEdit )
			{
				return new StateDeckEditRestrict( this.m_Owner );
			}
			if (this.m_NextState != null)
			{
				return this.m_NextState;
			}

			return this;
		}

		/// <summary>
		/// 公開ルームかどうか
		/// 派生クラスで変更する。
		/// </summary>
		/// <returns>
		/// true:公開ルーム
		/// false:非公開ルーム
		/// </returns>
		protected virtual bool IsPublished()
		{
			return false;
		}


		/// <summary>
		/// ルーム作成リクエスト
		/// </summary>
		private void RequestCreateRoom()
		{
			int questId = this.m_Owner.CurrentQuest.QuestId;

			// Begin is sent before the request. OnCompleteCreateRoom sends End or Failed.
			m_Owner.SendEventToView(new CreateRoomStatusEvent(CreateRoomStatusEvent.StatusType.Begin, m_Owner.Portal.CurrentJoinMode));
			CoopManager.I.CreateRoom(questId, OnCompleteCreateRoom, isPublished:this.IsPublished());
		}

		/// <summary>
		/// ルーム作成完了時処理
		/// </summary>
		/// <param name="isSuccess">
		/// true : 成功
		/// false : 失敗
		/// </param>
		private void OnCompleteCreateRoom(bool isSuccess)
		{
			CreateRoomStatusEvent.StatusType status = isSuccess ? CreateRoomStatusEvent.StatusType.End : CreateRoomStatusEvent.StatusType.Failed;
			m_Owner.SendEventToView(new CreateRoomStatusEvent(status, m_Owner.Portal.CurrentJoinMode));
			
			if (isSuccess)
			{
				this.m_NextState = GetJoinRoomState();
			}
			else
			{
				// リセットする
				this.m_NextState = new StateSelectJoinMode(this.m_Owner);
			}
		}

		protected virtual StateBase GetJoinRoomState()
		{
			return new StateJoinRoom(m_Owner);
		}
	}
}
