/*
 * Switches this monster between targeting friends and enemies. To target friends it doubles the
 * sensor radius and uses the nearest-friend mode; to target enemies it restores the radius and
 * uses the most-hate mode, remembering the last enemy target so it can be restored.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// 回復VH
/// </summary>
public class Monster_0035 : LowMonster
{
	private float sensorRadiusOrg;
	private float sensorRadius;
	private AIRuntimeController aiRuntimeController;
	private StageObject enemyTarget			= null;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		// Set before base.Start, so the overridden GetSensorRadius returns the base radius rather
		// than 0 from the start.
		sensorRadiusOrg = sensorRadius = base.GetSensorRadius();

		base.Start();

		EnemyAIController aiController = controller as EnemyAIController;
		if(null != aiController)
		{
			aiRuntimeController = aiController.aiRuntimeController;
		}
	}

	protected override void Update()
	{
		base.Update();

		if(null == aiRuntimeController)
		{
			EnemyAIController aiController = controller as EnemyAIController;
			if(null != aiController)
			{
				aiRuntimeController = aiController.aiRuntimeController;
				if(null != aiRuntimeController)
				{
					//画像原点を修正
					SetHitMode(true);
					SetShowRender(true);
					Idle(false);
				}
			}
		}
	}


//移動アニメーション（歩行）
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}


	public override float GetSensorRadius ()
	{
		return sensorRadius;
	}

	//味方のターゲットを変更
	public void ChangeFriendTarget()
	{
		// The current target is kept only if it is on another team, so a friend target never
		// replaces the saved enemy.
		if(CheckEnemyTarget(TargetObject))
		{
			enemyTarget = TargetObject;
		}
		//味方にターゲットチェンジ
		SetTargetObject(null);
		// For example, a base radius of 5 becomes 10; SetupSensorArea applies the new size.
		sensorRadius = sensorRadiusOrg * 2.0f;
		SetupSensorArea (); //センサー範囲を拡大
		controller.targetMode = ControllerBase.TargetMode.NearFriend;
		controller.Thinking();
	}
	//敵のターゲットを変更
	public void ChangeEnemyTarget()
	{
		SetTargetObject(null);

		sensorRadius = sensorRadiusOrg;
		SetupSensorArea (); //センサー範囲を回復
		controller.targetMode = ControllerBase.TargetMode.MaxHate;

		if(CheckEnemyTarget(TargetObject))
		{//ターゲットがいればそのまま
		}
		else if(CheckEnemyTarget(enemyTarget))
		{
			SetTargetObject(enemyTarget);
		}
		else
			controller.Thinking();
	}

	public bool CheckEnemyTarget(StageObject target)
	{
		// An enemy is any target that is not null and has a different team ID.
		if(null != target && target.TeamID != TeamID)
			return true;
		return false;
	}
}
