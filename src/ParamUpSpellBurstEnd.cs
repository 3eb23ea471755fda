/*
 * Keeps a parameter boost active for a set time after ResetTimer, with check info giving that time
 * in hundredths (500 gives 5). IsReflectParameter counts down by TimeManager's DeltaTime3D at most
 * once per frame. It holds the timer while a stage exists but is not Playing.
 */
using UnityEngine;

public class ParamUpSpellBurstEnd : PassiveSkillParameterUpBase
{
	private float m_EffectiveTimer;

	private float m_ReflectTimer;

	private int m_lastCheckFrameCount;

	protected override void SetParameterUpCheckInfo(int checkInfo)
	{
		this.m_EffectiveTimer = (float)checkInfo * 0.01f;
	}

	public void ResetTimer()
	{
		this.m_ReflectTimer = this.m_EffectiveTimer;
		this.m_lastCheckFrameCount = Time.frameCount;
	}

	public bool IsReflectParameter()
	{
		bool result;
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
		{
			result = (this.m_ReflectTimer > 0f);
		}
		else
		{
			int frameCount = Time.frameCount;
			// The frame check stops repeated calls within one frame from shortening the timer.
			// Because ResetTimer marks its own frame, the countdown starts on the next frame.
			if (frameCount > this.m_lastCheckFrameCount && this.m_ReflectTimer > 0f)
			{
				this.m_ReflectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				this.m_lastCheckFrameCount = frameCount;
			}
			result = (this.m_ReflectTimer > 0f);
		}
		return result;
	}

	public bool IsEffective()
	{
		return this.IsReflectParameter();
	}
}
