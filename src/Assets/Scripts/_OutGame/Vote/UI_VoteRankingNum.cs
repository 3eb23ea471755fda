/*
 * Draws a candidate's rank as a badge. Ranks 1 to 3 use a single sprite. Higher ranks are built
 * from one or two digit sprites plus a footer, laid out left to right and then centred on the
 * parent.
 */
using System;
using UnityEngine;

[Serializable]
public class UI_VoteRankingNum : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Top3Sprite;
    [SerializeField]
    private GameObject m_OtherRankRoot;
    [SerializeField]
    private UISprite m_OtherRankDidgit1;
    [SerializeField]
    private UISprite m_OtherRankDidgit2;
    [SerializeField]
    private UISprite m_OtherRankFooter;

    public void SetupRankSprite(VoteTopModel.VoteRankInfo rank,bool isResult)
    {
        //１～３位とそれ以下とで表示処理を切り分け
        if (3 >= rank.rank)
		{
			m_Top3Sprite.gameObject.SetActive(true);
			m_OtherRankRoot.gameObject.SetActive(false);

            //１～３位は結果前はアイコン、結果時は順位
            m_Top3Sprite.spriteName = isResult ? "rank_num_" + rank.rank.ToString("D2") : "Fstar_icn_top3" ;
            m_Top3Sprite.MakePixelPerfect();
        }
		else
		{
			m_Top3Sprite.gameObject.SetActive(false);
			m_OtherRankRoot.gameObject.SetActive(true);
			float width = 0;

            // Two digits: Didgit2 holds the tens and Didgit1 the units, so rank 12 shows "1" then
            // "2". Each piece starts at 80% of the previous one's width, so the pieces overlap
            // slightly.
            if (rank.rank >= 10)
            {
                m_OtherRankDidgit1.gameObject.SetActive(true);
                m_OtherRankDidgit2.gameObject.SetActive(true);

                m_OtherRankDidgit1.spriteName = UI_VoteViewBase.SPRITE_RANKING_NUM_HEADER + (rank.rank % 10).ToString();
                m_OtherRankDidgit1.MakePixelPerfect();
                m_OtherRankDidgit2.spriteName = UI_VoteViewBase.SPRITE_RANKING_NUM_HEADER + (rank.rank / 10).ToString();
                m_OtherRankDidgit2.MakePixelPerfect();

                m_OtherRankDidgit2.transform.localPosition = Vector3.zero;
                m_OtherRankDidgit1.transform.localPosition = new Vector3(m_OtherRankDidgit2.width * 0.8f, 0, 0);
                m_OtherRankFooter.transform.localPosition =
                    new Vector3((m_OtherRankDidgit2.width * 0.8f) + (m_OtherRankDidgit1.width * 0.8f), m_OtherRankFooter.transform.localPosition.y, 0);
                // Example: digits 20 wide and a footer 30 wide give (20+20)*0.8+30 = 62.
                width = ((m_OtherRankDidgit2.width + m_OtherRankDidgit1.width) * 0.8f) + m_OtherRankFooter.width;
            }
            else
            {
                m_OtherRankDidgit1.gameObject.SetActive(true);
                m_OtherRankDidgit2.gameObject.SetActive(false);

                m_OtherRankDidgit1.spriteName = UI_VoteViewBase.SPRITE_RANKING_NUM_HEADER + rank.rank.ToString();
                m_OtherRankDidgit1.MakePixelPerfect();
                // A single digit sits at the origin, and the footer follows at the digit's full
                // width with no 0.8 overlap.
                m_OtherRankDidgit1.transform.localPosition = Vector3.zero;
                m_OtherRankFooter.transform.localPosition =
                    new Vector3(m_OtherRankDidgit1.width, m_OtherRankFooter.transform.localPosition.y, 0);
                width = m_OtherRankDidgit1.width + m_OtherRankFooter.width;
            }

            // パネルの位置調整
            Vector3 local = m_OtherRankRoot.transform.localPosition;
            // Shifting the root left by half the total width centres the badge; with a width of 62
            // the root moves to x -31.
            m_OtherRankRoot.transform.localPosition = new Vector3(-(width / 2), local.y, local.z);
        }
    }      
}
