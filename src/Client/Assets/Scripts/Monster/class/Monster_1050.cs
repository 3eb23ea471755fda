/*
 * Defines a stationary monster: walk and run play the idle motion, motion speed-up is allowed only
 * while angry, and anger disables the anger timer and forces attack mode. It registers a
 * SummonTimeCounter in the AI runtime's time counters, either in Start or, if the controller
 * appears later, in Update.
 */
using UnityEngine;

/// <summary>
/// Monster_1050
/// 移動せず、怒り状態で強制的に攻撃モードになるモンスター
/// </summary>
public class Monster_1050 : MiddleMonster
{
	private AIRuntimeController aiRuntimeController;

	public override int AngryEffectId
	{
		get{ return 8858;}
	}

	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}

	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}

	public override bool IsSpeedUpEnableMotion(string name)
	{
		// The motion name is ignored; the result depends only on the angry state.
		return IsAngry;
	}

	protected override void Start()
	{
		base.Start();

		// AI用タイムカウンター登録
		var ai_controller = this.controller as EnemyAIController;
		if(null != ai_controller)
		{
			aiRuntimeController = ai_controller.aiRuntimeController;
			if(null != aiRuntimeController)
			{
				aiRuntimeController.timeCounters.Add("SummonTimeCounter", 0);
			}
		}
	}


	protected override void Update()
	{
		base.Update();

		// AIコントローラーが取得できるまで探す
		if (null == aiRuntimeController)
		{
			var ai_controller = this.controller as EnemyAIController;
			if(null != ai_controller)
			{
				aiRuntimeController = ai_controller.aiRuntimeController;
				// The ContainsKey guard keeps a late fetch from adding the counter a second time.
				if(null != aiRuntimeController && !aiRuntimeController.timeCounters.ContainsKey("SummonTimeCounter")) {
					aiRuntimeController.timeCounters.Add("SummonTimeCounter", 0);
				}
			}
		}

	}



	/// <summary>
	/// 怒り状態開始
	/// </summary>
	protected override void OnStartAngry()
	{
		base.OnStartAngry();
		// 制限時間による怒りはキャンセルする
		behaviourAngry.IsUpdateTimer = false;

		// 強制的に攻撃モードにする
		IsForceAttackMode = true;
	}

	protected void SetSpeedRate(float rate)
	{
		SetupAttackSpeedRate(rate);
	}

	protected void SetRotateSpeed(float spd)
	{
		SetupRotateSpeed(spd);
	}

}
