/*
 * Drives a set of tweeners from one shared clock instead of letting each run itself. On Awake it
 * caches every TweenerGroupItem on this object and below it, inactive ones included, and disables
 * their tweeners so they stop updating themselves. Each LateUpdate then advances a single timer
 * according to m_Style and passes the resulting 0–1 factor to every cached item through Sample.
 * Call UpdateTweenerCache again after adding or removing child items.
 */
using UnityEngine;

/// <summary>
/// Tweenシーケンス.
/// </summary>
public class TweenerGroup : MonoBehaviour
{
    [SerializeField]
    private UITweener.Style m_Style;

    /// <summary>NGUITweenerComponents.</summary>
    private TweenerGroupItem[] m_TweenerList = new TweenerGroupItem[] { };

    /// <summary>Sec.</summary>
    [SerializeField]
    private float m_Duration = 1f;

    /// <summary>NGUITweenerComponentsのCache.</summary>
    public void UpdateTweenerCache()
    {
        m_TweenerList = this.GetComponentsInChildren<TweenerGroupItem>(true);
        SetEnableAll(false);
    }

    private void Awake()
    {
        UpdateTweenerCache();
    }
    
    void SetEnableAll(bool isEnable)
    {
        for (int j = 0; j < m_TweenerList.Length; ++j)
        {
            m_TweenerList[j].Tweener.enabled = isEnable;
        }
    }

    private void LateUpdate()
    {
        float f = this.CalculateCurve();
        this.SampleAll(f);
    }

	private float m_Timer;
	private bool m_Reverse;

    /// <summary>
    /// 0 - 1 の範囲の値を取得.
    /// </summary>
    private float CalculateCurve()
    {
        float value = 0;
 
        switch (this.m_Style)
        {
        case UITweener.Style.Loop:
            m_Timer += Time.deltaTime;
            // Loop wraps the factor back to 0 each cycle: with m_Duration 1 and a timer of 2.3,
            // the factor is 0.3.
            value = Mathf.Repeat(m_Timer / m_Duration, 1f);
            break;

        case UITweener.Style.Once:
            m_Timer += Time.deltaTime;
            value = Mathf.Clamp01(m_Timer / m_Duration);
            break;

        case UITweener.Style.PingPong:
            if (m_Reverse)
            {
                m_Timer -= Time.deltaTime;
            }
            else
            {
                m_Timer += Time.deltaTime;
            }

            // PingPong pins the timer to an end and flips direction when it overshoots, so the
            // factor runs 0 to 1 to 0 and never leaves that range. A timer of 1.02 with m_Duration
            // 1 is set to 1 and starts counting down.
            if (m_Timer > m_Duration && m_Reverse == false)
            {
                m_Timer = m_Duration;
                m_Reverse = true;
            }
            else if (m_Timer <= 0 && m_Reverse == true)
            {
                m_Timer = 0;
                m_Reverse = false;
            }

            value = Mathf.Clamp01(m_Timer / m_Duration);

            break;
        // Any other style behaves like Once and holds at 1 after the duration.
        default:
            m_Timer += Time.deltaTime;
            value = Mathf.Clamp01(m_Timer / m_Duration);
            break;
        }

        return value;
    }

    private void SampleAll(float val)
    {
        int count = m_TweenerList.Length;
        for (int i = 0; i < count; ++i)
        {
            m_TweenerList[i].Sample(val);
        }
    }
}
