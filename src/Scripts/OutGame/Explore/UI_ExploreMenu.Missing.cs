/*
 * Fills the explore list with one item per entry in m_ExploreModelParams, each paired with the
 * user's matching explore record if one exists. It also handles a pick from that list. Picking a
 * finished explore goes straight to its results. Otherwise, when a record exists its deck is
 * restored as the selected deck, and the view switches from the list to the deck.
 */
using UnityEngine;

public partial class UI_ExploreMenu
{
    // 探索一覧を作る
    private void SetUpExploreInfo(ExploreListModel.Param.ListData listData)
    {
        foreach (var explore in m_ExploreModelParams)
        {
            var go = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreListItem")) as GameObject;
            go.transform.parent        = m_PanelExploreList.transform;
            go.transform.localScale    = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            var item = go.GetComponent<UI_ExploreListItem>();
            // Find gives null when the user has no record for this explore, and the item receives
            // that null as its user data.
            item.Open(explore, m_UserExplores.Find(v => v.exploreId == explore.id), listData, OnSelectExplore);
            m_ExploreListItems.Add(item);
        }
        // The not-found label reflects the whole item list, including any items added before this
        // call.
        m_LabelNotFound.SetActive(m_ExploreListItems.Count == 0);
    }

    // 一覧の探索を選んだ：編成画面へ（帰ってきた部隊は成果へ）
    private void OnSelectExplore(ExploreModel.Param explore, UserExploreModel.Param userExplore)
    {
        currentExplore = explore;
        if (userExplore != null && userExplore.CurrentStatus == UserExploreModel.Param.Status.Complete)
        {
            LoadExploreComplete(userExplore.deckNo, false, true);	// 帰ってきた部隊：成果を受け取る
            return;
        }
        if (userExplore != null)
        {
            // The returning deck number is written into the shared save data before the deck list
            // is scrolled to it.
            Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo = userExplore.deckNo;
            SetDeckListPosition();
        }
        SetCurrentExploreInfo();
        ApplyLatestUserExploreData();
        m_ExploreListRootObj.SetActive(false);
        m_DeckRootObj.SetActive(true);
    }
}
