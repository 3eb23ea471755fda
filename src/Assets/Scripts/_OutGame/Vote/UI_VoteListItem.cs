/*
 * Fills one row of the vote candidate list from a candidate and its rank info, and switches the
 * row between a voting layout and a result layout. Open must run first. It stores the candidate
 * and the callback that OnButton later hands that candidate to, and it routes the unit icon's
 * click to OnShowDetail. The rank badge is drawn by UI_VoteRankingNum. The total-vote text comes
 * from UI_VoteViewBase.GetTotalVoteNumString, so top-three totals stay hidden until results.
 */
using System;
using UnityEngine;

public class UI_VoteListItem : MonoBehaviour
{
    [SerializeField]
    private UI_UnitListItem m_UnitListItem;
    [SerializeField]
    private UILabel m_UnitNameLabel;
    [SerializeField]
    private UILabel m_VoteNumLabel;
    [SerializeField]
    private UILabel m_VoteMyNumLabel;
    [SerializeField]
    private GameObject m_BallotButton;

    [SerializeField]
    private UISprite m_BgSprite;

    [SerializeField]
    private UI_VoteRankingNum m_RankNum;

    [SerializeField]
    private UITexture m_texPrimeLogo;

    [SerializeField]
    private Color m_topNameColor;
    [SerializeField]
    private Color m_topMyVoteNumColor;

    /// <summary>
    /// Candidate shown by this row; set in Open and passed back unchanged through OnButton.
    /// </summary>
    private VoteTopModel.VoteCandicateInfo m_CandicateInfo;
    private Action<VoteTopModel.VoteCandicateInfo> OnButtonItem;

    public void Open(VoteTopModel.VoteCandicateInfo candicateInfo,
        VoteTopModel.VoteRankInfo rankInfo,
        Action<VoteTopModel.VoteCandicateInfo> onbutton,
        bool isResult)
    {
        m_CandicateInfo = candicateInfo;
        OnButtonItem = onbutton;

        m_UnitListItem.Open(
            m_CandicateInfo.card,
            UI_UnitListItem.ParamShowType.None,
            true,
            0);

        // Tapping the unit icon opens its detail screen; voting goes through the separate ballot
        // button and OnButton.
        m_UnitListItem.m_OnClick = OnShowDetail;

		m_RankNum.SetupRankSprite(rankInfo,isResult);

        m_UnitNameLabel.text = candicateInfo.userInfo.name;

        // MyNumはrankによらない
        m_VoteMyNumLabel.text = string.Format(
            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_LIST_ITEM_MY_NUM),
            rankInfo.voteMyNum);

        // TotalNumはrankによるのでヘルパーメソッドに仕事任せる
        m_VoteNumLabel.text =
            UI_VoteViewBase.GetTotalVoteNumString(isResult,rankInfo);

        // Results hide the ballot button, so both count labels move right from x 160.2 to 225.2 to
        // take its space; y is kept in both layouts.
        if(isResult)
        {
            //結果
            m_BallotButton.gameObject.SetActive(false);
            m_VoteNumLabel.transform.localPosition = new Vector3(225.2f, m_VoteNumLabel.transform.localPosition.y, 0);
            m_VoteMyNumLabel.transform.localPosition = new Vector3(225.2f, m_VoteMyNumLabel.transform.localPosition.y, 0);

            // Only first place in results gets the alternate background sprite and the two
            // highlight colours set in the inspector.
            if(rankInfo.rank == 1)
            {
                m_BgSprite.spriteName = "Fstar_chara_base_03";
                m_UnitNameLabel.color = m_topNameColor;
                m_VoteMyNumLabel.color = m_topMyVoteNumColor;
            }
        }
        else
        {
            //投票中
            m_BallotButton.gameObject.SetActive(true);
            m_VoteNumLabel.transform.localPosition = new Vector3(160.2f, m_VoteNumLabel.transform.localPosition.y, 0);
            m_VoteMyNumLabel.transform.localPosition = new Vector3(160.2f, m_VoteMyNumLabel.transform.localPosition.y, 0);
        }

    }

    public void OnButton(GameObject button)
    {
        // Does nothing if Open was given a null callback or has not run yet.
        if (OnButtonItem != null)
        {
            OnButtonItem(m_CandicateInfo);
        }
    }

    public void OnShowDetail(UI_UnitListItem item)
    {
        // Marks the item's unit as an NPC before passing it to the detail screen.
        item.m_Unit.isNpc = true;
        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
    }


    public void SetPrimeLogoTexture(Texture tex)
    {
        // Makes the logo visible and resizes it to the texture's pixel size.
        m_texPrimeLogo.gameObject.SetActive(true);
        m_texPrimeLogo.mainTexture = tex;
        m_texPrimeLogo.MakePixelPerfect();
    }
}
