/*
 * Shows the player's rank as a number sprite plus a label sprite. UpdateRank chooses the sprites
 * from the current rank, and when the object is active in the hierarchy, it pops the number from
 * 0.7 scale back to its normal size with a bounce.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ランキングに表示されている順位.
/// </summary>
public class UI_InGameTournamentRank : MonoBehaviour
{
    /// <summary>
    /// ランクの数字.
    /// </summary>
    [SerializeField] private UISprite m_Rank = null;

    /// <summary>
    /// ランクの数字.
    /// </summary>
    [SerializeField] private UISprite m_Label = null;

    /// <summary>
    /// 自分の情報.
    /// </summary>
    private InGameManager.RankingInfo myInfo;

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup(InGameManager.RankingInfo info)
    {
        myInfo = info;
        UpdateRank();
    }

    /// <summary>
    /// ランクのアップデート.
    /// </summary>
    public void UpdateRank()
    {
        var rank = myInfo.currentRank;
        // Ranks 1 to 3 get the _2 number sprite and a label sprite that carries the rank; every
        // other rank uses the plain number and the shared label.
        if (rank >= 1 && rank <= 3)
        {
            m_Rank.SetSprite(string.Format("tower_rank_num_{0:D2}_2", rank));
            m_Label.SetSprite(string.Format("tower_rank_num{0}", rank));
        }
        else
        {
            m_Rank.SetSprite(string.Format("tower_rank_num_{0:D2}", rank));
            m_Label.SetSprite("tower_rank_num");
        }

        // A coroutine cannot start on an inactive object, so the pop animation is skipped when the
        // object is inactive.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(_ScaleAnim(0.3f, new Vector3(0.7f, 0.7f, 0.7f)));
        }
    }

    private IEnumerator _ScaleAnim(float time, Vector3 scale )
    {
        float timer = 0f;
        // The normal scale is read before the number is shrunk, and it is restored when the
        // animation ends.
        var rawScale = m_Rank.transform.localScale;
        m_Rank.transform.localScale = scale;
        while ( timer <= time )
        {
            var t = timer / time;
            t = iTween.easeOutBounce(0f, 1f, t);
            // The bounce ease takes the number from 0.7 scale back to its normal scale.
            m_Rank.transform.localScale = Vector3.Lerp(scale, rawScale, t);
            timer += Time.deltaTime;
            yield return null;
        }
        m_Rank.transform.localScale = rawScale;
    }
}
