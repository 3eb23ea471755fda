/*
 * Walks a monster along a heading chosen before the state runs, kept inside its spawn point's
 * radius. SetupRandomPosition picks TargetRotate and MovingTime and returns whether a walk is
 * possible. Start restores the rotation captured at construction and applies TargetRotate and walk
 * speed. Update then walks along the current facing until MovingTime elapses and returns a new
 * idle state.
 */
using UnityEngine;

public class MonsterStateMoveSync : CharacterState
{
	private float elapsedTime = 0.0f;

	private float? movingTime;

	public float MovingTime
	{
		get
		{
			if (movingTime == null) movingTime = UnityEngine.Random.Range(1f, 3f);
			return movingTime.Value;
		}
		set { movingTime = value; }
	}

	public MonsterStateMoveSync(Monster m) : base(m)
	{
		if (m != null)
		{
			// Captured here so that Start can reapply it; a null monster leaves Rotation at the
			// default quaternion.
			Rotation = m.myTransform.rotation;
		}
	}

	public MonsterStateMoveSync(Monster m, float minMovingTime, float maxMovingTime) : this(m)
	{
		movingTime = UnityEngine.Random.Range(minMovingTime, maxMovingTime);
	}

	public override int GetID() { return 35; }

	private float? startCheckY;

	public float StartCheckY
	{
		get
		{
			// A whole degree from 0 to 359, cached so that every later read returns the same yaw
			// until it is set.
			if (startCheckY == null) startCheckY = (float)UnityEngine.Random.Range(0, 360);
			return startCheckY.Value;
		}
		set { startCheckY = value; }
	}

	public Quaternion Rotation { get; set; }

	public Quaternion TargetRotate { get; set; }

	public bool SetupRandomPosition()
	{
		EnemySpawnPoint spawnPoint = null;
		if (owner.stageEnemyData != null)
		{
			spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(owner.stageEnemyData.spawnPointId);
		}

		/******************************/ /* 生成点から移動、補正 */ /******************************/
		// 生成点から遠ざかっていれば補正して移動して終了
		if (spawnPoint != null)
		{
			Vector3 diffBufVec = owner.myTransform.position - spawnPoint.transform.position;
			diffBufVec.y = 0;
			if (diffBufVec.sqrMagnitude > spawnPoint.Radius * spawnPoint.Radius)
			{
				owner.MovePos(spawnPoint.transform.position + diffBufVec.normalized * (spawnPoint.Radius - owner.GetRadius()));
				// Returns false because the monster was outside the circle and is being moved
				// back, so no walk was chosen.
				return false;
			}
		}

		int num = 5;
		int i = 0;
		for (; i < num; i++)
		{
			//移動先を決める
			TargetRotate = Quaternion.Euler(0f, StartCheckY, 0f);
			Vector3 vec = TargetRotate * Vector3.forward * owner.GetWalkSpeed() * MovingTime;
			Vector3 posBuf = owner.myTransform.position + vec;

			// 移動先が移動可能地点であるかを判定（壁へのめり込み防止）
			if (Singleton<PathFindingManager>.I.path.GetNearest(posBuf).node.Penalty <= 32768u)
			{
				// 生成点から遠ざかる補正
				if (spawnPoint != null)
				{
					Vector3 diffBufVec = posBuf - spawnPoint.transform.position;
					diffBufVec.y = 0;
					if (diffBufVec.sqrMagnitude > spawnPoint.Radius * spawnPoint.Radius)
					{
						// Abs keeps the inset distance non-negative; e.g. spawn radius 5 and own
						// radius 6 give 1, not -1.
						posBuf = spawnPoint.transform.position + diffBufVec.normalized * Mathf.Abs(spawnPoint.Radius - owner.GetRadius());
						vec = posBuf - owner.myTransform.position;
						vec.y = 0;
						// Heading and time are recomputed toward the clamped point; e.g. 4 units
						// at walk speed 2 gives 2 seconds.
						TargetRotate = Util.LookRotation(vec);
						MovingTime = vec.magnitude / owner.GetWalkSpeed();
					}
				}
				break;
			}
		}
		if (num == i)
		{
			// リトライ回数分動けなかったら待機に戻る
			owner.Idle();
			return false;
		}

		return true;
	}

	public override void Start()
	{
		elapsedTime = 0.0f;

		// Uses the values from SetupRandomPosition or the setters, so those must be assigned
		// before Start.
		owner.myTransform.rotation = Rotation;

		owner.MoveSpeed = owner.GetWalkSpeed();
		owner.TargetRotate = TargetRotate;
		owner.MoveDirection = TargetRotate * Vector3.forward;

		owner.MoveState = Character.MoveStateType.Walk;
		owner.PlayMotionWalk();
	}

	public override IState Update()
	{
		owner.MoveDirection = owner.myTransform.rotation * Vector3.forward;
		if (elapsedTime < MovingTime)
		{
			elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
		else
		{
			return new CharacterStateIdle(owner);
		}
		return this;
	}
}
