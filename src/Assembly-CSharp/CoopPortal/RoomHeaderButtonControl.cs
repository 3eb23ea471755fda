/*
 * Drives the buttons in a co-op room header. It shows the 2P or 4P layout, swaps the edit buttons
 * for their restricted versions, and sets the online button sprite and state by online mode. It
 * also sets the quest-change lock. Setup stores the room and the owner flag, which CanQuestChange
 * reads, so it must run before ChangePublishButton or ChangeQuestChangeLock. Clicks are forwarded
 * to the callbacks from AddListener; the restricted buttons only show a warning dialog.
 */
using UnityEngine;
using System;

namespace CoopPortal
{
    public class RoomHeaderButtonControl : MonoBehaviour
    {
        [SerializeField]
        GameObject m_EditRoot2P = null, m_EditRoot4P = null;

        [SerializeField]
        UIButton m_Coop2pOnlineButton = null;

        [SerializeField]
        UIButton m_Coop4OnlineButton = null;

        [SerializeField]
        UISprite m_Coop2pOnlineSprite = null;

        [SerializeField]
        UISprite m_Coop4OnlineSprite = null;


        //ルームのメンバー編成ボタン
        [SerializeField]
        UIButton m_EditChara = null , m_EditWeapon = null , m_EditDeck = null ;

        //ルーム受注状態での非活性ボタン
        [SerializeField]
        UIButton m_EditCharaRestricted = null, m_EditWeaponRestricted = null, m_EditDeckRestricted = null;

        [SerializeField]
        UI_LockButton m_Coop2QuestChangeLock = null , m_Coop4QuestChangeLock = null;

        /// <summary>
        /// The green sprite is used only in Follower mode; the other modes use the plain one.
        /// </summary>
        const string OnlineOpenSpriteName = "btn_online_open";
        const string OnlineOpenSpriteNameWhenFollowerPublish = "btn_online_open_green";

        System.Action m_OnCharaChange = null;
        System.Action m_OnWeaponChange = null;
        System.Action m_OnDeckChange = null;

        //オンライン編成の切り替えボタン
        System.Action m_OnClickOnline = null;

        //編成ボタンのイベント
        System.Action m_OnClickQuestChange = null;

        //自分がルームオーナーか
        bool m_IsRoomOwner = false ;

        /// <summary>
        /// False for a non-owner; for an owner it takes the value passed to ChangeQuestChangeLock.
        /// </summary>
        bool m_IsEnableQuestChange = false;

        public bool IsEnableQuestChange
        {
            get
            {
                return m_IsEnableQuestChange;
            }
        }

        /// <summary>
        /// Set by Setup and read by CanQuestChange, which fails if it is still null.
        /// </summary>
        public RoomModel m_room = null;


        /// <summary>
        /// Replaces all five callbacks; it does not add to them.
        /// </summary>
        public void AddListener(System.Action onCharaChange, System.Action onWeaponChange, System.Action onDeckChange , System.Action onClickOnline   , System.Action onClickQuestChange ) {
            m_OnCharaChange = onCharaChange;
            m_OnWeaponChange = onWeaponChange;
            m_OnDeckChange = onDeckChange;
            m_OnClickOnline = onClickOnline;
            m_OnClickQuestChange = onClickQuestChange;
        }



        /// <summary>
        /// The room's owner flag decides quest-change rights, while the online button's visibility
        /// asks CoopManager. Without auto matching the online buttons are hidden. The quest lock is
        /// set here and again in ChangePublishButton from the same room mode.
        /// </summary>
        public void Setup(RoomModel room)
        {
            m_EditRoot2P.gameObject.SetActive(room.IsCoop2p);
            m_EditRoot4P.gameObject.SetActive(!room.IsCoop2p);

            m_IsRoomOwner = room.IsRoomOwner;

            m_room = room;


            // 2Pと4Pでボタン配置が異なるので、初回作成時に作成データを選出する必要あり

            //クエスト変更の可否を再設定
            ChangeQuestChangeLock( CanQuestChange(room.OnlineMode ) );

            // 編成変更は可能に
            ChangeEnableEdit(true);

            if (room.IsAutoMatchingOpen) {
                
                //オンライン状態の通常表示
                m_Coop2pOnlineSprite.spriteName = OnlineOpenSpriteName;
                m_Coop4OnlineSprite.spriteName = OnlineOpenSpriteName;

                m_Coop2pOnlineButton.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
                m_Coop4OnlineButton.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            }
            else
            {
                m_Coop2pOnlineButton.gameObject.SetActive(false);
                m_Coop4OnlineButton.gameObject.SetActive(false);
            }

            ChangePublishButton(room.OnlineMode);
        }

        /// <summary>
        /// Each edit button and its restricted version are shown one at a time, never together.
        /// </summary>
        public void ChangeEnableEdit(bool canEditEquip)
        {
            if (canEditEquip)
            {
                m_EditChara.gameObject.SetActive(true);
                m_EditWeapon.gameObject.SetActive(true);
                m_EditDeck.gameObject.SetActive(true);
                m_EditCharaRestricted.gameObject.SetActive(false);
                m_EditWeaponRestricted.gameObject.SetActive(false);
                m_EditDeckRestricted.gameObject.SetActive(false);
            }
            else
            {
                m_EditChara.gameObject.SetActive(false);
                m_EditWeapon.gameObject.SetActive(false);
                m_EditDeck.gameObject.SetActive(false);
                m_EditCharaRestricted.gameObject.SetActive(true);
                m_EditWeaponRestricted.gameObject.SetActive(true);
                m_EditDeckRestricted.gameObject.SetActive(true);
            }


        }

        /// <summary>
        /// canChangeLock is false, so the lock icons are turned off and the code goes on to the
        /// owner check. A non-owner gets both lock objects hidden and the flag set false. An owner
        /// gets the flag set to isActive, with the buttons grayed out when it is false.
        /// </summary>
        public void ChangeQuestChangeLock(bool isActive)
        {


            bool canChangeLock = false;

            m_Coop2QuestChangeLock.SetActiveLockIcon(canChangeLock);
            m_Coop4QuestChangeLock.SetActiveLockIcon(canChangeLock);

            if (canChangeLock)
            {
                m_Coop2QuestChangeLock.SetGrayout(true);
                m_Coop4QuestChangeLock.SetGrayout(true);
                return;
            }


            // 自分がクリエイターでないなら変更不能
            if ( m_IsRoomOwner == false)
            {
                m_IsEnableQuestChange = false;
                m_Coop2QuestChangeLock.gameObject.SetActive(false);
                m_Coop4QuestChangeLock.gameObject.SetActive(false);
                return;
            }


            // そうでないなら、設定を以下に従う
            m_IsEnableQuestChange = isActive;
            m_Coop2QuestChangeLock.SetGrayout(!isActive);
            m_Coop4QuestChangeLock.SetGrayout(!isActive);
        }

        /// <summary>
        /// Returns false for a monthly boss room, for a non-owner, when the mode is Random, or when
        /// CoopManager's last mode was Random. Example: an owner in None mode whose last mode was
        /// Random gets false, so the quest button is grayed out.
        /// </summary>
        bool CanQuestChange( OnlineMode currentOnlineMode )
        {
            //クランボスは編成変更できない
            if ( m_room.GetMonthlyBossData() != null )
            {
                return false;
            }

            //クリエイターでないなら変更不能
            if (m_IsRoomOwner == false)
            {
                return false ;
            }

            // 公開サーバから切替ない
            if (currentOnlineMode == OnlineMode.Random)
            {
                return false;
            } 
            
            //最後のオンライン設定がランダムの場合、変更不能
            if (Singleton<CoopManager>.I.LastOnlineMode ==  OnlineMode.Random )
            {
                return false;    
            }
            
            return true   ; 
        }


        //フレンドの状態で後者の切り替えをできるようにするか
        public void ChangeEditActive( RoomSlotModel slot )
        {
            m_EditChara.isEnabled = slot.IsWait;
            m_EditWeapon.isEnabled = slot.IsWait;
            m_EditDeck.isEnabled = slot.IsWait;
        }

        
        
        /// <summary>
        /// Sets the quest lock first, then the sprite and state: None and Follower keep the online
        /// buttons pressable, and Random disables them.
        /// </summary>
        public void ChangePublishButton( OnlineMode onlineMode  )
        {
            ChangeQuestChangeLock(CanQuestChange(onlineMode));

            switch (onlineMode) {
                case OnlineMode.None:
                    //オンライン状態の通常表示
                    m_Coop2pOnlineSprite.spriteName = OnlineOpenSpriteName;
                    m_Coop4OnlineSprite.spriteName = OnlineOpenSpriteName;

                    //かつ通常状態に戻す
                    m_Coop2pOnlineButton.isEnabled = true;
                    m_Coop4OnlineButton.isEnabled = true;
                    break;
                case OnlineMode.Follower:
                    {
                        //オンライン状態の緑色の表示(公開中フォロワー)
                        m_Coop2pOnlineSprite.spriteName = OnlineOpenSpriteNameWhenFollowerPublish;
                        m_Coop4OnlineSprite.spriteName = OnlineOpenSpriteNameWhenFollowerPublish;

                        m_Coop2pOnlineButton.isEnabled = true;
                        m_Coop4OnlineButton.isEnabled = true;
                        break;
                    }
                case OnlineMode.Random:
                    {
                        //オンライン状態の通常表示
                        m_Coop2pOnlineSprite.spriteName = OnlineOpenSpriteName;
                        m_Coop4OnlineSprite.spriteName = OnlineOpenSpriteName;

                        //押せないように
                        m_Coop2pOnlineButton.isEnabled = false;
                        m_Coop4OnlineButton.isEnabled = false;

                        break;
                    }
            }
        }




        #region editcharabutton
        void OnButtonEquip(GameObject obj) {
            Util.SafeInvoke(m_OnWeaponChange);
        }

        /// <summary>
        /// The restricted buttons only show the restriction warning and call no callback.
        /// </summary>
        void OnButtonEquipResirict(GameObject obj) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE));
        }

        void OnButtonCharaChange(GameObject obj) {
            Util.SafeInvoke(m_OnCharaChange);
        }

        void OnButtonCharaChangeResirict(GameObject obj) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE));
        }


        void OnButtonCardEdit( GameObject obj ) {
            Util.SafeInvoke(m_OnDeckChange);
        }

        void OnButtonCardEditRestrict(GameObject obj) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE));
        }
        #endregion

        #region OnlineMode
        /// <summary>
        /// Util.SafeInvoke is used for every callback, so clicks before AddListener go to null
        /// fields.
        /// </summary>
        void OnButtonOpenOnline(GameObject obj) {
            Util.SafeInvoke(m_OnClickOnline);
        }
        #endregion


        //クエスト変更を開く
        void OnButtonQuestChange(GameObject obj)
        {
            Util.SafeInvoke(m_OnClickQuestChange);
        }
    }
}
