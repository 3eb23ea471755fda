/*
 * Holds the difficulty step between location and quest selection. GetNextState sends the player
 * back to location selection when no location is chosen, and to child location selection when the
 * current location has children. Once a difficulty is set, it moves forward to StateSelectQuest.
 */
using System.Linq;

namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  選択難易度ステート 
    */ 
    //----------------------------------------------------------------------------
    public class StateSelectDifficulty : StateBase
    {
        public StateSelectDifficulty( ModelManager owner ) : base(owner)
        {
        }

        public LocationModel CurrentLocation
        {
            get{ return m_Owner.CurrentLocation; }
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectDifficulty;
        }
        
        protected override IState GetNextState()
        {
            if( !m_Owner.HasSelectLocation  )
            {
                return new StateSelectLocation(m_Owner);
            }
            // Checked before the difficulty, so a location with children never waits here for a
            // difficulty to be chosen.
            if( m_Owner.CurrentLocation.Children.Any() )
            {
                return new StateSelectChildLocation(m_Owner);
            }
            
            if( !m_Owner.HasSelectDifficult ) 
            {
                // 難易度の選択は何もしない
                // 画面タップでクエスト選択へ移行するのみ
                return this;
            }
            return new StateSelectQuest(m_Owner);
        }
    }
}
