/*
 * Accumulates real elapsed seconds through a small state machine. Start runs once from Init, Pause
 * and Resume toggle between Progress and Paused, and Stop ends a running measurement; each Pause
 * or Stop adds the latest segment to TotalTime and increments Count.
 */
using UnityEngine;

/// <summary>
/// 時間測定用クラス
/// </summary>
[System.Serializable]
public class TimeMeasurement {
    //.====================<Field>====================.//
    enum State
    {
        Init = 0,
        Paused,
        Progress,
        Stopped
    };
    /// <summary>状態</summary>
    State m_state;
    /// <summary>計測回数</summary>
    int m_count;

    /// <summary>開始した時間</summary>
    float m_startTime = 0.0f;
    /// <summary>計測した時間</summary>
    float m_totalTime = 0.0f;

    //.====================<Property>====================.//
    /// <summary>計測回数</summary>
    public int Count { get { return m_count; } }
    /// <summary>計測した合計時間</summary>
    public float TotalTime { get { return m_totalTime; } }

    //.====================<Method>====================.//
    /// <summary>
    /// 一時停止中か？
    /// </summary>
    /// <returns>trueなら一時停止中</returns>
    public bool IsPaused()
    {
        return (State.Paused == m_state);
    }
    /// <summary>
    /// 計測開始
    /// </summary>
    public void Start()
    {
        if (State.Init != m_state) return;
        m_state     = State.Progress;
        // Time.realtimeSinceStartup keeps advancing when Time.timeScale is 0.
        m_startTime = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// 計測終了
    /// </summary>
    public void Stop()
    {
        // Only a running timer stops; Stop while paused is ignored, so call Resume first. After
        // Stop, Start is refused because the state is no longer Init.
        if (State.Progress != m_state) return;
        m_state     = State.Stopped;
        m_totalTime += Time.realtimeSinceStartup - m_startTime;
        ++m_count;
    }
    /// <summary>
    /// 一時停止
    /// </summary>
    public void Pause()
    {
        if (State.Progress != m_state) return;
        m_state     = State.Paused;
        m_totalTime += Time.realtimeSinceStartup - m_startTime;
        // Example: Start at 1.0, Pause at 3.0, Resume at 5.0 and Stop at 6.5 give TotalTime 3.5
        // and Count 2.
        ++m_count;
    }
    /// <summary>
    /// 復帰
    /// </summary>
    public void Resume()
    {
        if (State.Paused != m_state) return;
        m_state     = State.Progress;
        m_startTime = Time.realtimeSinceStartup;
    }
}
