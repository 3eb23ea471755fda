/*
 * Drives the player slot views of a room. Setup registers each child view with the ViewManager,
 * gives view i slot i, then shows the leader's skill. A RefreshRoomInfo event refreshes only the
 * leader skill, and OnDestroy unregisters the child views. SetViewManager must run before Setup,
 * because Setup uses the manager.
 */
using UnityEngine;

namespace CoopPortal
{
public class RoomPlayerInfoList : MonoBehaviour, IView
{
    private ViewManager m_Manager;

	[SerializeField] private UI_PortalLeaderSkillItem m_LeaderSkillInfo;
    [SerializeField] private RoomPlayerInfoView[] m_PlayerInfoList = new RoomPlayerInfoView[0];
    
    public void SetViewManager( ViewManager viewManager )
    {
        m_Manager = viewManager;
    }

	public void RecvModelEvent( ModelEventBase evBase )
	{
		var eventId = evBase.GetEventId();
		switch( eventId )
		{
		case ModelEventId.RefreshRoomInfo:
		{
			var ev = (RefreshRoomInfoEvent)evBase;
			var leader = ev.Room.GetLeaderSlot();
			SetupLeaderSkill( leader );
		}break;
		default:
		break;
		}
	}

    public void Setup( RoomModel room )
    {
        for( int i = 0; i < m_PlayerInfoList.Length; ++i )
        {
            var info = m_PlayerInfoList[i];
			m_Manager.SetupView( info );
            info.Setup( i, room.SlotList[i] );
        }
		var leader = room.GetLeaderSlot();
		SetupLeaderSkill( leader );
    }

	private void SetupLeaderSkill( RoomSlotModel leaderSlot )
	{
		// Without a leader slot, the previous leader skill display is left as it is.
		if( leaderSlot != null )
		{
			m_LeaderSkillInfo.Setup( leaderSlot.Client.UnitParam );
		}
	}
    
    private void OnDestroy()
	{
		if( m_Manager != null )
		{
			for( int i = 0; i < m_PlayerInfoList.Length; ++i )
			{
				m_Manager.Unregister( m_PlayerInfoList[i] );
			}
		}
    }

}






}
