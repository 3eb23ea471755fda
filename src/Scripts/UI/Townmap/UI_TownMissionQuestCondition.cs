/*
 * Mission-list dialog variant for a quest's unlock conditions. Open records the quest challenge id
 * and completion callback, sets the condition title, builds the confirm dialog, activates itself
 * and then fills the mission list.
 */
using System;
using UnityEngine;
using Message;

public class UI_TownMissionQuestCondition : UI_TownMission
{
    /// <summary>
    /// 開く
    /// </summary>
    public void Open(int questChallengeId, Action<bool> onComplete)
    {
        m_CompleteCallback = onComplete;
        m_QuestChallengeId = questChallengeId;
        m_TitleLabel.text = MessageManager.I.GetMessage(Common_msg.TOWN_MISSION_TITLE_CONDITION);

        CreateConfirmDialog();

        gameObject.SetActive(true);

        SetupMissionList();
    }

    /// <summary>
    /// クエスト開放
    /// </summary>
    protected override void QuestUnlocked()
    {
        // When the quest unlocks, the base handling and Close run only after the player answers
        // Yes on the OK dialog.
        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, m_QuestUnlockedMessage, (ret) =>
        {
            if (ret == Dialog.Result.Yes)
            {
                base.QuestUnlocked();
                Close();
            }
        }, false);
    }

    /// <summary>
    /// ミッション数更新
    /// </summary>
    protected override void UpdateCountLabelText() 
    {
        m_CountLabel.text = string.Format(MessageManager.I.GetMessage(Common_msg.TOWN_MISSION_NUM_CONDITION), m_MissionNum);
    }
}
