/*
 * Adds the current rank and the exp to the next rank to the base score display, or closes at once
 * when no rank info arrives.
 */
using System;
using UnityEngine;

public class UI_SimpleHitScoreResultRank : UI_SimpleHitScoreResultSin2
{
    [SerializeField]
    protected UILabel m_labelNowRank;
    [SerializeField]
    protected UILabel m_labelNextExp;

    public override void Open(QuestCompleteModel.ScoreAttackRewards score, System.Action onClose)
    {

        // Without rank info, the callback is stored first so that Close can invoke it, and base
        // Open is skipped.
        if (score.rankInfo == null)
        {
            m_onClose = onClose;
            Close();
            return;
        }

        m_labelNowRank.text = score.rankInfo.nowRank.ToString();
        m_labelNextExp.text = score.rankInfo.nextExp.ToString();

        base.Open(score, onClose);
    }
}
