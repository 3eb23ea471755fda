/*
 * Gives limit-break views a listener list and a way to notify it. Bind adds a listener once and
 * ignores repeats. RaiseEvent passes the argument to each listener in binding order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SoulBoard
{
    //********************************************************************************
    #region -> interface

    //! @brief UI表示を伴う操作系のビューのインターフェースを規定します。
    public abstract class LimitBreakViewBase : MonoBehaviour
	{
		private List<ILimitBreakViewEventListener> m_eventListenerList = new List<ILimitBreakViewEventListener>();

        //! @brief インスタンスに対するイベント リスナを登録します。
        public void Bind( ILimitBreakViewEventListener listener )
        {
            if ( m_eventListenerList.Contains( listener ) )
            {
                return; //-> チェック済みなので処理終わり
            }
            m_eventListenerList.Add( listener );
        }

        //! @brief イベントを通知します
        protected void RaiseEvent( ILimitBreakViewEventArg arg )
        {
            // The count is read once before the loop, so a listener bound during Raise isn't
            // notified of that event.
            for ( int cnt=0,max=m_eventListenerList.Count; cnt<max; cnt++ )
            {
                m_eventListenerList[cnt].Raise( arg );
            }
		}
	}

    #endregion
}
