/*
 * A monster with an IDLE and an ESCAPE mode. StartEscape resets a timer that Update advances by
 * DeltaTime3D; once it reaches the limit the mode returns to IDLE and the Escaped AI parameter is
 * set true. SetHitMode also toggles targetability. On AI id 1, finishing the vanish skill (enemy
 * skill index 2) deactivates the GameObject.
 */
using UnityEngine;

// スペルルイン

public partial class Monster_0017 : LowMonster
{
	private static readonly int VANISH_MONSTER_AI = 1;

	private float escapeLimitTime;
	private float escapeTimer;
	private Mode actionMode;

	protected virtual int VanishSkillId
	{
		get
		{
			return GetEnemySkillId(2);
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		actionMode = Mode.IDLE;
	}

	protected override void Update()
	{
		base.Update();

		// Only ESCAPE needs per-frame work; IDLE does nothing here.
		switch (actionMode)
		{
		case Mode.ESCAPE:
		{
			// エスケープ中
			if (escapeTimer < escapeLimitTime)
			{
				escapeTimer += Singleton<TimeManager>.I.DeltaTime3D;
				break;
			}
			// 時間になったら逃走終了
			actionMode = Mode.IDLE;
			var monster = controller as EnemyAIController;
			if (monster != null)
			{
				var aiController = monster.aiRuntimeController;
				if (aiController != null)
				{
					var parameter = aiController.GetParameter("Escaped") as AISystem.BoolParameter;
					if (parameter != null)
					{
						parameter.Value = true;
					}
				}
			}
			break;
		}
		}
	}

	public override float GetWalkSpeed()
	{
		float base_movespeed = 1;
		if (monsterData != null)
		{
			base_movespeed = monsterData.speed;
		}
		return base_movespeed * 0.5f * MoveSpeedCoefficient;
	}

	public override float GetRunSpeed()
	{
		float base_movespeed = 1;
		if (monsterData != null)
		{
			base_movespeed = monsterData.speed;
		}
		return base_movespeed * 2.0f * MoveSpeedCoefficient;
	}

	public override void PlayMotionRun()
	{
		// 何故か走モーションは直接指定している
		if (actionMode == Mode.ESCAPE)
		{
			// The run clip is only chosen while escaping; otherwise whatever currentAnimationName
			// already holds is crossfaded.
			currentAnimationName = GetMotionNameWithMotionList(MotionList.Name.anmRun);
		}
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find, bool forcedRun)
	{
		var state = new CharacterStateMoveToPos(this);
		state.goalPosition = targetPosition;
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		state.MoveTime = UnityEngine.Random.Range(2.0f, 4.0f);
		StateContext.SetState(state);
		return state;
	}

	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1, 1.5f, 0.6f));
	}

	public override void SetHitMode(bool bHit)
	{
		base.SetHitMode(bHit);
		// While hits are disabled the monster also cannot be targeted.
		IsTargetable = bHit;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		SetHitMode(true);
		// Hit mode is restored before a possible deactivation, so the object is not left
		// untargetable.
		if (ShouldVanish(skill.skillId))
		{
			gameObject.SetActive(false);
		}
	}

	private bool ShouldVanish(int skillId)
	{
		return MonsterAi == VANISH_MONSTER_AI && skillId == VanishSkillId;
	}

	public void StartEscape(float time)
	{
		actionMode = Mode.ESCAPE;
		escapeTimer = 0.0f;
		escapeLimitTime = time;
	}

	public void Escape()
	{
		// The target is refreshed first so the escape works from the current target.
		ReFindTarget();
		EscapeFromCertainPosEx();
	}

	private enum Mode
	{
		IDLE,
		ESCAPE
	}
}
