using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// メインステート起動ステートクラス
	/// </summary>
	public class StateBootMainState : StateBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateBootMainState(ModelManager owner) : base(owner)
		{
			
		}

		/// <summary>
		/// このステートのタグを返す帝
		/// </summary>
		public override int GetID()
		{
			return (int)CoopStateId.BootMainState;
		}

		/// <summary>
		/// 次のステートを返す帝
		/// </summary>
		protected override IState GetNextState()
		{
			// This transition happens on the first Update, so the header and footer show event is
			// sent at most once, and only on the skip path.
			if (this.IsNeedPlayEffect())
			{
				return new StatePlayEffect(m_Owner);
			}
			else
			{
				SendCommonUIShowEvent();
				return new StateSelectSkip(m_Owner);
			}
		}

		private void SendCommonUIShowEvent()
		{
			CommonUIActivateEvent e = new CommonUIActivateEvent(true, true);
			e.SetActive( CommonUIActivateEvent.Type.Header, true );
			e.SetActive( CommonUIActivateEvent.Type.Footer, true );
			m_Owner.SendEventToView(e);
		}

		/// <summary>
		/// BINGO情報が取得できているかどうか
		/// </summary>
		/// <returns>
		/// true : 取得できてる
		/// false : 取得できてない
		/// </returns>
		private bool IsNeedPlayEffect()
		{
			return GlobalDataManager.I.HasBingoInfo();
		}
	}
}
