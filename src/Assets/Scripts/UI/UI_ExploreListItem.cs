/*
 * Row in the exploration list. Open shows an exploration's name, recommendation, difficulty stars
 * and reward icons, then UpdateButton picks the look from the user's exploration record, or the
 * not-started look when there is none. While that record is in Progress, Update counts down each
 * frame; when time runs out it sets the record to Complete and redraws. Taps go to the callback
 * given to Open, along with both records, and GetSortPoint ranks rows by the same state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class UI_ExploreListItem : MonoBehaviour
{
#region SERIALIZE
    [SerializeField] public UILabel m_LabelName;
    [SerializeField] public UITexture m_TextureHeader;

    [SerializeField] private BoxCollider m_BoxcolliderButton;

    [SerializeField] private GameObject m_LabelNewObj;            // New表示オブジェクト
    [SerializeField] private GameObject m_LabelProgressObj;       // 配布中表示オブジェクト

    [SerializeField] private GameObject m_LabelCompleteObj;       // 完了表示オブジェクト
    [SerializeField] private GameObject m_LabelMapKeepObj;       // 探索済表示オブジェクト
    [SerializeField]
    public UILabel durationLabel;
    [SerializeField]
    public UILabel leftTimeLabel;
    [SerializeField]
    public UILabel m_CompleteLabel;
    [SerializeField]
    private GameObject m_DurationRootObj;
    [SerializeField]
    private GameObject m_LeftTimeRootObj;
    [SerializeField]
    public UILabel difficultyLabel;
    [SerializeField]
    public UILabel m_RecommendLabel;
    [SerializeField]
    private UISprite m_BgSprite;
    [SerializeField]
    private UISprite m_IconSprite;
    [SerializeField]
    private GameObject m_MainObj;
    [SerializeField]
    private GameObject m_SubObj;
    [SerializeField]
    private UISlider m_LeftTimeGuageSlider;
    [SerializeField]
    private GameObject m_IconRootObj;
    [SerializeField]
    private UIScrollBar m_ItemScrollBar;
    [SerializeField]
    private GameObject m_EventIcon;
    [SerializeField]
    private UISprite m_EventIconBGSprite;
    [SerializeField]
    private Color NormalColor;
    [SerializeField]
    private Color CompleteColor;
    [SerializeField]
    private Color MonsterColor;

#endregion

    /// <summary>
    /// Throws until Open has stored the exploration.
    /// </summary>
    public int exploreId { get { return m_ExploreInfo.id; } }
    private Action<ExploreModel.Param, UserExploreModel.Param> m_OnButton;
    private ExploreModel.Param m_ExploreInfo;
    private UserExploreModel.Param m_UserExplore;
    /// <summary>
    /// Only the keys are read here: SetDropIcons gives an icon only to reward ids that appear in
    /// this map.
    /// </summary>
    private static Dictionary<int, string> itemIdAtlasNameMap = new Dictionary<int, string>() { { 100110, "icon_rune_red" }, { 100120, "icon_rune_red" }, { 100130, "icon_rune_red" },
            { 100210, "icon_rune_orange" }, { 100220, "icon_rune_orange" }, { 100230, "icon_rune_orange" },
            { 100310, "icon_rune_redyellow" }, { 100320, "icon_rune_redyellow" }, { 100330, "icon_rune_redyellow" },
            { 100410, "icon_rune_green" }, { 100420, "icon_rune_green" }, { 100430, "icon_rune_green" },
            { 100510, "icon_rune_blue" }, { 100520, "icon_rune_blue" }, { 100530, "icon_rune_blue" },
            { 100610, "icon_rune_redpurple" }, { 100620, "icon_rune_redpurple" }, { 100630, "icon_rune_redpurple" },
            { 700110, "icon_w_rune_swd" }, { 700210, "icon_w_rune_glv" }, { 700310, "icon_w_rune_axe" }, { 700410, "icon_w_rune_lnc" },
            { 700510, "icon_w_rune_bow" }, { 700610, "icon_w_rune_rod" }, { 700710, "icon_w_rune_wswd" }, { 700810, "icon_w_rune_rrg" } };

    void Update()
    {
        if (m_UserExplore == null) return;
        if (m_UserExplore.CurrentStatus != UserExploreModel.Param.Status.Progress) return;

        // 残り時間の表示
        System.TimeSpan leftTime = m_UserExplore.GetRestTime();  
        m_LeftTimeGuageSlider.value = m_UserExplore.GetRestTimeRatio();

        // Time-out writes Complete into the shared record itself, so later frames stop at the
        // Progress check above and other views holding the record see the new state.
        if (leftTime.Ticks <= 0) { 
          //時間経過で完了状態に書き換え  表示更新はUpdateButton（）にて
          m_UserExplore.CurrentStatus = UserExploreModel.Param.Status.Complete;
          UpdateButton();
          return;
        }
        leftTimeLabel.text = UI_Explore.GetRemainingTimeString(leftTime);
    }

    public void Open(ExploreModel.Param exploreModel, UserExploreModel.Param userExplore, ExploreListModel.Param.ListData listData, Action<ExploreModel.Param, UserExploreModel.Param> onButton)
    {
        m_LabelName.text = exploreModel.name;
        m_RecommendLabel.text = exploreModel.recoText;
        m_LabelName.gameObject.SetActive(true);
        m_ExploreInfo = exploreModel;
        m_OnButton = onButton;
        m_UserExplore = userExplore;
        // Repeats the star once per difficulty point; for example, 3 gives "★★★" and 0 gives an
        // empty label. A negative value makes Insert throw.
        difficultyLabel.text = new StringBuilder().Insert(0, "★", exploreModel.difficulty).ToString();
        SetDropIcons();
        UpdateButton();
        // The event icon is only switched on, never off, so a reused row keeps it once set.
        if (listData.eventId >= 1)
        {
            SetUpEvent();
        }
    }
    /// <summary>
    /// Each call adds new icon objects under m_IconRootObj without removing earlier ones.
    /// </summary>
    private void SetDropIcons()
    {
        int index = 0;
        foreach (var id in m_ExploreInfo.rewardItems)
        {
            if (!itemIdAtlasNameMap.ContainsKey(id)) continue;
            // Caps the row at five icons (index 0 to 4); later matching ids are skipped.
            if (index > 4) continue;
            GameObject dropIcon = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreDropItem")) as GameObject;
            dropIcon.transform.parent = m_IconRootObj.transform;
            dropIcon.transform.localScale = Vector3.one;
            // Icons step 100 units to the right from x = -220; for example, index 0 sits at -220
            // and index 4 at 180.
            dropIcon.transform.localPosition = Vector3.left * 220 + Vector3.right * 100 * index;
            UI_ExploreDropItem item = dropIcon.GetComponent<UI_ExploreDropItem>();
            if (item != null)
            {
                item.SetItemIcon(id);
            }
            index += 1;
        }

    }

    /// <summary>
    /// Ranks rows: 0 for not started, 1 for not started and new, 2 for Progress, 3 for MapKeep, 4
    /// for Complete, and 0 for any other status.
    /// </summary>
    public int GetSortPoint()
    {
        if (m_UserExplore == null)
        {
            if (m_ExploreInfo.IsNew) return 1;
            return 0;
        }
        if (m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress) return 2;
        if (m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.MapKeep) return 3;
        if (m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Complete) return 4;
        return 0;
    }

    /// <summary>
    /// The label and icon choices read the integer status field, while the countdown and
    /// complete-label visibility read CurrentStatus. Any status other than Progress or Complete
    /// falls into the monster look with a full gauge.
    /// </summary>
    private void UpdateButton()
    {
        if (m_UserExplore != null)
        {
            m_LabelNewObj.SetActive(false);
            m_IconSprite.gameObject.SetActive(true);
            m_LabelProgressObj.SetActive(m_UserExplore.status == (int)UserExploreModel.Param.Status.Progress);
            m_LabelCompleteObj.SetActive(m_UserExplore.status == (int)UserExploreModel.Param.Status.Complete);
            m_LabelMapKeepObj.SetActive(m_UserExplore.status == (int)UserExploreModel.Param.Status.MapKeep);
            leftTimeLabel.gameObject.SetActive(m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress);
            m_CompleteLabel.gameObject.SetActive(!(m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress));
            m_DurationRootObj.SetActive(false);
            m_LeftTimeRootObj.SetActive(true);

            if (m_UserExplore.status == (int)UserExploreModel.Param.Status.Progress)
            {
                m_BgSprite.color = NormalColor;
                m_IconSprite.spriteName = "icon_hikousen";
            }
            else if (m_UserExplore.status == (int)UserExploreModel.Param.Status.Complete)
            {
                m_IconSprite.spriteName = "icon_takarabako";
                m_BgSprite.color = CompleteColor;
                m_LeftTimeGuageSlider.value = 1.0f;
            }
            else
            {
                m_BgSprite.color = MonsterColor;
                m_IconSprite.spriteName = "icon_monster";
                m_LeftTimeGuageSlider.value = 1.0f;
            }
        }
        else
        {
            m_BgSprite.color = NormalColor;
            m_IconSprite.spriteName = "icon_uketsuke";
            m_DurationRootObj.SetActive(true);
            m_LabelProgressObj.SetActive(false);
            m_LabelCompleteObj.SetActive(false);
            m_LabelMapKeepObj.SetActive(false);
            m_LabelNewObj.SetActive(m_ExploreInfo.IsNew);
            m_LeftTimeRootObj.SetActive(false);
            durationLabel.text = m_ExploreInfo.duration;
        }
    }

    public void OnButton()
    {
        // Requires Open to have set the callback; otherwise the call throws. The user record may
        // be null for an exploration that has not been started.
        m_OnButton(m_ExploreInfo, m_UserExplore);
    }

    /// <summary>
    /// Passing null switches the row back to the not-started look.
    /// </summary>
    public void UpdateInfo(UserExploreModel.Param userExplore)
    {
        m_UserExplore = userExplore;
        UpdateButton();
    }

    /// <summary>
    /// はてなボタンを押した時の処理
    /// </summary>
    public void ShowDescription(bool showDesc)
    {
        // The main and description objects are shown one at a time.
        m_MainObj.SetActive(!showDesc);
        m_SubObj.SetActive(showDesc);
    }

    public void SetUpEvent()
    {
        m_EventIcon.SetActive(true);
        m_EventIconBGSprite.spriteName = "icon_bg_event";
    }
}
