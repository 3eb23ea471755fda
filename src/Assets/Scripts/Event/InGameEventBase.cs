/// <summary>
/// Base of the in-game events: each subclass shown returns one fixed Id, which receivers switch on
/// before casting to the concrete type.
/// </summary>
public abstract class InGameEventBase
{
	#region Structer

	public enum Id
	{
		Base,
        InGameStart,
		ChangeStageManagerState,
		PopPlayers,
		UnloadInGameAssets,
		ChangeHandednessType,
		DestroyedMonster,
	}

	#endregion

	protected InGameEventBase()
	{
		
	}
	
	abstract public Id EventId { get; }
}
