/*
 * Keeps the AI's "IsDrift" flag false at startup and after every action, and runs with the walk
 * motion. Update retries the AI lookup until the runtime appears and then resets hit mode,
 * rendering and idle.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// ドリフトするモンスター
/// </summary>
public class Monster_0034 : LowMonster
{
	private AIRuntimeController aiRuntimeController;
	private BoolParameter isDriftParameter	= null;

	protected override void Awake()
	{
		base.Awake();
	}
	protected override void Start()
	{
		base.Start();

		EnemyAIController aiController = controller as EnemyAIController;
		if(null != aiController)
		{
			aiRuntimeController = aiController.aiRuntimeController;
			
			if(null != aiRuntimeController)
			{
				isDriftParameter = aiRuntimeController.controller.GetParameter("IsDrift") as BoolParameter;
				if(null != isDriftParameter)
				{
					isDriftParameter.Value = false;
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// Retries only while the runtime is missing; once it is found, this block no longer runs.
		if(null == aiRuntimeController)
		{
			EnemyAIController aiController = controller as EnemyAIController;
			if(null != aiController)
			{
				aiRuntimeController = aiController.aiRuntimeController;
				
				if(null != aiRuntimeController)
				{
					isDriftParameter = aiRuntimeController.controller.GetParameter("IsDrift") as BoolParameter;
					if(null != isDriftParameter)
					{
						isDriftParameter.Value = false;
					}
					//画像原点を修正
					SetHitMode(true);
					SetShowRender(true);
					Idle(false);
				}
			}
		}
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Clears the drift flag at the end of every action, whichever skill ended.
		if(null != isDriftParameter && isDriftParameter.Value) isDriftParameter.Value = false;
	}
}
