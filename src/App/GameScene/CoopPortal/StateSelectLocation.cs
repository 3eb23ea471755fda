/*
 * Root of the selection flow. It exposes the owner's location list, event data and location
 * categories to the view, and picks the next step from what has been selected. A chosen quest goes
 * to join mode, and a chosen location goes to its children or to difficulty. With nothing chosen,
 * the NoQuest join modes go straight to the specific, public or follower room states.
 */
using System.Linq;

namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  ロケーション選択状態
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectLocation : StateBase
    {
        public StateSelectLocation( ModelManager owner ): base(owner)
        {
        }

        /// <summary>
        /// Virtual, so a derived state can supply a different list.
        /// </summary>
        public virtual LocationModel[] LocationList
        {
            get{ return m_Owner.LocationList; }
        }

        public EventModel EventData
        {
            get{ return m_Owner.Event; }
        }

        public LocationCategoryData[] CategoryDatas
        {
            get { return m_Owner.CategoryDataList; }
        }

        public int CurrentLocationCategory
        {
            get { return m_Owner.CurrentLocationCategory; }
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectLocation;
        }


        protected override IState GetNextState()
        {
            // The quest is checked first, so a selection that already includes a quest skips the
            // location and difficulty steps.
            if( m_Owner.HasSelectQuest )
            {
                return new StateSelectJoinMode(m_Owner);
            }
            if( m_Owner.HasSelectLocation )
            {
                if( m_Owner.CurrentLocation.Children.Any() )
                {
                    return new StateSelectChildLocation(m_Owner);		
                }
                return new StateSelectDifficulty(m_Owner);
            }
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.SpecificRoomNoQuest )
            {
                return new StateSelectSpecificRoom(m_Owner);
            }
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.PublicRoomNoQuest )
            {
                return new StateSelectPublicRoom(m_Owner);
            }
            if( m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.FollowerRoomNoQuest )
            {
                return new StateSelectFollowerRoom(m_Owner);
            }
            return this;
        }
    }
}
