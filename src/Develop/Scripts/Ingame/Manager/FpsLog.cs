/*
 * Measures frame rate during a stage. Start resets every counter and sets how many frames to
 * ignore. Update, called once a frame, first uses up those skips, then adds the unscaled frame
 * time to the totals and tracks the longest frame, runs of frames slower than 30 and 15 fps, and
 * the lowest fps over whole-second windows. The Get methods turn these into rates when asked, and
 * OnPause forces one skipped frame after a resume.
 */
using UnityEngine;

/// <summary>
/// ステージ中のフレームレート計測
/// </summary>
public class FpsLog
{
	private int m_SkipFrames;			// 計測を始めるまでに飛ばすフレーム数
	private float m_WorstFrameTime;		// 最も長かった1フレームの時間
	private float m_SecTime;			// 1秒区切りの経過時間
	private int m_SecFrames;			// 1秒区切りのフレーム数
	private float m_WorstSecFps = -1f;	// 1秒区切りで最も低かったfps
	private float m_Under30Duration;	// 30fps未満が続いている時間
	private float m_Under30DurationWorst;
	private float m_Under15Duration;	// 15fps未満が続いている時間
	private float m_Under15DurationWorst;

	public int TotalFrames { get; private set; }
	public float TotalTime { get; private set; }
	public float TotalUnder30FpsTime { get; private set; }
	public float TotalUnder15FpsTime { get; private set; }

	/// <summary>計測開始（最初のskipFramesフレームは読み込み直後なので数えない）</summary>
	public void Start(int skipFrames)
	{
		m_SkipFrames = skipFrames;
		m_WorstFrameTime = 0f;
		m_SecTime = 0f;
		m_SecFrames = 0;
		m_WorstSecFps = -1f;
		m_Under30Duration = 0f;
		m_Under30DurationWorst = 0f;
		m_Under15Duration = 0f;
		m_Under15DurationWorst = 0f;
		TotalFrames = 0;
		TotalTime = 0f;
		TotalUnder30FpsTime = 0f;
		TotalUnder15FpsTime = 0f;
	}

	/// <summary>毎フレーム呼ぶ</summary>
	public void Update()
	{
		if (m_SkipFrames > 0)
		{
			m_SkipFrames--;
			return;
		}

		// Unscaled time keeps changes to Time.timeScale, such as slow motion, from distorting the
		// figures.
		float dt = Time.unscaledDeltaTime;
		TotalFrames++;
		TotalTime += dt;
		m_WorstFrameTime = Mathf.Max(m_WorstFrameTime, dt);

		// A frame longer than 1/30 s (about 33.3 ms) extends the current slow run. Any faster
		// frame resets the run to 0, but the worst run already recorded stays.
		if (dt > 1f / 30f)
		{
			TotalUnder30FpsTime += dt;
			m_Under30Duration += dt;
			m_Under30DurationWorst = Mathf.Max(m_Under30DurationWorst, m_Under30Duration);
		}
		else
		{
			m_Under30Duration = 0f;
		}
		if (dt > 1f / 15f)
		{
			TotalUnder15FpsTime += dt;
			m_Under15Duration += dt;
			m_Under15DurationWorst = Mathf.Max(m_Under15DurationWorst, m_Under15Duration);
		}
		else
		{
			m_Under15Duration = 0f;
		}

		m_SecTime += dt;
		m_SecFrames++;
		if (m_SecTime >= 1f)
		{
			// Example: 55 frames that reach 1.02 s give 55 / 1.02 ≈ 53.9 fps. The window then
			// restarts from zero, dropping the 0.02 s overshoot.
			float fps = m_SecFrames / m_SecTime;
			m_WorstSecFps = m_WorstSecFps < 0f ? fps : Mathf.Min(m_WorstSecFps, fps);
			m_SecTime = 0f;
			m_SecFrames = 0;
		}
	}

	public float GetAverageFps()
	{
		// Before any frame has been counted, this returns 0 instead of dividing by zero.
		return TotalTime > 0f ? TotalFrames / TotalTime : 0f;
	}

	/// <summary>最も重かった1フレームのfps</summary>
	public float Get1FrameFpsWorst()
	{
		// A worst frame of 50 ms gives 1 / 0.05 = 20 fps.
		return m_WorstFrameTime > 0f ? 1f / m_WorstFrameTime : 0f;
	}

	/// <summary>1秒区切りで最も低かったfps（1秒に満たなければ平均）</summary>
	public float Get1SecFpsWorst()
	{
		return m_WorstSecFps < 0f ? GetAverageFps() : m_WorstSecFps;
	}

	/// <summary>30fps未満が最も長く続いた時間</summary>
	public float GetUnder30FpsDurationWorst()
	{
		return m_Under30DurationWorst;
	}

	/// <summary>15fps未満が最も長く続いた時間</summary>
	public float GetUnder15FpsDurationWorst()
	{
		return m_Under15DurationWorst;
	}

	/// <summary>アプリの一時停止（再開直後の1フレームは停止時間を含むので数えない）</summary>
	public void OnPause(bool pauseStatus)
	{
		// Acts only on resume, when pauseStatus is false, and never lowers a larger skip count
		// that is still pending.
		if (!pauseStatus && m_SkipFrames < 1)
		{
			m_SkipFrames = 1;
		}
	}

	public static string GetFpsString(float fps)
	{
		return fps.ToString("F1");
	}

	/// <summary>秒をミリ秒の文字列に</summary>
	public static string GetMillisecString(float sec)
	{
		// Truncates toward zero, so 0.0337 s becomes "33".
		return ((int)(sec * 1000f)).ToString();
	}
}
