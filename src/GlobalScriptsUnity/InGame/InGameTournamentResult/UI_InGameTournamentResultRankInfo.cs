/*
 * Fills one large rank card from a ranking entry, choosing the top-three or normal rank badge and
 * formatting the clear time. The card stays fully transparent until Play scales it to a target
 * size while fading it in.
 */
using static QuestRankingModel;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_InGameTournamentResultRankInfo : MonoBehaviour
{
    [SerializeField]
    GameObject m_Rank;
    [SerializeField]
    GameObject m_TopRank;
    [SerializeField]
    UISprite m_NormalRankSprite;
    [SerializeField]
    UISprite m_TopRankSprite;
    [SerializeField]
    UILabel m_Time;
    [SerializeField]
    UILabel m_UserName;

    List<UIWidget> m_WidgetList = new List<UIWidget>();

    public RankingInfo RankingInfo { get; private set; }

    public void Setup(RankingInfo info)
    {
        RankingInfo = info;
        // Widgets, inactive ones included, are collected so that SetAplha fades the whole card;
        // each call to Setup adds them again.
        var widgets = GetComponentsInChildren<UIWidget>(true);
        m_WidgetList.AddRange(widgets);
        if (info.rank <= 3)
        {
            m_TopRank.SetActive(true);
            m_Rank.SetActive(false);
            // Sprite names use the rank as two digits, so rank 3 gives tower_rank_num_superior_03
            // and rank 12 gives tower_rank_num_12.
            m_TopRankSprite.SetSprite(string.Format("tower_rank_num_superior_{0:D2}", info.rank));
        }
        else
        {
            m_TopRank.SetActive(false);
            m_Rank.SetActive(true);
            m_NormalRankSprite.SetSprite(string.Format("tower_rank_num_{0:D2}", info.rank));
        }

        m_UserName.text = info.userInfo.GetSanitizedName();
        int min, sec, csec;
        // info.time divided by 1000 is split into minutes, seconds and a third part, each printed
        // as two digits, e.g. 05:09.42.
        UI_Util.BreakDownTime(info.time / 1000f, out min, out sec, out csec);
        m_Time.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min, sec, csec);
        SetAplha(0f);
    }

    void SetAplha(float alpha)
    {
        for (int i = 0; i < m_WidgetList.Count; i++)
        {
            m_WidgetList[i].alpha = alpha;
        }
    }

    public void Play(float time, float delay, Vector3 targetScale, Action onComplete)
    {
        StartCoroutine(_Play(time, delay, targetScale, onComplete));
    }

    IEnumerator _Play(float time, float delay, Vector3 targetScale, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        float timer = 0f;

        var startScale = transform.localScale;

        // With time 0.5, at timer 0.25 the linear 0.5 is passed through easeOutExpo before scale
        // and alpha use it. The loop can stop with t below 1, so both are set to their final
        // values afterwards.
        while (timer <= time)
        {
            float t = timer / time;
            t = iTween.easeOutExpo(0f, 1f, t);
            transform.localScale = Vector3.Lerp(startScale, targetScale, t);
            SetAplha(t);
            timer += Time.deltaTime;
            yield return null;
        }
        transform.localScale = targetScale;
        SetAplha(1f);
        Util.SafeInvoke(onComplete);
    }
}
