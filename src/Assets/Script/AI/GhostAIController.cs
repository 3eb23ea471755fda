/*
 * Paces a ghost runner so it reaches the goal at a given clear time: it roams between stage
 * markers, then heads for the goal. Initialize stores the timing, adds a child Seeker, sets up the
 * AI graph, hides the model and starts _StartGhost. _StartGhost runs the goal-timing watcher,
 * waits for StartTime and a first path, places the ghost and picks a marker. The watcher repaths
 * every 0.2 s until the travel time nearly fills the remaining time, then starts _MoveToGoal,
 * which retargets the graph, rescales speed and fires the goal callback once. The clock advances
 * only through UpdateTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AISystem;
using Pathfinding;

public class GhostAIController : AIControllerBase
{
	public static float NextTargetCheckRadius = 2.0f;
	public static float ChangeTargetTimeMin = 1.0f;
	public static float ChangeTargetTimeMax = 3.0f;

	public Character Character { get;private set; }
	public int UserId { get; private set; }
	public float StartTime { get; private set; }
	/// <summary>
	/// True once the pushed clock has passed StartTime; at exact equality the ghost has not started
	/// yet.
	/// </summary>
	private bool IsStart { get { return StartTime < m_CurrentTime; } }
	
	/// <summary>
	/// Child-object Seeker used only for paths to the goal, which feed the arrival timing and the
	/// progress placement.
	/// </summary>
	private Seeker m_Seeker;

	private TournamentStageObject m_Goal;
	private TournamentStageObject[] m_TargetList;

	private bool m_IsToGoal;
	private float m_ChangeTargetTimer;
	private float m_ChangeTargetTime;
	private float m_ClearTime;
	private float m_ToGoalStartTime;
	private float m_CurrentTime;
	/// <summary>
	/// Cleared right after its call, so the goal callback fires at most once per run.
	/// </summary>
	private System.Action<GhostAIController> m_OnGoal;

	private bool m_IsStarted;

	public void Initialize(int userId, Character character, TournamentStageObject[] markers, TournamentStageObject goal, float currentTime, float clearTime, float startTime, System.Action<GhostAIController> onGoal)
	{
		UserId = userId;
		m_Goal = goal;
		m_TargetList = markers;
		m_CurrentTime = currentTime;
		m_ClearTime = clearTime;
		StartTime = startTime;
		Character = character;
		m_OnGoal = onGoal;

		targetMode = ControllerBase.TargetMode.OwnerHandling;

		// The Seeker lives on its own child object, separate from any Seeker on this GameObject,
		// which _MoveToGoal reads instead.
		var pathObject = new GameObject("Seeker");
		pathObject.transform.SetParent(transform, false);
		m_Seeker = pathObject.AddComponent<Seeker>();

		SetupAIController("AISystem/Player/FriendAI_TournamentGhost");

		SetEnableRenderer(false);
		StartGhost();
	}

	private void SetEnableRenderer(bool isActive)
	{
		var player = Character as Player;
		player.SetVisible(isActive);
		player.ModelRendererUnit.SetActive(isActive);
	}

	/// <summary>
	/// Every timing check reads this value, so the owner must call this each frame or the ghost
	/// freezes in its schedule.
	/// </summary>
	public void UpdateTime(float currentTime)
	{
		m_CurrentTime = currentTime;
	}

	public void StartGhost()
	{
		StartCoroutine(_StartGhost());
	}

	private IEnumerator _StartGhost()
	{
		// The watcher must start here, because it issues the StartPath whose result the path wait
		// below depends on.
		StartCoroutine(_ToGoalTimmingWatcher());

		var isFirstFloor = Singleton<StageManager>.I.IsFirstStage;
		// On the first stage the ghost shows at its spawn before starting; on later stages it
		// stays hidden until it is placed along the path.
		if (isFirstFloor)
		{
			SetEnableRenderer(true);
			Character.Idle();
		}

		while (!IsStart)
		{
			yield return null;
		}

		// NavMesh生成完了まで待つ
		while (m_Seeker.lastCompletedVectorPath == null) yield return null;

		// 進行度に応じた位置へ
		if (!isFirstFloor)
		{
			// Puts the ghost where it would be by now on its schedule, instead of at the spawn
			// point.
			transform.position = CalculateProgressPosition();
			SetEnableRenderer(true);
			Character.Idle();
		}

		m_IsStarted = true;

		if (!m_IsToGoal)
		{
			Character.TargetObject = GetNextTarget();
		}
	}

	/// <summary>
	/// Example: clear 60, clock 40, a 90-unit path at run speed 5 needs 18 s; 20 - 2.5 = 17.5 &lt;=
	/// 18, so the goal run starts with a wait time of 2.
	/// </summary>
	private IEnumerator _ToGoalTimmingWatcher()
	{
		while (true)
		{
			m_Seeker.StartPath(transform.position, m_Goal.transform.position);

			while (!m_Seeker.IsDone())
			{
				yield return new WaitForEndOfFrame();
			}

			var toGoalDistance = CalculateToGoalDistance(m_Seeker.lastCompletedVectorPath);
			var toGoalTime = CalculateToGoalTime(toGoalDistance);
			var remainTime = m_ClearTime - m_CurrentTime;

			// Fires once less than 2.5 s of slack would remain beyond the travel time; the break
			// ends the loop, so only one goal run starts.
			if (remainTime - 2.5f <= (toGoalTime))
			{
				var waitTime = remainTime - toGoalTime;
				m_ToGoalStartTime = m_CurrentTime;
				StartCoroutine(_MoveToGoal(waitTime, toGoalTime));
				break;
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	private IEnumerator _MoveToGoal(float waitTime, float toGoalTime)
	{
		// Waits for placement so the goal run does not begin before the ghost has appeared.
		while (!m_IsStarted)
		{
			yield return null;
		}
		// ターゲットの解除
		if(owner.TargetObject != null)
		{
			var t = owner.TargetObject as TournamentStageObject;
			t.SetReserved(null);
		}

		// Points both the owner target and the graph's Target at the goal, raises the graph's
		// ToGoal flag, and sets m_IsToGoal so ChoiceTarget stops replacing the target.
		var target = (GameObjectParameter)aiRuntimeController.controller.GetParameter("Target");
		owner.TargetObject = m_Goal;
		target.Value = m_Goal.gameObject;
		m_IsToGoal = true;

		var toGaol = (BoolParameter)aiRuntimeController.controller.GetParameter("ToGoal");
		toGaol.Value = true;
		Seeker aiPathSeeker = null;
		while (true)
		{
			var distance = Vector3.Distance(transform.position, m_Goal.transform.position);
			// The run ends within 1 unit of the goal or, forcibly, once the clock passes the clear
			// time; alpha drops to zero before the callback.
			if (distance <= 1.0f || m_ClearTime < m_CurrentTime)
			{
				var isForceGoal = m_ClearTime < m_CurrentTime;
				Character.StealthMainColorAlpha = 0.0f;
				Character.StealthOutlineAlpha = 0.0f;
				Util.SafeInvoke(m_OnGoal, this);
				m_OnGoal = null;
				break;
			}

			if (aiPathSeeker == null)
			{
				// Reads the Seeker on this GameObject, not the child m_Seeker, and keeps it once
				// found.
				aiPathSeeker = GetComponent<Seeker>();
			}

			if (aiPathSeeker != null && aiPathSeeker.lastCompletedVectorPath != null)
			{
				var currentRemainTime = Mathf.Max(m_ClearTime - m_CurrentTime, 0.0f);
				var toGoalDistance = CalculateToGoalDistance(aiPathSeeker.lastCompletedVectorPath);
				if (toGoalDistance > 0.0f)
				{
					var currentRunSpeed = Character.GetRunSpeed();
					var canDistance = currentRunSpeed * currentRemainTime;
					if (canDistance > 0.0f)
					{
						// Scales speed each frame by needed over reachable distance. Example: 30
						// units left, run speed 5, 10 s left gives canDistance 50, so the
						// coefficient is multiplied by 0.6.
						Character.GhostSpeedCoefficient *= toGoalDistance / canDistance;
					}
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	private float CalculateToGoalTime(float toGoalDistance)
	{
		var dist = toGoalDistance;
		var speed = Character.GetRunSpeed();
		var time = dist / speed;
		return time;
	}

	private float CalculateToGoalDistance()
	{
		return CalculateToGoalDistance(m_Seeker.lastCompletedVectorPath);
	}

	private float CalculateToGoalDistance(List<Vector3> vectorPath)
	{
		// スタートからゴールまでの距離を計測
		float distance = 0f;
		for (int j = 0; j < vectorPath.Count - 1; j++)
		{
			var a = vectorPath[j];
			var b = vectorPath[j + 1];
			distance += Vector3.Distance(a, b);
		}
		return distance;
	}

	private Vector3 CalculateProgressPosition()
	{
		var vectorPath = m_Seeker.lastCompletedVectorPath;
		if (vectorPath == null)
		{
			return transform.position;
		}

		// Example: StartTime 10, clock 20, clear 50 gives realPoint 10, maxRealTime 40 and
		// progress 0.25; on a 100-unit path the target point is 25 units in.
		var realPoint = Mathf.Clamp(m_CurrentTime - StartTime, 0, m_CurrentTime);
		var maxRealTime = Mathf.Clamp(m_ClearTime - StartTime, 0, m_ClearTime);
		var progressValue = Mathf.Clamp01(realPoint / maxRealTime);

		if (progressValue >= 1.0f)
		{
			return vectorPath.Last();
		}

		float distance = 0f;

		// スタートからゴールまでの距離を計測
		float to_goal_distance = CalculateToGoalDistance() * progressValue;

		for (int j = 0; j < vectorPath.Count - 1; j++)
		{
			var a = vectorPath[j];
			var b = vectorPath[j + 1];

			var length = Vector3.Distance(a, b);
			distance += length;

			if (distance >= to_goal_distance)
			{
				// リザルトの予定値に一番近い所の補完をとります
				var progress = (distance - to_goal_distance) / length;

				// Steps back from b by the overshoot: with a first segment of 30 units, (30 - 25)
				// / 30 ≈ 0.17 lands exactly 25 units from a.
				return Vector3.Lerp(b, a, progress);
			}
		}

		return vectorPath.Last();
	}

	private void UpdateAlpha()
	{
		if (Character == null)
		{
			return;
		}

		if (Singleton<StageManager>.I.IsFirstStage && (!IsStart))
		{
			Character.StealthMainColorAlpha = 1.0f;
			Character.StealthOutlineAlpha = 1.0f;
			return;
		}

		
		if (!m_IsToGoal)
		{
			var progress = Mathf.Max(m_CurrentTime - StartTime, 0.0f) / 0.5f;
			progress = Mathf.Clamp01(progress);
			Character.StealthMainColorAlpha = Mathf.Lerp(1.0f, Character.StealthMainColorAlphaDefault, progress);
			Character.StealthOutlineAlpha = Mathf.Lerp(1.0f, Character.StealthOutlineAlphaDefault, progress);
		}
		else
		{
			// Example: goal run started at 40, clear at 60, clock at 50 gives progress 0.5,
			// halfway from the default alpha to zero.
			var progress = (m_CurrentTime - m_ToGoalStartTime) / (m_ClearTime - m_ToGoalStartTime);
			Character.StealthMainColorAlpha = Mathf.Lerp(Character.StealthMainColorAlphaDefault, 0.0f, progress);
			Character.StealthOutlineAlpha = Mathf.Lerp(Character.StealthOutlineAlphaDefault, 0.0f, progress);
		}
	}

	public override bool Thinking()
	{
		UpdateAlpha();

		if (aiRuntimeController == null)
		{
			return false;
		}

		if (IsDisableThinking())
		{
			aiRuntimeController.enabled = false;
			return false;
		}

		if (!IsStart)
		{
			return false;
		}

		if (!m_IsStarted)
		{
			return false;
		}

		StageObject target = ChoiceTarget();
		UpdateTarget(target);
		return true;
	}

	/// <summary>
	/// While roaming it picks a new marker every 1 to 3 s; during the goal run it returns the goal
	/// set by _MoveToGoal.
	/// </summary>
	protected override StageObject ChoiceTarget()
	{
		if (!m_IsToGoal)
		{
			if (m_ChangeTargetTime <= m_ChangeTargetTimer)
			{
				var prevTarget = owner.TargetObject as TournamentStageObject;
				var newTarget = GetNextTarget();
				owner.TargetObject = newTarget;
				if (prevTarget != null)
				{
					prevTarget.SetReserved(null);
				}

				if (newTarget != null)
				{
					newTarget.SetReserved(Character);
				}
				
				m_ChangeTargetTimer = 0.0f;
				m_ChangeTargetTime = Random.Range(ChangeTargetTimeMin, ChangeTargetTimeMax);
				var comboParam = (IntParameter)aiRuntimeController.controller.GetParameter("ComboCount");
				comboParam.Value = 0;
			}
			m_ChangeTargetTimer += Time.deltaTime;
		}
		return owner.TargetObject;
	}

	/// <summary>
	/// Choice order: unreserved markers within NextTargetCheckRadius of the scheduled position,
	/// nearest the goal first; otherwise the unreserved marker nearest that position; if every
	/// marker is reserved, the current target.
	/// </summary>
	private TournamentStageObject GetNextTarget()
	{
		var progressPos = CalculateProgressPosition();
		var range1 = m_TargetList.Where(o =>
		{
			var range = IsInSphere(progressPos, NextTargetCheckRadius, o.transform.position);
			range = range && (!o.IsReserved);
			return range;
		});

		var nextList = range1.ToList();
		if (nextList.Count > 0)
		{
			nextList.Sort((a, b) =>
			{
				var dist1 = (m_Goal.transform.position - a.transform.position).sqrMagnitude;
				var dist2 = (m_Goal.transform.position - b.transform.position).sqrMagnitude;
				if (dist1 < dist2)
				{
					return -1;
				}
				if (dist1 > dist2)
				{
					return 1;
				}
				return 0;
			});
			return nextList.First();
		}


		// リザーブされていないもののうちから次を選ぶ
		var nextList2 = m_TargetList.Where(o => !o.IsReserved).ToList();
		if (nextList2.Count <= 0)
		{
			// ぜんぶリザーブされている？　なぜ？
			return owner.TargetObject as TournamentStageObject;
		}

		nextList2.Sort((a, b) =>
		{
			var dist1 = (progressPos - a.transform.position).sqrMagnitude;
			var dist2 = (progressPos - b.transform.position).sqrMagnitude;
			if (dist1 < dist2)
			{
				return -1;
			}
			if (dist1 > dist2)
			{
				return 1;
			}
			return 0;
		});
		return nextList2.First();
	}
	
	private bool IsInSphere(Vector3 center, float radius, Vector3 target)
	{
		float distance = Vector3.Distance(center, target);
		if (distance <= radius)
		{
			return true;
		}

		return false;
	}

	protected override void UpdateTarget(StageObject newTarget)
	{
		if (aiRuntimeController != null)
		{
			aiRuntimeController.enabled = true;
			GameObjectParameter gopTarget = (GameObjectParameter)aiRuntimeController.controller.GetParameter("Target");
			if (owner.TargetObject)
			{
				gopTarget.Value = owner.TargetObject.gameObject;
			}
			else
			{
				gopTarget.Value = null;
			}
		}
	}

	protected override void OnEnable()
	{
		if (aiRuntimeController != null)
		{
			aiRuntimeController.enabled = true;
		}
	}

	protected override void OnDisable()
	{
		if (aiRuntimeController != null)
		{
			aiRuntimeController.enabled = false;
		}
	}

	/// <summary>
	/// Destroys the AI runtime and the child Seeker, then frees any marker reservation still held.
	/// </summary>
	protected override void OnDestroy()
	{
		if (aiRuntimeController != null)
		{
			Object.Destroy(aiRuntimeController);
			aiRuntimeController = null;
		}
		if (m_Seeker != null)
		{
			Object.Destroy(m_Seeker);
			m_Seeker = null;
		}

		if (owner.TargetObject != null)
		{
			var t = owner.TargetObject as TournamentStageObject;
			t.SetReserved(null);
		}
	}
}
