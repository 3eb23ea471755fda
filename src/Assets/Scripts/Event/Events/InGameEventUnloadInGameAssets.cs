/// <summary>
/// Payload-free event tagged UnloadInGameAssets; the tournament observer answers it by entering its
/// result state.
/// </summary>
public class InGameEventUnloadInGameAssets : InGameEventBase
{
	#region Constructor

	public InGameEventUnloadInGameAssets()
	{
	}

	#endregion

	#region InGameEventBase

	public override InGameEventBase.Id EventId
	{
		get
		{
			return InGameEventBase.Id.UnloadInGameAssets;
		}
	}

	#endregion
}
