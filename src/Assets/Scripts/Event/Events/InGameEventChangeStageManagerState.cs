/// <summary>
/// Event carrying the new and the previous StageManager state; the tournament observer switches
/// only on the new state (StageManagerStateId) to choose its next tournament state.
/// </summary>
public class InGameEventChangeStageManagerState : InGameEventBase
{
	#region Constructor

	public InGameEventChangeStageManagerState( StageManager.StateID stateId, StageManager.StateID prevStateId )
	{
		StageManagerStateId = stateId;
		StageManagerPrevStateId = prevStateId;
	}

	#endregion

	#region InGameEventBase

	public override InGameEventBase.Id EventId
	{
		get
		{
			return InGameEventBase.Id.ChangeStageManagerState;
		}
	}

	#endregion

	#region Property

	public StageManager.StateID StageManagerStateId { get; private set; }
	public StageManager.StateID StageManagerPrevStateId { get; private set; }

	#endregion
}
