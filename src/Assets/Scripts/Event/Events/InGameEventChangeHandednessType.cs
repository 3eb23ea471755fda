/// <summary>
/// Event carrying one left-or-right flag, tagged ChangeHandednessType so receivers switching on
/// EventId can cast to it and read IsLeft.
/// </summary>
public class InGameEventChangeHandednessType : InGameEventBase
{
	#region Constructor

	public InGameEventChangeHandednessType( bool isLeft )
	{
		IsLeft = isLeft;
	}

	#endregion

	#region InGameEventBase

	public override InGameEventBase.Id EventId
	{
		get
		{
			return InGameEventBase.Id.ChangeHandednessType;
		}
	}

	#endregion

	#region Property

	public bool IsLeft { get; private set; }

	#endregion
}
