/*
 * Sends a rematch apply request with the portal's invite code and picks the next state from the
 * reply. The view is told that room creation began, and later whether it ended or failed; both
 * events carry the current join mode. The invite code is cleared either way. On success the room's
 * quest is set up from the room info and the state moves to StateJoinRoom; on failure it returns
 * to StateSelectLocation. Until the reply arrives, GetNextState keeps this state.
 */
namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  リマッチルーム作成
    */
    //----------------------------------------------------------------------------
    public class StateRematchApplyRoom : StateBase
    {
        /// <summary>
        /// Null until OnCompleteCreateRoom runs; GetNextState returns it once set.
        /// </summary>
        StateBase m_NextState;

        public StateRematchApplyRoom( ModelManager owner ) : base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.RematchApplyRoom;
        }

        public override void OnEnter( IState prev_state )
        {
            RequestRematchApply();
        }

        protected override IState GetNextState()
        {
            if( m_NextState != null )
            {
                return m_NextState;
            }
            
            return this;
        }

        /// <summary>
        /// リマッチ用部屋を作成する.
        /// </summary>
        private void RequestRematchApply()
        {
            m_Owner.SendEventToView(
                    new CreateRoomStatusEvent( 
                            CreateRoomStatusEvent.StatusType.Begin
                            , m_Owner.Portal.CurrentJoinMode )
                    );

            var inviteCode = m_Owner.Portal.InviteCode;
            // リマッチのリクエストを送信.
            Singleton<CoopManager>.I.RematchApply(
                    inviteCode,
                    OnCompleteCreateRoom
                    );
        }

        void OnCompleteCreateRoom(bool isSuccess)
        {
            var type = isSuccess ? CreateRoomStatusEvent.StatusType.End : CreateRoomStatusEvent.StatusType.Failed;

            // Cleared whatever the result, before the end or failure event is sent to the view.
            m_Owner.Portal.SetInviteCode( string.Empty );

            m_Owner.SendEventToView(
                    new CreateRoomStatusEvent( 
                            type
                            , m_Owner.Portal.CurrentJoinMode )
                    );

            if( isSuccess )
            {
                // Mission data comes from coopList when it is non-null and otherwise from
                // coopEventList.
                var missionData = Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopList != null ? Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopList : Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopEventList;
                m_Owner.CreateAndSetQuestIfNeed(
                        missionData,
                        Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopQuest);
                m_NextState = new StateJoinRoom(m_Owner);
            }
            else
            {
                m_NextState = new StateSelectLocation(m_Owner);
            }
        }
    }
}
