/*
 * A switch that reverts itself after a time limit read from the InGameManager.Switch data. While
 * valid, Update adds DeltaTime3D to onTime and calls Invalidate once onTime passes limitTime; with
 * a limit of 3 this happens on the first frame past 3 seconds.
 */
using UnityEngine;

/// <summary>
/// 攻撃を受けると色が変わって、接触も攻撃もできなくなるスイッチ(時間で制限がかかる)
/// </summary>
public class AttackColorSwitchLimitTime : AttackColorSwitch
{
	[SerializeField]
	private float onTime = 0.0f; // 変更された時間
	[SerializeField]
	private float limitTime = 0.0f; // アニメーションが戻るまでの時間

	private bool IsOn
	{
		get
		{
			// 無効化されている場合はfalse
			if (!IsValid) return false;
			if (onTime <= limitTime) return true;
			return false;
		}
	}

	protected override void Start()
	{
		base.Start();

		var d = baseData as InGameManager.Switch;
		if (d != null) limitTime = d.limitTime;
	}

	protected override void Update()
	{
		base.Update();
		if (IsOn)
		{
			onTime += Singleton<TimeManager>.I.DeltaTime3D;
			// 残り時間が0秒になった場合
			if (limitTime < onTime)
			{
				Invalidate();
			}
		}
	}

	protected override void OnCompleteColor()
	{
		//何もしない
	}

	protected override void OnLogicChange()
	{
		base.OnLogicChange();

		// Because OnCompleteColor does nothing here, targeting and attacks come back only on
		// invalidation, which also resets onTime.
		if (!IsValid)
		{
			IsTargetable = true;
			IsAttackable = true;
			onTime = 0;
		}
	}
}
