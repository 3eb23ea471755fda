/// <summary>
/// Resting state of the relay observer; it only reports the Idle ID.
/// </summary>
public class TowerRelayStateIdle : StateBaseWithoutOwner
{
	public TowerRelayStateIdle()
	{
	}

	// ステートID取得
	public override int GetID()
	{
		return (int)TowerRelayEventObserver.StateId.Idle;
	}
}
