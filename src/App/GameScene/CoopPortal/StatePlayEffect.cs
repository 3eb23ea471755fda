/*
 * Plays a pending bingo result effect before the portal continues to StateBootMainState. Each
 * update asks GlobalDataManager for bingo info. When there is some, the info is taken and cleared,
 * the header and footer are hidden, and UI_BingoUtil plays the result under the system GUI parent.
 * m_isPlayEffect holds GetNextState in this state until the finish callback resets it.
 */
using UnityEngine;

namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  XP演出再生ステート
    */
    //----------------------------------------------------------------------------
    public class StatePlayEffect : StateBase
    {
        /// <summary>
        /// True from the start of playback until the callback passed to UI_BingoUtil runs; it
        /// blocks a second playback and the transition.
        /// </summary>
        private bool m_isPlayEffect;

        public StatePlayEffect( ModelManager owner ) : base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.PlayEffect;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if( m_isPlayEffect )
            {
                return;     // 再生中
            }
            // ビンゴ演出
            if( Singleton<GlobalDataManager>.I.HasBingoInfo() )
            {
                PlayBingoEffect();
                return;
            }
        }

        protected override IState GetNextState()
        {
            if( m_isPlayEffect )
            {
                return this;
            }

            // With no bingo info nothing sets the flag, so this transition is not held back.
            return new StateBootMainState( m_Owner );
        }

        private void SendCommonUIHideEvent()
        {
            // ヘッダー・フッターを非表示
            var eve = new CommonUIActivateEvent( true, true );
            eve.SetActive( CommonUIActivateEvent.Type.Header, false );
            eve.SetActive( CommonUIActivateEvent.Type.Footer, false );

            m_Owner.SendEventToView( eve );
        }

        #region 演出再生

        /// <summary>
        /// ビンゴ演出を再生
        /// </summary>
        void PlayBingoEffect()
        {
            m_isPlayEffect = true;
            SendCommonUIHideEvent();

            var bingoInfo = Singleton<GlobalDataManager>.I.GetBingoInfo();
            // Cleared right after it is read, so the next update does not start the same effect
            // again.
            Singleton<GlobalDataManager>.I.ClearBingoInfo();

            UI_BingoUtil.PlayResult(
                    bingoInfo,
                    Singleton<UIManager>.I.SystemGUIParent.transform,   // 親
                    ( bingoDispObj) =>
                    {
                        m_isPlayEffect = false;
                        GameObject.Destroy( bingoDispObj );     // ビンゴ表示だったら消す
                    }
            );
        }

        #endregion
    }
}
