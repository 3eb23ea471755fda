/*
 * Lets the player pick how to join once a location and a quest are chosen. OnEnter resets the
 * portal's join mode to None, so a mode left over from an earlier screen does not trigger a
 * transition. GetNextState falls back to location or quest selection when either is missing. It
 * then maps CreateRoom, PublicRoom, RandomRoom, SpecificRoom and FollowerRoom to their states; any
 * other mode keeps this state.
 */
namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  選択済みのクエストから入室条件の選択状態へ移行
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectJoinMode : StateBase
    {
        public StateSelectJoinMode( ModelManager owner ): base(owner)
        {
        }

        public LocationModel CurrentLocation
        {
            get{ return m_Owner.CurrentLocation; }
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectJoinMode;
        }

        public QuestModel CurrentQuest
        {
            get{ return m_Owner.CurrentQuest; }
        }

        public override void OnEnter( IState prev_state )
        {
            // 選択しているものを初期化
            m_Owner.Portal.SelectJoinMode(PortalModel.JoinMode.None);
        }

        protected override IState GetNextState()
        {
            if( !m_Owner.HasSelectLocation  )
            {
                return new StateSelectLocation(m_Owner);
            }

            if( !m_Owner.HasSelectQuest ) 
            {
                return new StateSelectQuest(m_Owner);
            }

            // NoQuest, Invite and RematchGuest modes have no case here, so setting them while in
            // this state causes no transition.
            switch( m_Owner.Portal.CurrentJoinMode )
            {
            case PortalModel.JoinMode.CreateRoom:
                return new StateCreateRoom(m_Owner);
            case PortalModel.JoinMode.PublicRoom:
                return new StateSelectPublicRoom(m_Owner);
            case PortalModel.JoinMode.RandomRoom:
                return new StateSelectRomdomRoom(m_Owner);
            case PortalModel.JoinMode.SpecificRoom:
                return new StateSelectSpecificRoom(m_Owner);
            case PortalModel.JoinMode.FollowerRoom:
                return new StateSelectFollowerRoom(m_Owner);
            }

            return this;
        }
    }
}
