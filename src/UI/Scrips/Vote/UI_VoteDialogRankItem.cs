/*
 * Fills one ranking row with the candidate's name, rank sprite and vote total. While voting is
 * open, the rank sprite of ranks 1 to 3 is rescaled to m_top3SizeDuringVoting; other ranks keep
 * their current scale.
 */
using UnityEngine;

using Param = VoteTopModel.Param;
using Rank = VoteTopModel.VoteRankInfo;
using Candicate = VoteTopModel.VoteCandicateInfo;

public class UI_VoteDialogRankItem : MonoBehaviour
{
    #region SerializeField

	[SerializeField] private UI_VoteRankingNum m_RankNum;
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UILabel m_TotalLabel;
    [SerializeField] private Vector3 m_top3SizeDuringVoting;
    #endregion

    public void Open(Candicate chara, Rank rank, bool isResult)
    {
        m_RankNum.SetupRankSprite(rank, isResult);
        if (isResult == false)
        {
            if (rank.rank <= 3)
            {
                m_RankNum.transform.localScale = m_top3SizeDuringVoting;
            }
        }
        m_NameLabel.text = chara.card.name;
        // 結果を見たときに獲得投票数表示数限界があるので表示する投票数を補正　
        m_TotalLabel.text = UI_VoteViewBase.GetTotalVoteNumString(isResult, rank);
    }
}
