/*
 * Holds the vote screen's shared state: the master data plus the selected section and match-up
 * indices. SelectedSection and SelectedMatchUp are read from these on demand, so the master data
 * and indices must be set before the views use them. The result helpers treat the last historyList
 * entry as the newest round and use section 0 for the round number and round type.
 * CreateTop3CharactersListInSelectedSectionCache fills a cached ranking from the final and the
 * third-place match.
 */
using System.Collections.Generic;

/// <summary>
/// ミニトランプ投票用ワークデータ
/// </summary>
public class VoteTournamentWork
{
	private VoteTournamentModel.Param		m_MasterData;


	/// <summary>
	/// ミニトランプ投票用マスタデータ
	/// </summary>
	public VoteTournamentModel.Param MasterData
	{
		get { return m_MasterData; }
	}



	/// <summary>
	/// マスタデータのセット
	/// </summary>
	/// <param name="param"></param>
	public void SetMasterData(VoteTournamentModel.Param param)
	{
		m_MasterData = param;
	}

	/// <summary>
	/// 投票セクションインデックス
	/// </summary>
	private int m_SelectedSectionIndex;

	/// <summary>
	/// 投票セクションインデックス取得、設定
	/// </summary>
	public int SelectedSectionIndex
	{
		get
		{
			return m_SelectedSectionIndex;
		}
		set
		{
			m_SelectedSectionIndex = value;
		}
	}

	/// <summary>
	/// 投票セクション取得
	/// </summary>
	public VoteTournamentModel.SectionInfo SelectedSection
	{
		get
		{
			// The index is used directly, so it must lie within sectionList.
			return m_MasterData.sectionList[m_SelectedSectionIndex];
		}
	}

	/// <summary>
	/// 選択セクション内上位3位以内のキャラクター情報リスト生成
	/// </summary>
	public void CreateTop3CharactersListInSelectedSection()
	{
		// Clearing first means the cache holds only this call's result. It gets up to three cards
		// in rank order, fewer when the final or third-place match is missing.
		m_Top3CharactersListInSelectedSectionCache.Clear();

		VoteTournamentModel.TournamentInfo result = FindLatestRoundResult(m_SelectedSectionIndex);

		// 決勝
		VoteTournamentModel.MatchUpInfo final = result.matchUpInfoList.Find((m) => { return m.roundType == 1; });
		if(final != null)
		{
			// The final's winner is added before its loser, so index 0 is first place and index 1
			// is second.
			m_Top3CharactersListInSelectedSectionCache.Add(SelectedSection.FindEntryChracter(final.matchUpCharaInfoList.Find((c) => { return c.IsWin == true; }).no));	// 1位
			m_Top3CharactersListInSelectedSectionCache.Add(SelectedSection.FindEntryChracter(final.matchUpCharaInfoList.Find((c) => { return c.IsWin == false; }).no));	// 2位
		}

		// 3位決定戦
		VoteTournamentModel.MatchUpInfo thirdPlace = result.matchUpInfoList.Find((m) => { return m.roundType == 3; });
		if(thirdPlace != null)
		{
			// Only the third-place winner is added, after the two finalists.
			m_Top3CharactersListInSelectedSectionCache.Add(SelectedSection.FindEntryChracter(thirdPlace.matchUpCharaInfoList.Find((c) => { return c.IsWin == true; }).no));
		}
	}


	/// <summary>
	/// 選択中のセクション情報から上位3位以内のキャラクター情報リスト
	/// </summary>
	private List<CardModel.Param> m_Top3CharactersListInSelectedSectionCache = new List<CardModel.Param>(3);


	/// <summary>
	/// 選択中のセクション内にある上位3位以内のキャラクター情報リスト
	/// </summary>
	public List<CardModel.Param> Top3CharactersListInSelectedSectionCache { get { return m_Top3CharactersListInSelectedSectionCache; } }


	/// <summary>
	/// 投票対戦選択先
	/// </summary>
	private int m_SelectedMatchUpIndex;


	/// <summary>
	/// 投票対象対戦情報インデックス取得、設定
	/// </summary>
	public int SelectedMatchUpIndex
	{
		get
		{
			return m_SelectedMatchUpIndex;
		}
		set
		{
			m_SelectedMatchUpIndex = value;
		}
	}

	/// <summary>
	/// 投票対象対戦情報取得
	/// </summary>
	public VoteTournamentModel.MatchUpInfo SelectedMatchUp
	{
		// The match-up comes from the section's current round list, not from its history.
		get { return SelectedSection.current.matchUpInfoList[m_SelectedMatchUpIndex]; }
	}

	/// <summary>
	/// 指定キャラ情報取得
	/// </summary>
	/// <param name="no"></param>
	/// <returns></returns>
	public CardModel.Param FindCardModelFromSelectedSection(int no)
	{
		// Returns null when no master data is set or the index is past the last section.
		if(m_MasterData == null || m_MasterData.sectionList.Count <= m_SelectedSectionIndex)
		{
			return null;
		}

		return SelectedSection.FindEntryChracter(no);
	}

	/// <summary>
	/// 最新の結果が出ているラウンド数を取得する
	/// </summary>
	/// <returns></returns>
	public int CalcLastResultRound()
	{
		if(HasResultRound() == false)
		{
			// 0 stands for no decided round yet.
			return 0;
		}

		// Section 0's newest history entry is taken as the round for all sections.
		return FindLatestRoundResult(0).round;
	}

	/// <summary>
	/// 最新の結果のラウンド種別を取得する
	/// </summary>
	/// <returns></returns>
	public int CalcLastResultRoundType()
	{
		if(HasResultRound() == false)
		{
			return 0;
		}

		// Keeps the smallest non-zero round type among the newest results; types 0, 3 and 1 give
		// 1, and all zeros give 0.
		int roundType = 0;

		var matchUpList = FindLatestRoundResult(0).matchUpInfoList;
		for(int i = 0; i < matchUpList.Count; ++i)
		{
			if(matchUpList[i].roundType != 0)
			{
				if(roundType == 0 || roundType > matchUpList[i].roundType)
				{
					roundType = matchUpList[i].roundType;
				}
			}
		}

		return roundType;
	}


	/// <summary>
	/// 指定セクションの特定の対戦リストリストの取得
	/// </summary>
	/// <param name="sectionIndex"></param>
	/// <returns></returns>
	public VoteTournamentModel.TournamentInfo FindLatestRoundResult(int sectionIndex)
	{
		List<VoteTournamentModel.TournamentInfo> historyList = m_MasterData.sectionList[sectionIndex].historyList;
		// The last entry is taken as the newest, so callers should check HasResultRound first,
		// because an empty history has no last entry.
		return historyList[historyList.Count - 1];
	}

	/// <summary>
	/// 結果が発生している(ラウンド進んでいる)かどうかの判定
	/// </summary>
	/// <returns>結果が確定しているラウンドが存在しているかどうか</returns>
	public bool HasResultRound()
	{
		// Only section 0's history is checked.
		return m_MasterData.sectionList[0].historyList.Count > 0;
	}

	/// <summary>
	/// 投票が終了しているかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsVoteEnd()
	{
		// Voting counts as ended whenever the master data says this is not an event vote.
		return !MasterData.IsEventVote;
	}
}
