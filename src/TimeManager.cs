using System.Collections.Generic;
using UnityEngine;

public class TimeManager : Singleton<TimeManager>, ITimeMeasurementLog
{
	public float RealTimeSpan { get; private set; }
	private float lastRealTime { get; set; }

	private bool isStop;

	private float timeScale = 1.0f;
	public float TimeScale { get { return timeScale; } }

	private float keepTimeScale = 1.0f;

	public float DeltaTime3D { get { return Time.deltaTime; } }

	private float debugTimeScale = 1.0f;

	protected override void Awake()
	{
		SetTimeScale(1.0f);
	}

	protected override void OnDestroy()
	{
		SetTimeScale(1.0f);
		base.OnDestroy();
	}

	public float DeltaTimeUI { get { return Time.deltaTime; } }

	/// <summary>
	/// シーンのタイムスケールを設定
	/// </summary>
	/// <param name="scale"></param>
	public void SetTimeScale(float scale)
	{
		timeScale = scale;
		keepTimeScale = timeScale;
		if (!isStop)
		{
			Time.timeScale = timeScale * debugTimeScale;
		}
	}

	/// <summary>
	/// タイムスケールを0にする（SetTimeScaleは1を指定しても効かない）
	/// </summary>
	public void StopTimeScale()
	{
		if (!isStop)
		{
			keepTimeScale = timeScale;
		}
		Time.timeScale = timeScale = 0;
		isStop = true;
	}

	/// <summary>
	/// StopTimeScale()されたのを戻して、設定されていたタイムスケールに戻す
	/// </summary>
	public void ResetTimeScaleFromStop()
	{
		timeScale = keepTimeScale;
		Time.timeScale = keepTimeScale * debugTimeScale;
		isStop = false;
	}

	/// <summary>
	/// デバック用の速度調節
	/// </summary>
	/// <param name="scale"></param>
	public void SetDebugTimeScale(float scale)
	{
#if DEBUG && true
		debugTimeScale = scale;
		if (!isStop)
		{
			Time.timeScale = TimeManager.I.timeScale * debugTimeScale;
		}
#endif
	}
    #region for Time Measurement Log

    private class Measurement : TimeMeasurement
    {
        public int loadCount;
        public int downloadCount;
    }

    private Measurement[] m_timeMeasurement = new Measurement[16];
    public List<TimeMeasurementLogModel.Log> m_timeMeasurementLogs = new List<TimeMeasurementLogModel.Log>();

    /// <summary>
    /// 計測開始
    /// </summary>
    /// <param name="typeId">種別</param>
    public void StartMeasurement(TimeMeasurementLogModel.TypeId typeId)
    {
        int index = (int)typeId;
        if (0 > index || m_timeMeasurement.Length <= index)
            return;

        var measurement = new Measurement();
        measurement.Start();

        if (Singleton<NetworkManager>.IsValid())
        {
            measurement.loadCount = Singleton<NetworkManager>.I.totalLoadCount;
            measurement.downloadCount = Singleton<NetworkManager>.I.totalDownloadCount;
        }

        m_timeMeasurement[index] = measurement;
    }

    /// <summary>
    /// 計測停止
    /// </summary>
    /// <param name="typeId">種別</param>
    public void StopMeasurement(TimeMeasurementLogModel.TypeId typeId, ITimeMeasurementLog owner = null)
    {
        int index = (int)typeId;
        if (0 > index || m_timeMeasurement.Length <= index)
            return;

        var measurement = m_timeMeasurement[index];
        if (measurement != null)
        {
            measurement.Stop();

            if (Singleton<NetworkManager>.IsValid())
            {
                measurement.loadCount = (Singleton<NetworkManager>.I.totalLoadCount - measurement.loadCount);
                measurement.downloadCount = (Singleton<NetworkManager>.I.totalDownloadCount - measurement.downloadCount);
            }

            if (IsSendLog(typeId))
            {
                var LogModel = CreateMeasurementLogModel(typeId, measurement, owner ?? this);
                m_timeMeasurementLogs.Add(LogModel);

                if (Singleton<GlobalDataManager>.I.sendLogInterval <= m_timeMeasurementLogs.Count)
                {
                    var request = new TimeMeasurementLogModel.Request();
                    request.logs.AddRange(m_timeMeasurementLogs);

                    SendMeasurementLogModel(request);

                    m_timeMeasurementLogs.Clear();
                }
            }

            m_timeMeasurement[index] = null;
        }
    }

    List<string> ITimeMeasurementLog.CreateSendStringList(int loadCount, int downloadCount)
    {
        var list = new List<string>();
        list.Add(loadCount.ToString());
        list.Add(downloadCount.ToString());
        return list;
    }

    /// <summary>
    /// 計測一時停止
    /// </summary>
    /// <param name="typeId">種別</param>
    public void PauseMeasurement(TimeMeasurementLogModel.TypeId typeId)
    {
        int index = (int)typeId;
        if (0 > index || m_timeMeasurement.Length <= index)
            return;

        if (m_timeMeasurement[index] != null)
        {
            m_timeMeasurement[index].Pause();
        }
    }

    /// <summary>
    /// 計測再開
    /// </summary>
    /// <param name="typeId">種別</param>
    public void ResumeMeasurement(TimeMeasurementLogModel.TypeId typeId)
    {
        int index = (int)typeId;
        if (0 > index || m_timeMeasurement.Length <= index)
            return;

        if (m_timeMeasurement[index] != null)
        {
            m_timeMeasurement[index].Resume();
        }
    }

    /// <summary>
    /// 計測リセット
    /// </summary>
    /// <param name="typeId">種別</param>
    public void ResetMeasurement(TimeMeasurementLogModel.TypeId typeId)
    {
        int index = (int)typeId;
        if (0 > index || m_timeMeasurement.Length <= index)
            return;

        m_timeMeasurement[index] = null;
    }

    /// <summary>
    /// ログ送信
    /// </summary>
    public void SendMeasurementLog()
    {
        if (Singleton<GlobalDataManager>.IsValid() && 0 < Singleton<GlobalDataManager>.I.sendLogInterval)
        {
            if (0 < m_timeMeasurementLogs.Count)
            {
                var request = new TimeMeasurementLogModel.Request();
                request.logs.AddRange(m_timeMeasurementLogs);

                SendMeasurementLogModel(request);
            }

            m_timeMeasurementLogs.Clear();
        }
    }

    /// <summary>
    /// ログ送信リクエストデータ作成
    /// </summary>
    private TimeMeasurementLogModel.Log CreateMeasurementLogModel(TimeMeasurementLogModel.TypeId typeId, Measurement measurement, ITimeMeasurementLog owner)
    {
        var logModel = new TimeMeasurementLogModel.Log();
        logModel.typeId = (int)typeId;
        logModel.msec = (int)(measurement.TotalTime * 1000.0f);
        logModel.values = owner.CreateSendStringList(measurement.loadCount, measurement.downloadCount);

        return logModel;
    }

    /// <summary>
    /// ログ送信判定
    /// </summary>
    /// <param name="typeId">種別</param>
    /// <returns>true:送信する、false:送信しない</returns>
    private bool IsSendLog(TimeMeasurementLogModel.TypeId typeId)
    {
        if (!Singleton<GlobalDataManager>.IsValid())
            return false;

        if (0 >= Singleton<GlobalDataManager>.I.sendLogInterval)
            return false;

        var sendLogTargets = Singleton<GlobalDataManager>.I.sendLogTargets;
        if (sendLogTargets != null)
        {
            for (int i = 0, iMax = sendLogTargets.Count; i < iMax; ++i)
            {
                if (sendLogTargets[i] == (int)typeId)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ログ送信
    /// </summary>
    /// <param name="request">送信パラメータ</param>
    private void SendMeasurementLogModel(TimeMeasurementLogModel.Request request)
    {
        if (Singleton<NetworkManager>.IsValid())
        {
            Singleton<NetworkManager>.I.Request<TimeMeasurementLogModel.Request, TimeMeasurementLogModel>
            (
                TimeMeasurementLogModel.URL,
                request,
                (TimeMeasurementLogModel logModel) =>
                {
                    // no action
                },
                string.Empty
            );
        }
    }

    #endregion

    #region Monobehaviour events
    void Update()
    {
        RealTimeSpan = Time.realtimeSinceStartup - lastRealTime;
        lastRealTime = Time.realtimeSinceStartup;
    }
    #endregion
}
