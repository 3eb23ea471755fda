/*
 * A monster whose walk and run speeds scale monsterData.speed (1 when there is no data) by 0.5 and
 * 2.0, and whose position moves last a random 2 to 4 seconds. It cannot be pushed when its AI id
 * equals DISABLE_PUSH_AI.
 */
using UnityEngine;
using System;

/// <summary>みーのモンスター</summary>

//========================================================
// class
//========================================================


public class Monster_0016 : LowMonster
{
	private static readonly int DISABLE_PUSH_AI = 1;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public override float GetWalkSpeed()
	{
		float base_movespeed = 1;
		if (monsterData != null)
		{
			base_movespeed = monsterData.speed;
		}
		// Example: speed 3 and coefficient 1 give walk 1.5 and run 6.0.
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

	public override CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find, bool forcedRun)
	{
		var state = new CharacterStateMoveToPos(this);
		state.goalPosition = targetPosition;
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		// Float Random.Range, so the move limit is any time from 2 to 4 seconds.
		state.MoveTime = UnityEngine.Random.Range(2.0f, 4.0f);
		StateContext.SetState(state);
		return state;
	}

	public override bool IsEnablePush()
	{
		// 斧では押されないように変更
		return (MonsterAi != DISABLE_PUSH_AI);
	}
}
