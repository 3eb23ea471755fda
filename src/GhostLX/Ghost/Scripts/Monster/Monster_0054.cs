/*
 * Runs a low monster with a fixed run speed and a plain walk used for stealth, plus actions for a
 * cautious idle, running at the target, and a zig-zag escape. Escape builds a path of two or three
 * points ending 6 units away from the target. On arrival it drops the target and clears the hate
 * map.
 */
using System;
using UnityEngine;

public class Monster_0054 : LowMonster
{
	public Monster_0054()
	{
	}

	/// <summary>
	/// Run speed is 2 multiplied by the move speed coefficient.
	/// </summary>
	public override float GetRunSpeed() { return 2.0f * MoveSpeedCoefficient; }

	public override void PlayWalkStealthily(bool isRight)
	{
		//ウォークに補正すら掛からない
		this.PlayMotionWalk();
	}

	public void CautionMove()
	{
		this.StateContext.SetState(new MonsterStateCautionIdle(this,
														  0.5f,
														  0.8f,
														  0.5f,
														  false));
	}

	public void DamageToRun()
	{
		// Does nothing when there is no target.
		if (TargetObject != null)
		{
			this.MovePos(TargetObject.myTransform.position, true, true);
		}
	}

	public virtual CharacterStateMoveToTargetPaths Escape()
	{
		if (TargetObject == null)
		{
			return null;
		}

		// A path-move state that is already active is returned as is, instead of being rebuilt.
		if (this.StateContext.CurrentState is CharacterStateMoveToTargetPaths)
		{
			return this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}

		var state = new CharacterStateMoveToTargetPaths(this);

		// Sets a point 6 units directly away from the target, keeping any height difference, then
		// cuts it short at the first collider.
		Vector3 targetPos = this.myTransform.position - ((TargetObject.myTransform.position - myTransform.position).normalized * 6.0f);
		Vector3 checkDir = targetPos - myTransform.position;
		Ray ray = new Ray(myTransform.position, checkDir);
		RaycastHit hitInfo = new RaycastHit();
		if (Physics.Raycast(ray, out hitInfo, checkDir.magnitude) == true)
		{
			targetPos = hitInfo.point;
		}

		// The integer Range excludes the upper bound, so this gives 2 or 3 segments, which means 1
		// or 2 side points followed by the final point.
		int moveFrame = UnityEngine.Random.Range(2, 4);

		checkDir.y = 0.0f;
		// The escape vector is flattened and split into equal steps along the way.
		checkDir /= moveFrame;

		// Horizontal direction perpendicular to the escape line, used for the sideways offsets.
		Vector3 upDir = Vector3.Cross(Vector3.up, checkDir.normalized).normalized;

		// Picks a random starting side, and the sign flips after each side point so the path
		// zig-zags.
		float upDirPlusMinus = UnityEngine.Random.Range(0, 2) == 1 ? -1.0f : 1.0f;
		for (int i = 0; i < moveFrame - 1; i++)
		{
			float checkLength = UnityEngine.Random.Range(1.0f, 2.0f);

			// For example, a 6-unit escape along x with 3 segments places side points at 2 and 4
			// units along it. They are offset 1 to 2 units to alternating sides, and then the
			// final point is added.
			Vector3 startPos = this.myTransform.position + checkDir * (i + 1);
			Vector3 endPos = startPos + upDir * checkLength * upDirPlusMinus;

			ray = new Ray(startPos, endPos - startPos);
			hitInfo = new RaycastHit();
			// A side point is pulled back to any collider hit along its offset.
			if (Physics.Raycast(ray, out hitInfo, checkLength) == true)
			{
				endPos = hitInfo.point;
			}

			state.paths.Add(endPos);

			upDirPlusMinus *= -1.0f;
		}

		state.paths.Add(targetPos);

		// On completion, LostTarget runs before ResetHate clears the hate map.
		state.onComplete = new Action(this.LostTarget);
		state.onComplete += new Action(this.ResetHate);
		this.StateContext.SetState(state);

		return state;
	}

	private void ResetHate()
	{
		this.HateMap.Clear();
	}

}
