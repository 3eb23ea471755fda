/*
 * Joins a room with the invite code stored on the portal and chooses the next state from the
 * result. On entry it sets CoopManager's game type from the code's first digit, raises the frontal
 * collider, and calls JoinRoomWithCode with flags derived from the current join mode. A successful
 * join sets up the quest from the room info and leads to StateJoinRoom. A failure clears the code,
 * cancels any partly joined room and shows an OK dialog, then returns to the public or follower
 * room list or to StateSelectSkip. A pending deck edit request takes priority over all of this in
 * GetNextState.
 */
namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  招待コードで選択した部屋を選択する
    */
    //----------------------------------------------------------------------------
    public class StateSelectInviteRoom : StateBase
    {
        /// <summary>
        /// Set on a successful join, or when the failure dialog is closed; until then GetNextState
        /// keeps this state unless a deck edit is requested.
        /// </summary>
        StateBase           m_NextState;
        public StateSelectInviteRoom( ModelManager owner ) : base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectInviteRoom;
        }

        public override void OnEnter( IState prev_state )
        {
            IntoRoomWithInviteCode();
        }

        protected override IState GetNextState()
        {
            // デッキ編集リクエスト
            if( m_Owner.Portal.IsRequestDeckEdit )
            {
                // Checked before m_NextState, so a deck edit request wins even after the join
                // result is known.
                return new StateDeckEditRestrict(m_Owner);
            }

            if( m_NextState != null )
            {
                return m_NextState;
            }
            return this;
        }

        public void IntoRoomWithInviteCode()
        {
            // 招待コードを取得して部屋に入る
            var inviteCode = m_Owner.Portal.InviteCode;
            // The code must be non-empty and start with a digit, or Substring or int.Parse throws.
            // For example, a code beginning with 1 sets gameType to the enum value 1.
            Singleton<CoopManager>.I.gameType = (CoopManager.GameType)int.Parse(inviteCode.Substring(0,1));
            // isInvite is true for the public and follower modes and false for the Invite mode
            // itself. The follower flag and the rematch guest flag are passed as separate
            // arguments.
            bool isInvite = IsFollowerRoom() || IsPublicRoom();
            m_Owner.SetFrontalCollider(true);
            Singleton<CoopManager>.I.JoinRoomWithCode(inviteCode,
                    isInvite,
                        IsFollowerRoom(),
                        IsRematchGuest(),
                        global::RoomModel.SlotInfo.Status.WAITING ,
                        OnCompleteIntoInviteRoom
                    );
        }
        
        void OnCompleteIntoInviteRoom(App.Network.Error joinRet)
        {   
            m_Owner.SetFrontalCollider(false);
            //招待の場合は専用にしていた値をクリアする
            if(IsInvite())
            {
                // Only the Invite join mode clears the stored launch argument, and it does so
                // whether the join succeeded or failed.
                ClearGlobalCache();
            }
            //次の状態で使用するため値を保持
            string              message = string.Empty;
            CoopQuestModel.Mission      missionData;
            switch (joinRet)
            {
            case App.Network.Error.None:
                // Without coop quest info, the room's location and quest are copied into
                // GlobalDataManager and the quest is built with the current game type. With coop
                // quest info, the quest is built from coopList, or from coopEventList when
                // coopList is null.
                if(Singleton<CoopManager>.I.RoomInfo.coopQuestInfo == null)
                {
                    Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
                    Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
                    Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
                    m_Owner.CreateAndSetQuestIfNeed( Singleton<CoopManager>.I.RoomInfo.locationInfo, Singleton<CoopManager>.I.RoomInfo.questInfo, Singleton<CoopManager>.I.gameType );
                }
                else
                {   
                    missionData = Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopList != null ? Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopList : Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopEventList;
                    m_Owner.CreateAndSetQuestIfNeed( missionData, Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopQuest );
                }
                break;
            case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
                break;
            case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
                break;
            // ERR_QUEST_RESTRICT_VIOLATE and any unlisted error share the general join failure
            // message.
            case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
            default:
                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
                break;
            }

            // A non-empty message marks failure; the success case leaves it empty.
            if (!string.IsNullOrEmpty(message))
            {
                // 招待コードを消しておく
                 m_Owner.Portal.SetInviteCode( string.Empty );

                // すでに部屋に入っている可能性があるので
                // 入ろうとして失敗した状態から キャンセルできるかやり直してみる、、、
                Singleton<CoopManager>.I.CancelRoom(
                    //キャンセル成否に関わらずダイアログを表示
                    (bool ret)=>
                    {
                        // The dialog opens inside the cancel callback, whatever the cancel result.
                        // m_NextState is set only when the dialog closes, so the state waits here
                        // through both steps.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.OK
                            , message
                            , (Dialog.Result retDialog)=>
                                {
                                    if(IsPublicRoom())
                                    {
                                        // The stored list is dropped so that the list state
                                        // requests a fresh one; its CanRequest returns false while
                                        // a list is present.
                                        m_Owner.SetPublicRoomList( null );
                                        m_NextState = new StateSelectPublicRoom(m_Owner);
                                    }
                                    else if(IsFollowerRoom())
                                    {
                                        m_Owner.SetPublicRoomList( null );
                                        m_NextState = new StateSelectFollowerRoom(m_Owner);
                                    }
                                    else
                                    {
                                        m_NextState = new StateSelectSkip(m_Owner);
                                    }
                                }
                            , false  // ボタン音なしにする
                        );
                    }
                );
            }
            else
            {
                m_NextState = new StateJoinRoom(m_Owner);
            }
        }

        /// <summary>
        /// 招待処理用に保持しているグローバル変数を削除する
        /// </summary>
        private void ClearGlobalCache()
        {
            // The PlayerPrefs key name is looked up in m_AppArgKeys; deleting it and then calling
            // Save makes the removal persist.
            string KeyInviteToMulti = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI];
            //招待値を消しておく(起動時に消せないので再度起動できないようにしてあまった値を消す)
            UnityEngine.PlayerPrefs.DeleteKey(KeyInviteToMulti);
            UnityEngine.PlayerPrefs.Save();

            if (Singleton<OutGameManager>.IsValid())
            {
                //招待チェックを再度行うためキャッシュのリセットを通知する
                Singleton<OutGameManager>.I.Menu.RefreshBottomMenuNotificationIcons();
            }
        }

        bool IsPublicRoom()
        {
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.PublicRoom )
            {
                return true;
            }
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.PublicRoomNoQuest )
            {
                return true;
            }
            return false;
        }

        bool IsFollowerRoom()
        {
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.FollowerRoom )
            {
                return true;
            }
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.FollowerRoomNoQuest )
            {
                return true;
            }
            return false;
        }

        bool IsInvite()
        {
            return m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.Invite;
        }

        bool IsRematchGuest()
        {
            return m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.RematchGuest;
        }
    }
}
