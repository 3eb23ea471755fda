/*
 * Shows a score-attack progress panel that either advertises the next reward (icon, count and the
 * score still needed) or, once no further score target remains, a completion label and stamp.
 * Tapping the panel opens a notification page. Setup must run before any tap, because it builds
 * the link URL and decides which widgets are visible. GetIconInfo turns the reward record into the
 * icon's info type, and SetRewardIconCount shows a quantity label only for countable reward types.
 */
using UnityEngine;

public class UI_ScoreAttackProgressNewsLink : MonoBehaviour {
    /// <summary>
    /// リンク先URL
    /// </summary>
    private string m_LinkUrl;
    /// <summary>
    /// 報酬アイテムのアイコン画像の管理オブジェクト
    /// </summary>
    [SerializeField]
    private UI_PresentIcon m_presentIcon;
    /// <summary>
    /// 報酬アイテムの数を表示するラベル
    /// </summary>
    [SerializeField]
    private UILabel m_labelRewardCount;
    /// <summary>
    /// 次回達成までに必要なスコア（値なし）を表示するラベル
    /// </summary>
    [SerializeField]
    private UILabel m_labelRequired;
    /// <summary>
    /// 次回達成までに必要なスコア（値）を表示するラベル
    /// </summary>
    [SerializeField]
    private UILabel m_labelRequiredVelue;
    /// <summary>
    /// 次回達成までに必要なスコア（報酬取得済みだった場合のスコア値を含めたラベル）
    /// </summary>
    [SerializeField]
    private UILabel m_labelRewardComplete;

    /// <summary>
    /// 最終報酬が取得済み場合のスタンプ画像オブジェクト
    /// </summary>
    [SerializeField]
    private UITexture m_textureStampRewardComplete;

    /// <summary>
    /// 各種設定
    /// </summary>
    /// <param name="progress">スコアアタックの達成度情報</param>
    public void Setup(LocationModel.ScoreAttackProgressUI progress, string linkUrl) {
        // The relative link path is appended to the app host and passed through ReplaceUrl. The
        // result is stored so that OnButton can open it later.
        m_LinkUrl = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + linkUrl);
        // A nextScore of zero means every reward is already claimed. In that case the
        // required-score labels and the icon are hidden, and the complete label and stamp are
        // shown instead.
        if (progress.nextScore == 0) {
            //全報酬取得済み
            m_labelRequired.enabled = false;
            m_labelRequiredVelue.enabled = false;
            m_labelRewardComplete.enabled = true;
            m_textureStampRewardComplete.enabled = true;
            m_presentIcon.gameObject.SetActive(false);
        } else {
            //次回報酬
            m_labelRequired.enabled = true;
            m_labelRequiredVelue.enabled = true;
            m_labelRewardComplete.enabled = false;
            m_textureStampRewardComplete.enabled = false;
            m_labelRequired.text = progress.previousText;
            // "{0:#,0}" groups thousands with the current culture's separator and drops decimals,
            // then the unit is appended. For example, 12500 with unit "pt" gives "12,500pt".
            m_labelRequiredVelue.text = string.Format("{0:#,0}{1}", progress.nextScore, progress.unit);
            m_presentIcon.gameObject.SetActive(true);
            

            // The icon info is built once and reused for the count label, so both see the same
            // reward type.
            UI_PresentIcon.IconInfo iconInfo = this.GetIconInfo(progress.nextCompensation);
            m_presentIcon.SetPresent(iconInfo, 0);
            this.SetRewardIconCount(iconInfo, progress.nextCompensation.num);
        }
    }
    /// <summary>
    /// UI_PresentIcon.IconInfo型に情報を変更して取得
    /// </summary>
    /// <param name="nextCompensation"></param>
    /// <returns></returns>
    private UI_PresentIcon.IconInfo GetIconInfo(LocationModel.ScoreAttackProgressUI.NextCompensation nextCompensation) {
        var iconInfo = new UI_PresentIcon.IconInfo();
        // The reward's type number is cast straight to the icon enum, so the two numberings must
        // line up.
        iconInfo.type = (UI_PresentIcon.IconInfo.Type)nextCompensation.type;
        iconInfo.id = nextCompensation.id;
        // idString is the id's decimal text, for example 105 becomes "105".
        iconInfo.idString = iconInfo.id.ToString();
        return iconInfo;
    }
    /// <summary>
    /// 報酬アイテム数の表示设定
    /// </summary>
    /// <param name="iconInfo"></param>
    /// <param name="num"></param>
    private void SetRewardIconCount(UI_PresentIcon.IconInfo iconInfo, int num) {
        // Only these five reward types show a count. Every other type disables the label, so a
        // count from an earlier Setup never lingers.
        if (iconInfo.type == UI_PresentIcon.IconInfo.Type.Crystal
            || iconInfo.type == UI_PresentIcon.IconInfo.Type.Gold
            || iconInfo.type == UI_PresentIcon.IconInfo.Type.Soul
              || iconInfo.type == UI_PresentIcon.IconInfo.Type.Item
                || iconInfo.type == UI_PresentIcon.IconInfo.Type.AdvancedJobItem) {
            m_labelRewardCount.enabled = true;
            // The reward count fills argument 0 of the localized CMN_NUM_X template.
            m_labelRewardCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), num);
        } else {
            m_labelRewardCount.enabled = false;
        }
    }
    /// <summary>
    /// ボタンタップ時
    /// </summary>
    private void OnButton() {
        // Nothing opens while no URL is stored, for example before Setup has run.
        if (string.IsNullOrEmpty(m_LinkUrl)) {
            return;
        }
        Singleton<NotificationManager>.I.Open(m_LinkUrl, null);
    }
}
