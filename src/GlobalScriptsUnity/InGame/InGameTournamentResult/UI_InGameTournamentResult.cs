/*
 * Builds the tournament result screen from a ranking: one large card for each entry ranked three
 * or better, plus one extra card, and the full ranking handed to the list child. The cards are
 * kept sorted by rank. PlayRankInfo flies the cards in one after another, and PlayRankingList
 * later shows the list and passes the close callback on. Setup must run before both plays, and
 * ClearInfoList removes the cards.
 */
using UnityEngine;
using static QuestRankingModel;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;

public class UI_InGameTournamentResult : MonoBehaviour
{
    [SerializeField]
    GameObject m_OriginalRankInfo;
    [SerializeField]
    GameObject m_OriginalMyRankInfo;
    [SerializeField]
    UI_InGameTournamentResultRankList m_RankingList;

    /// <summary>
    /// Sorted by rank ascending after Setup, so card i lands on positions[i] in PlayRankInfo; only
    /// ClearInfoList empties it, so a second Setup without it keeps the earlier cards.
    /// </summary>
    List<UI_InGameTournamentResultRankInfo> m_InfoList = new List<UI_InGameTournamentResultRankInfo>();

    public void Setup(Param param, Action onComplete)
    {
        for (int i = 0; i < param.ranking.Length; i++)
        {
            RankingInfo data = param.ranking[i];

            if (data.rank > 3)
                continue;

            var go = CreateRankInfoObject(data);
            var info = go.GetComponent<UI_InGameTournamentResultRankInfo>();
            info.Setup(data);
            m_InfoList.Add(info);
        }

        RankingInfo selfData = null;
        // The extra card is the player's own entry, or the rank 4 entry when the player is in the
        // top three: rank 2 gives cards 1, 2, 3, 4, and rank 7 gives 1, 2, 3, 7. First throws
        // InvalidOperationException when no entry has that rank.
        if (param.rank <= 3)
        {
            selfData = param.ranking.Where(o => o.rank == 4).First();
        }
        else
        {
            selfData = param.ranking.Where(o => o.rank == param.rank).First();
        }
        var obj = CreateRankInfoObject(selfData);
        var selfInfo = obj.GetComponent<UI_InGameTournamentResultRankInfo>();
        selfInfo.Setup(selfData);
        m_InfoList.Add(selfInfo);

        m_InfoList.Sort((a, b) => (a.RankingInfo.rank - b.RankingInfo.rank));

        m_RankingList.gameObject.SetActive(true);
        // The list loads asynchronously; once it reports ready, onComplete runs and the list is
        // hidden until PlayRankingList reactivates it.
        m_RankingList.Setup(param, () =>
        {
            Util.SafeInvoke(onComplete);
            m_RankingList.gameObject.SetActive(false);
        });
    }

    public void ClearInfoList()
    {
        for (int i = 0; i < m_InfoList.Count; i++)
        {
            GameObject.DestroyImmediate(m_InfoList[i].gameObject);
        }
        m_InfoList.Clear();
    }

    GameObject CreateRankInfoObject(RankingInfo info)
    {
        GameObject go = null;
        // Entries whose user id equals the local player's id use the player's own template.
        if (info.userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id)
        {
            go = (GameObject)GameObject.Instantiate(m_OriginalMyRankInfo);
        }
        else
        {
            go = (GameObject)GameObject.Instantiate(m_OriginalRankInfo);
        }
        go.transform.SetParent(transform,false);
        go.SetActive(true);
        return go;
    }

    public void PlayRankInfo(float time,Vector3[] positions, Action onComplete)
    {
        StartCoroutine(_PlayRankInfo(time, positions, onComplete));
    }

    IEnumerator _PlayRankInfo(float time,Vector3[] positions, Action onComplete)
    {
        int count = 0;
        for (int i = 0; i < m_InfoList.Count; i++)
        {
            var item = m_InfoList[i];
            // Each card starts at double size on its target position and shrinks to normal size
            // while fading in, 0.2 s after the previous one. The counter tracks the cards still
            // animating, and positions must hold at least as many entries as there are cards.
            item.transform.localScale = Vector3.one * 2f;
            item.transform.position = positions[i];
            item.Play(time, 0.2f * i, Vector3.one, () => { count--; });
            count++;
        }
        while (count > 0)
            yield return null;
        Util.SafeInvoke(onComplete);
    }

    public void PlayRankingList(float time,float delay, Action onClose)
    {
        m_RankingList.gameObject.SetActive(true);
        m_RankingList.Play(time, delay, null, onClose);
    }
}
