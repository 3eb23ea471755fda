/*
 * One recommended-location row with a go button. Setup places the row and fills it, UpdateInfo
 * alone refreshes a reused row, and OnButton forwards taps to the stored callback.
 */
using System;
using UnityEngine;
using Message;

public class UI_TownMissionRecommendItem : MonoBehaviour
{
    #region Serialize variables

    [SerializeField] private UILabel m_LocationLabel = null;
    [SerializeField] private UIButton m_GoButton = null;

    #endregion

    #region Public variables

    /// <summary>
    /// Replaced on every UpdateInfo call, so only the latest callback fires.
    /// </summary>
    public Action m_OnClickGoButton = null;
    /// <summary>
    /// Index passed in by the caller; it stays -1 until UpdateInfo runs.
    /// </summary>
    public int Index = -1;
    public readonly int HEIGTH = 55;

    #endregion

    #region Public functions

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="locationName">ロケーション名</param>
    /// <param name="link">リンクリスト</param>
    public void Setup(int i, string locationName, TownMissionListModel.Param.RecommendDailyInfo.LinkList link, Vector3 pos, Action onClickGoButton)
    {
        transform.localPosition = pos;
        UpdateInfo(i, locationName, link, onClickGoButton);
    }

    /// <summary>
    /// ロケーション名
    /// </summary>
    /// <param name="locationName"></param>
    /// <param name="link"></param>
    public void UpdateInfo(int i, string locationName, TownMissionListModel.Param.RecommendDailyInfo.LinkList link, Action onClickGoButton)
    {
        m_OnClickGoButton = onClickGoButton;
        Index = i;

        // An empty or null location name hides the label instead of showing blank text.
        if (m_LocationLabel != null && !String.IsNullOrEmpty(locationName))
        {
            m_LocationLabel.text = locationName;
            m_LocationLabel.gameObject.SetActive(true);
        }
        else
        {
            m_LocationLabel.gameObject.SetActive(false);
        }

        // The go button is shown only when a link list is supplied.
        if (m_GoButton != null && link != null)
            m_GoButton.gameObject.SetActive(true);
        else
            m_GoButton.gameObject.SetActive(false);

    }

    public void OnButton()
    {
        // When no callback is stored, the tap is ignored.
        if (m_OnClickGoButton != null)
            m_OnClickGoButton();
    }

    #endregion
}
