/*
 * Defines a monster that swaps between targeting friends and targeting enemies. ChangeFriendTarget
 * stores an enemy target, doubles the sensor radius and thinks in NearFriend mode.
 * ChangeEnemyTarget restores the original radius and switches to MaxHate mode. It then tries to
 * restore the stored enemy before thinking again. GetSensorRadius returns the current field, so
 * SetupSensorArea picks up each radius change.
 */
using UnityEngine;

public class Monster_0804 : LowMonster 
{

    // センサーの半径
    private float sensorRadiusOrg;
    private float sensorRadius;
    private AIRuntimeController aiRuntimeController = null;

	private StageObject enemyTarget = null;

    protected override void Awake()
    {
        base.Awake();
    }

	protected override void Start ()
    {
        // The base radius is captured before base.Start, because this class's GetSensorRadius
        // returns sensorRadius. Any read during base.Start would otherwise see 0.
        sensorRadiusOrg = sensorRadius = base.GetSensorRadius();
		base.Start();

        // 行動制御部分からdiを行います
        EnemyAIController aiController = this.controller as EnemyAIController;
        if (null != aiController)
        {
            this.aiRuntimeController = aiController.aiRuntimeController;
        }
	}
    
	protected override void Update () 
	{
		base.Update();

        // まだ準備が整っていないので、次回のアップデートで試行する
        if (null == this.aiRuntimeController)
        {
            EnemyAIController aiController = this.controller as EnemyAIController;
            if (null != aiController)
            {
                this.aiRuntimeController = aiController.aiRuntimeController;
                if (null != this.aiRuntimeController)
                {
					// 初期化
					this.SetHitMode(true);
					this.SetShowRender(true);
					this.Idle(false);
                }
            }
        }
	}

    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    public override float GetSensorRadius()
    {
        return this.sensorRadius;
    }

    /// <summary>
    /// スキルを使い終わったときの敵ターゲット変更
    /// </summary>
    public void ChangeFriendTarget()
    {
        // 敵ターゲットのときは控えてから変更する
        if (CheckEnemyTarget(TargetObject))
        {
            this.enemyTarget = TargetObject;
        }

        // 自分に自身をターゲットにする
        SetTargetObject(null);
        // For example, an original radius of 5 becomes 10. SetupSensorArea then rebuilds the
        // sensor at the new size.
        this.sensorRadius = this.sensorRadiusOrg * 2.0f;
        base.SetupSensorArea();
        this.controller.targetMode = ControllerBase.TargetMode.NearFriend;
        this.controller.Thinking();
    }

    /// <summary>
    /// 敵を認知したときの敵ターゲット変更
    /// </summary>
    public void ChangeEnemyTarget()
    {
        SetTargetObject(null);
        this.sensorRadius = this.sensorRadiusOrg;
        base.SetupSensorArea();

        this.controller.targetMode = ControllerBase.TargetMode.MaxHate;
        if (CheckEnemyTarget(TargetObject))
        {
            // 現在のターゲットを維持
            return;
        }

        // 控えておいた敵ターゲットを使用する
        if (CheckEnemyTarget(this.enemyTarget))
        {
            // Restores the enemy stored by the last ChangeFriendTarget call, as long as it is
            // still on another team.
            SetTargetObject(this.enemyTarget);
            return;
        }

        // 新しい敵を探す
        this.controller.Thinking();
    }

    /// <summary>
    /// 指定したターゲットが自分の敵か？
    /// </summary>
    public bool CheckEnemyTarget(StageObject target)
    {
        if (null == target)
        {
            return false;
        }

        // Any object with a different TeamID counts as an enemy, whatever its type.
        return (target.TeamID != this.TeamID);
    }
}
