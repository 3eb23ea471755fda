/*
 * Drives the scrolling full ranking list. Setup rebuilds one row per ranking entry, waits until
 * every row has finished loading its icon, and leaves the panel transparent. Play fades the panel
 * in and slides the rows in from the right. It also shows either a downloaded title asset or the
 * default title, with the result effect attached. The close callback given to Play runs once, on
 * OnClickOK after the slide-in ends. Setup must run before Play, which reads the stored ranking
 * param.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static QuestRankingModel;

public class UI_InGameTournamentResultRankList : MonoBehaviour
{
    [SerializeField]
    GameObject m_OriginalItem;
    [SerializeField]
    GameObject m_OriginalSelfItem;
    [SerializeField]
    UIGrid m_ListRoot;
    [SerializeField]
    UIPanel m_Panel;

    [SerializeField]
    private UISprite m_EffectRootSprite;

    [SerializeField]
    private GameObject m_PlaceDefaultTitle;
    [SerializeField]
    private GameObject m_PlaceDownLoadTitle;

    List<UI_InGameTournamentResultRankListItem> m_ItemList = new List<UI_InGameTournamentResultRankListItem>();
    Coroutine m_PlayCoroutine;

    Action m_OnClose;

    /// <summary>
    /// Title instance loaded by Play; OnDestroy destroys it.
    /// </summary>
    private GameObject m_dlTitleObj;
    private QuestRankingModel.Param m_rankingParam;

    private void OnDestroy()
    {
        // ダウンロードタイトルがあれば消しておく.
        if (m_dlTitleObj != null)
        {
            Destroy(m_dlTitleObj.gameObject);
            m_dlTitleObj = null;
        }
    }

    public void Setup(QuestRankingModel.Param param, Action onComplete)
    {
        // Old rows are destroyed immediately, so their own OnDestroy cancels pending loads before
        // any new row exists.
        ClearList();

        m_rankingParam = param;

        StartCoroutine(_Setup(param, onComplete));

    }

    IEnumerator _Setup(Param param, Action onComplete)
    {
        int count = 0;

        for (int i = 0; i < param.ranking.Length; i++)
        {
            var data = param.ranking[i];
            GameObject obj = null;
            if (data.userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id)
            {
                obj = (GameObject)GameObject.Instantiate(m_OriginalSelfItem);
            }
            else
            {
                obj = (GameObject)GameObject.Instantiate(m_OriginalItem);
            }
            obj.SetActive(true);
            obj.transform.SetParent(m_ListRoot.transform,false);

            var item = obj.GetComponent<UI_InGameTournamentResultRankListItem>();

            // Each row calls back even when its icon fails to load, so count reaches zero either
            // way.
            item.Setup(data, () => {
                count--;
            });

            m_ItemList.Add(item);

            count++;
        }

        // Grid layout runs once all rows are parented; these positions are the ones _Play slides
        // the rows back to.
        m_ListRoot.Reposition();

        while (count > 0)
            yield return null;

        // Keeps the panel invisible until Play fades it in.
        m_Panel.alpha = 0f;
        Util.SafeInvoke(onComplete);
    }

    public void Play(float time, float delay, Action onComplete, Action onClose)
    {
        m_OnClose = onClose;
        m_PlayCoroutine = StartCoroutine(_Play(time, delay, onComplete));

        // A non-null asset path replaces the default title with a loaded instance placed under the
        // download title anchor.
        string downloadTitle = m_rankingParam.GetListTitleAsset();

        if(downloadTitle != null)
        {
            m_dlTitleObj = (GameObject)GameObject.Instantiate(Singleton<ResourceManager>.I.Load(downloadTitle));
            m_dlTitleObj.transform.parent = m_PlaceDownLoadTitle.transform;
            m_dlTitleObj.transform.localPosition = Vector3.zero;
            m_dlTitleObj.transform.localScale = Vector3.one;

            m_PlaceDefaultTitle.gameObject.SetActive( false );
            m_PlaceDownLoadTitle.gameObject.SetActive( true );
        }


        // The result title effect goes under the download title anchor when a title instance
        // exists, otherwise under the effect root sprite.
        Transform parent = m_dlTitleObj != null ? m_PlaceDownLoadTitle.transform : m_EffectRootSprite.transform;

        var effect = Singleton<EffectManager>.I.Create(TournamentEventObserver.ResultTitleEffectId, parent);
        effect.Parent = parent;
        effect.LocalPosition = Vector3.zero;
        effect.LocalScale = Vector3.one;
        effect.isDependRotation = false;
        effect.SetupOverlapNGUI(m_EffectRootSprite, 0, false, false);

    }

    IEnumerator _Play(float time, float delay, Action onComplete)
    {
        // Rows are pushed 1000 units right, then the panel fades in over 0.3 s. Each row slides
        // back over 0.1 s, row i starting 0.06*i s after the fade, so row 5 starts 0.3 s after row
        // 0.
        var offset = new Vector3(1000f, 0f, 0f);
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            var item = m_ItemList[i];
            item.transform.localPosition += offset;
        }

        float timer = 0f;

        while (timer <= 0.3f)
        {
            float t = timer / 0.3f;
            m_Panel.alpha = t;
            timer += Time.deltaTime;
            yield return null;
        }

        int count = 0;
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            var item = m_ItemList[i];
            var target = item.transform.localPosition - offset;
            item.Move(0.1f, 0.06f * i, target, () => {
                count--;
            });
            count++;
        }

        while (count > 0)
            yield return null;

        Util.SafeInvoke(onComplete);
        // Clearing this is what lets OnClickOK close the list.
        m_PlayCoroutine = null;
    }

    void ClearList()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            DestroyImmediate(m_ItemList[i].gameObject);
        }
        m_ItemList.Clear();
    }

    void OnClickOK(GameObject button)
    {
        // Clicks during the animation are ignored, and m_OnClose is cleared after use so later
        // clicks do nothing.
        if (m_PlayCoroutine != null) return;
        Util.SafeInvoke(m_OnClose);
        m_OnClose = null;
    }
}
