/*
 * Runs a middle-sized monster that escapes toward open ground, turns toward its target, and lays a
 * web area that hurts what stands inside. Update finds the EnemyAIController and its IsEscaped AI
 * flag on demand. Whenever that flag is true, Update counts EscapeTime seconds of 3D time, then
 * clears the flag and returns a living monster to Idle. CreateSlowArea builds the web and empties
 * the list of characters already hit. ApplyWebDamage starts a repeating coroutine on that area,
 * and DestroySlowArea or OnActionEnd erase it, which ends the loop at its next check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//bHaB（骸蛛）
public class Monster_1001 : MiddleMonster
{
	/// <summary>
	/// Seconds the IsEscaped flag stays true before Update clears it.
	/// </summary>
	private const float EscapeTime = 3.0f;

	private AngleArea slowArea = null;
	private EnemyAIController aiController;
	private AISystem.BoolParameter isEscapedParameter = null;
	private float escapeTimer = 0.0f;		// エスケープ時間計測タイマー

	/// <summary>
	/// Characters already hurt by the current web; each is hurt at most once per CreateSlowArea
	/// call.
	/// </summary>
	private List<Character> DamagedCharacters = new List<Character>();

	protected override void Awake()
	{
		base.Awake();
		// ハサミの個所があるので回転値を小さくする
		RotateSpeed = 3.0f;
	}

	protected override void Update()
	{
		base.Update();

		// The controller lookup repeats every frame until it succeeds. On success the escape timer
		// and flag are reset, and a living monster starts Idle.
		if(null == aiController)
		{
			aiController = controller as EnemyAIController;

			if(null != aiController && null != aiController.aiRuntimeController)
			{
				// Fetched by name once; after that only the timer below reads and clears it.
				isEscapedParameter = aiController.aiRuntimeController.controller.GetParameter("IsEscaped") as AISystem.BoolParameter;
				escapeTimer = 0.0f;
				isEscapedParameter.Value = false;
				if(IsAlive())
				{
					Idle();
				}
			}
		}

		if(null != isEscapedParameter && isEscapedParameter.Value)
		{
			// With frames of 0.5 s the timer reaches 3.0 on the sixth frame, then resets to 0 and
			// the flag clears.
			if(escapeTimer < EscapeTime)
			{
				escapeTimer += Singleton<TimeManager>.I.DeltaTime3D;
				if(escapeTimer >= EscapeTime)
				{
					escapeTimer = 0.0f;
					isEscapedParameter.Value = false;
					if(IsAlive())
					{
						Idle();
					}
				}
			}
		}
	}

	protected override void SetupShadow()
	{
		if (shadows.Count == 0)
		{
			string[] names = {
                "Head", 
                "Hip",
                "Hand_L",
                "Hand_R1",
                "Needle",
                "ForeArm2_L",
                "ForeArm2_R1",
				"ForeArm3_L",
				"ForeArm3_R1",
            };
			SearchShadows(names, this.myTransform, ref shadows);
		}
        
		const float HalfExtentsXZ = 0.75f;
		base.SetupShadow(HalfExtentsXZ);
	}

	// 捕獲用エリア生成
	public void CreateSlowArea(object[] args)
	{
		// Clearing the list lets every character be hurt once by the new web. Arguments are
		// radius, angle and delay.
		this.DamagedCharacters.Clear();
		float uiRadius = (float)args[0];
		float uiAngle = (float)args[1];
		float delayTime = (float)args[2];
		slowArea = CreateAngleArea(uiRadius, uiAngle, delayTime, Color.white);
	}

	public void ApplyWebDamage(object[] args)
	{
		float attackDuration = (float)args[0];
		float collisionInterval = (float)args[1];

		// Arguments are the attack duration given to the collision and the time between damage
		// rounds.
		StartCoroutine(WebDamage(attackDuration, collisionInterval));
	}

	public void DestroySlowArea()
	{
		if (slowArea != null)
			EraseAngleArea(slowArea, 0.0f);
		slowArea = null;
	}

	IEnumerator WebDamage(float attackDuration, float collisionInterval)
	{
		// Waits half the interval, deals damage, waits the other half and starts itself again, so
		// rounds are one interval apart. The loop ends only when slowArea is null after the first
		// wait.
		yield return new WaitForSeconds(collisionInterval * 0.5f);

		// 生成中のみ処理を行う
		if(slowArea == null)
			yield break;

		// キャラクター
		List<Character> charas = slowArea.GetCharactersInside((owner, chara) => 
		{
			// Any character except the monster itself counts.
			return owner.gameObject != chara.gameObject;
		});
		// ステージオブジェクト(壊せるブロックなど)
		List<StageObject> objs = slowArea.GetStageObjectsInside(slowArea.FilterOtherTeamId);

		// ダメージ設定用のデータを生成
		// もし生成済みならそれを使用
		AttackCollision ac = slowArea.GetComponent<AttackCollision>();
		// The collision component is created on the first round and reused afterwards, so
		// attackDuration takes effect only on that first round.
		if(ac == null)
		{
			ac = slowArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(attackDuration, this.AttackValue, this.Hit);
		}

		if(this.currentAttack != null)
		{
			// The first hit entry of the current attack is used.
			ac.hit = this.currentAttack.hitDatas[0];
		}

		// キャラ側へ送っちゃっいます💛
		foreach(Character chara in charas)
		{
			// Characters are hurt once per web, while stage objects inside are damaged on every
			// round.
			if(this.DamagedCharacters.Contains(chara) == false)
			{
				this.DamagedCharacters.Add(chara);
				chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
			}
		}

		// ステージオブジェクトへ送っちゃっいます💛
		foreach(StageObject obj in objs)
		{
			DamageData damageData = ac.CreateDamageData(obj.defence);
			obj.Damage(damageData);
		}

		yield return new WaitForSeconds(collisionInterval * 0.5f);
		StartCoroutine(WebDamage(attackDuration, collisionInterval));
	}

	public override float GetRunSpeed()
	{
		// Base run speed 4.8 scaled by MoveSpeedCoefficient.
		return 4.8f * MoveSpeedCoefficient;
	}

	public void Escape()
	{
		if (TargetObject == null)
		{
			// ターゲットがいない時は待機
			Idle();
		}
		else
		{
			// A forced run with pathfinding toward the escape point chosen below.
			CharacterStateMoveToPos moveTargetState = new CharacterStateMoveToPos(this);
			// ランダムにキュッと移動する.
			moveTargetState.goalPosition = getEscapePosition();
			moveTargetState.IsForcedRun = true;
			moveTargetState.IsUsePathFinding = true;
			StateContext.SetState(moveTargetState);
		}
	}

	// 最も開けているほうへ逃げる.
	private Vector3 getEscapePosition()
	{
		// Casts up to 12 rays of 15 units, 30 degrees apart, starting from forward. The first
		// clear direction wins outright; otherwise the ray whose hit is farthest is kept.
		Quaternion	unit		= Quaternion.Euler(0.0f, 30.0f, 0.0f);

		float maximizedLength = 0.0f;
		float angle = 0.0f;
		Vector3 dir = myTransform.forward;
		Vector3 maximizedVec = Vector3.zero;
		Ray ray;
		RaycastHit hit;
		Vector3 vecToHit;

		const float lineLength = 15f;

		for (; angle < 360.0f; angle += 30.0f)
		{
			ray = new Ray(myTransform.position, dir);
			hit = new RaycastHit();

			// 障害物がない場合は全力で逃げる.
			if ( !Physics.Raycast(ray, out hit, lineLength))
			{
				maximizedVec    = dir * lineLength;
				break;
			}

			vecToHit = hit.point - myTransform.position;
			// If every ray hits at zero distance, maximizedVec stays zero and the goal is the
			// monster's own position.
			if (maximizedLength < vecToHit.sqrMagnitude)
			{
				maximizedLength = vecToHit.sqrMagnitude;
				maximizedVec    = vecToHit;
			}
			dir = unit * dir;
		}

		// The vector is flattened to y 0 and shortened to a random 30 to 80 percent. A clear ray
		// of 15 units gives 4.5 to 12 units.
		float runaway = UnityEngine.Random.Range(0.3f, 0.8f);
		maximizedVec.Scale(new Vector3(runaway, 0.0f, runaway));
		return myTransform.position + maximizedVec;
	}

	// ターゲットを向く.
	public void LookToTarget()
	{
		if (TargetObject == null)
			return;

		Vector3 toTargetVec = TargetObject.myTransform.position - myTransform.position;
		CharacterStateRotate rotate = new CharacterStateRotate(this);
		// The rotate state stops once the monster faces the target within a margin of 10.
		rotate.TargetRotate = Util.LookRotation(toTargetVec);
		rotate.IsStopWhenLookToTarget = true;
		rotate.Margin = 10;
		StateContext.SetState(rotate);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Ending any action erases the web at once.
		if (slowArea != null)
		{
			EraseAngleArea(slowArea, 0.0f);
			slowArea = null;
		}
	}
}
