/// <summary>
/// Sets up the in-game relay UI on entry, then moves to idle through GetNextState on its first
/// Update; subclasses can hold the state by overriding that method.
/// </summary>
public class TowerRelayStateSetup : StateBaseWithoutOwner
{
	public TowerRelayStateSetup()
	{
	}

	// ステートID取得
	public override int GetID()
	{
		return (int)TowerRelayEventObserver.StateId.Setup;
	}

	public override void OnEnter( IState prev_state)
	{
		base.OnEnter(prev_state);

		// 中継UIのセットアップ
		Singleton<InGameManager>.I.InGameUI.SetupTowerRelay();
	}

	public override IState Update()
	{
		return GetNextState();
	}

	protected virtual IState GetNextState()
	{
		return new TowerRelayStateIdle();
	}
}
