/*
 * Shows the reward dialog for a cleared bingo mission: the reward icon with its count and the
 * monster icon with its name, sliding in from the right. Closing it deactivates the dialog and
 * then runs the callback that was given to Open.
 */
using UnityEngine;
using System;

public class UI_MonsterBingoRewardDialog : MonoBehaviour
{
    [SerializeField] private GameObject m_Root;
    [SerializeField] private UI_PresentIcon m_RewardIcon;
    [SerializeField] private UILabel m_RewardLabel;
    [SerializeField] private UI_MonsterIcon m_MonsterIcon;
    [SerializeField] private UILabel m_MonsterName;

    private Action m_OnCloseButton;

    public void Open(MonsterBook.MonsterInfo monsterInfo, TownMissionModel.Param mission, Action onCloseButton)
    {
        gameObject.TrySetActive(true);
        m_OnCloseButton = onCloseButton;
        // The reward icon is enlarged 1.9 times, and the label joins the reward name with the
        // count formatted by the common number message.
        m_RewardIcon.SetPresent(UI_TownMissionIcon.ToIconInfo(mission), 0);
        m_RewardIcon.transform.localScale = Vector3.one * 1.9f;
        string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), mission.Num);
        m_RewardLabel.text = mission.rewardName + " " + message;
        m_MonsterIcon.SetMonsterInfo(monsterInfo);
        m_MonsterIcon.SetIconSize(180);
        m_MonsterIcon.SetRequestEnable(true);
        m_MonsterIcon.Setup();
        m_MonsterName.text = monsterInfo.name;

        Open_Impl();
    }

    private void Open_Impl()
    {
        // Moves the root 800 units to the right of its current local position and tweens it back
        // over 0.5 seconds; the target is read again each time Open runs.
        Vector3 pos = m_Root.transform.localPosition;
        m_Root.transform.localPosition = pos + Vector3.right * 800f;
        iTween.MoveTo(m_Root, iTween.Hash("position", pos, "islocal", true, "time", 0.5f));
    }

    public void Close()
    {
        // The callback runs after the dialog is hidden, whether it was closed by the button or by
        // a direct Close call.
        gameObject.TrySetActive(false);
        Util.SafeInvoke(m_OnCloseButton);
    }

    public void OnButton()
    {
        Close();
    }
}
