/*
 * Lets the player choose among the children of the current location, and decides where to go next
 * from the owner's selections. LocationList exposes the children as an array for the view.
 * GetNextState checks these in order: a selected quest leads to join mode, a cleared location goes
 * back to location selection, a selected location without children goes to difficulty, and the
 * NoQuest join modes go to their room lists.
 */
using System.Linq;

namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  ロケーション選択状態
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectChildLocation : StateBase
    {
        public StateSelectChildLocation( ModelManager owner ):base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectChildLocation;
        }

        public LocationModel CurrentLocation
        {
            get{ return m_Owner.CurrentLocation; }
        }

        public LocationModel[] LocationList
        {
            // Builds a new array from the children on each read.
            get{ return m_Owner.CurrentLocation.Children.ToArray(); }
        }

        protected override IState GetNextState()
        {
            if( m_Owner.HasSelectQuest )
            {
                return new StateSelectJoinMode(m_Owner);
            }

            // ひとつ前に戻る
            if( !m_Owner.HasSelectLocation )
            {
                return new StateSelectLocation(m_Owner);
            }

            // 選択したロケーションに子供が無い場合は難易度選択へ
            if(m_Owner.HasSelectLocation && !m_Owner.CurrentLocation.Children.Any())
            {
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
