/*
 * Play-type share-house result screen: before the base reward effect runs, it slides a player
 * status panel in and counts one status up by the reward amount. Init caches the panel's layout x,
 * moves the panel 800 right, and fills icons, values and maxima from
 * GlobalDataManager.ShareHouseStatus before calling base.Init. SetupParameters finds the status
 * whose icon matches the reward icon and records its index and start value. It puts the status
 * gain into the inherited m_addGold and the score gain into m_addSoul. PlugEffect runs the status
 * animation and waits for isStatusEnd before running the base effect. Both the window completion
 * and the count-up completion redraw the graph through UpdateGauge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;
using System.Linq;

public class UI_ResultShareHousePlay : UI_ResultShareHouseJob
{
    [SerializeField]
    protected GameObject m_PlacePlayerStatus;

    [SerializeField] protected UILabel[] m_status;
    [SerializeField] protected UISprite[] m_StatusIcon;
    [SerializeField] protected UISprite[] m_StatusAddIcon;
    [SerializeField] protected UILabel[] m_statusMax;
    [SerializeField] protected UISprite[] m_AddStatusIcon;
    [SerializeField] protected StatusGraph m_graph;

    /// <summary>
    /// Layout x captured before the offscreen shift; it is the slide-in target and the snap value.
    /// </summary>
    float m_defaultStatusPosX;
    /// <summary>
    /// Index of the status that receives the reward; if no icon matches, it stays at its previous
    /// value, which starts at 0.
    /// </summary>
    int m_addStatusIndex;
    float m_startValue;

    protected bool isStatusEnd = false;
    protected float m_countTime;
    protected int m_NowStatusValue;

    public override void Init(QuestCompleteModel.Param in_result)
    {
        // Must be read before the shift on the next line, or the slide-in would target the
        // offscreen position.
        m_defaultStatusPosX = m_PlacePlayerStatus.transform.localPosition.x;
        m_PlacePlayerStatus.transform.localPosition += Vector3.right * 800f;

        var statusModel = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        if (statusModel != null)
        {
            // Loops over the model and bounds-checks each UI array separately, so a shorter array
            // just skips the extra entries; null entries are skipped entirely.
            for (int i = 0; i < statusModel.playerStatus.Length; i++)
            {
                var model = statusModel.playerStatus[i];

                if (model == null)
                {
                    continue;
                }

                if (i < m_StatusIcon.Length)
                {
                    m_StatusIcon[i].SetSprite(model.icon);
                }
                if (i < m_StatusAddIcon.Length)
                {
                    // The add-marker sprite name is the status icon name plus "a"; it stays hidden
                    // until SetupParameters shows the one for the rewarded status.
                    m_StatusAddIcon[i].SetSprite(string.Format("{0}a", model.icon));
                    m_StatusAddIcon[i].gameObject.SetActive(false);
                }

                if (i < m_status.Length)
                {
                    m_status[i].text = model.value.ToString();
                }

                if (i < m_statusMax.Length)
                {
                    m_statusMax[i].text = string.Format("/{0}", model.valueMax.ToString());
                }
            }
        }
        base.Init(in_result);
    }

    protected override void SetupParameters()
    {
        // Without share-house rewards, this returns before base setup, leaving every status field
        // at its default.
        if (m_Result == null || m_Result.retRewards == null || m_Result.retRewards.shareHouseRewards == null)
        {
            return;
        }

        base.SetupParameters();

        // Status系の初期値を取得しておく
        var model = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        if (model == null)
        {
            return;
        }

        int startValue = 0;
        var icon = m_Result.retRewards.shareHouseRewards.icon;
        for (int i = 0; i < model.playerStatus.Length; i++)
        {
            var iter = model.playerStatus[i];

            if (iter == null)
            {
                continue;
            }

            // If several statuses share the reward icon, the last one wins.
            if (iter.icon == icon)
            {
                startValue = iter.value;
                m_addStatusIndex = i;
            }

            // The separate m_AddStatusIcon array is matched by its current sprite name, not by
            // index.
            if (i < m_AddStatusIcon.Length && m_AddStatusIcon[i].spriteName == icon)
            {
                m_AddStatusIcon[i].gameObject.SetActive(true);
            }
        }

        if (m_addStatusIndex < m_StatusAddIcon.Length)
        {
            m_StatusAddIcon[m_addStatusIndex].gameObject.SetActive(true);
        }

        m_addGold = m_Result.retRewards.shareHouseRewards.statusValue;
        // Score gain is the difference between the total score reward's current and from scores.
        m_addSoul = m_TotalScoreReward.currentScore - m_TotalScoreReward.fromScore;

        m_startValue = startValue;
    }

    protected override IEnumerator PlugEffect()
    {
        StartPlayerStatus();
        while (isStatusEnd == false)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(base.PlugEffect());
    }

    protected void StartPlayerStatus()
    {
        // 0.2 s is both the window's travel time and the count-up's delay, so the count starts as
        // the window arrives.
        var delayTime = 0.2f;

        System.Action<float> OnUpdate = OnUpdateStatusWindow;
        System.Action OnComplete = OnCompleteStatusWindow;

        float from = m_PlacePlayerStatus.transform.localPosition.x;

        iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
            "from", from, "to", m_defaultStatusPosX,
            "time", delayTime,
            "onupdate", OnUpdate,
            "oncomplete", OnComplete));


        float baseValue = m_startValue;
        float endValue = m_startValue + m_addGold;

        float value = m_addGold;
        // Any positive gain gives 2 s (2×value/value), so gaining 5 or 50 takes the same time;
        // zero or less gives 0, which becomes 0.01 s in the tween. The same time drives the graph
        // animation.
        m_countTime = value > 0 ? (2 * value / value) : 0;
        System.Action<float> onUpdate = OnUpdateStatusCountUp;
        System.Action onComplete = OnCompleteStatusCountUp;
        iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
            "from", baseValue, "to", endValue,
            "time", Mathf.Max(m_countTime, 0.01f),
            "delay", delayTime,
            "onupdate", onUpdate,
            "oncomplete", onComplete));
    }

    // ウィンドウの移動演出
    protected void OnUpdateStatusWindow(float val)
    {
        var pos = m_PlacePlayerStatus.transform.localPosition;

        pos.x = val;

        m_PlacePlayerStatus.transform.localPosition = pos;
    }

    protected void OnCompleteStatusWindow()
    {
        var pos = m_PlacePlayerStatus.transform.localPosition;

        pos.x = m_defaultStatusPosX;

        m_PlacePlayerStatus.transform.localPosition = pos;

        // Starts the graph animating over m_countTime, in parallel with the number count-up.
        UpdateGauge(m_countTime);
    }

    /// <summary>
    /// Shows the tween value converted by Util.Ftoi and plays the count sound on every second
    /// update.
    /// </summary>
    protected void OnUpdateStatusCountUp(float val)
    {
        m_NowStatusValue = Util.Ftoi(val);
        if (m_addStatusIndex < m_status.Length)
        {
            m_status[m_addStatusIndex].text = m_NowStatusValue.ToString();
        }

        ++m_CountSE;

        if (m_CountSE % 2 == 0)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
        }
    }

    /// <summary>
    /// Ends the wait in PlugEffect and snaps the graph with time 0.
    /// </summary>
    protected void OnCompleteStatusCountUp()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);

        isStatusEnd = true;
        UpdateGauge(0);

        if (m_addStatusIndex < m_status.Length)
        {
            // The final text is computed rather than taken from the last tween frame; a start of
            // 40 and a gain of 5 shows 45.
            var num = Mathf.RoundToInt(m_startValue) + m_addGold;
            m_status[m_addStatusIndex].text = num.ToString();
        }
    }

    /// <summary>
    /// Each rate is value/valueMax. The rewarded status uses (value+gain)/valueMax, so 40+5 against
    /// a max of 100 gives 0.45.
    /// </summary>
    private void UpdateGauge(float time)
    {
        var model = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        if (model == null)
        {
            return;
        }
        var beforeRateList = model.playerStatus.Select(o => (float)o.value / (float)o.valueMax).ToArray();
        if (m_addStatusIndex < beforeRateList.Length)
        {
            beforeRateList[m_addStatusIndex] = (float)(model.playerStatus[m_addStatusIndex].value + m_addGold) / (float)model.playerStatus[m_addStatusIndex].valueMax;
        }

        m_graph.Setup(beforeRateList, time);
    }

    protected override string GetRewardTitle()
    {
        // Inserts the grade name, taken from UI_ResultTimeAttack.GradeNames at m_Grade, into the
        // localized title.
        return string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.SHAREHOUSE_RESULT_PLAY_GET_TITLE), UI_ResultTimeAttack.GradeNames[m_Grade]);
    }
}
