using UnityEngine;
namespace CoopPortal
{
	/// <summary>
	/// エラーステートクラス
	/// </summary>
	public class StateError : StateBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateError(ModelManager owner) : base(owner)
		{
		}

		/// <summary>
		/// モデルマネージャが初期化済みかどうか
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				return this.m_Owner.IsInitialized;
			}
		}

		/// <summary>
		/// このステートのタグを返す帝
		/// </summary>
		public override int GetID()
		{
			return (int)CoopStateId.Error;
		}

		/// <summary>
		/// 次のステートを返す
		/// </summary>
		protected override IState GetNextState()
		{
			// Never returns this. Every Update hands null to the caller.
			return null;
		}
	}
}
