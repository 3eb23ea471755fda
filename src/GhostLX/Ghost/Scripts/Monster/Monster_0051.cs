/*
 * Runs a monster that flees from its target or, if it has none, from the last position it was
 * attacked from. Start calls FetchAIParam, and so does each Update until the AI runtime controller
 * appears; it seeds the AI's escape distance parameters with 4 and 8. Escape reads those
 * parameters back to size a single flee step, and damage evaluation records the attacker position
 * used as the fallback.
 */
using UnityEngine;

public class Monster_0051 : LowMonster
{
	/// <summary>
	/// Defaults used when the AI has no such parameters. FetchAIParam also writes them into the AI.
	/// </summary>
	private const float ESCAPE_DISTANCE_MIN = 4.0f;
	private const float ESCAPE_DISTANCE_MAX = 8.0f;

	private AIRuntimeController aiRuntimeController;
	private AISystem.FloatParameter aiParamEscapeDistanceMin = null;
	private AISystem.FloatParameter aiParamEscapeDistanceMax = null;

	/// <summary>
	/// Stays at the zero vector until the first damage arrives.
	/// </summary>
	private Vector3 LastDamagePosition;

	public Monster_0051()
	{
	}

	protected override void Start()
	{
		base.Start();

		this.FetchAIParam();
	}

	protected override void Update()
	{
		base.Update();

		if (this.aiRuntimeController == null)
		{
			this.FetchAIParam();
		}
	}

	#region Motion

	public override void PlayMotionRun()
	{
		// Running uses motion 1 with a cross-fade instead of the base run motion.
		currentAnimationName = this.GetMotionName(1);
		Motion.CrossFade(animation, currentAnimationName, -1.0f);
	}

	#endregion
	#region Damage

	protected override int EvaluateDamageData(DamageData damage)
	{
		// シンプルに自身を攻撃した相手の座標を保存する方向に.
		this.LastDamagePosition = damage.AttackerPosition;

		return base.EvaluateDamageData(damage);
	}
	#endregion
	#region AIMethod

	protected virtual CharacterStateMoveToTargetPaths Escape(float speedRate)
	{
		// Any path-move state that is already active is returned unchanged, and the new speedRate
		// is ignored.
		var state = this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		if (state != null)
		{
			return state;
		}

		state = new CharacterStateMoveToTargetPaths(this);

		Vector3 target_position = this.TargetObject == null ? this.LastDamagePosition : this.TargetObject.myTransform.position;

		Vector3 dir = target_position - myTransform.position;
		dir.y = 0.0f;

		float distMin = ((this.aiParamEscapeDistanceMin != null) ? this.aiParamEscapeDistanceMin.Value : ESCAPE_DISTANCE_MIN);
		float distMax = ((this.aiParamEscapeDistanceMax != null) ? this.aiParamEscapeDistanceMax.Value : ESCAPE_DISTANCE_MAX);
		// The flee distance is clamped to the AI range. With the defaults, a target 3 away gives a
		// step of 4, and a target 10 away gives 8. A zero direction normalizes to zero, so the
		// destination becomes the monster's own position.
		float dist = Mathf.Clamp(dir.magnitude, distMin, distMax);
		Vector3 targetPos = myTransform.position - (dir.normalized * dist);

		Vector3 checkDir = targetPos - myTransform.position;
		Ray ray = new Ray(myTransform.position, checkDir);
		RaycastHit hitInfo = new RaycastHit();
		// The destination is cut short at the first collider on the way, using the default layer
		// mask.
		if (Physics.Raycast(ray, out hitInfo, checkDir.magnitude) == true)
		{
			targetPos = hitInfo.point;
		}

		state.SpeedRate = speedRate;
		state.paths.Add(targetPos);
		// Returns to idle once the path is finished.
		state.onComplete = delegate () { this.Idle(false); };
		this.StateContext.SetState(state);

		return state;
	}
	#endregion

	#region private

	private void FetchAIParam()
	{
		// エネミーAIを使用していない.
		EnemyAIController aiController = this.controller as EnemyAIController;
		// Either early return leaves the parameter fields null, so Escape falls back to the
		// constants.
		if (aiController == null)
		{
			return;
		}

		this.aiRuntimeController = aiController.aiRuntimeController;
		if (this.aiRuntimeController == null)
		{
			return;
		}

		this.aiParamEscapeDistanceMin = this.aiRuntimeController.controller.GetParameter("EscapeDistanceMin") as AISystem.FloatParameter;
		if (this.aiParamEscapeDistanceMin != null)
		{
			// Overwrites whatever value the AI held with the code default.
			this.aiParamEscapeDistanceMin.Value = ESCAPE_DISTANCE_MIN;
		}
		this.aiParamEscapeDistanceMax = this.aiRuntimeController.controller.GetParameter("EscapeDistanceMax") as AISystem.FloatParameter;
		if (this.aiParamEscapeDistanceMax != null)
		{
			this.aiParamEscapeDistanceMax.Value = ESCAPE_DISTANCE_MAX;
		}
	}
	#endregion
}
