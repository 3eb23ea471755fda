/*
 * Runs a monster mode change as a skill action. Setup stores the mode id and an optional facing,
 * and prepares either a skill or no action. Entry tells the monster that a change is coming, and
 * exit tells it the change is done.
 */
using UnityEngine;

public class MonsterStateModeChange : CharacterStateAction
{
	public MonsterStateModeChange(Monster m) : base(m) { }

	private int modeId;
	private string actionName;

	private float rotationAngle;

	public int ModeId()
	{
		return modeId;
	}

	public string ActionName()
	{
		return actionName;
	}

	public float RotationAngle()
	{
		return rotationAngle;
	}

	public void Setup(int id, string action, float rotation = 0.0f)
	{
		modeId = id;
		actionName = action;
		rotationAngle = rotation;
		// A zero angle leaves the current facing unchanged; any other value sets an absolute yaw
		// about world up.
		if (rotation != 0.0f)
		{
			owner.myTransform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);
		}
		if (!string.IsNullOrEmpty(actionName))
		{
			SetupSkillPath(actionName);
		}
		else
		{
			// With no action, only the initial transform and parameters are prepared, and OnEnter
			// later sends the owner straight to Idle.
			CalcInitialRotationAndPosition();
			ClearParameter();
		}
	}

	public void Setup(int id, int skillId, float rotation = 0.0f)
	{
		modeId = id;
		actionName = string.Empty;
		rotationAngle = rotation;
		if (rotation != 0.0f)
		{
			owner.myTransform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);
		}
		if (skillId != 0)
		{
			Setup(skillId);
		}
		else
		{
			CalcInitialRotationAndPosition();
			ClearParameter();
		}
	}

	public override int GetID() { return 22; }

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		Monster monsterOwner = owner as Monster;
		if (null != monsterOwner)
		{
			monsterOwner.OnPreModeChange(modeId);
		}

		// 待機に戻る
		if (string.IsNullOrEmpty(actionName) && skillId == 0)
		{
			owner.Idle();
		}
		else
		{
			// Skipping Idle for a dead owner keeps the action's completion from idling a dead
			// monster.
			onCompleteAction = () => { if(!owner.IsDead()) owner.Idle(); };
		}
	}

	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);
		Monster monsterOwner = owner as Monster;
		if (null != monsterOwner)
		{
			monsterOwner.OnModeChange(modeId);
		}
	}
}
