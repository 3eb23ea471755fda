/*
 * Shows the rival power and bonus labels for a ranking event and plays a short slide-in for the
 * panel. StartAction drops the panel from 640 units above its current local position down to that
 * position in 0.25 s. EndAction cuts both the tween and its waiting coroutine short.
 */
using UnityEngine;
using System.Collections;
using static QuestGenerateModel;

public class UI_InGameTournamentRivalInfo : MonoBehaviour
{
    [SerializeField]
    UILabel m_LabelRivalPower;
    [SerializeField]
    UILabel m_LabelRivalBonus;

    Coroutine m_playStartAction;

    /// <summary>
    /// スタートアニメーションを再生します
    /// </summary>
    public void StartAction()
    {
        m_playStartAction = StartCoroutine(StartImp());
    }

    /// <summary>
    /// スタートアニメーションの終了処理を行います
    /// </summary>
    public void EndAction()
    {
        // Does nothing unless StartAction ran; otherwise it removes this object's iTweens and
        // stops the waiting coroutine.
        if (m_playStartAction != null)
        {
            Util.RemoveiTween(this.gameObject,false);
            StopCoroutine(m_playStartAction);
            m_playStartAction = null;
        }
    }
    
    /// <summary>
    /// スタートアニメーションの再生を行います
    /// </summary>
    IEnumerator StartImp()
    {
        int iTweenWait = 1;
        // Both positions are taken before the tween starts, so posEnd is the resting place
        // restored by the completion handler.
        Vector3 posStart = this.transform.localPosition + (Vector3.up * 640);
        Vector3 posEnd = this.transform.localPosition;
        iTween.MoveFrom(this.gameObject,
            iTween.Hash(
            "name", "iTweenSkipOK",
            "position", posStart,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)((v) =>
            {
                // 到着位置を固定する
                this.transform.localPosition = posEnd;
                iTweenWait--;
            })));
        // iTweenWait drops from 1 to 0 only in the tween's completion handler, which is what ends
        // this wait.
        while (0 < iTweenWait)
        {
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    public void SetUp(RankingEventInfo info)
    {
        // A null info leaves both labels as they were.
        if (info == null)
        {
            return;
        }

        m_LabelRivalPower.text = info.rivalPower.ToString();
        // Both labels take the same color from the event info.
        m_LabelRivalPower.color = info.GetRivalInfoColor();

        m_LabelRivalBonus.text = info.rivalBonus;
        m_LabelRivalBonus.color = info.GetRivalInfoColor();
    }
}
