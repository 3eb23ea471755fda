/*
 * Walks a monster for a random time along a random heading, kept inside its spawn point's radius.
 * Start pulls a monster that is outside that circle back to its edge. Otherwise it probes a
 * destination on the path graph, clamps it to the circle and starts walking, or goes idle if no
 * probe passes. Update follows the current facing until MovingTime elapses.
 */
using UnityEngine;

public class MonsterStateMove : StateBase<Monster>
{
	private float elapsedTime = 0.0f;

	private float? movingTime;

	public float MovingTime
	{
		get
		{
			// Lazily rolls 1 to 3 seconds on the first read, unless a constructor or the setter
			// has already supplied a value.
			if (movingTime == null) movingTime = UnityEngine.Random.Range(1f, 3f);
			return movingTime.Value;
		}
		set { movingTime = value; }
	}

	public MonsterStateMove(Monster m) : base(m) { }

	public MonsterStateMove(Monster m, float minMovingTime, float maxMovingTime) : base(m)
	{
		movingTime = UnityEngine.Random.Range(minMovingTime, maxMovingTime);
	}

	public override int GetID() { return 2; }

	private float? startCheckY;

	public float StartCheckY
	{
		get
		{
			// Integer Random.Range excludes 360, so the cached yaw is a whole degree from 0 to
			// 359.
			if (startCheckY == null) startCheckY = (float)UnityEngine.Random.Range(0, 360);
			return startCheckY.Value;
		}
		set { startCheckY = value; }
	}

	public override void Start()
	{
		elapsedTime = 0.0f;

		if (owner.stageEnemyData != null)
		{
			owner.MoveSpeed = owner.GetWalkSpeed();
		}

		EnemySpawnPoint spawnPoint = null;
		if (owner.stageEnemyData != null)
		{
			spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(owner.stageEnemyData.spawnPointId);
		}

		/******************************/ /* 生成点から移動、補正 */ /******************************/
		if(spawnPoint != null)
		{
			Vector3 diffBufVec = owner.myTransform.position - spawnPoint.transform.position;
			diffBufVec.y = 0;
			if(diffBufVec.sqrMagnitude > spawnPoint.Radius * spawnPoint.Radius)
			{
				// The target is the point on the circle inset by the monster's own radius; Start
				// returns without setting up a walk.
				owner.MovePos(spawnPoint.transform.position + diffBufVec.normalized * (spawnPoint.Radius - owner.GetRadius()));

				return;
			}
		}

		int num = 5;
		int i = 0;
		for (; i < num; i++)
		{
			owner.TargetRotate = Quaternion.Euler(0f, StartCheckY, 0f);

			Vector3 vec = owner.TargetRotate * Vector3.forward * owner.GetWalkSpeed() * MovingTime;
			Vector3 posBuf = owner.myTransform.position + vec;
			// A probe is accepted when the nearest path node's penalty is at most 32768u.
			if (Singleton<PathFindingManager>.I.path.GetNearest(posBuf).node.Penalty <= 32768u)
			{
				if (spawnPoint != null)
				{
					Vector3 diffBufVec = posBuf - spawnPoint.transform.position;
					diffBufVec.y = 0;
					if (diffBufVec.sqrMagnitude > spawnPoint.Radius * spawnPoint.Radius)
					{
						posBuf = spawnPoint.transform.position + diffBufVec.normalized * (spawnPoint.Radius - owner.GetRadius());
						// Shortens the walk so it ends at the clamped point; e.g. 3 units away at
						// walk speed 2 gives 1.5 seconds.
						MovingTime = (posBuf - owner.myTransform.position).magnitude / owner.GetWalkSpeed();
					}
				}
				break;
			}
		}
		if (num == i)
		{
			// リトライ回数分動けなかったら待機に戻る
			owner.MoveSpeed = 0f;
			owner.Idle();
			return;
		}
		owner.MoveDirection = owner.TargetRotate * Vector3.forward;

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
