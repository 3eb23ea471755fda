/*
 * Coroutine that opens the reward dialog. It resets the stored callbacks, page index and list
 * data, then collects reward infos from quest rewards, dungeon presents, area score rewards and
 * raid achievement rewards, in that order. It adds list data for each non-null info, and only
 * after that fires onOpenStart and plays the open animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UI_ResultRewardDialog
{
    /// <summary>
    /// 報酬を一覧に積んでから最初のページを出す
    /// </summary>
    IEnumerator IE_OpenImpl(
        QuestCompleteModel.ResultReward rewards,
        Action onOpenStart,
        Action onOpenComplete,
        Action<bool, bool, int> onClose)
    {
        m_RewardsData = rewards;
        m_CompleteHandle = onOpenComplete;
        m_CloseHandle = onClose;
        m_CurrentListItemIndex = 0;
        m_ListItemDataList.Clear();

        List<QuestCompleteModel.RewardInfo> infos = new List<QuestCompleteModel.RewardInfo>();
        if (rewards.questRewards != null) infos.Add(rewards.questRewards);
        if (rewards.dungeonPresents != null) infos.AddRange(rewards.dungeonPresents);
        if (rewards.areaScoreAchieveRewards != null) infos.AddRange(rewards.areaScoreAchieveRewards.getRewards);
        if (rewards.raidAchieveRewards != null && rewards.raidAchieveRewards.getRewards != null) infos.AddRange(rewards.raidAchieveRewards.getRewards);

        foreach (QuestCompleteModel.RewardInfo info in infos)
        {
            if (info != null)
            {
                // Each item is awaited before the next one starts, so list entries keep the
                // collection order.
                yield return StartCoroutine(addListItemData(info, info.message));
            }
        }

        Util.SafeInvoke(onOpenStart);
        yield return StartCoroutine(OpenAnimation());
    }
}
