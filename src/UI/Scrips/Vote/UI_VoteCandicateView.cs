/*
 * Builds the scrolling candidate list from the top down. A banner comes first, then the top three
 * rows. Next comes a separator line while voting is open, or a plain gap once results are out,
 * followed by the other in-border rows, the border line and the out-of-border rows. Row items are
 * kept in a pool by index and reused on later builds. Tapping an item goes to OnChangeViewBallot
 * unless the rank dialog is open, and "Button List" switches between the list and that dialog.
 */
using System.Collections.Generic;
using UnityEngine;

using Param = VoteTopModel.Param;
using Rank = VoteTopModel.VoteRankInfo;
using Candicate = VoteTopModel.VoteCandicateInfo;

public class UI_VoteCandicateView : UI_VoteViewBase
{
    private const int VOTE_LIST_COLLUMN = 2;
    /// <summary>
    /// Vertical layout in the scroll view's local units: the first row's y, the spacing between
    /// rows, and the extra gap on each side of a separator line.
    /// </summary>
    private const float VOTE_LIST_STAET_Y = 310f;
    private const float VOTE_LIST_MERGEN_Y = 138f;
    private const float VOTE_LIST_MERGEN_X = 170f;
    private const float VOTE_LIST_BOADER_MERGINE_Y = 20f;
    #region SerializeField

    [SerializeField] private UIScrollView m_ScrollView;
	[SerializeField] private GameObject m_BoarderLine;
    [SerializeField] private GameObject m_TopBoarderLine;
    [SerializeField] private UI_VoteDialogRank m_RankDialog;
    [SerializeField] private BoxCollider m_ScrollCollider;

    #endregion

    /// <summary>
    /// Item pool indexed by list position and reused across Setup calls.
    /// </summary>
    private List<UI_VoteListItem> m_CandicateList = new List<UI_VoteListItem>();
    /// <summary>
    /// Built once by CreateBanner and returned unchanged on every later call.
    /// </summary>
    private UITexture m_bannerCache = null;

    public System.Action<bool> OnOpenRankingDialog = null;
    public System.Action<Candicate> OnChangeViewBallot = null; // 投票アイテムを押した時に呼ばれる

    public override void Setup(Param data)
    {
        base.Setup(data);

        SetupCandicateList();
        m_RankDialog.gameObject.SetActive(false);
    }

    private void SetupCandicateList()
	{
        // Hidden while items are placed, then shown again at the end.
        m_ScrollView.gameObject.SetActive(false);

		var charaInGroups	= GetBoarderInAscendingOrderList();   // 1位が配列の最後にくるようになってる
		var charaOutGroups = GetBoarderOutAscendingOrderList();

        float startPosY = VOTE_LIST_STAET_Y;
        float mergenY = VOTE_LIST_MERGEN_Y;

        // バナー
        var banner = CreateBanner();
        if (banner != null)
        {
            banner.gameObject.transform.parent = m_ScrollView.transform;
            banner.gameObject.transform.localPosition = new Vector3(0f, startPosY, 0f);
            banner.gameObject.transform.localScale = Vector3.one;
            // The first row starts one banner height below the banner's position.
            startPosY -= banner.height;
        }
        // 〜3位（常に3人）
        int TOP3_NUM = 3;
        int i;
        // charaInGroups must hold at least three entries, or this indexing throws.
        for (i = 0; i < TOP3_NUM; i++)
		{
            if (i != 0)
            {
                startPosY -= mergenY;
            }
            var pos = new Vector3(0f, startPosY, 0f);
            SetupCharacterList(i, charaInGroups[i], pos);
        }
        // 投票結果の時のみ4位以下も3位以上と同様並びで表示する
        if (IsFinishBallot() == false)
        {
            m_TopBoarderLine.SetActive(true);
            // While voting is open, the separator sits half a row plus 20 below the third row, and
            // the next row starts the same distance further down. Example: 69+20+69+20 = 178 units
            // between the third and fourth rows, against 138 once results are out.
            startPosY -= mergenY / 2f + VOTE_LIST_BOADER_MERGINE_Y;
            m_TopBoarderLine.transform.localPosition = new Vector3(0f, startPosY, 0f);
            startPosY -= mergenY / 2f + VOTE_LIST_BOADER_MERGINE_Y;
        }
        else
        {
            startPosY -= mergenY;
        }

        // 4位以下（インデックスは3位からスタート）
        for(i = TOP3_NUM; i < charaInGroups.Count; i++)
		{
            if (i != TOP3_NUM)
            {
                startPosY -= mergenY;
            }
            var pos = new Vector3(0f, startPosY, 0f);
            SetupCharacterList(i, charaInGroups[i], pos);
        }

        // 境界線
        startPosY -= mergenY / 2f + VOTE_LIST_BOADER_MERGINE_Y;     // 下に線を引いて
        m_BoarderLine.transform.localPosition = new Vector3(0f, startPosY, 0f);

        // 境界線より下
        startPosY -= mergenY / 2f + VOTE_LIST_BOADER_MERGINE_Y; // 下がって、次のぶんを用意する

        // BoarderOut
        int cnt = charaInGroups.Count;
        // Out-of-border items take pool slots after the in-border ones. Example: with 8 in-border
        // candidates they use indices 8, 9, and so on.
        var list = charaOutGroups;
        for (int j = 0; j < list.Count; j++)
        {
            if (j != 0)
            {
                startPosY -= mergenY;
            }
            var pos = new Vector3(0f, startPosY, 0f);
            SetupCharacterList(j + cnt, list[j], pos);
        }

        m_ScrollView.gameObject.SetActive(true);
    }

    private void SetupCharacterList(int index, Candicate charaInfo, Vector3 pos)
	{
        var rank = m_CurrentData.GetRankInfo(charaInfo.userInfo.id);
        UI_VoteListItem currentItem = null;
        GameObject currentObject = null;

		// Indices arrive in order starting from 0, so appending a new prefab instance puts it at
		// this index.
		if (m_CandicateList.Count <= index)
		{
			currentObject = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/Vote/UI_VoteListItem"));
            currentItem = currentObject.GetComponent<UI_VoteListItem>();
            m_CandicateList.Add(currentItem);
        }
        else
        {
            currentObject = m_CandicateList[index].gameObject;
            currentItem = m_CandicateList[index];
        }

        currentObject.transform.parent = m_ScrollView.transform;
        currentObject.transform.localPosition = pos;
        // Every row is drawn at 90% scale.
        currentObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        var isFinish = IsFinishBallot();
        currentItem.Open(charaInfo, rank, OnSelectVoteCharacter, isFinish);
        // The prime logo goes only on the rank 1 row, only once results are out, and only when the
        // data has a logo texture.
        if (isFinish && rank.rank == 1 && m_CurrentData.HasPrimeLogoTex())
        {
            currentItem.SetPrimeLogoTexture(Singleton<ResourceManager>.I.Load(m_CurrentData.GetPrimeLogoTexPath()) as Texture);
        }
    }

    /// <summary>
    /// Picks the finish banner or the voting banner depending on IsFinishBallot. Returns null when
    /// that banner is absent, its path is empty, or loading fails. After the first success, the
    /// cached banner is returned no matter which state applies.
    /// </summary>
    private UITexture CreateBanner()
    {
        if (m_bannerCache != null)
        {
            return m_bannerCache;
        }

        string path;
        if (IsFinishBallot() == true)
        {
            if (m_CurrentData.HasFinishBanner() == false)
            {
                return null;
            }
            path = m_CurrentData.GetFinishBannerPath();
        }
        else
        {
            if (m_CurrentData.HasVotingBanner() == false)
            {
                return null;
            }
            path = m_CurrentData.GetVotingBannerPath();
        }

        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        
        var resource = Singleton<ResourceManager>.I.Load(path);
        if (resource)
        {
            var go = new GameObject("banner");
            m_bannerCache = go.AddComponent<UITexture>();
            m_bannerCache.mainTexture = (Texture2D)resource;
            // MakePixelPerfect sizes the widget from its texture, and that size is the height
            // SetupCandicateList uses to push the rows down.
            m_bannerCache.depth = 20;
            m_bannerCache.MakePixelPerfect();
        }

        return m_bannerCache;
    }

    public void OnSelectVoteCharacter(Candicate candicate)
    {
        // Item taps are ignored while the rank dialog is showing.
        if (m_RankDialog.gameObject.activeSelf)
        {
            return;
        }

        if (OnChangeViewBallot != null)
        {
            OnChangeViewBallot(candicate);
        }
    }

    public void OnButton(GameObject button)
    {
        switch (button.name)
        {
            // Switches between the scroll list and the rank dialog. The dialog reloads from
            // m_CurrentData each time it opens, and the callback receives true when the dialog is
            // now shown.
            case "Button List":
                if (m_RankDialog.gameObject.activeSelf == false)
                {
                    m_ScrollView.gameObject.SetActive(false);
                    m_RankDialog.gameObject.SetActive(true);
                    m_RankDialog.Open(m_CurrentData, IsFinishBallot());
                }
                else
                {
                    m_ScrollView.gameObject.SetActive(true);
                    m_RankDialog.gameObject.SetActive(false);
                }

                if (OnOpenRankingDialog != null)
                {
                    OnOpenRankingDialog(m_RankDialog.gameObject.activeSelf);
                }
                break;
        }
    }
}
