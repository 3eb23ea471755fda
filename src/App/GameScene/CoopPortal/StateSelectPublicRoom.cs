/*
 * Requests the public room list, filtered by the owner's current room filter, and stores it on the
 * owner for the view. Each update sends the request unless a list is already stored, a request is
 * pending, or a previous one failed. A successful reply is turned into PublicRoomModel entries,
 * each with the friends found in that lobby. ERR_QUEST_NOT_OPEN and other errors show a dialog
 * whose button reloads the portal scene. GetNextState leaves when the join mode is no longer a
 * public one, and moves to StateSelectInviteRoom when an invite code is set.
 */
using System.Collections.Generic;
using System.Linq;

namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  公開部屋選択状態
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectPublicRoom : StateBase
    {
        /// <summary>
        /// True while a request is in flight, blocking further requests from OnUpdate.
        /// </summary>
        bool                        m_Requested;
        /// <summary>
        /// Set on either error branch; it stops further requests from this state while the reload
        /// dialog is shown.
        /// </summary>
        bool                        m_HasError;

        public StateSelectPublicRoom( ModelManager owner ) : base(owner)
        {
        }
        
        /// <summary>
        /// Lets the view tell whether a quest is selected; GetNextState uses the same check to
        /// choose the way back.
        /// </summary>
        public bool HasQuest
        {
            get{ return m_Owner.HasSelectQuest; }
        }

        public RoomFilter CurrentFilter
        {
            get{ return m_Owner.RoomFilter.GetFilter(); }
        }
        public LocationModel CurrentLocation
        {
            get{ 
                    return m_Owner.CurrentLocation; 
            }
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectPublicRoom;
        }

        protected override void OnUpdate()
        {
            if( CanRequest() )
            {
                RequestPublicRoomList();
            }
        }

        bool CanRequest() 
        {
            if( m_Owner.HasPublicRoomList )
            {
                return false;
            }
            if( m_Requested )
            {
                return false;
            }
            if( m_HasError )
            {
                return false;
            }
            return true;
        }

        protected override IState GetNextState()
        {
            if( IsCancel() )
            {
                // クエストが選択されている場合はクエスト選択へ
                if( m_Owner.HasSelectQuest )
                {
                    // With a quest chosen, the way back is join mode selection rather than quest
                    // selection.
                    return new StateSelectJoinMode(m_Owner);
                }
                // ロケーションへ戻る
                return new StateSelectLocation(m_Owner);
            }
            // 招待コードが入っていたら招待の状態へ移す
            if( m_Owner.Portal.HasInviteCode )
            {
                return new StateSelectInviteRoom(m_Owner);
            }
            return this;
        }

        bool IsCancel()
        {
            // Any join mode other than PublicRoom and PublicRoomNoQuest, including None, counts as
            // cancel.
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.PublicRoom )
            {
                return false;
            }
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.PublicRoomNoQuest )
            {
                return false;
            }
            return true;
        }

        void RequestPublicRoomList()
        {
            m_Owner.SetFrontalCollider(true);

            // The filter is read when the request is sent; only its tag, location id and quest
            // list go into the send data.
            var send = FilterToSendData(  m_Owner.RoomFilter.GetFilter() );

			// 一般一覧取得
            Singleton<NetworkManager>.I.Request<PublicRoomListModel.SendData, PublicRoomListModel>(
                                        PublicRoomListModel.URL,
                                        send,
                                        OnCompleteRequestPublicRoomList,
                                        string.Empty
                                      );
            m_Requested = true;
        }

        void OnCompleteRequestPublicRoomList( PublicRoomListModel model )
        {
            m_Owner.SetFrontalCollider(false);
            // ステートが切り替わってる
            if( this == null )
            {
                return;
            }
            m_Requested = false;
            
            switch( model.Error )
            {
            case App.Network.Error.None:
                PublicRoomModel[]   list = CreatePublicRoomList( model.result );
                m_Owner.SetPublicRoomList( list );
                break;
            // ロケーションやクエストが最新でない
            case App.Network.Error.ERR_QUEST_NOT_OPEN:
                // The two error branches differ only in the message text; both dialogs change to
                // the portal scene when their button is pressed.
                string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_NOQUEST_RELOAD);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg
                    , (sel)=> { Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Portal, true ); }
                ,false  );
                // Set right after the dialog opens, so OnUpdate sends no new request while the
                // dialog waits for the player.
                m_HasError = true;
                break;
            // その他エラー
            default:
                string msgOt = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_RELOAD);
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msgOt
                    , ( sel )=>{Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Portal, true );}
                ,false );
                m_HasError = true;
                break;
            }
        }

        private PublicRoomModel[] CreatePublicRoomList( PublicRoomListModel.Param param )
        {
            List<PublicRoomModel> list = new List<PublicRoomModel>();
            for( int i = 0; i < param.lobbies.Count; i++ )
            {
                LobbyInfo lobby = param.lobbies[i];
                // Each friend is matched against the lobby's host id and three guest ids; a lobby
                // with no match gets an empty array.
                HelperInfo[] friends = param.friends.Where( (u) => { return IsMember( lobby, u); }).ToArray();
                list.Add( new PublicRoomModel( m_Owner, lobby, friends ) );
            }
            return list.ToArray();
        }

        bool IsMember( LobbyInfo lobby, HelperInfo user )
        {
            if( user.userInfo.id == lobby.hostUserId )
            {
                return true;
            }
            if( user.userInfo.id == lobby.guestUserId1 )
            {
                return true;
            }
            if( user.userInfo.id == lobby.guestUserId2 )
            {
                return true;
            }
            if( user.userInfo.id == lobby.guestUserId3 )
            {
                return true;
            }
            return false;
        }

        private PublicRoomListModel.SendData FilterToSendData( RoomFilter filter )
        {
            PublicRoomListModel.SendData ret = new PublicRoomListModel.SendData();

            ret.filterTag = filter.filterTag;
            ret.locationId = filter.locationId;
            ret.questIds = filter.questList;

            return ret;
        }
    }
}
