/// <summary>
/// Event carrying the Player array given at construction, tagged PopPlayers; the tournament
/// observer hands that array to its player-setup state.
/// </summary>
public class InGameEventPopPlayers : InGameEventBase
{
	#region Constructor

	public InGameEventPopPlayers( Player[] players )
	{
		this.players = players;
	}

	#endregion

	#region InGameEventBase

	public override InGameEventBase.Id EventId
	{
		get
		{
			return InGameEventBase.Id.PopPlayers;
		}
	}

	#endregion

	#region Property

	public Player[] players { get; private set; }

	#endregion
}
