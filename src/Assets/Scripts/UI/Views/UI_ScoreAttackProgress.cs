/*
 * Shows a player's total score and progress toward the next score reward. Setup is the entry
 * point. A nextScore of zero is treated as every reward earned: the bar is full, the complete
 * marks are shown and the reward icon is hidden. Otherwise it fills the bar, the required-score
 * text and the next reward's icon, plus a quantity for countable reward types.
 */
using UnityEngine;

/// <summary>
/// Show progress of my score
/// </summary>
public class UI_ScoreAttackProgress : MonoBehaviour {
    [SerializeField] private UILabel m_labelTotalRecord;
    [SerializeField] private UI_PresentIcon m_presentIcon;
    [SerializeField] private UILabel m_labelRewardCount;
    [SerializeField] private UISlider m_progressAchievement;
    [SerializeField] private UILabel m_labelRequiredVelue;
    [SerializeField] private GameObject m_spriteComplete;
    [SerializeField] private GameObject m_spriteNext;
    [SerializeField] private UITexture m_textureStampRewardComplete;


    public void Setup(LocationModel.ScoreAttackProgressUI progress) {
        // The "#,0" format adds group separators and no decimals, so 1234567 shows as 1,234,567 in
        // a comma-grouping culture.
        m_labelTotalRecord.text = progress.score.ToString("#,0");

        if(progress.nextScore == 0) {
            m_progressAchievement.value = 1.0f;
            m_labelRequiredVelue.enabled = false;
            this.m_spriteComplete.TrySetActive(true);
            m_textureStampRewardComplete.enabled = true;
            this.m_spriteNext.TrySetActive(false);
            m_presentIcon.gameObject.SetActive(false);
        } else {
            // The bar compares score earned since the last received reward with that span plus the
            // score still needed. For score 1500, received 1000 and next 300, that is 500 / 800 =
            // 0.625.
            int score = progress.score - progress.receivedScore;//進捗
            int nextScore = progress.nextScore + progress.score - progress.receivedScore;//最大
            m_progressAchievement.value = this.GetProgressAchievementValue(score, nextScore);

            // The label shows progress.nextScore, the score still needed, between the supplied
            // previous text and unit.
            m_labelRequiredVelue.text = string.Format("{0}  {1} {2}", progress.previousText, progress.nextScore.ToString("#,0"), progress.unit);

            this.m_spriteComplete.gameObject.TrySetActive(false);
            m_textureStampRewardComplete.enabled = false;
            this.m_spriteNext.TrySetActive(true);
            m_presentIcon.gameObject.SetActive(true);

            var iconInfo = this.GetIconInfo(progress.nextCompensation);
            m_presentIcon.SetPresent(iconInfo, 0);
            this.SetRewardIconCount(iconInfo, progress.nextCompensation.num);
        }
    }

    /// <summary>
    /// Builds icon info by casting the reward's numeric type to the icon type enum. idString is the
    /// id written in decimal.
    /// </summary>
    private UI_PresentIcon.IconInfo GetIconInfo(LocationModel.ScoreAttackProgressUI.NextCompensation nextCompensation) {
        UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
        iconInfo.type = (UI_PresentIcon.IconInfo.Type)nextCompensation.type;
        iconInfo.id = nextCompensation.id;
        iconInfo.idString = iconInfo.id.ToString();
        return iconInfo;
    }

    /// <summary>
    /// Only Crystal, Gold, Soul, Item and AdvancedJobItem rewards show a quantity, formatted with
    /// the CMN_NUM_X message; the count label is hidden for every other type.
    /// </summary>
    private void SetRewardIconCount(UI_PresentIcon.IconInfo iconInfo, int num) {
        if(iconInfo.type == UI_PresentIcon.IconInfo.Type.Crystal ||
            iconInfo.type == UI_PresentIcon.IconInfo.Type.Gold ||
            iconInfo.type == UI_PresentIcon.IconInfo.Type.Soul ||
            iconInfo.type == UI_PresentIcon.IconInfo.Type.Item ||
            iconInfo.type == UI_PresentIcon.IconInfo.Type.AdvancedJobItem) {
            m_labelRewardCount.enabled = true;
            m_labelRewardCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), num);
        } else {
            m_labelRewardCount.enabled = false;
        }
    }

    private float GetProgressAchievementValue(int score, int nextScore) {
        // The cast to float keeps the fraction; integer division would give 0 for any score below
        // nextScore.
        return score / (float)nextScore;
    }
}
