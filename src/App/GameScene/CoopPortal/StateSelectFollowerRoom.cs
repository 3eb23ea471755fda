/*
 * Fetches the list of rooms where mutual followers are host or guest, and stores it on the owner
 * for the view. Each update requests the list unless one is already stored, a request is pending,
 * or an earlier request failed. The reply is turned into PublicRoomModel entries, each paired with
 * the friends found in that lobby's host or guest slots. GetNextState leaves when the join mode is
 * no longer a follower mode, going to join mode or location selection according to the mode seen
 * on entry. It moves to StateSelectInviteRoom when an invite code is set.
 */
using System.Collections.Generic;
using System.Linq;

namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  フォロワー部屋選択状態
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectFollowerRoom : StateBase
    {
        /// <summary>
        /// True while a request is in flight; it stops OnUpdate from sending another.
        /// </summary>
        bool                        m_Requested;
        /// <summary>
        /// Set by a failed reply and not cleared in this class, so no further request is made from
        /// this state.
        /// </summary>
        bool                        m_HasError;
        /// <summary>
        /// Join mode captured in OnEnter; it decides the way back on cancel, because by then the
        /// current mode has already changed.
        /// </summary>
        PortalModel.JoinMode        m_StartJoinMode;

        public StateSelectFollowerRoom( ModelManager owner ) :base(owner)
        {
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
            return (int)CoopStateId.SelectFollowerRoom;
        }
        
        public override void OnEnter( IState prev_state )
        {
            m_StartJoinMode = m_Owner.Portal.CurrentJoinMode;
        }

        protected override void OnUpdate()
        {
            if( CanRequest() )
            {
                RequestFollowerRoomList();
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
                // Entered with FollowerRoom, the way back is join mode selection; entered with
                // FollowerRoomNoQuest or any other mode, it is location selection.
                if( m_StartJoinMode == PortalModel.JoinMode.FollowerRoom )
                {
                    return new StateSelectJoinMode(m_Owner);
                }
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
            if( m_Owner.Portal.CurrentJoinMode != PortalModel.JoinMode.FollowerRoom 
            &&  m_Owner.Portal.CurrentJoinMode != PortalModel.JoinMode.FollowerRoomNoQuest )
            {
                return true;
            }
            return false;
        }

        void RequestFollowerRoomList()
        {
            // Enabled for the length of the request; the reply handler disables it before anything
            // else.
            m_Owner.SetFrontalCollider(true);

            // フォロワー部屋一覧取得
            Singleton<NetworkManager>.I.Request<MutualFollowerRoomListModel>(
                                        MutualFollowerRoomListModel.URL,
                                        OnCompleteRequestFollowerRoomList,
                                        string.Empty
                                      );
            m_Requested = true;
        }

        void OnCompleteRequestFollowerRoomList( MutualFollowerRoomListModel model )
        {
            m_Owner.SetFrontalCollider(false);
            // ステートが切り替わってる
            if( this == null )
            {
                return;
            }
            m_Requested = false;
            
            if( model.Error != App.Network.Error.None )
            {
                // Setting the join mode to None makes IsCancel true, so after an error
                // GetNextState leaves this state.
                m_Owner.Portal.SelectJoinMode(PortalModel.JoinMode.None);
                m_HasError = true;
                return;
            }
            PublicRoomModel[] list = CreatePublicRoomList( model.result );
            m_Owner.SetPublicRoomList( list );
        }

        private PublicRoomModel[] CreatePublicRoomList( MutualFollowerRoomListModel.Param param )
        {
            List<PublicRoomModel> list = new List<PublicRoomModel>();
            for( int i = 0; i < param.lobbies.Count; i++ )
            {
                LobbyInfo lobby = param.lobbies[i];
                // Each friend is matched against the lobby's host id and three guest ids. A friend
                // can be listed under several lobbies, and a lobby with no match gets an empty
                // array.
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
    }
}
