/*
 * Runs a winged middle monster with slower turning, shadows built from a named set of bones, and
 * custom down-state animations. Its AI's IsTackled parameter is bound once the AI runtime exists.
 * That first binding also resets the flag, re-enables hits and visibility, and idles the monster
 * if it is alive. After any action except enemy skills 5 and 7, it becomes hittable and visible
 * again.
 */
using System;
using UnityEngine;

public class Monster_1006 : MiddleMonster
{
	private EnemyAIController aiController;

	private AISystem.BoolParameter isTackledParameter;

	private GameObject shadowRoot;

	protected override void Awake()
	{
		base.Awake();
		this.RotateSpeed = 3f;
	}

	protected override void SetupShadow()
	{
		// Shadow bones are searched only once; later calls reuse the list and just rebuild the
		// shadow root.
		if (this.shadows.Count == 0)
		{
			string[] names = new string[]
			{
				"Spine",
				"Mouth",
				"Wing2_L",
				"Wing2_R",
				"Wing3_L",
				"Wing3_R",
				"Tail1",
				"Tail3"
			};
			this.SearchShadows(names, this.myTransform, ref this.shadows);
		}
		// SetObjVisible toggles this root, so SetupShadow has to run before visibility changes.
		this.shadowRoot = base.SetupShadow(0.75f, false, false);
	}

	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning characterStateMoveTurning = new CharacterStateMoveTurning(this);
		// Each turn lasts a random 0.5 to 1 second at speed 1.
		characterStateMoveTurning.timer = UnityEngine.Random.Range(0.5f, 1f);
		characterStateMoveTurning.speed = 1f;
		this.StateContext.SetState(characterStateMoveTurning, true);
		return characterStateMoveTurning;
	}

	protected override void Start()
	{
		base.Start();
		this.aiController = (this.controller as EnemyAIController);
		if (null != this.aiController && null != this.aiController.aiRuntimeController)
		{
			this.isTackledParameter = (this.aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (null == this.aiController)
		{
			this.aiController = (this.controller as EnemyAIController);
			if (null != this.aiController && null != this.aiController.aiRuntimeController)
			{
				this.isTackledParameter = (this.aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter);
				this.isTackledParameter.Value = false;
				this.SetHitMode(true);
				this.SetObjVisible(true);
				if (base.IsAlive())
				{
					this.Idle(false);
				}
			}
		}
	}

	private void Down()
	{
		// A down state lasts a random 1 to 1.5 seconds.
		this.Down(UnityEngine.Random.Range(1f, 1.5f));
	}

	public override void PlayMotionDownStart()
	{
		this.currentAnimationName = "anm_11006005_s";
		Motion.CrossFade(base.animation, this.currentAnimationName, -1f);
	}

	public override void PlayMotionDown()
	{
		this.currentAnimationName = "anm_11006005_l";
		Motion.CrossFade(base.animation, this.currentAnimationName, -1f);
	}

	public override void PlayMotionDownEnd()
	{
		this.currentAnimationName = "anm_11006005_e";
		Motion.CrossFade(base.animation, this.currentAnimationName, -1f);
	}

	public void SetObjVisible(bool isVisible)
	{
		this.shadowRoot.SetActive(isVisible);
		this.SetVisible(isVisible);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Skills 5 and 7 leave hit mode and visibility as they are when they end.
		if (this.GetEnemySkillId(5) == skill.skillId || this.GetEnemySkillId(7) == skill.skillId)
		{
			return;
		}
		this.SetHitMode(true);
		this.SetObjVisible(true);
	}
}
