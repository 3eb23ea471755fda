/// <summary>
/// Hands a new TournamentStateResult back on its first Update, so the whole result sequence,
/// including the ranking request, runs again.
/// </summary>
public class TournamentStateResultRetry : StateBaseWithoutOwner
{
	private UI_InGameTournament m_UI;

	public TournamentStateResultRetry(UI_InGameTournament ui)
	{
		m_UI = ui;
	}
	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.ResultRetry;
	}

	public override IState Update()
	{
		return new TournamentStateResult(m_UI);
	}
}
