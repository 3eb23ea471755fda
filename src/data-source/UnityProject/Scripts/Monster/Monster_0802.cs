/*
 * Defines a monster tied to an AI runtime through the boolean IsDrift parameter. Start tries to
 * get the runtime and sets IsDrift to false. If the runtime is still missing, Update retries each
 * frame. When Update finds it, Update also resets IsDrift, turns on hit detection and rendering,
 * and puts the monster in idle. Run requests play walk, and every action end clears IsDrift.
 */
using UnityEngine;

public class Monster_0802 : LowMonster {

    private AIRuntimeController aiRuntimeController = null;

    // ダッシュ中フラグ
    private AISystem.BoolParameter isDriftParameter = null;

    protected override void Awake()
    {
        base.Awake();

    }

	/// <summary>
	/// If the runtime is already available here, Update's retry branch never runs. Hit mode,
	/// rendering and idle are then set up only when the runtime appears later.
	/// </summary>
	protected override void Start () {
		base.Start();

        // 行動制御部分からdiを行います
        EnemyAIController aiController = this.controller as EnemyAIController;
        if (null != aiController)
        {
            this.aiRuntimeController = aiController.aiRuntimeController;
            if (null != this.aiRuntimeController)
            {
                this.isDriftParameter = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsDrift");
                if (null != this.isDriftParameter)
                {
                    this.isDriftParameter.Value = false;
                }
            }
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
                    this.isDriftParameter = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsDrift");
                    if (null != this.isDriftParameter)
                    {
                        this.isDriftParameter.Value = false;
                    }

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
    
    /// <summary>
    /// スキル終了
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        if (null != this.isDriftParameter)
        {
            // Clears the drift flag after every skill ends, so the flag does not carry into the
            // next action.
            if (this.isDriftParameter.Value == true)
            {
                this.isDriftParameter.Value = false;
            }
        }
    }
}
