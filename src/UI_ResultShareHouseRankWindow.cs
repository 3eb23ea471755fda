/*
 * Rank-up popup for share-house results. It slides in, waits for a stamp step and an optional
 * reward popup, then shows an OK button. Open moves the menu 800 units right, shrinks the button
 * to zero, stores the callbacks and reward, sets the job or play texts and colours, and starts
 * IE_OpenImpl. PushHanko must be called from outside: it shows the stamp and runs IE_RewardImpl,
 * which clears m_IsWait either at once or after the reward popup closes. OnClickOK fires m_OnClick
 * at once and slides the menu off to the left; m_OnCloseComplete runs when that move ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;

// 宿祭ランクアップウィンドウ表示
public class UI_ResultShareHouseRankWindow : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_menu;

    [SerializeField]
    protected UILabel m_LabelRankName;

    [SerializeField]
    protected UILabel m_LabelUserName;

    [SerializeField]
    protected UILabel m_LabelDetail1;

    [SerializeField]
    protected UILabel m_LabelDetail2;

    [SerializeField]
    protected UILabel m_LabelDetail3;

    [SerializeField]
    protected UIButton m_BtnOK;

    [SerializeField]
    protected GameObject m_PlaceJob;

    [SerializeField]
    protected GameObject m_PlacePlay;

    // 演出
    [SerializeField]
    protected UISprite m_SpriteNameBase;

    [SerializeField]
    protected UISprite m_SpriteHanko;

    /// <summary>
    /// Name-base tints use alpha 128/255, so they are half transparent; the stamp colours are
    /// opaque.
    /// </summary>
    Color m_nameBaseColorJob = new Color(255f / 255f, 215f / 255f, 205f / 255f, 128f / 255f);
    Color m_nameBaseColorPlay = new Color(215f / 255f, 250f / 255f, 210f / 255f, 128f / 255f);

    Color m_hankoColorJob = new Color(255f / 255f, 0f / 255f, 0f / 255f, 255f / 255f);
    Color m_hankoColorPlay = new Color(60f / 255f, 175f / 255f, 55f / 255f, 255f / 255f);

    System.Action m_OnCloseComplete = null;
    System.Action m_OnClick = null;
    /// <summary>
    /// Gate for the OK button: true from Open until IE_RewardImpl clears it.
    /// </summary>
    bool m_IsWait = false;
    QuestCompleteModel.RewardInfo m_rewardInfo = null;

    public void Open(string rankName, string beforeName, bool isPlay, System.Action onComplete, System.Action onClick, QuestCompleteModel.RewardInfo rewardInfo)
    {
        m_menu.transform.localPosition += 800f * Vector3.right;
        m_BtnOK.transform.localScale = Vector3.zero;

        gameObject.SetActive(true);
        m_OnCloseComplete = onComplete;
        m_OnClick = onClick;

        m_rewardInfo = rewardInfo;

        m_IsWait = true;

        m_LabelRankName.text = rankName;
        m_LabelDetail2.text = rankName;

        m_LabelUserName.text = Singleton<GlobalDataManager>.I.m_Player.info.name;

        // The middle detail line sits at y -35 for play and -55 for job.
        var labelPos = m_LabelDetail2.transform.localPosition;
        if (isPlay)
        {
            m_LabelDetail1.text = Singleton<MessageManager>.I.GetMessage(Common_msg.SHAREHOUSE_GET_PLAY_GRADE_TEXT_1);
            m_LabelDetail3.text = Singleton<MessageManager>.I.GetMessage(Common_msg.SHAREHOUSE_GET_PLAY_GRADE_TEXT_2);

            m_PlacePlay.gameObject.SetActive(true);
            m_PlaceJob.gameObject.SetActive(false);

            m_SpriteNameBase.color = m_nameBaseColorPlay;
            m_SpriteHanko.color = m_hankoColorPlay;

            labelPos.y = -35;
        }
        else
        {
            // Only the job text uses beforeName; the play branch ignores it.
            m_LabelDetail1.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.SHAREHOUSE_GET_JOB_GRADE_TEXT_1), beforeName);
            m_LabelDetail3.text = Singleton<MessageManager>.I.GetMessage(Common_msg.SHAREHOUSE_GET_JOB_GRADE_TEXT_2);

            m_PlacePlay.gameObject.SetActive(false);
            m_PlaceJob.gameObject.SetActive(true);

            m_SpriteNameBase.color = m_nameBaseColorJob;
            m_SpriteHanko.color = m_hankoColorJob;

            labelPos.y = -55;
        }

        m_LabelDetail2.transform.localPosition = labelPos;

        StartCoroutine(IE_OpenImpl());
    }

    private IEnumerator IE_OpenImpl()
    {
        float time = 0.5f;
        var pos = m_menu.transform.localPosition;
        // Moves the menu 800 left, undoing Open's offset; the coroutine then waits out the same
        // 0.5 s before polling m_IsWait.
        iTween.MoveTo(m_menu.gameObject, iTween.Hash("position", pos - Vector3.right * 800f, "islocal", true, "time", time, "oncompletetarget", gameObject));

        yield return new WaitForSeconds(time);

        while (m_IsWait)
        {
            yield return new WaitForEndOfFrame();
        }

        iTween.ScaleTo(m_BtnOK.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

        // Moves this window and all its children to the SystemGUI layer once the button appears.
        Util.SetLayerInChildren(transform, "SystemGUI");
    }

    private void OnCompleteRemove()
    {
        if (m_OnCloseComplete != null)
        {
            m_OnCloseComplete();
        }
    }

    /// <summary>
    /// Disables the button's message component and collider first, so a second click cannot start
    /// another exit.
    /// </summary>
    private void OnClickOK(GameObject obj)
    {
        m_BtnOK.GetComponent<UIButtonMessage>().enabled = false;
        m_BtnOK.collider.enabled = false;

        var pos = m_menu.transform.localPosition;
        // Slides the menu another 800 left, off the opposite side; iTween calls OnCompleteRemove
        // by name on this object when the move ends.
        iTween.MoveTo(m_menu.gameObject, iTween.Hash("position", pos - Vector3.right * 800f, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteRemove", "oncompletetarget", gameObject));
        iTween.ScaleTo(m_BtnOK.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));

        if (m_OnClick != null)
        {
            m_OnClick();
        }
    }

    /// <summary>
    /// Without this call, m_IsWait is never cleared and the OK button never appears.
    /// </summary>
    public void PushHanko()
    {
        m_SpriteHanko.gameObject.SetActive(true);
        Singleton<SoundManager>.I.Play(SoundManager.SE.buildset, false);

        StartCoroutine(IE_RewardImpl());
    }

    private IEnumerator IE_RewardImpl()
    {
        var time = 0.2f;
        yield return new WaitForSeconds(time);

        // 報酬取得演出
        if (m_rewardInfo != null)
        {
            // The reward popup comes from Resources; its close callback destroys it and releases
            // the wait.
            GameObject tmpObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveReward")) as GameObject;
            tmpObj.transform.parent = transform;
            tmpObj.transform.localPosition = Vector3.zero;
            tmpObj.transform.localScale = Vector3.one;

            Util.SetLayerInChildren(tmpObj.transform, LayerMask.NameToLayer("SystemGUI"));

            UI_ResultAreaScoreAchieveReward tempComp = tmpObj.GetComponent<UI_ResultAreaScoreAchieveReward>();
            tempComp.Open(m_rewardInfo, () =>
            {
                GameObject.Destroy(tmpObj);
                m_IsWait = false;
            });
        }
        else
        {
            m_IsWait = false;
        }

        yield break;
    }
}
