/*
 * Drives a boss that can only be hurt while knocked down. While it stands, each evaluated hit adds
 * to a counter, and at the stage limit an AI parameter starts the fall-down, during which only
 * weak-point hits deal damage. A barrier effect sits on the weak point; the damage motion breaks
 * it, and fall-down end or first setup raises it again. Incoming hits are buffered and resolved a
 * few frames later, one per batch. The AI drives mode changes, move targets, true-or-false quizzes
 * that hurt or heal players, and spawns of a linked monster group, while coop owners pick quiz
 * indices and spawn positions and broadcast them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AISystem;

public class Monster_2033 : BossMonster
{
	//=========================================================
	private const float WaitPopMonsterTime = 10f;

	/// <summary>
	/// Mode ids passed through ModeChange into a MonsterStateModeChange; OnModeChange maps each of
	/// these values to its handler.
	/// </summary>
	private enum eMode : int
	{
		FirstSetup = 0,
		MoveTrg0,
		MoveTrg1,
		AttackStart,
		AttackEnd,
		FalldownSetup,
	}

	/// <summary>
	/// Cast from an int in SetBarrier; only these two values have a case there.
	/// </summary>
	private enum BarrierStatus : int
	{
		None = 0,
		Barriered,
	}
	//=========================================================
	
	private float ROTATE_SPD_DEF = 1.0f;
	private float ROTATE_SPD_HI = 3.0f;
	
	/// <summary>
	/// The AI controller and its parameters are looked up by name in Start, or in Update if the
	/// controller was not ready yet; each parameter stays null if its name is missing.
	/// </summary>
	private AIRuntimeController aiRuntimeController = null;
	private BoolParameter isStartFallDownTriggerParameter = null;
	private BoolParameter isValidPopParameter = null;
	private IntParameter popCountParameter = null;
	
	private EffectController m_barrierEffect = null;
	/// <summary>
	/// Starts as Barriered, but no effect is shown until SetBarrier is called, for example by the
	/// first-setup mode.
	/// </summary>
	private BarrierStatus barrierStatus = BarrierStatus.Barriered;

	/// <summary>
	/// Hits counted while standing; reaching ballistaLmt sets the fall-down trigger. The limit of 5
	/// is replaced by the stage data's val1 in Start.
	/// </summary>
	private int ballistaCnt = 0;
	private int ballistaLmt = 5;
	private Transform weakpointTransform = null;
	private float weakpointRadius = 1.0f;
	private bool isFallDown = false;
	/// <summary>
	/// True outside attacks: damage plays the light hit animation with a flash, and a counted hit
	/// below the limit knocks the boss back.
	/// </summary>
	private bool isSmallKnockBackMode = true;

	/// <summary>
	/// Stage events with id 9995, collected once; findMoveTarget picks one of them by index.
	/// </summary>
	private List<StageEvent> moveTargetEventObjects = null;
	private StageEvent moveTarget = null;

	private string quizCaption = string.Empty;
	private InGameManager.Enemy popMonsterData = null;
	/// <summary>
	/// Counts down to zero; spawning is flagged as allowed only once it is zero and no linked
	/// monster is alive.
	/// </summary>
	private float popMonsterTimer = WaitPopMonsterTime;

	/// <summary>
	/// quizCount counts shown questions, quizIdx is the chosen question, quizEnableIdx its slot in
	/// quizEnableList, and quizAnswer the answer of the shown question (0 means players holding the
	/// false-answer status are right).
	/// </summary>
	private int quizCount = 0;
	private int quizIdx = 0;
	private int quizEnableIdx = 0;
	private int quizAnswer = 0;
	/// <summary>
	/// Indices of questions not yet asked in the current round; refilled with every index once only
	/// one remains.
	/// </summary>
	private List<int> quizEnableList = null;
	private MonsterExtendData.Param quizParam = null;
	private UI_InGameCaption_Quiz QuizCaptionObj = null;
	/// <summary>
	/// Set when any judged player answers right, so that TrueOrFalseQuizJudgementEnemy knocks the
	/// boss back; cleared when a new quiz starts.
	/// </summary>
	private bool isQuizKnockBackRequest = false;

	/// <summary>
	/// Holds the arguments of one DamageProcess call so Update can replay it later.
	/// </summary>
	protected class DamageInfo
	{
		public GameObject hitObj = null;
		public StageObject attacker = null;
		public AttackTable.HitData hit = null;
		public StatusData status = null;
		public DamageData damage = null;

		public DamageInfo(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}

	/// <summary>
	/// Frames since the buffered hits were last resolved, and the hits gathered in that window.
	/// </summary>
	protected int damageProcessCount = 0;
	protected List<DamageInfo> damageInfos = new List<DamageInfo>();

	/// <summary>
	/// Returns the quiz data paths to preload for this enemy: empty if the stage has no enemy with
	/// the matching smonId or its val2 is not positive, otherwise one path. Example: val2 = 3 gives
	/// the single path from GetQuizDataPath(3).
	/// </summary>
	public static List<string> GetPreLoadExtendDataPaths(QuestGenerateModel.Stage.EnemyParam enemyParam, QuestGenerateModel.Stage stage)
	{
		List<string> pathList = new List<string>();

		// Only the first match is used; later entries with the same smonId are ignored.
		QuestGenerateModel.Stage.Enemy enemy = stage.stageEnemies.Find(o => ( o.smonId == (int)enemyParam.smonId));
		if (enemy != null)
		{
			if (0 < enemy.val2)
			{
				string path = MonsterExtendData.GetQuizDataPath(enemy.val2);
				if (!pathList.Contains(path))
				{
					pathList.Add(path);
				}
			}
		}
		return pathList;
	}

	/// <summary>
	/// Registers the weak point as a hit receiver and, when it has a sphere collider, adds pusher
	/// and teleport colliders at 95% of its radius, e.g. radius 2 gives 1.9. Without a
	/// "WeakPoint_1" child the boss gets neither.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		RotateSpeed = ROTATE_SPD_DEF;

		this.weakpointTransform = SearchTransform("WeakPoint_1", false);
		if (null != this.weakpointTransform)
		{
			AddDamageListner(this.weakpointTransform);
			SphereCollider col = this.weakpointTransform.GetComponent<SphereCollider>();
			if( null != col)
			{
				weakpointRadius = col.radius;
				AddCharacterPusherSphere("SubHitForOtherChara", this.weakpointTransform, weakpointRadius * 0.95f, 0.0f, Vector3.zero);
				AddTelepoCollisionSphere( "SubTelepoCollision", this.weakpointTransform, weakpointRadius * 0.95f, 0.0f, Vector3.zero );
			}
		}
	}
	
	/// <summary>
	/// Adds a HitListener to the given object and points it at this character.
	/// </summary>
	public void AddDamageListner(Transform damageTransform)
	{
		HitListener hitListener = damageTransform.gameObject.AddComponent<HitListener>();
		hitListener.SetSendCharacter(this);
	}

	/// <summary>
	/// Creates a named child at the transform's origin; only when a characterController exists does
	/// it get a trigger capsule on the CharacterPusher layer and a push listener. The height of 0
	/// passed from Awake is below twice the radius, so the capsule acts as a sphere.
	/// </summary>
	private void AddCharacterPusherSphere(string NewObjName, Transform transform, float radius, float height, Vector3 center)
	{
		GameObject CharacterPusherObj = new GameObject(NewObjName);
		CharacterPusherObj.transform.parent = transform;
		CharacterPusherObj.transform.localPosition = Vector3.zero;
		CharacterPusherObj.transform.localScale = Vector3.one;
		if (null != characterController)
		{
			CapsuleCollider hitCollider = CharacterPusherObj.AddComponent<CapsuleCollider>();
			hitCollider.isTrigger = true;
			hitCollider.height = height;
			hitCollider.radius = radius;
			hitCollider.center = center;
			CharacterPusherObj.gameObject.layer = LayerMask.NameToLayer("CharacterPusher");
			CharacterPushListener listener = CharacterPusherObj.AddComponent<CharacterPushListener>();
			listener.parentChara = this;
		}
	}
	
	/// <summary>
	/// Same layout as AddCharacterPusherSphere, but the collider is solid rather than a trigger,
	/// sits on the Telepo layer and has no listener.
	/// </summary>
	private void AddTelepoCollisionSphere( string NewObjName, Transform transform, float radius, float height, Vector3 center )
	{
		GameObject CharacterPusherObj = new GameObject( NewObjName );
		CharacterPusherObj.transform.parent = transform;
		CharacterPusherObj.transform.localPosition = Vector3.zero;
		CharacterPusherObj.transform.localScale = Vector3.one;
		if ( null != characterController )
		{
			CapsuleCollider hitCollider = CharacterPusherObj.AddComponent<CapsuleCollider>();
			hitCollider.isTrigger = false;
			hitCollider.height = height;
			hitCollider.radius = radius;
			hitCollider.center = center;
			CharacterPusherObj.gameObject.layer = LayerMask.NameToLayer( "Telepo" );
		}
	}
	
	/// <summary>
	/// Loads move targets and quiz data, takes the fall-down hit limit from val1, finds the linked
	/// monster group and resets the AI parameters; the boss stays untargetable until FallDownStart.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		CameraSlowMotonPolarD = WaitPopMonsterTime;

		setupMoveTarget();
		setupQuizData();
		SetTargetable(false);
		ballistaLmt = stageEnemyData.data.val1;

		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (stage != null)
			{
				// The linked group is the stage enemy in the same group with appear 6 and the next
				// clusterId, e.g. own clusterId 4 matches cluster 5. If none is found,
				// UpdatePopMonster does nothing.
				popMonsterData = stage.enemies.Find(o => (
					(o.data.group == stageEnemyData.data.group)
					&& (o.data.appear == 6)
					&& (o.data.clusterId == stageEnemyData.data.clusterId + 1)
				));
			}
		}

		EnemyAIController ctrl = controller as EnemyAIController;
		if (null != ctrl)
		{
			aiRuntimeController = ctrl.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				isStartFallDownTriggerParameter = (BoolParameter)aiRuntimeController.controller.GetParameter(("isStartFallDown"));
				if (null != isStartFallDownTriggerParameter)
				{
					isStartFallDownTriggerParameter.Value = false;
				}
				popCountParameter = (IntParameter)aiRuntimeController.controller.GetParameter(("PopCount"));
				if (null != popCountParameter)
				{
					popCountParameter.Value = 0;
				}
				isValidPopParameter = (BoolParameter)aiRuntimeController.controller.GetParameter(("IsValidPop"));
				if (null != isValidPopParameter)
				{
					isValidPopParameter.Value = false;
				}
				// Starts the QuizLessTime counter at 0 for the AI.
				aiRuntimeController.timeCounters.Add("QuizLessTime", 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Searches the Spin, Head and Tail1 nodes only when no shadows exist yet, so later calls keep
	/// the earlier list.
	/// </summary>
	protected override void SetupShadow()
	{
		if (this.shadows == null || this.shadows.Count == 0)
		{
			string[] shadowTargetNodes = new string[] {
				"Spin",
				"Head",
				"Tail1",
			};
			SearchShadows(shadowTargetNodes, this.myTransform, ref this.shadows);
		}

		base.SetupShadow(5.0f, false, false);
	}

	/// <summary>
	/// Runs are played as walks.
	/// </summary>
	public override void PlayMotionRun()
	{
		this.PlayMotionWalk();
	}

	/// <summary>
	/// The target cursor sits on the weak point.
	/// </summary>
	public override Transform GetTargetCursorTransform()
	{
		return this.GetWeakPointTransform(null);
	}

	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return base.GetWeakPointPosition(attacker);
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return this.weakpointTransform;
	}

	/// <summary>
	/// Closes any quiz caption when an action ends, except after the skill in enemy skill slot 5.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd( skill );

		// 魔封印を試みる攻撃は除外
		if (skill != null && base.GetEnemySkillId(5) == skill.skillId)
		{
			return;
		}

		this.closeQuizCaption();
	}

	/// <summary>
	/// Places the hit effect and damage number on the weak point transform rather than the hit
	/// position.
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		return damage.PlayHitEffect(damageValue, elementDamageValue, base.GetCenterPosition(), attackerPosition, this.weakpointTransform, !damage.IsRollOver, this.PopDamageEffectInfo());
	}

	protected override bool CanKnockBack()
	{
		//これを強して外しているのは、カービィに吸い込まれて咀嚼中で、別の魔道バリスタで被弾した時、強制的に被弾アニメーションを繋げてしまうため
		return false;
	}

	/// <summary>
	/// Every sixth frame resolves at most one buffered hit: the first one on the weak point, else
	/// the first one gathered, and drops the rest. Example: three hits in the window with the
	/// second on the weak point, so only the second reaches base.DamageProcess.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		this.damageProcessCount++;
		//マルチのダメージ処理増加対策(消えないバリア)
		//一定時間DamageProcessを遅延し、遅れて来たヒットを加味して被弾処理を開始する
		if( this.damageProcessCount > 5 )
		{
			this.damageProcessCount = 0;
			if(this.damageInfos.Count > 0)
			{
				//ベストは弱点ヒットの処理
				DamageInfo result = null;
				foreach( DamageInfo info in this.damageInfos )
				{
					// Compared by GameObject name, the same test Damage uses.
					if(this.weakpointTransform.gameObject.name == info.hitObj.name)
					{
						result = info;
						break;
					}
				}
				//見つからなければ先頭でもらう
				if(result == null)
				{
					result = this.damageInfos[0];
				}
				base.DamageProcess(result.hitObj,result.attacker,result.hit,result.status, result.damage);
				this.damageInfos.Clear();
			}
		}
		// Late setup for when the AI controller was not ready in Start: parameters are reset as
		// there, then the boss drops caught characters, becomes visible and hittable, and idles.
		// It is retried every frame until a controller is found.
		if (null == aiRuntimeController)
		{
			EnemyAIController ctrl = controller as EnemyAIController;
			if (null != ctrl)
			{
				aiRuntimeController = ctrl.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					isStartFallDownTriggerParameter = (BoolParameter)aiRuntimeController.controller.GetParameter(("isStartFallDown"));
					if (null != isStartFallDownTriggerParameter)
					{
						isStartFallDownTriggerParameter.Value = false;
					}
					popCountParameter = (IntParameter)aiRuntimeController.controller.GetParameter(("PopCount"));
					if (null != popCountParameter)
					{
						popCountParameter.Value = 0;
					}
					isValidPopParameter = (BoolParameter)aiRuntimeController.controller.GetParameter(("IsValidPop"));
					if (null != isValidPopParameter)
					{
						isValidPopParameter.Value = false;
					}
					aiRuntimeController.timeCounters.Add("QuizLessTime", 0.0f);
	
					ReleaseAllCatchCharacter(false);
					SetShowRender(true);
					SetHitMode(true);
					Idle(false);
				}
			}
		}
		UpdatePopMonster();
	}

	/// <summary>
	/// The status changes on every call, but the barrier effect starts only if none is held.
	/// Removing the barrier stops the held effect and plays the break effect and sound once; a
	/// second None call does nothing more, since the effect is already null.
	/// </summary>
	private void SetBarrier(int status)
	{
		this.barrierStatus = (BarrierStatus)status;
		switch (this.barrierStatus)
		{
			case BarrierStatus.Barriered:
				if (this.m_barrierEffect == null)
				{
					this.m_barrierEffect = this.PlayEffectBarrier(4900);
				}
				break;

			case BarrierStatus.None:
				if (this.m_barrierEffect != null)
				{
					this.StopEffect(this.m_barrierEffect);
					this.m_barrierEffect = null;
					this.PlayEffectBarrier(4901);
					Singleton<SoundManager>.I.Play(SoundManager.SE.shield_break, false, 0.0f);
				}
				break;
		}
	}

	/// <summary>
	/// Returns null when the effect manager is not valid, the weak point is missing or creation
	/// fails; otherwise the effect is parented to the weak point with an identity local transform.
	/// </summary>
	private EffectController PlayEffectBarrier(int id)
	{
		if (!Singleton<EffectManager>.IsValid())
		{
			return null;
		}
		if (this.weakpointTransform == null)
		{
			return null;
		}
		EffectController weakpointEffect = Singleton<EffectManager>.I.Create(id, this.weakpointTransform);
		if (weakpointEffect == null)
		{
			return null;
		}
		weakpointEffect.Parent = this.weakpointTransform;
		weakpointEffect.LocalPosition = Vector3.zero;
		weakpointEffect.LocalRotation = Quaternion.identity;
		weakpointEffect.LocalScale = Vector3.one;
		return weakpointEffect;
	}

	/// <summary>
	/// Non-integer packets go to the base; integer packets carry the owner's chosen quiz index,
	/// which is taken only when not negative, and are reported handled either way.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		if (model.packet_type != PACKET_TYPE.INTEGER) { return base.HandleCoopEvent(model); }
		Coop_Model_Integer message = model as Coop_Model_Integer;

		if (message != null)
		{
			int idx = message.IntegerValue;
			if (0 <= idx)
			{
				quizIdx = message.IntegerValue;
			}
		}
		
		return true;
	}

	private void ModeChange(eMode mode)
	{
		ModeChange((int)mode);
	}

	/// <summary>
	/// Only the owning or standalone instance changes mode, and never once dead; the boss is idled
	/// first, then a mode-change state is set up with the value.
	/// </summary>
	private void ModeChange(int mode)
	{
		if( !this.IsOriginal && !this.IsStandalone )
		{
			return;
		}

		if (this.StateContext.CurrentState is CharacterStateDead)
		{
			return;
		}

		// 動作停止
		this.Idle(false);

		MonsterStateModeChange modeChangeState = new MonsterStateModeChange( this );
		modeChangeState.Setup( mode, 0, 0.0f );
		this.StateContext.SetState( modeChangeState, true );
		
		return;
	}

	/// <summary>
	/// Unknown mode values do nothing.
	/// </summary>
	public override void OnModeChange(int mode)
	{
		switch(mode)
		{
		case (int)eMode.FirstSetup: subAiMsgFirstSetup();	break;
		case (int)eMode.MoveTrg0:	findMoveTarget(0);		break;
		case (int)eMode.MoveTrg1:	findMoveTarget(1);		break;
		case (int)eMode.AttackStart:subAiMsgAttackStart();	break;
		case (int)eMode.AttackEnd:	subAiMsgAttackEnd();	break;
		case (int)eMode.FalldownSetup:subAiMsgFallDownSetup();	break;
		}
	}

	/// <summary>
	/// Starts the action whose skill path is "act_" plus the id, e.g. 12 gives "act_12".
	/// </summary>
	private void AiMsgPlayAction(int actionId)
	{
		string actionPath = "act_" + actionId.ToString();
		CharacterStateAction actionState = new CharacterStateAction(this);
		actionState.SetupSkillPath(actionPath, Character.ActingActionMode.Normal, null);
		base.StateContext.SetState(actionState, true);
	}

	private void AiMsgFallDownSetup()
	{
		ModeChange(eMode.FalldownSetup);
	}

	public void subAiMsgFallDownSetup()
	{
		RotateSpeed = ROTATE_SPD_HI;
	}
	
	private void AiMsgFirstSetup()
	{
		ModeChange(eMode.FirstSetup);
	}
	
	/// <summary>
	/// First setup raises the barrier and closes any caption.
	/// </summary>
	private void subAiMsgFirstSetup()
	{
		SetBarrier((int)BarrierStatus.Barriered);
		closeQuizCaption();
	}
	
	/// <summary>
	/// Only picks the question; TrueOrFalseQuizStart shows it.
	/// </summary>
	private void AiMsgQuizChoice()
	{
		quizChoice();
	}
	
	public void AiMsgFindMoveTarget0()
	{
		ModeChange(eMode.MoveTrg0);
	}

	public void AiMsgFindMoveTarget1()
	{
		ModeChange(eMode.MoveTrg1);
	}
	
	public void AiMsgAttackStart()
	{
		ModeChange(eMode.AttackStart);
	}
	
	/// <summary>
	/// Attacks use the high turn speed and the heavy hit motion; AttackEnd restores both.
	/// </summary>
	public void subAiMsgAttackStart()
	{
		RotateSpeed = ROTATE_SPD_HI;
		isSmallKnockBackMode = false;
	}
	
	public void AiMsgAttackEnd()
	{
		ModeChange(eMode.AttackEnd);
	}
	
	public void subAiMsgAttackEnd()
	{
		RotateSpeed = ROTATE_SPD_DEF;
		isSmallKnockBackMode = true;
	}
	
	private void SetRotateSpeed(float spd)
	{
		RotateSpeed = spd;
	}
	
	/// <summary>
	/// Makes the boss hittable and targetable and gives the AI a FallDownTime counter of 100 minus
	/// the given time, e.g. 30 gives 70; for 100 or more no counter is added. The old counter is
	/// removed first, so the Add never meets an existing key.
	/// </summary>
	private void FallDownStart(float time)
	{
		isFallDown = true;
		SetTargetable(true);
		if (null != aiRuntimeController)
		{
			aiRuntimeController.timeCounters.Remove("FallDownTime");
			if (time < 100.0f)
			{
				aiRuntimeController.timeCounters.Add("FallDownTime", 100.0f - time);
			}
		}
	}
	
	/// <summary>
	/// Ends the fall-down: the boss is untargetable again, the barrier is back and the hit count is
	/// reset, so the next fall-down needs ballistaLmt hits again.
	/// </summary>
	private void FallDownEnd()
	{
		isFallDown = false;
		SetTargetable(false);
		SetBarrier((int)BarrierStatus.Barriered);
		ballistaCnt = 0;
	}
	
	/// <summary>
	/// Uses the same counter scheme as FallDownStart, under QuizShowTime, after clearing the
	/// knockback request from the last quiz.
	/// </summary>
	private void TrueOrFalseQuizStart(float time)
	{
		isQuizKnockBackRequest = false;
		showQuizCaption(time);
		if (null != aiRuntimeController)
		{
			aiRuntimeController.timeCounters.Remove("QuizShowTime");
			if (time < 100.0f)
			{
				aiRuntimeController.timeCounters.Add("QuizShowTime", 100.0f - time);
			}
		}
	}
	
	/// <summary>
	/// Clears the caption's show-wait flag without closing it.
	/// </summary>
	private void TrueOrFalseQuizQuestionClose()
	{
		requestCloseQuizCaption();
	}
	
	private void TrueOrFalseQuizJudgementPlayer()
	{
		setQuizJudgment();
	}
	
	/// <summary>
	/// Knocks the boss back only if a player answered right in the last judgment.
	/// </summary>
	private void TrueOrFalseQuizJudgementEnemy()
	{
		if (isQuizKnockBackRequest)
		{
			KnockBack(StatusAilments.KnockBackType.BendBackward, transform.forward * -1.0f);
		}
	}
	
	/// <summary>
	/// Expects four boxed floats, the shake x, y, z and the duration; any other type in args fails
	/// the cast.
	/// </summary>
	private void CameraShake(object[] args)
	{
		float x = (float)args[0];
		float y = (float)args[1];
		float z = (float)args[2];
		float time = (float)args[3];
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(x, y, z), time, true, false);
	}

	/// <summary>
	/// Scans the stage objects once; later calls keep the first list.
	/// </summary>
	private void setupMoveTarget()
	{
		if (moveTargetEventObjects == null)
		{
			moveTargetEventObjects = new List<StageEvent>();
			List<StageObject> soList = Singleton<StageManager>.I.stageObjects;
			foreach (StageObject so in soList)
			{
				StageEvent se = so as StageEvent;
				if (se != null)
				{
					if (se.EventID == 9995)
					{
						moveTargetEventObjects.Add(se);
					}
				}
			}
		}
	}

	public override StageObject GetHandlingTargetObject()
	{
		return moveTarget;
	}

	/// <summary>
	/// An index beyond the list is ignored; otherwise the chosen event becomes the handling target
	/// returned by GetHandlingTargetObject, the current target is dropped and the controller
	/// rethinks.
	/// </summary>
	private void findMoveTarget(int idx)
	{
		if (idx < moveTargetEventObjects.Count)
		{
			moveTarget = moveTargetEventObjects[idx];
			LostTarget();
			controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
			controller.Thinking();
		}
	}

	/// <summary>
	/// Runs only when val2 is positive; missing or unparsable quiz data sends the game to the fatal
	/// out-game scene and leaves quizParam null.
	/// </summary>
	private void setupQuizData()
	{
		if (0 < stageEnemyData.data.val2)
		{
			TextAsset textAsset = null;
			string monsterExtendDataPath = MonsterExtendData.GetQuizDataPath(stageEnemyData.data.val2);
			textAsset = Singleton<ResourceManager>.I.Load(monsterExtendDataPath) as TextAsset;
			if (textAsset == null)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
			
			try
			{
				quizParam = JSONSerializer.Deserialize<MonsterExtendData.Param>(textAsset.text);
			}
			catch (System.Exception)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
			quizEnableList = new List<int>();
			setupQuizDataEnableList();
		}
	}

	/// <summary>
	/// Refills the list with every question index, e.g. three questions give 0, 1, 2.
	/// </summary>
	private void setupQuizDataEnableList()
	{
		quizEnableList.Clear();
		if (quizParam != null)
		{
			for (int i = 0; i < quizParam.quiz_list.Count; i++)
			{
				quizEnableList.Add(i);
			}
		}
	}
	
	/// <summary>
	/// Coop non-owners wait for the owner's index through HandleCoopEvent, and without quiz data
	/// the boss is knocked back instead. A random slot is drawn and removed, so questions do not
	/// repeat within a round; the last one refills the list, so the next draw may repeat it.
	/// Example with three: [0,1,2], draw 1 to get [0,2], draw 2 to get [0], then draw 0 and refill.
	/// </summary>
	private void quizChoice()
	{
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner()){ return; }

		if (quizParam == null)
		{
			KnockBack(StatusAilments.KnockBackType.BendBackward, transform.forward * -1.0f);
			return;
		}

		if (0 < quizParam.quiz_list.Count)
		{
			int enableCount = quizEnableList.Count;
			quizEnableIdx = UnityEngine.Random.Range(0, enableCount);
			
			quizIdx = quizEnableList[quizEnableIdx];
			if (quizEnableList.Count <= 1)
			{
				setupQuizDataEnableList();
			}
			else
			{
				quizEnableList.RemoveAt(quizEnableIdx);
			}

			// The owner broadcasts the index addressed to this stage object.
			if( CoopManager.IsSynchronize &&
				Singleton<CoopManager>.I.IsRoomOwner() )
			{
				Coop_Model_Integer message = new Coop_Model_Integer();
				message.IntegerValue = quizIdx;
				message.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Integer>( message );
			}
		}
	}
	
	/// <summary>
	/// Reads the answer and question for quizIdx, counts it, closes any open caption and, if no
	/// caption is held, creates one under the top UI anchor. An index out of range shows an empty
	/// caption without counting it and keeps the previous answer. The Open callback destroys the
	/// caption and clears the field.
	/// </summary>
	private void showQuizCaption(float time)
	{
		if (quizParam == null)
		{
			return;
		}
		quizCaption = string.Empty;
		
		if (0 < quizParam.quiz_list.Count)
		{
			if (0 <= quizIdx && quizIdx < quizParam.quiz_list_size)
			{
				quizAnswer = quizParam.quiz_list[quizIdx].answer;
				quizCaption = quizParam.quiz_list[quizIdx].question;
				// セリフがテキストファイルだと改行ができないため、
				// 同じCSVのデータベースでは改行のマクロがあって、そちらも受け入れて改行する
				quizCaption = quizCaption.Replace( "<BR>", "\n" );
				++quizCount;
			}
		}

		closeQuizCaption();
		
		if (QuizCaptionObj == null)
		{
			GameObject captionObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameCaption_Quiz")) as GameObject;
			captionObject.transform.parent = Singleton<InGameManager>.I.InGameUI.topAnchor.gameObject.transform;
			captionObject.transform.localPosition = Vector3.zero;
			captionObject.transform.localScale = Vector3.one;
			QuizCaptionObj = captionObject.GetComponent<UI_InGameCaption_Quiz>();
			QuizCaptionObj.setShowWait(true);
			QuizCaptionObj.Open(1, quizCaption, quizCount, time,
			                    () =>
			{
				UnityEngine.Object.Destroy(QuizCaptionObj.gameObject);
				QuizCaptionObj = null;
			});
		}
	}
	
	private void requestCloseQuizCaption()
	{
		if (QuizCaptionObj != null)
		{
			QuizCaptionObj.setShowWait(false);
		}
	}

	private void closeQuizCaption()
	{
		if (QuizCaptionObj != null)
		{
			QuizCaptionObj.Close();
		}
	}

	/// <summary>
	/// Judges the local and buddy players in 2-player coop, every player in 4-player coop, and the
	/// own character outside coop.
	/// </summary>
	private void setQuizJudgment()
	{
		if (quizParam == null)
		{
			return;
		}

		if (	Singleton<CoopManager>.IsValid() &&
				Singleton<CoopManager>.I.IsCoop )
		{
			if ( Singleton<CoopManager>.I.IsCoop2p )
			{
				setQuizJudgmentPlayer(Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo]);
				setQuizJudgmentPlayer(Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo]);
			}
			else if ( Singleton<CoopManager>.I.IsCoop4 )
			{
				foreach ( Player player in Singleton<InGameManager>.I.players )
				{
					setQuizJudgmentPlayer( player );
				}
			}
		}
		else
		{
			setQuizJudgmentPlayer((characterManager.myChara as Player));
		}

		return;
	}

	/// <summary>
	/// Skips null and dead players, and standalone ones in coop. A player without the status
	/// matching the answer takes damage; any right answer requests the boss knockback, but the heal
	/// and the sounds go only to the own character.
	/// </summary>
	private void setQuizJudgmentPlayer(Player player)
	{
		if (null == player)
		{
			return;
		}
		if (!player.IsAlive())
		{
			return;
		}
		if( Singleton<CoopManager>.IsValid() &&
			Singleton<CoopManager>.I.IsCoop &&
			player.IsStandalone )
		{
			return;
		}

		bool damageCheck = false;

		if (quizAnswer == 0)
		{
			// 間違いクイズの場合、不正解で被弾
			CharacterStatusRuleAnswerFalse ruleAnswerFalse = player.GetStatus(Refer.Status.RuleAnswerFalse) as CharacterStatusRuleAnswerFalse;
			if (ruleAnswerFalse == null)
			{
				damageCheck = true;
			}
		}
		else
		{
			// 正解クイズの場合、不正解で被弾
			CharacterStatusRuleAnswerTrue ruleAnswerTrue = player.GetStatus(Refer.Status.RuleAnswerTrue) as CharacterStatusRuleAnswerTrue;
			if (ruleAnswerTrue == null)
			{
				damageCheck = true;
			}
		}
		
		Player myChara = characterManager.myChara as Player;
		bool myCharacterFlg = (player == myChara)? true: false;
		if (damageCheck)
		{
			quizJudgementDamage(player);
			if (myCharacterFlg)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.quiz_answer_mistake, false, 0.0f);
			}
		}
		else
		{
			isQuizKnockBackRequest = true;
			if (myCharacterFlg)
			{
				quizJudgementHeal(player);
				Singleton<SoundManager>.I.Play(SoundManager.SE.quiz_answer_correctly, false, 0.0f);
			}
		}
	}

	// 回答でダメージ
	public void quizJudgementDamage(Player player)
	{
		// Needs a current attack with an id above 0; it plays the damage effect on the player and
		// hurts them through a short attack box built from that attack, aimed at the player's weak
		// point.
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}

		if (currentAttack == null)
		{
			return;
		}
		if (currentAttack.attackId <= 0)
		{
			return;
		}

		EffectController statusEffect = Singleton<EffectManager>.I.Create(4902, player.statusTransform);
		if (statusEffect != null)
		{
			statusEffect.Parent = player.statusTransform;
			statusEffect.LocalPosition = Vector3.zero;
			statusEffect.LocalScale = Vector3.one;
			statusEffect.isDependRotation = false;
		}

		AttackCollision pAttack = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, 0, Vector3.zero, Vector3.one, string.Empty, 0.1f);

		if (player != null)
		{
			player.BeHurt(player.GetWeakPointTransform(this).gameObject, pAttack);
		}
	}

	// 回答で回復
	public void quizJudgementHeal(Player player)
	{
		// Needs a current attack with an id above 1. The heal amount is the value of the last
		// SpHeal hit data in that attack; SP is healed only when it is positive, though the effect
		// plays either way.
		if (null == player || !Singleton<InGameManager>.IsValid())
		{
			return;
		}

		if (currentAttack == null)
		{
			return;
		}
		if (currentAttack.attackId <= 1)
		{
			return;
		}

		int SPValue = -1;
		foreach (AttackTable.HitData hitData in currentAttack.hitDatas)
		{
			if (hitData.effect == (int)Refer.Status.SpHeal)
			{
				SPValue = hitData.value;
			}
		}

		EffectController statusEffect = Singleton<EffectManager>.I.Create(4797, player.statusTransform);
		if (statusEffect != null)
		{
			statusEffect.Parent = player.statusTransform;
			statusEffect.LocalPosition = Vector3.zero;
			statusEffect.LocalScale = Vector3.one;
			statusEffect.isDependRotation = false;
		}

		if (SPValue > 0)
		{
			SpHealData healData = new SpHealData(SPValue, true, Refer.AttackTarget.Myself, player, false);
			player.SpHeal(healData, false, true, false);
		}
	}

	/// <summary>
	/// Light mode plays the fixed hit animation with a flash, heavy mode plays motion 2; either way
	/// the barrier breaks.
	/// </summary>
	public override void PlayMotionDamage()
	{
		if (isSmallKnockBackMode)
		{
			SetHitFlash();
			currentAnimationName = "anm_12033020";
			animation.CrossFade(currentAnimationName);
		}
		else
		{
			currentAnimationName = GetMotionName(2);
			animation.CrossFade(currentAnimationName);
		}

		SetBarrier((int)BarrierStatus.None);
	}
	
	/// <summary>
	/// Counts live enemies of the linked group into PopCount; IsValidPop turns true only when none
	/// is alive and popMonsterTimer has run out. Example: with 0 alive and 2 s left it stays false
	/// while counting down, and the frame after it reaches 0 it turns true.
	/// </summary>
	protected void UpdatePopMonster()
	{
		if (null == popMonsterData)
		{
			return;
		}
		if (null == isValidPopParameter)
		{
			return;
		}
		List<Character> list = new List<Character>();
		list = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(
			o => (	o.stageEnemyData.data.group == popMonsterData.data.group &&
					o.stageEnemyData.data.appear == popMonsterData.data.appear &&
					o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId )
		);
		popCountParameter.Value = list.Count;
		
		if (list.Count == 0)
		{
			isValidPopParameter.Value = true;
		}
		else
		{
			isValidPopParameter.Value = false;
		}

		if (0.0f < popMonsterTimer)
		{
			isValidPopParameter.Value = false;
			
			popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (0.0f >= popMonsterTimer)
			{
				popMonsterTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Only a non-synchronized game or the coop owner spawns, and only if this boss's spawn point
	/// exists. It spawns count copies of the linked enemy under its spawnId, rounding fractions up
	/// (2.5 gives 3), scatters each near a player and restarts the wait.
	/// </summary>
	private void PopEnemy(float count)
	{
		// マルチでない or マルチオーナーでないなら無視
		bool currentCoop = CoopManager.IsSynchronize;
		bool isCoopOwner = currentCoop && Singleton<CoopManager>.I.IsRoomOwner();
		// 同期無し+マルチでオーナーじゃない時
		if (currentCoop && !isCoopOwner) {
			return;
		}

		InGameManager.Enemy en = baseData as InGameManager.Enemy;
		if (!(en is InGameManager.Enemy)) { return; }
		QuestGenerateModel.Stage.Enemy pE = en.data;
		if (pE == null) { return; }
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(pE.spawnId);
		if (null == spawnPoint) { return; }

		Dictionary<int, List<InGameManager.Enemy>> popData = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!popData.ContainsKey(popMonsterData.data.spawnId))
		{
			popData.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		for (int i = 0; i < count; i++)
		{
			InGameManager.Enemy enemyData = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
			enemyData.isItemDroped = true;
			popData[enemyData.data.spawnId].Add(enemyData);
		}
		foreach (var popDataGroup in popData)
		{
			int[] stageObjIDs = Singleton<StageManager>.I.SpawnEnemies(popDataGroup, false, false);

			if (null == stageObjIDs){ continue; }

			// 出現位置調整（boss位置周辺にばら撒く）----. 経緯的には何度も座標微調整が加わって随分分かり辛い事をしているな...
			foreach(var eachSoId in stageObjIDs.Select((v,i) => new { v = v, i = i }))
			{
				Character chara = Singleton<StageManager>.I.GetStageObject(eachSoId.v) as Character;
				if( null == chara ){ continue; }

				if( null == characterController ){ continue; }
				// In 2-player coop the center is the local player if alive, else the buddy; in
				// 4-player coop it is the first living player; otherwise, or if none qualify, it
				// is the own character, and the boss position if that is missing too.
				Vector3 centerPos = myTransform.position;
				bool isCoopPlyaerSet = false;
				if( Singleton<CoopManager>.IsValid() &&
					Singleton<CoopManager>.I.IsCoop )
				{
					if( Singleton<CoopManager>.I.IsCoop2p )
					{
						Player selfPlayer = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
						Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
						if( null != selfPlayer &&
							selfPlayer.IsAlive() )
						{
							isCoopPlyaerSet = true;
							centerPos = selfPlayer.GetCenterPosition();
						}
						else if( null != buddyPlayer &&
							buddyPlayer.IsAlive() )
						{
							isCoopPlyaerSet = true;
							centerPos = buddyPlayer.GetCenterPosition();
						}
					}
					else if( Singleton<CoopManager>.I.IsCoop4 )
					{
						foreach ( Player player in Singleton<InGameManager>.I.players )
						{
							if( null != player && player.IsAlive() )
							{
								isCoopPlyaerSet = true;
								centerPos = player.GetCenterPosition();
								break;
							}
						}
					}
				}

				if( !isCoopPlyaerSet )
				{
					Player myChara = characterManager.myChara as Player;
					if( null != myChara)
					{
						centerPos = myChara.GetCenterPosition();
					}
				}

				Vector3 targetPos = centerPos;

				// ランダムに座標計算
				float rangeR = UnityEngine.Random.Range(3.0f, 4.5f);
				float theta = UnityEngine.Random.Range((-1.0f), 1.0f) * Mathf.PI;
				targetPos.x = targetPos.x + Mathf.Cos(theta) * rangeR;
				targetPos.z = targetPos.z + Mathf.Sin(theta) * rangeR;

				// プレーヤーと敵との間に壁があるか検索して、敵を壁の手前に移動させる処理
				if (null != chara.characterController)
				{
					int layerMask = 0;
					// Masking with 31 keeps each shift inside the 32 layer bits.
					layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

					Vector3 vecR = targetPos - centerPos;
					Ray rayObj = new Ray(centerPos, vecR);
					RaycastHit hitObj = new RaycastHit();
					// If stage geometry lies between the center and the point, the enemy is placed
					// 1.2 of its radius back from the hit toward the center, with y kept at 0 or
					// above.
					if (Physics.Raycast(rayObj, out hitObj, vecR.magnitude, layerMask))
					{
						Vector3 hitVector = hitObj.point + (vecR * -1.0f).normalized * (chara.characterController.radius * 1.2f);
						if (0.0f > hitVector.y)
						{
							// ぐりぐり衝突時にy座標がマイナスになってモデルが地面に埋もれるため地面より下にはならないようにする
							hitVector.y = 0.0f;
						}
						targetPos = hitVector;
					}
				}

				chara.myTransform.position = targetPos;
				// Spawned enemies face the boss's direction and, if the boss has a target, start
				// hating it; the owner then broadcasts each final position.
				chara.myTransform.rotation = myTransform.rotation;
				if (TargetObject != null)
				{
					chara.AddHate(TargetObject, 0, 1.0f);
				}
				if( isCoopOwner )
				{
					Coop_Model_Position message = new Coop_Model_Position();
					message.position = chara.myTransform.position;
					message.direction = chara.myTransform.rotation.eulerAngles.y;
					message.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( chara );
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(message);
				}
			}
		}
		popMonsterTimer = WaitPopMonsterTime;
	}

	private bool isValidDamage()
	{
		if (isFallDown == true)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Coop non-owners do not count hits. Each counted hit raises ballistaCnt; at the limit it sets
	/// the fall-down trigger, and below it a light-mode boss is knocked back. Example with limit 5:
	/// hits 1 to 4 knock back, hit 5 sets the trigger, and while the trigger stays true further
	/// hits are not counted.
	/// </summary>
	private void addBallistaDamage()
	{
		// オーナーで無い場合、ダメージ計算を行わない
		if( Singleton<CoopManager>.IsValid() &&
			Singleton<CoopManager>.I.IsCoop &&
			!Singleton<CoopManager>.I.IsRoomOwner() )
		{
			return;
		}

		if (null != isStartFallDownTriggerParameter)
		{
			if (isStartFallDownTriggerParameter.Value == false)
			{
				ballistaCnt++;
				if (ballistaCnt >= ballistaLmt)
				{
					isStartFallDownTriggerParameter.Value = true;
				}
				else if(isSmallKnockBackMode)
				{
					KnockBack(StatusAilments.KnockBackType.BendBackward, Vector3.zero);
				}
			}
		}
	}

	/// <summary>
	/// Only buffers the hit; Update resolves the batch.
	/// </summary>
	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		DamageInfo info = new DamageInfo(hitObj,attacker,hit,status,damage);
		this.damageInfos.Add(info);
	}

	/// <summary>
	/// While standing, damage is zeroed and marked ignored. Non-ballista attackers and
	/// non-weak-point hits play the ineffective sound, and an intact barrier plays the guard sound.
	/// Only a ballista hit on the weak point with the barrier down reaches the base. During
	/// fall-down only weak-point hits reach the base, and others return 0 silently.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if (isValidDamage() == false)
		{
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
			damage.IsIgnoreDamage = true;

			MountableBallista bs = damage.Attacker as MountableBallista;
			if (null == bs)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.ineffective, false, 0.0f);
				return 0;
			}
			
			if (	BarrierStatus.None != barrierStatus )
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
				return 0;
			}
			
			if (damage.HitObjName != weakpointTransform.gameObject.name)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.ineffective, false, 0.0f);
				return 0;
			}
		}
		else if (damage.HitObjName != weakpointTransform.gameObject.name)
		{
			return 0;
		}

		return base.Damage(damage);
	}
	
	/// <summary>
	/// Every evaluated hit while standing adds to the fall-down count, whatever the attacker,
	/// before the base evaluation runs.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		if (isValidDamage() == false)
		{
			addBallistaDamage();
		}

		return base.EvaluateDamageData(damage);
	}
}
