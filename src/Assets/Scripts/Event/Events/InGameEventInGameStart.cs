/// <summary>
/// Payload-free event tagged InGameStart; the tournament observer answers it by building its UI and
/// ghost controller, then loading resources.
/// </summary>
public class InGameEventInGameStart : InGameEventBase
{
	#region Constructor

	public InGameEventInGameStart()
	{
	}

	#endregion

	#region InGameEventBase

	public override InGameEventBase.Id EventId
	{
		get
		{
			return InGameEventBase.Id.InGameStart;
		}
	}

	#endregion
}
