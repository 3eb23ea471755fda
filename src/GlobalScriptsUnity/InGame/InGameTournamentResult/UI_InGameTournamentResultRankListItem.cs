/*
 * Fills one row of the ranking list from a ranking entry. The title line, status, rank badge and
 * clear time are set at once, while the card icon and its mask are loaded through ResourceManager
 * before the face icon is built. Setup reports completion by callback whether loading succeeds or
 * not; on failure the icon is left unset and what was loaded is released. Move slides the row
 * linearly. StopSetup and OnDestroy cancel an unfinished load and release the assets held for this
 * row.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using static QuestRankingModel;

public class UI_InGameTournamentResultRankListItem : MonoBehaviour
{
    [SerializeField]
    UI_FaceIcon m_Icon;
    [SerializeField]
    UILabel m_Title;
    [SerializeField]
    UILabel m_ClearTime;
    [SerializeField]
    UI_FaceIconStatus m_Status;
    [SerializeField]
    GameObject m_RankObject;
    [SerializeField]
    GameObject m_TopRankObject;
    [SerializeField]
    UISprite m_RankSprite;
    [SerializeField]
    UISprite m_TopRankSprite;

    Coroutine m_SetupCoroutine;
    /// <summary>
    /// Index 0 holds the icon image path and index 1 the mask path; the same list is used to load,
    /// unload and cancel.
    /// </summary>
    List<string> m_PathList = new List<string>();

    /// <summary>
    /// True only while the setup coroutine runs; it is cleared before onComplete is called.
    /// </summary>
    public bool IsSetup { get { return m_SetupCoroutine != null; } }
    public void Setup(RankingInfo info, Action onComplete)
    {
        m_SetupCoroutine = StartCoroutine(_Setup(info, onComplete));
    }

    IEnumerator _Setup(RankingInfo info, Action onComplete)
    {
        m_Title.text = "Rank " + info.userStatus.level + "  " + info.userInfo.GetSanitizedName();
        m_Status.Setup(info.card);

        m_PathList.Clear();
        m_PathList.Add(info.card.GetImagePath(CardModel.Param.ImageKind.Icon));
        m_PathList.Add(info.card.GetIconMaskPath());

        if (info.rank <= 3)
        {
            m_TopRankObject.SetActive(true);
            m_RankObject.SetActive(false);
            m_TopRankSprite.SetSprite(string.Format("tower_rank_num_superior_{0:D2}", info.rank));
        }
        else
        {
            m_TopRankObject.SetActive(false);
            m_RankObject.SetActive(true);
            m_RankSprite.SetSprite(string.Format("tower_rank_num_{0:D2}", info.rank));
        }

        int min, sec, csec;
        UI_Util.BreakDownTime(info.time / 1000f, out min, out sec, out csec);
        m_ClearTime.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min, sec, csec);

        bool isFinished = false;
        AssetsModel assetModel = null;
        // Assets are loaded with this row as owner, which is why UnloadTexture passes this as
        // well.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_PathList, this, (assets) =>
        {
            isFinished = true;
            assetModel = assets;
        },true,false,true,false));

        WaitForEndOfFrame waitEndFrame = new WaitForEndOfFrame();

        // The result arrives through the callback, so the coroutine waits frame by frame until
        // that has run.
        while (!isFinished)
            yield return waitEndFrame;

        bool isSuccess = true;
        // Both image and mask must be in the results. If either is missing, the row releases its
        // assets and still reports completion, so the list's counter can reach zero.
        if (!assetModel.results.ContainsKey(m_PathList[0]))
        {
            isSuccess = false;
        }
        else if (!assetModel.results.ContainsKey(m_PathList[1]))
        {
            isSuccess = false;
        }

        if (!isSuccess)
        {
            UnloadTexture();
            m_SetupCoroutine = null;
            Util.SafeInvoke(onComplete);
            yield break;
        }

        var img = assetModel.results[m_PathList[0]];
        var mask = assetModel.results[m_PathList[1]];

        m_Icon.Setup(img.asset as Texture2D, mask.asset as Texture2D, info.card.cId, info.card.elementType);
        m_Icon.SetBG(info.card.WeaponType);
        m_Icon.SetRare(info.card.rarity);

        m_SetupCoroutine = null;

        Util.SafeInvoke(onComplete);
    }

    void UnloadTexture()
    {
        // Skips the release when the ResourceManager singleton is gone or no paths were recorded.
        if (Singleton<ResourceManager>.IsValid() && m_PathList != null && m_PathList.Count > 0)
        {
            Singleton<ResourceManager>.I.Unload(m_PathList, this);
        }
    }

    public void StopSetup()
    {
        if (m_SetupCoroutine != null)
        {
            // StopAllCoroutines also halts any running Move, whose callback then never runs.
            StopAllCoroutines();
            m_SetupCoroutine = null;
        }

        // A download still in progress is found by the hash of the same path list and cancelled.
        if (Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec && m_PathList != null && m_PathList.Count > 0)
        {
            var pathhash = ResourceManager.CalculateDownloadHash(m_PathList);
            Singleton<ResourceManager>.I.CancelExec(pathhash);
        }
    }

    public void Move(float time, float delay, Vector3 target, Action onComplete)
    {
        StartCoroutine(_Move(time, delay, target, onComplete));
    }

    IEnumerator _Move(float time, float delay, Vector3 target, Action onComplete)
    {
        // The start position is taken before the delay. Position is linear in elapsed time and is
        // snapped to target afterwards, because the loop can stop short of t = 1.
        var start = transform.localPosition;
        float timer = 0f;
        yield return new WaitForSeconds(delay);
        while (timer <= time)
        {
            float t = timer / time;
            var pos = Vector3.Lerp(start, target, t);
            transform.localPosition = pos;
            timer += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = target;
        Util.SafeInvoke(onComplete);
    }

    void OnDestroy()
    {
        // Texture references are dropped from the face icon before the loaded assets are released
        // below.
        if (m_Icon != null)
        {
            m_Icon.ResetCharaTexture();
            m_Icon.charaTex = null;
            m_Icon.maskTex = null;
            m_Icon = null;
        }

        m_Status = null;

        StopSetup();
        UnloadTexture();
    }
}
