/*
 * Is one ranking icon, either for the player or for a ghost. Setup loads the leader card's icon
 * and mask textures asynchronously into the face icon, and the list drives the icon's movement and
 * rank display through Transform, UpdateRank and SetActiveRank. While the stage is in its Playing
 * state, Update moves a ghost icon upward with its elapsed time on the floor, and the player's
 * icon upward with the share of tracked enemies killed. OnDestroy stops loading and releases the
 * textures it requested.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// ランキングパーティのアイコン.
/// </summary>
public class UI_InGameTournamentMemberListItem : MonoBehaviour
{
    [SerializeField] private UI_FaceIcon m_Icon = null;
    [SerializeField] private UISprite m_Rank;
    [SerializeField] private UISprite m_SelfMark = null;
    [SerializeField] private GameObject m_RankParent = null;
    [SerializeField]
    private float m_Speed = 0.5f;    // 点滅スピード

    private float m_FlashTime;

    /// <summary>
    /// 更新中か取得する
    /// </summary>
    public bool IsSetup
    {
        // The setup coroutine clears this field on success and on failure, so IsSetup is false
        // once loading ends either way.
        get { return m_SetupCoroutine != null; }
    }

    private Coroutine m_SetupCoroutine = null;
    public InGameManager.RankingInfo RankingInfo { get; private set; }
    public int CurrentFloor { get; set; }

    /// <summary>
    /// ゴーストに対してのステージ階層での経過時間
    /// </summary>
    private float m_currentFloorTime;

    /// <summary>
    /// ゴーストの現在殲滅数
    /// </summary>
    private int m_enemyNum;

    /// <summary>
    /// 比較する敵
    /// </summary>
    private List<InGameManager.Enemy> m_checkEnemyList;
    public List<InGameManager.Enemy> CheckEnemyList { set { m_checkEnemyList = value; } }

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup(InGameManager.RankingInfo info)
    {
        RankingInfo = info;
        m_SetupCoroutine = StartCoroutine(_Setup(info));
    }

    /// <summary>
    /// Holds the paths of the textures requested by this icon, so UnloadTexture and StopSetup can
    /// release or cancel exactly those.
    /// </summary>
    private List<string> m_PathList = new List<string>();

    IEnumerator _Setup(InGameManager.RankingInfo info)
    {
        // 初期表示.
        UpdateRank(true);
        // The blinking self mark is shown only on the player's icon.
        m_SelfMark.gameObject.SetActive(!info.IsGhost);

        // 画像読込.
        m_PathList.Clear();
        m_PathList.Add(info.LeaderCard.GetImagePath(CardModel.Param.ImageKind.Icon));
        m_PathList.Add(info.LeaderCard.GetIconMaskPath());

        bool isFinished = false;
        AssetsModel assetModel = null;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_PathList, this, (assets) =>
        {
            isFinished = true;
            assetModel = assets;
        }, true, false, true, false));

        // Waits for the load callback, which reports completion through isFinished.
        while (!isFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        bool isSuccess = true;
        // If either texture is missing from the results, the icon is left without art and the
        // request is released.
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
            yield break;
        }

        var img = assetModel.results[m_PathList[0]];
        var mask = assetModel.results[m_PathList[1]];

        m_Icon.Setup(img.asset as Texture2D, mask.asset as Texture2D, info.LeaderCard.cId, info.LeaderCard.elementType);
        m_Icon.SetBG(info.LeaderCard.WeaponType);
        m_Icon.SetRare(info.LeaderCard.rarity);
        m_SetupCoroutine = null;
    }

    private void UnloadTexture()
    {
        if (Singleton<ResourceManager>.IsValid() && m_PathList != null && m_PathList.Count > 0)
        {
            Singleton<ResourceManager>.I.Unload(m_PathList, this);
        }
    }
    /// <summary>
    /// セットアップの中止.
    /// </summary>
    public void StopSetup()
    {
        if (m_SetupCoroutine != null)
        {
            // Stops every coroutine on this icon, including running moves and rank rotations, not
            // only the loading one.
            StopAllCoroutines();
            m_SetupCoroutine = null;
        }

        if (Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec && m_PathList != null && m_PathList.Count > 0)
        {
            // The running load is cancelled by the hash of the same path list that was requested.
            int hash = ResourceManager.CalculateDownloadHash(m_PathList);
            Singleton<ResourceManager>.I.CancelExec(hash);
        }
    }

    /// <summary>
    /// ランクのアップデート.
    /// </summary>
    public void UpdateRank(bool isVisible = true)
    {
        m_RankParent.gameObject.SetActive(isVisible);

        var rank = RankingInfo.currentRank;
        // Ranks 1 to 3 use the _2 sprite variant; D2 pads to two digits, so rank 7 selects
        // "tower_rank_num_07".
        if (rank >= 1 && rank <= 3)
        {
            m_Rank.SetSprite(string.Format("tower_rank_num_{0:D2}_2", rank));
        }
        else
        {
            m_Rank.SetSprite(string.Format("tower_rank_num_{0:D2}", rank));
        }
    }

    /// <summary>
    /// ランクの表示を設定する.
    /// ビルボードでの回転のみ.
    /// </summary>
    public void SetActiveRank(bool isActive)
    {
        if (isActive)
        {
            StartCoroutine(_NumberRotate(1.5f, m_Rank.transform.parent, Quaternion.identity));
        }
        else
        {
            // Rotating 90° about y turns the number edge-on, which hides it until it turns back to
            // face the camera.
            m_Rank.transform.parent.localRotation = Quaternion.Euler(0f, 90f, 0f);
        }
    }

    private IEnumerator _NumberRotate(float time, Transform target, Quaternion end)
    {
        Quaternion start = target.localRotation;
        float timer = 0f;
        while (timer <= time)
        {
            float t = timer / time;
            var euler = start.eulerAngles;
            // Eases the y angle from its start value to the target, for example from 90 to 0, with
            // an overshooting elastic curve.
            var y = iTween.easeOutElastic(euler.y, end.eulerAngles.y, t);
            target.localRotation = Quaternion.Euler(0f, y, 0f);

            timer += Time.deltaTime;
            yield return null;
        }
        target.localRotation = end;
    }

    /// <summary>
    /// 移動.
    /// </summary>
    public void Transform(float time, float delay, Vector3 pos, System.Action onComplete)
    {
        StartCoroutine(_Transform(time, delay, pos, transform.localRotation, transform.localScale, null, onComplete));
    }

    /// <summary>
    /// 移動.
    /// </summary>
    public void Transform(float time, float delay, Vector3 pos, Quaternion rot, Vector3 scale, System.Func<float,float,float,float> easeFunc, System.Action onComplete)
    {
        StartCoroutine(_Transform(time, delay, pos, rot, scale, easeFunc, onComplete));
    }

    private IEnumerator _Transform(float time, float delay, Vector3 pos, Quaternion rot, Vector3 scale, System.Func<float, float, float, float> easeFunc, System.Action onComplete)
    {
        // The start values are captured before the delay, so any movement made during the delay is
        // overwritten on the first step.
        var sPos = transform.localPosition;
        var sRot = transform.localRotation;
        var sScale = transform.localScale;

        float timer = 0f;
        yield return new WaitForSeconds(delay);

        while (timer <= time)
        {
            var t = timer / time;
            if (easeFunc != null)
            {
                // The ease function remaps the linear 0–1 progress, while a null ease function
                // keeps the progress linear.
                t = easeFunc.Invoke(0f, 1f, t);
            }

            transform.localPosition = Vector3.Lerp(sPos, pos, t);
            transform.localRotation = Quaternion.Lerp(sRot, rot, t);
            transform.localScale = Vector3.Lerp(sScale, scale, t);

            timer += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact targets, because the last loop step usually stops just short of t =
        // 1.
        transform.localPosition = pos;
        transform.localRotation = rot;
        transform.localScale = scale;

        Util.SafeInvoke(onComplete);
    }

    void Update()
    {

        // The alpha swings between 0 and 1 along a sine curve, whether the stage is playing or
        // not.
        if (m_SelfMark.gameObject.activeSelf)
        {
            m_SelfMark.alpha = Mathf.Sin(m_FlashTime) * 0.5f + 0.5f;
            m_FlashTime += Time.deltaTime * m_Speed;
        }

        if(Singleton<StageManager>.I.StateContext.CurrentState.GetID() !=(int)StageManager.StateID.Playing )
        {
            return;
        }

        if (RankingInfo.IsGhost)
        {
            m_currentFloorTime += Singleton<TimeManager>.I.DeltaTime3D;

            // Mathf.Lerp clamps the ratio to 0–1, so a ghost climbs from y 30 to y 180 as its time
            // on the floor reaches its clear time for that floor, given in milliseconds.
            float ratio = Mathf.Lerp(0, 1, (m_currentFloorTime * 1000) / RankingInfo.GetFloorClearTime(CurrentFloor - 1));
            // The depth is set by rank: rank 1 gives z −20 and rank 10 gives z −2, while the
            // player's icon always uses −22.
            transform.localPosition = new Vector3(0, 30 + 150 * ratio,  (11 - RankingInfo.currentRank) * -2);
        }
        else if (m_checkEnemyList != null)
        {
            int died = 0;
            int maxNum = m_checkEnemyList.Count;
            for (int i = 0; i < m_checkEnemyList.Count; i++)
            {
                var enemy = m_checkEnemyList[i];
                if (enemy == null || enemy.IsAlive) { continue; }
                died++;
            }

            // Each new kill restarts the approach factor at 0, so the icon eases toward its new
            // height again.
            if (m_enemyNum != died)
            {
                m_enemyNum = died;
                m_currentFloorTime = 0;
            }

            if(m_currentFloorTime < 1)
            {
                m_currentFloorTime += Singleton<TimeManager>.I.DeltaTime3D;
            }

            // With 3 of 6 tracked enemies dead, the target height is 30 + 150 × 0.5 = 105.
            float ratio = Mathf.Lerp(0, 1, (float)died / (float)maxNum);
            // Moves a fraction of the remaining distance each frame, with the fraction growing
            // with time and saturating once it reaches 1.
            float height = Mathf.Lerp(transform.localPosition.y, 30 + 150 * ratio, m_currentFloorTime);
            transform.localPosition = new Vector3(0, height, -22);
        }
    }

    void OnDestroy()
    {
        if(m_Icon != null)
        {
            m_Icon.ResetCharaTexture();
            m_Icon.charaTex = null;
            m_Icon.maskTex = null;
            m_Icon = null;
        }
        StopSetup();
        UnloadTexture();
    }

    /// <summary>
    /// フロアの開始時のポジション
    /// </summary>
    public void ResetFloorPostion()
    {
        m_currentFloorTime = 0;
        m_enemyNum = 0;
        // Starts the climb at the bottom (y 30), using the same depth rule as Update.
        transform.localPosition = new Vector3(0, 30, !RankingInfo.IsGhost ? -22 : (11 - RankingInfo.currentRank) * -2);
    }
}
