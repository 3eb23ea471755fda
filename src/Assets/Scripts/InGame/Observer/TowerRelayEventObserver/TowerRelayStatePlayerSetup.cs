/// <summary>
/// Attaches relay emotion animations to each popped player: one for sub-type 0, and a second for
/// the card's weapon sub-type when that sub-type is valid. All the work happens in OnEnter, and the
/// first Update returns GetNextState, which is idle by default, so the state lasts a single frame.
/// </summary>
public class TowerRelayStatePlayerSetup : StateBaseWithoutOwner
{
	private Player[] m_Players;

	public TowerRelayStatePlayerSetup( Player[] players)
	{
		m_Players = players;
	}

	// ステートID取得
	public override int GetID()
	{
		return (int)TowerRelayEventObserver.StateId.PlayerSetup;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		// 情熱時アニメーションセットアップ
		SetupCharacterAction();
	}

	public override IState Update()
	{
		return GetNextState();
	}

	private void SetupCharacterAction()
	{
		for (int i = 0; i < m_Players.Length; ++i)
		{
			Player p = m_Players[i];
			UnitModel.Param unitParam = p.unit;

			Singleton<CharacterManager>.I.AttachPlayerRelayEmotionAnime(p, 0);
			if (unitParam.Card.IsInvalidWeaponSubType == false)
			{
				Singleton<CharacterManager>.I.AttachPlayerRelayEmotionAnime(p, unitParam.Card.WeaponSubType);
			}
		}
	}

	protected virtual IState GetNextState()
	{
		return new TowerRelayStateIdle();
	}
}
