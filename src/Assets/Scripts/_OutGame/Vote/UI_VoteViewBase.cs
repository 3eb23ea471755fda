/*
 * Base for the vote screens. It holds the current vote data, sorts its candidates into fixed-slot
 * lists, tracks an asset bundle load, and offers static helpers for the ballot phase and the
 * total-vote text. Subclasses call Setup first, because every list builder reads m_CurrentData and
 * returns an empty list while it is null. Each list is built as an array sized to its slot count
 * and filled by looking up each candidate's rank info. Slots with no matching candidate stay null,
 * so callers must skip them. RequestAssetBundle sets two counters that IsCompleteLoad compares,
 * and on a failed load it asks the user to retry or abort.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UI_VoteViewBase : MonoBehaviour
{
    /// <summary>
    /// Prefix for the rank digit sprites; UI_VoteRankingNum appends one digit to it.
    /// </summary>
    public const string SPRITE_RANKING_NUM_HEADER = "rank_num_";
    /// <summary>
    /// Inspector-wired widgets for one featured candidate in a top view.
    /// </summary>
    [Serializable]
    protected class UnitInfo
    {
        public UISprite m_WeaponSprite;
        public UISprite m_ElementSprite;
        public UILabel m_SubNameLabel;
        public UILabel m_NameLabel;

        [SerializeField]
        private UITexture m_texPrimeLogo;

        public UI_VoteRankingNum m_RankNum;

        public void SetupCharacter(VoteTopModel.VoteCandicateInfo info,VoteTopModel.VoteRankInfo rankInfo)
        {
			// The rank badge is optional; when present it follows the global ballot phase rather
			// than a flag from the caller.
			if (m_RankNum != null)
			{
				m_RankNum.SetupRankSprite(rankInfo, UI_VoteViewBase.IsFinishBallot());
			}

            m_WeaponSprite.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.card.WeaponType);
            // An element type of zero or less hides the icon; type 3 would show the sprite
            // "att_03".
            if(info.card.elementType <= 0)
            {
                m_ElementSprite.gameObject.SetActive(false);
            }
            else
            {
                m_ElementSprite.gameObject.SetActive(true);
                m_ElementSprite.spriteName = "att_" + info.card.elementType.ToString("D2");
            }

            m_SubNameLabel.text = info.card.preName;
            m_NameLabel.text = info.card.name;    
        }

        public void SetPrimeLogoTexture(Texture logoTex)
        {
            // Leaves the logo hidden when this slot has no texture widget assigned.
            if (m_texPrimeLogo == null)
            {
                return;
            }
            m_texPrimeLogo.gameObject.SetActive(true);
            m_texPrimeLogo.mainTexture = logoTex;
            m_texPrimeLogo.MakePixelPerfect();
        }
    }


    [HideInInspector]
    public VoteTopModel.Param m_CurrentData;

	/// <summary>
	/// Both counters start at -1, so IsCompleteLoad already returns true before any load is
	/// requested.
	/// </summary>
	protected int m_LoadRequestCount = -1;
	protected int m_LoadCount = -1;

    public virtual void Setup(VoteTopModel.Param data)
    {
        m_CurrentData = data;
    }

	public static bool IsFinishBallot()
	{
		// With no current location, the ballot counts as finished.
		if(Singleton<GlobalDataManager>.I.m_CurrentLocation == null)
		{
			return true;
		}

		const int CAN_NOT_VOTE_NOW = 2;
		// Any status value of 2 or higher means voting is closed.
		return Singleton<GlobalDataManager>.I.m_CurrentLocation.status >= CAN_NOT_VOTE_NOW;
	}

    public virtual bool IsCompleteLoad()
    {
        // True after a full successful load or before any request; false while a load runs or
        // after a failed one, since m_LoadCount then stays 0.
        return m_LoadRequestCount == m_LoadCount;
    }

    protected List<VoteTopModel.VoteCandicateInfo> GetTopViewableAscendingOrderList()
    {
        List<VoteTopModel.VoteCandicateInfo> retlist = new List<VoteTopModel.VoteCandicateInfo>();

        if(m_CurrentData == null)
        {
            return retlist;
        }

        // Slot order follows topNpcIds, not rank: a candidate whose rank info names the second
        // listed NPC goes to slot 1.
        VoteTopModel.VoteCandicateInfo[] topInfos = new VoteTopModel.VoteCandicateInfo[m_CurrentData.topNpcIds.Count];

        var candidates = m_CurrentData.candidates;


        for(int index = 0; index < candidates.Count;++index)
        {
            var rankInfo = m_CurrentData.GetRankInfo(
                    candidates[index].userInfo.id);

            if(rankInfo != null && m_CurrentData.topNpcIds.Contains(rankInfo.npcUserId))
            {
                // If two candidates map to the same NPC id, the later one overwrites the slot.
                int topIndex = m_CurrentData.topNpcIds.IndexOf(rankInfo.npcUserId);

                topInfos[topIndex] = candidates[index];
            }
        }

        retlist.AddRange(topInfos);

        return retlist;
    }

    protected List<VoteTopModel.VoteCandicateInfo> GetBoarderInAscendingOrderList()
    {
        List<VoteTopModel.VoteCandicateInfo> retlist = new List<VoteTopModel.VoteCandicateInfo>();

        if(m_CurrentData == null)
        {
            return retlist;
        }

        var candidates = m_CurrentData.candidates;

        // Slot i holds rank i+1, so ranks 1 to boarder fill the array in rank order.
        VoteTopModel.VoteCandicateInfo[] boarderInInfos = new VoteTopModel.VoteCandicateInfo[m_CurrentData.boarder];

        for(int index = 0; index < candidates.Count;++index)
        {
            var rankInfo = m_CurrentData.GetRankInfo(
                    candidates[index].userInfo.id);

            if(rankInfo != null && rankInfo.rank <= m_CurrentData.boarder) 
            {
                int boarderIndex = rankInfo.rank - 1;

                boarderInInfos[boarderIndex] = candidates[index];
            }
        }

        retlist.AddRange(boarderInInfos);

        return retlist;
    }

    protected List<VoteTopModel.VoteCandicateInfo> GetBoarderOutAscendingOrderList()
    {
        List<VoteTopModel.VoteCandicateInfo> retlist = new List<VoteTopModel.VoteCandicateInfo>();

        if(m_CurrentData == null)
        {
            return retlist;
        }

        var candidates = m_CurrentData.candidates;

        // With no more candidates than the boarder, no one falls outside it.
        if(candidates.Count <= m_CurrentData.boarder)
        {
            return retlist;
        }

        VoteTopModel.VoteCandicateInfo[] boarderOutInfos = new VoteTopModel.VoteCandicateInfo[m_CurrentData.candidates.Count - m_CurrentData.boarder];

        for(int index = 0; index < candidates.Count;++index)
        {
            var rankInfo = m_CurrentData.GetRankInfo(
                    candidates[index].userInfo.id);

            if(rankInfo != null && rankInfo.rank > m_CurrentData.boarder)
            {
                // Ranks after the boarder are packed from slot 0: with a boarder of 5, rank 7 goes
                // to slot 1.
                int boarderOutIndex = rankInfo.rank - m_CurrentData.boarder - 1;

                boarderOutInfos[boarderOutIndex] = candidates[index];
            }
        }

        retlist.AddRange(boarderOutInfos);

        return retlist;
    }

    protected void RequestAssetBundle(List<string> paths)
    {
        // An empty path list starts nothing and leaves both counters as they were.
        if(paths.Count > 0)
        {
            m_LoadRequestCount = paths.Count;
            m_LoadCount = 0;

            StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (assets) =>
                {
                    // The load counts as done only when there is a result for every path;
                    // m_LoadCount then equals m_LoadRequestCount.
                    if(assets.results != null && assets.results.Count == paths.Count)
                    {
                        m_LoadCount = assets.results.Count;
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
                            {
                                if(sel == Dialog.Result.Yes) // Retry
                                {
                                    // Retry reissues the whole request, which resets both
                                    // counters.
                                    RequestAssetBundle(paths);
                                }
                                else // Abort
                                {
                                    // Abort releases the front collider, switches to the fatal
                                    // scene, and stops this view's coroutines.
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                    StopAllCoroutines();
                                }
                            });
                    }
                }, true, false, true, false));
        }
    }

	public static string GetTotalVoteNumString(bool isResult,VoteTopModel.VoteRankInfo rank)
	{
		string text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_LIST_ITEM_NUM);
		// During voting, the top three show the placeholder message instead of their count; in
		// results, and for ranks below third, the real number is shown.
		if (isResult || rank.rank > 3)
		{
			return string.Format(text, rank.voteNum);
		}
		else
		{
			return string.Format(text, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_LIST_ITEM_QUESTION));
		}
	}
}
