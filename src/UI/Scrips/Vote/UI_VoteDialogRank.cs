/*
 * Shows a compact ranking dialog with the collection date and one row per rank entry. Rows are
 * rebuilt only when the entry count changes. Rows are then filled in ascending rank order, with
 * separator lines placed under fixed row positions.
 */
using System.Collections.Generic;
using UnityEngine;

using Param = VoteTopModel.Param;
using Rank = VoteTopModel.VoteRankInfo;
using Candicate = VoteTopModel.VoteCandicateInfo;

public class UI_VoteDialogRank : MonoBehaviour
{
    // 投票ランキング定数
	private const float START_Y	= 370f;
	private const float MERGEN_Y = 35f;

	#region SerializeField
	[SerializeField] private GameObject m_Root;
	[SerializeField] private UILabel m_EndDateLabel;
    [SerializeField] private GameObject m_BoarderLine;
    [SerializeField] private GameObject m_TopBoarderLine;
	#endregion

	private List<UI_VoteDialogRankItem> m_ListItem = new List<UI_VoteDialogRankItem>();
	/// <summary>
	/// The row positions, and the lines placed while laying them out, are set only when the rows
	/// are rebuilt. Later calls with the same count just refill the existing rows.
	/// </summary>
	public void Open(Param param, bool isResult)
	{
		m_EndDateLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_DATE_TIME_COLLECT), param.collectDate);
		
		if (param.rank.Count != m_ListItem.Count)
		{
			for (int i = 0; i < m_ListItem.Count; i++)
			{
				Destroy(m_ListItem[i].gameObject);
			}
			m_ListItem.Clear();

			float currentY = START_Y;
			for (int i = 0; i < param.rank.Count; i++)
			{
                    var currentObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Vote/UI_VoteDialogRankItem"));
					currentObject.transform.parent = m_Root.transform;
					currentObject.transform.localScale = Vector3.one;
					currentObject.transform.localPosition = new Vector3(0f, currentY, 0f);

                    // 投票の時に投票上位とその他を線で区切る2番目(4位以下）上に線を引く
                    if (isResult == false)
                    {
                        // While voting is open, a line goes under the third row. The net extra gap
                        // there is 20.588234 - 14, about 6.59 units, on top of MERGEN_Y.
                        if (i == 2)
                        {
                            m_TopBoarderLine.SetActive(true);
                            currentY -= 20.588234f;  // 線を引いて
                            m_TopBoarderLine.transform.localPosition = new Vector3(0f, currentY, 0f);
                            currentY += 14f;       // 戻って
                        }
                    }

                    // ボーダライン下に線を引く
                    if (param.boarder == i + 1)
                    {
                        // The border line goes under the row whose 1-based position equals
                        // param.boarder. A boarder value outside the row range draws nothing here.
                        m_BoarderLine.SetActive(true);
                        currentY -= 20.588234f;  // 線を引いて
                        m_BoarderLine.transform.localPosition = new Vector3(0f, currentY, 0f);
                        currentY += 14f;       // 戻って
                    }

                    var item = currentObject.GetComponent<UI_VoteDialogRankItem>();
					m_ListItem.Add(item);
				currentY -= MERGEN_Y;
			}
		}

        // ランキング順に表示するようにリストをソートして保障する（データごと変わるので下にでも書かないとだめ）
        // 勝手にソートされてうまく表示されない事があったので明確にソートする
        var sortList =  param.rank;
        // sortList is the same List object, so this reorders param.rank itself, ascending by rank.
        sortList.Sort((a,b) => { return a.rank - b.rank; });

		for (int i = 0; i < sortList.Count; i++)
		{
			Candicate candicate = param.GetCandicateInfo(sortList[i].npcUserId);
			// Row i gets the i-th entry after sorting, so the line positions above line up with
			// rank order.
			m_ListItem[i].Open(candicate, sortList[i], isResult);
		}
		
		transform.localScale = Vector3.one;
	}
}
