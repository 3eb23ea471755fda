/*
 * Keeps the player in a coop room, with the room BGM and any pending room message. On entry it
 * remembers the current BGM, then plays CoopManager's lobby BGM when one is set or the portal song
 * otherwise, and shows the room message once in an OK dialog. While the owner has a room this
 * state stays. Once the room is gone, CancelRoom picks the way back from the current join mode,
 * resetting selections for the no-quest, invite and unlisted modes. On exit the remembered BGM
 * plays again and the last online mode is set to None.
 */
namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  ルーム状態
    */
    //----------------------------------------------------------------------------
    public class StateRoom : StateBase
    {
        /// <summary>
        /// BGM that was playing on entry; OnExit plays it again.
        /// </summary>
        string m_PrevBGM;

        public StateRoom( ModelManager owner ) : base(owner)
        {
        }
        public RoomModel Room
        {
            get{ return m_Owner.Room; }
        }

        public override int GetID()
        {
            return (int)CoopStateId.Room;
        }

        public override void OnEnter( IState prev_state )
        {
            m_PrevBGM = Singleton<SoundManager>.I.m_CurrentBgm;
            // A missing CoopManager and an empty lobby BGM name both fall back to the portal song.
            if(Singleton<CoopManager>.IsValid() && !string.IsNullOrEmpty(Singleton<CoopManager>.I.bgmNameLobby))
            {
                Singleton<SoundManager>.I.Play(Singleton<CoopManager>.I.bgmNameLobby, true, null, false);
            }
            else
            {
                Singleton<SoundManager>.I.Play( SoundManager.BGM.Song_Portal, true, null, false, -1 );
            }

            // ルーム内メッセージがあった場合表示
            if( Singleton<CoopManager>.IsValid()
             && !string.IsNullOrEmpty(Singleton<CoopManager>.I.RoomInfo.message) )
            {
                // The message is set to null after the dialog opens, so entering this state again
                // does not show it a second time.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,Singleton<CoopManager>.I.RoomInfo.message, null, false);
                Singleton<CoopManager>.I.RoomInfo.message = null;
            }
        }

        protected override IState GetNextState()
        {
            if( !m_Owner.HasRoom )
            {
                return CancelRoom();
            }

            return this;
        }

        StateBase CancelRoom()
        {
            // CreateRoom, SpecificRoom, FollowerRoom and RandomRoom go back to join mode selection
            // with their selections kept, and PublicRoom goes back to the public list.
            // SpecificRoomNoQuest, PublicRoomNoQuest and FollowerRoomNoQuest reset quest,
            // difficulty and location to -1 before returning to their room lists.
            // RandomRoomNoQuest resets only the quest and clears the join mode. Invite and any
            // unlisted mode reset all three and go to StateSelectSkip or StateSelectLocation.
            switch( m_Owner.Portal.CurrentJoinMode )
            {
            case PortalModel.JoinMode.CreateRoom:
                return new StateSelectJoinMode(m_Owner);			
            case PortalModel.JoinMode.SpecificRoomNoQuest:
                m_Owner.SetSelectQuest(-1, true);
                m_Owner.SetSelectDifficulty(-1);
                m_Owner.SetSelectLocation(-1, true);
                return new StateSelectSpecificRoom(m_Owner);			
            case PortalModel.JoinMode.SpecificRoom:
                return new StateSelectJoinMode(m_Owner);			
            case PortalModel.JoinMode.PublicRoom:
                return new StateSelectPublicRoom(m_Owner);			
            case PortalModel.JoinMode.PublicRoomNoQuest:
                m_Owner.SetSelectQuest(-1, true);
                m_Owner.SetSelectDifficulty(-1);
                m_Owner.SetSelectLocation(-1, true);
                return new StateSelectPublicRoom(m_Owner);			
            case PortalModel.JoinMode.FollowerRoom:
                return new StateSelectJoinMode(m_Owner);			
            case PortalModel.JoinMode.FollowerRoomNoQuest:
                m_Owner.SetSelectQuest(-1,true);
                m_Owner.SetSelectDifficulty(-1);
                m_Owner.SetSelectLocation(-1, true);
                return new StateSelectFollowerRoom(m_Owner);			
            case PortalModel.JoinMode.RandomRoom:
                return new StateSelectJoinMode(m_Owner);			
            case PortalModel.JoinMode.RandomRoomNoQuest:
                m_Owner.SetSelectQuest(-1,true);
                // The join mode is cleared because StateSelectQuest sends RandomRoomNoQuest
                // straight on to StateSelectRomdomRoom.
                m_Owner.Portal.SelectJoinMode(PortalModel.JoinMode.None);
                return new StateSelectQuest(m_Owner);			
            case PortalModel.JoinMode.Invite:
                m_Owner.SetSelectQuest(-1,true);
                m_Owner.SetSelectDifficulty(-1);
                m_Owner.SetSelectLocation(-1, true);
                m_Owner.Portal.SelectJoinMode(PortalModel.JoinMode.None);
                return new StateSelectSkip(m_Owner);			
            default:
                m_Owner.SetSelectQuest(-1,true);
                m_Owner.SetSelectDifficulty(-1);
                m_Owner.SetSelectLocation(-1, true);
                return new StateSelectLocation(m_Owner);			
            }
        }
        
        public override void OnExit( IState next_state )
        {
            // Plays the BGM saved in OnEnter, whichever state comes next.
            Singleton<SoundManager>.I.Play( m_PrevBGM, true, null, false );
            Singleton<CoopManager>.I.LastOnlineMode = OnlineMode.None;
        }
    }
}
