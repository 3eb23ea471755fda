/*
 * Holds the portal's join choices (join mode, room number, invite code and deck-edit request) and
 * drives a state machine whose state changes are reported to the view. Start must be called first,
 * because Update returns early while no state is set. Each Update advances the machine one step,
 * and when the current state object differs afterwards it sends a ChangePortalStateEvent carrying
 * the new state and the previous one.
 */
namespace CoopPortal
{
  #region Models

  // ポータルのModelクラス
  public class PortalModel : ModelBase
  {
    public enum JoinMode
    {
      None,
      CreateRoom,
      SpecificRoom,
      SpecificRoomNoQuest,
      PublicRoom,
      PublicRoomNoQuest,
      FollowerRoom,
      FollowerRoomNoQuest,
      RandomRoomNoQuest,
      RandomRoom,
      Invite,
      RematchHost,
      RematchGuest
    }

    /// <summary>
    /// When no state is set, -1 is cast to CoopStateId, so callers get the value -1 until Start has
    /// run.
    /// </summary>
    public CoopStateId CurrentStateId{ get { return (CoopStateId)(m_StateMachine.CurrentState == null ? -1 : m_StateMachine.CurrentState.GetID()); } }
    public JoinMode CurrentJoinMode { get; private set; }
    public string RoomNo { get; private set; }
    public string InviteCode { get; private set; }
    public bool IsRequestDeckEdit { get; private set; }

    StateContext<ModelManager> m_StateMachine = new StateContext<ModelManager>();

    public bool HasRoomNo { get { return !string.IsNullOrEmpty( RoomNo ); } }
    public bool HasInviteCode { get { return !string.IsNullOrEmpty( InviteCode ); } }

    // コンストラクタ
    public PortalModel( ModelManager owner ) : base( owner )
    {
    }

    public void Start()
    {
      // The first state is StateStart, built with the owning ModelManager as its context.
      m_StateMachine.SetState( new StateStart( m_Owner ), true );
    }

    public override void Update()
    {
      if( m_StateMachine.CurrentState == null ){ return; }

      // States are compared by reference before and after the step, so moving to a new instance of
      // the same state class still raises the event.
      var preState = m_StateMachine.CurrentState;
      m_StateMachine.Update();
      var newState = m_StateMachine.CurrentState;

      if( preState != newState )
      {
        SendEventToView( new ChangePortalStateEvent( (StateBase)m_StateMachine.CurrentState, (StateBase)preState ) );
      }
    }

    public void SelectJoinMode( JoinMode joinMode )
    {
      this.CurrentJoinMode = joinMode;
    }

    public bool IsRematch()
    {
      // Only RematchHost and RematchGuest make this true; every other join mode, None included,
      // gives false.
      return CurrentJoinMode == JoinMode.RematchHost || CurrentJoinMode == JoinMode.RematchGuest;
    }

    public void SetRoomNo( string roomNo )
    {
      this.RoomNo = roomNo;
    }

    public void SetInviteCode( string inviteCode )
    {
      this.InviteCode = inviteCode;
    }

    public void RequestDeckEdit()
    {
      this.IsRequestDeckEdit = true;
    }

    public void ClearRequestDeckEdit()
    {
      this.IsRequestDeckEdit = false;
    }
  }

  #endregion
}
