namespace CoopPortal
{
	/// <summary>
	/// ポータルのステート基底クラス
	/// </summary>
	public abstract class StateBase : IState
	{
		protected ModelManager m_Owner;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateBase(ModelManager owner)
		{
			this.m_Owner = owner;
		}

		/// <summary>
		/// このステートのタグを返す
		/// </summary>
		public abstract int GetID();

		/// <summary>
		/// ステートの開始処理
		/// </summary>
		/// <param name="prev_state">直前のステートクラス</param>
		public virtual void OnEnter(IState prev_state)
		{
		}

		/// <summary>
		/// ステートの終了処理
		/// </summary>
		/// <param name="next_state">次のステートクラス</param>
		public virtual void OnExit(IState next_state)
		{
		}

		public virtual void OnDrawGizmos()
		{
		}

		/// <summary>
		/// 毎フレームの処理
		/// </summary>
		protected virtual void OnUpdate()
		{
		}

		/// <summary>
		/// 次のステートを返す
		/// </summary>
		protected virtual IState GetNextState()
		{
			return this;
		}

		/// <summary>
		/// 更新して次のステートを返す
		/// </summary>
		public IState Update()
		{
			// OnUpdate runs before GetNextState. Returning this keeps the current state.
			this.OnUpdate();
			return this.GetNextState();
		}

		public void Start()
		{
		}

		public void FixedUpdate()
		{
		}
	}
}
