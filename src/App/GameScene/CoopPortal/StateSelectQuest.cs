/*
 * Holds quest selection after location and difficulty. GetNextState checks these in order: with
 * neither a difficulty nor a location it returns to location selection, and with a location but no
 * difficulty it returns to difficulty selection. A selected quest leads to join mode selection.
 * The RandomRoomNoQuest join mode goes on to random room selection without a quest.
 */
namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  クエスト選択状態 
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectQuest : StateBase
    {
        public StateSelectQuest( ModelManager owner ) : base(owner)
        {
        }

        public LocationModel CurrentLocation
        {
            get{ return m_Owner.CurrentLocation; }
        }

        public DifficultModel CurrentDifficult
        {
            get{ return m_Owner.CurrentDifficult; } 
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectQuest;			
        }

        protected override IState GetNextState()
        {
            if( !m_Owner.HasSelectDifficult && !m_Owner.HasSelectLocation )  
            {
                return new StateSelectLocation(m_Owner);
            }
            if( !m_Owner.HasSelectDifficult ) 
            {
                return new StateSelectDifficulty(m_Owner);
            }

            if( m_Owner.HasSelectQuest ) 
            {
                return new StateSelectJoinMode(m_Owner);
            }
            // Reached only with a difficulty set and no quest. StateRoom clears this mode before
            // sending the player back here, so that return does not lead straight into random room
            // selection.
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.RandomRoomNoQuest )
            {
                return new StateSelectRomdomRoom(m_Owner);
            }
            return this;
        }
    }
}
