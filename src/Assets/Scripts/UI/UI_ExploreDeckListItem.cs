/*
 * Shows one exploration deck: it builds a unit icon for each hand unit under preset parent slots
 * and, in List mode, tracks the exploration's remaining time every frame. Open stores the
 * exploration record and the mode, then calls UpdateDeckMember and, in List mode only, UpdateBtn.
 * Update, UpdateBtn and UpdateDeckMember all read the same stored record, so Open or
 * SetUserExplore must run before them. Tapping a unit icon opens the unit detail menu and shrinks
 * LogoObj until that menu closes. Quest mode fills the leader skill labels instead and skips the
 * timer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ExploreDeckListItem : MonoBehaviour
{

    [SerializeField]
    List<GameObject> m_HandUnitListItemParents;
    [SerializeField]
    UILabel m_LeaderSkillName;
    [SerializeField]
    UILabel m_LeaderSkillDescription;
    [SerializeField]
    private GameObject m_ProgressInfoObj; // 各種情報表示オブジェクト
    [SerializeField]
    private UILabel m_LabelLeftTime; //残り時間
    [SerializeField]
    private GameObject m_CompleteLabelObj; // 完了のラベル
    [SerializeField]
    private UISlider m_LeftTimeSlider;
    [SerializeField]
    private List<UISprite> m_HandUnitSpriteRestrictIcons;
    [SerializeField]
    private Color m_RestrictIconColor;
     
    /// <summary>
    /// Icons created by UpdateDeckMember; the icon at index i is parented under
    /// m_HandUnitListItemParents[i], and the whole list is destroyed and rebuilt on each call.
    /// </summary>
    private List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();

    private UserExploreModel.Param m_UserExplore;
    /// <summary>
    /// Stays -1 until Open copies the deck number from the exploration record.
    /// </summary>
    public int deckNo = -1;

    private ShowMode m_Mode;
    public GameObject LogoObj;

    public enum ShowMode
    {
        List,
        Quest
    }


    /// <summary>
    /// Hides LogoObj by scaling it to zero rather than deactivating it, and restores
    /// UI_ExploreMap.LOGO_SIZE to show it again; does nothing when LogoObj is unset.
    /// </summary>
    private void SetActiveLogoObj(bool active)
    {
        if(LogoObj != null)
        {
            var targetScale = active ? UI_ExploreMap.LOGO_SIZE : Vector3.zero;

            LogoObj.transform.localScale = targetScale;
        }
    }

    void Update()
    {
        if (m_Mode != ShowMode.List) return;
        if (m_UserExplore == null) return;
        // Outside Progress the gauge is pinned full, so idle or finished explorations show a full
        // bar.
        if (m_UserExplore.CurrentStatus != UserExploreModel.Param.Status.Progress)
        {
            m_LeftTimeSlider.value = 1.0f;
            return;
        }

        // 残り時間の表示
        System.TimeSpan leftTime = m_UserExplore.GetRestTime();
        m_LeftTimeSlider.value = m_UserExplore.GetRestTimeRatio();

        // Once the rest time reaches zero, the full bar and the complete label replace the
        // countdown; this code does not write the record's status.
        if (leftTime.Ticks <= 0)
        {
            m_LeftTimeSlider.value = 1.0f;
            m_LabelLeftTime.gameObject.SetActive(false);
            m_CompleteLabelObj.SetActive(true);
            return;
        }
        m_LabelLeftTime.text = UI_Explore.GetRemainingTimeString(m_UserExplore.GetRestTime());
    }

    /// <summary>
    /// Requires a non-null record, because its deckNo is read at once and UpdateDeckMember
    /// dereferences its deck.
    /// </summary>
    public void Open(UserExploreModel.Param userExplore, ShowMode mode)
    {
        this.deckNo = userExplore.deckNo;
        m_UserExplore = userExplore;
        m_Mode = mode;
        UpdateDeckMember();
        if (m_Mode == ShowMode.List)
        {
            UpdateBtn();
        }

    }

    /// <summary>
    /// Needs m_UserExplore to be set. Every existing icon is destroyed first, so each call spawns
    /// fresh prefab instances.
    /// </summary>
    public void UpdateDeckMember()
    {
        // 現在のメンバーを削除
        foreach (UI_UnitListItem item in m_HandUnitListItems)
        {
            Destroy(item.gameObject);
        }
        m_HandUnitListItems.Clear();
        var deck = m_UserExplore.deck;
        // Pairs each hand unit with its index so that icon i can be placed in parent slot i.
        foreach (var kvp in deck.HandUnits.Select((v, i) => new { v, i }))
        {
            UI_UnitListItem item = null;
            if (kvp.i < m_HandUnitListItems.Count)
            {
                item = m_HandUnitListItems[kvp.i];
            }
            else
            {
                // Hand units beyond the number of parent slots get no icon; for example, with 5
                // slots a sixth unit is skipped.
                if (kvp.i >= m_HandUnitListItemParents.Count)
                    continue;

                GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
                itemObject.transform.parent = m_HandUnitListItemParents[kvp.i].transform;
                itemObject.transform.localScale = Vector3.one;
                itemObject.transform.localPosition = Vector3.zero;
                item = itemObject.GetComponent<UI_UnitListItem>();
                m_HandUnitListItems.Add(item);
            }
            if (item == null)
                continue;
            var wk = kvp.v;
            item.Open(
                wk, UI_UnitListItem.ParamShowType.None, false
                , false, false, false
                , false, false
                , null, QuestModel.Param.TrialNpcIconType.NORMAL
                , false, 0
            );
            // Hides the logo while the unit detail is open and restores it from the menu's close
            // callback.
            System.Action<UI_UnitListItem> callback = (UI_UnitListItem item2) =>
            {
                SetActiveLogoObj(false);
                Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item2.m_Unit, ()=>{
                    SetActiveLogoObj(true);
                }
                );
            };
            item.m_OnClick = callback;
            item.ShowInMainDeckIcn(true);
        }

        // Leader skill labels are filled only in Quest mode; with no leader unit they keep their
        // previous text.
        if (m_Mode == ShowMode.Quest)
        {
            // リーダースキル
            var leader = deck.HandLeaderUnit;
            if (leader != null)
            {
                m_LeaderSkillName.text = leader.Card.LeaderSkillName;
                m_LeaderSkillDescription.text = leader.Card.LeaderSkillDescription;
            }
        }
    }

    /// <summary>
    /// Only swaps the record; nothing is redrawn until UpdateDeckMember or UpdateBtn is called.
    /// </summary>
    public void SetUserExplore(UserExploreModel.Param userEx){

      m_UserExplore = userEx;
    }

    public void UpdateBtn()
    {
        var status = m_UserExplore.CurrentStatus;

        // The info block is shown for Progress, Complete and MapKeep; the countdown label appears
        // only in Progress, and the complete label appears for Complete and MapKeep.
        m_ProgressInfoObj.SetActive(status == UserExploreModel.Param.Status.Progress || status == UserExploreModel.Param.Status.Complete || status == UserExploreModel.Param.Status.MapKeep);
        m_LabelLeftTime.text = UI_Explore.GetRemainingTimeString(m_UserExplore.GetRestTime());
        m_LabelLeftTime.gameObject.SetActive(m_UserExplore.CurrentStatus == UserExploreModel.Param.Status.Progress);
        m_CompleteLabelObj.SetActive(status == UserExploreModel.Param.Status.Complete || status == UserExploreModel.Param.Status.MapKeep);
    }

    /// <summary>
    /// Collects the names of shown units whose card is flagged as a deck member, in icon order; the
    /// result is empty before any icons exist.
    /// </summary>
    public List<string> GetMainDeckCharaNames()
    {
        List<string> ret = new List<string>();
        foreach(var unit in m_HandUnitListItems) {
            if (unit.m_Unit.Card.IsInDeckMember) {
                ret.Add(unit.m_Unit.Name);
            }
        }
        return ret;
    }
}
