/// <summary>
/// Event carrying the Monster passed at construction, tagged DestroyedMonster so receivers
/// switching on EventId can cast to it and read Target.
/// </summary>
public class InGameEventDestroyedMonster : InGameEventBase
{
	#region Constructor

	public InGameEventDestroyedMonster( Monster target )
	{
		Target = target;
	}

	#endregion

	#region InGameEventBase

	public override InGameEventBase.Id EventId
	{
		get
		{
			return InGameEventBase.Id.DestroyedMonster;
		}
	}

	#endregion

	#region Property

	public Monster Target { get; private set; }

	#endregion
}
