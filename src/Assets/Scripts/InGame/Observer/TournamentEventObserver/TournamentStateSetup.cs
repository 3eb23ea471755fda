/*
 * Builds the tournament ranking table after the base OnEnter has set up the relay UI, then waits
 * for the tournament UI to finish. The local player comes first at rank 1 with an empty clear-time
 * list. It is followed by one entry per ghost at rank i+2 with that ghost's clear times copied, so
 * three ghosts get ranks 2, 3 and 4. The ghost controller is initialised from the same list.
 */
using System.Collections.Generic;

// InGameLoad後、UI作ったりする
public class TournamentStateSetup : TowerRelayStateSetup
{
	private TournamentEventObserver m_Owner;

	protected IState m_NextState;

	public TournamentStateSetup(TournamentEventObserver owner)
	{
		m_Owner = owner;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.Setup;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter( prev_state );

		List<InGameManager.RankingInfo> rankingInfoList = new List<InGameManager.RankingInfo>();

		rankingInfoList.Add(new InGameManager.RankingInfo() {
			floorClearTimeList = new List<int>(),
			currentRank=1,
			prevRank=1
		});

		QuestGenerateModel.RankingEventInfo.Ghost[] ghosts = Singleton<InGameManager>.I.generate.rankingEvent.ghosts;
		for (int i = 0; i < ghosts.Length; ++i)
		{
			rankingInfoList.Add(new InGameManager.RankingInfo()
			{
				floorClearTimeList = new List<int>(ghosts[i].sTimes),
				currentRank=i+2,
				prevRank=i+2,
				ghostData = ghosts[i]
			});
		}

		Singleton<InGameManager>.I.tornamentInfo.rankingInfoList = rankingInfoList;

		// UI
		m_Owner.UI.SetupUI( () =>
		{
			m_NextState = new TournamentStateIdle();
		} );

		m_Owner.GhostController.Initialize( Singleton<InGameManager>.I.tornamentInfo.rankingInfoList );
	}
	/// <summary>
	/// Overrides the base's immediate move to idle, so this state holds until the SetupUI callback
	/// fires.
	/// </summary>
	protected override IState GetNextState()
	{
		if (m_NextState != null)
		{
			return m_NextState;
		}

		return this;
	}
}
