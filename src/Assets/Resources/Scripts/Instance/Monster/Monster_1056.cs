/// <summary>
/// スリープモード
/// </summary>
public class Monster_1056 : MiddleMonster
{
	/// <summary>
	/// The value is read from MonsterAi in Start. Only StageChangerOnlyFarAttack changes behaviour
	/// in this class.
	/// </summary>
	private enum AIType
	{
		SleeperStartSleep,				// 起床/睡眠状態を移り変わる
		NoneSleeper,					// 起床/睡眠状態にならない
		StageChangerOnlyFarAttack,		// 遠距離攻撃のみを使用する形態変バージョン
		NeverSleepStartSleep,			// 起床にはならない睡眠スタート
		NoneSleepOnlyNearAttack,		// 起床/睡眠状態にならない(近距離攻撃のみ)
	}

	/// <summary>
	/// Stored as an int under the "mode" parameter. GetStartSleepMode accepts 0 up to but not
	/// including Max, so any of the five named states can be a starting mode.
	/// </summary>
	private enum SleepMode
	{
		Normal,
		Sleep,
		HalfAwake,
		Awaking,
		Sleeping,
		Max
	}

	/// <summary>
	/// These defaults stay in force until FetchAIInfo finds matching AI parameters. sleepMaxVal is
	/// the upper clamp used by AddSleepVal.
	/// </summary>
	private int sleepMaxVal = 1000;
	/// <summary>
	/// Radius of the 360-degree area built on entering Sleep. FetchAIInfo first resets it to the
	/// monster's sensor radius, then replaces it with "sleepRadius" only when that value is
	/// positive.
	/// </summary>
	private float sleepRadius = 7f;
	private float sleepValGain = 1f;
	/// <summary>
	/// Added to sleepVal on each UpdateSleepingVal call that finds no target in range. It stays 0
	/// unless the AI supplies "sleepRecoverVal".
	/// </summary>
	private float sleepRecoverVal;
	private UnityEngine.Color sleepAreaColor = UnityEngine.Color.clear;
	/// <summary>
	/// Null until FetchAIInfo finds a runtime controller. Update treats null as the signal to keep
	/// trying.
	/// </summary>
	private AIRuntimeController aiRuntimeController;
	/// <summary>
	/// Created lazily by UpdateMode in Sleep and erased in Normal or Awaking.
	/// </summary>
	private AngleArea sleepSearchArea;

	private const string KEY_NAME_SLEEP_MODE = "mode";
	private const string KEY_NAME_SLEEP_VAL = "sleepVal";
	private const string KEY_NAME_MOTION_SPEED_AS_INT = "_motionSpeed_";
	/// <summary>
	/// Motion speed travels as an int scaled by this rate. For example, 1.25 is sent as 12500, and
	/// HandleCoopEvent divides by the rate to get 1.25 back. Only four decimal places survive.
	/// </summary>
	private const int MOTION_SPEED_TO_INT_RATE = 10000;
	private float motionSpeed = 1.0f;

	/// <summary>
	/// Stays 0 unless the stage-change variant has a positive val2 percentage. While it is
	/// positive, AddHp never lets damage push Hp below it.
	/// </summary>
	private int LimitHp;

	private AIType aiType;

	/// <summary>
	/// Combines six stage-related layers for the forward raycast in TryBackStep.
	/// </summary>
	private static readonly UnityEngine.LayerMask ESCAPE_LAYER_MASK =
		(1 << UnityEngine.LayerMask.NameToLayer("Stage")) |
		(1 << UnityEngine.LayerMask.NameToLayer("StageAction")) |
		(1 << UnityEngine.LayerMask.NameToLayer("StageObject")) |
		(1 << UnityEngine.LayerMask.NameToLayer("BreakableStageObject")) |
		(1 << UnityEngine.LayerMask.NameToLayer("StageCharaHit")) |
		(1 << UnityEngine.LayerMask.NameToLayer("HitStageOnly")) |
		0x0;

	private bool IsIdleSleep
	{
		// Both Sleep and HalfAwake count as sleeping. In those modes the idle and stun motions use
		// the sleeping clip and damage motions are skipped.
		get { return currentMode == SleepMode.Sleep || currentMode == SleepMode.HalfAwake; }
	}

	private SleepMode currentMode
	{
		// Re-read from the shared parameter on every access, so it reflects whoever last wrote
		// "mode", whether this class, the AI or a sync.
		get { return (SleepMode)GetParameter<int>(KEY_NAME_SLEEP_MODE); }
	}

	#region OverrideMethods
	public override string[] GetSpeedUpMotionNameList()
	{
		// Motion list entries 10 through 15, in that order.
		return new string[] 
		{ 
			GetMotionNameWithMotionList(10),
			GetMotionNameWithMotionList(11),
			GetMotionNameWithMotionList(12),
			GetMotionNameWithMotionList(13),
			GetMotionNameWithMotionList(14),
			GetMotionNameWithMotionList(15) 
		};
	}

	/// <summary>
	/// The same array instance is returned on every call, so a change made by one caller is seen by
	/// all.
	/// </summary>
	private static readonly string[] execActionObjectName = new string[] { "BGM再生（同キャラで停止可能）", "BGM停止（同キャラで停止可能）" };

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}
	#endregion

	#region base method
	/// <summary>
	/// On the room owner, while no runtime controller is known, Update retries FetchAIInfo each
	/// frame. Once a controller is found, it restores the mode and sleepVal captured before the
	/// fetch, then reapplies speed and mode once.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// ロードが終わるまでAIへのパラメータを寝かせておきます
		if (aiRuntimeController == null && Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsRoomOwner())
		{
			// Both values are read before the fetch so they can be written back once the
			// controller exists.
			int sleepVal = GetParameter<int>(KEY_NAME_SLEEP_VAL);
			// Eventによっては0のままSetParameterされちゃうので、事前に対応しておく
			int nowMode = (int)currentMode;
			// Passing true stops the AI's initial sleepVal from replacing the current one.
			FetchAIInfo(true);
			if (aiRuntimeController != null)
			{
				SetParameter<int>(KEY_NAME_SLEEP_MODE, nowMode);
				SetParameter<int>(KEY_NAME_SLEEP_VAL, sleepVal);
				// サーバーからの値を適用させるために1回通す
				behaviourAtkSpeed.SpeedUp(motionSpeed, 0f);
				// Creates or erases the sleep area to match the restored mode.
				UpdateMode();
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		aiType = (AIType)MonsterAi;
		if (aiType == AIType.StageChangerOnlyFarAttack)
		{
			// The existing behaviours are dropped before the stage-change behaviour is created.
			behaviours.Clear();
			behaviourStageChange = CreateBehaviour(MonsterBehaviour.BehaviourType.StageChange) as MonsterBehaviourStageChange;

			if (behaviourStageChange.IsChangeNextStage())
			{
				// val2 is read as a percentage here. For example, val2 25 with MaxHp 8000 gives
				// LimitHp 2000. The same val2 also selects the start mode in GetStartSleepMode.
				float limit_hp_rate = (float)stageEnemyData.data.val2 * 0.01f;
				if (0f < limit_hp_rate)
				{
					LimitHp = Util.Ftoi((float)MaxHp * limit_hp_rate);
				}
			}
		}
		// EnemyStageデータのval2によってスタート時の行動を決める
		SetParameter<int>(KEY_NAME_SLEEP_MODE, (int)GetStartSleepMode());
		// aiControllerが生成されてない場合はデフォルト値のまま
		FetchAIInfo();
		// The mode must already be set here so UpdateMode can build the sleep area. A monster that
		// starts asleep then runs skill 6.
		UpdateMode();
		if (currentMode == SleepMode.Sleep)
		{
			Skill(GetEnemySkillId(6));
		}
		// Only the room owner broadcasts the speed; other clients pick it up in HandleCoopEvent.
		if (CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
		{
			SyncParamInt(KEY_NAME_MOTION_SPEED_AS_INT, Util.Ftoi(motionSpeed * MOTION_SPEED_TO_INT_RATE));
		}
		// motionSpeed is the AI's "motionSpeed" if FetchAIInfo found one, otherwise 1.0.
		ChangeSpeed(motionSpeed);
	}
	#endregion

	public void ChangeSpeed(float speed)
	{
		// The attack-speed behaviour is created on first use. The owner then sends the scaled
		// motionSpeed field through SyncParamInt.
		if (behaviourAtkSpeed == null)
		{
			behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		}
		behaviourAtkSpeed.SpeedUp(speed, 0f);
		if (CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
		{
			SyncParamInt(KEY_NAME_MOTION_SPEED_AS_INT, Util.Ftoi(motionSpeed * MOTION_SPEED_TO_INT_RATE));
		}
	}

	private void FetchAIInfo(bool isDisconnect = false)
	{
		// FetchAIInfo returns early, keeping the current values, when the controller is not an
		// EnemyAIController or has no runtime controller. Each parameter below overrides its field
		// only when the AI defines it.
		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (enemyAIController == null)
		{
			return;
		}
		aiRuntimeController = enemyAIController.aiRuntimeController;
		if (aiRuntimeController == null)
		{
			return;
		}
		AISystem.IntParameter aiSleepMax = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("sleepMax");
		if (aiSleepMax != null)
		{
			sleepMaxVal = aiSleepMax.Value;
		}
		sleepRadius = GetMonsterData().sensorRadius;
		AISystem.FloatParameter aiSleepRadius = (AISystem.FloatParameter)aiRuntimeController.controller.GetParameter("sleepRadius");
		if (aiSleepRadius != null && aiSleepRadius.Value > 0f)
		{
			sleepRadius = aiSleepRadius.Value;
		}
		AISystem.FloatParameter aiSleepValGain = (AISystem.FloatParameter)aiRuntimeController.controller.GetParameter("sleepGain");
		if (aiSleepValGain != null)
		{
			sleepValGain = aiSleepValGain.Value;
		}
		AISystem.IntParameter aiSleepRecoverVal = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("sleepRecoverVal");
		if (aiSleepRecoverVal != null)
		{
			sleepRecoverVal = aiSleepRecoverVal.Value;
		}
		AISystem.FloatParameter aiMotionSpeed = (AISystem.FloatParameter)aiRuntimeController.controller.GetParameter("motionSpeed");
		if(aiMotionSpeed != null)
		{
			motionSpeed = aiMotionSpeed.Value;
		}
		// Only a normal fetch seeds sleepVal from the AI. The retry path in Update keeps the
		// existing value instead.
		if (!isDisconnect)
		{
			AISystem.IntParameter aiSleepVal = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("sleepVal");
			if (aiSleepVal != null)
			{
				SetParameter<int>(KEY_NAME_SLEEP_VAL, aiSleepVal.Value);
			}
		}
	}

	/// <summary>
	/// 初期のモードを取得
	/// </summary>
	/// <returns></returns>
	private SleepMode GetStartSleepMode()
	{
		SleepMode mode = SleepMode.Normal;
		// Missing stage data, or a val2 outside 0 to 4, yields Normal. For example, val2 1 gives
		// Sleep and val2 7 gives Normal.
		if (stageEnemyData == null || stageEnemyData.data == null)
		{
			return SleepMode.Normal;
		}
		int modeValue = stageEnemyData.data.val2;
		if (modeValue < 0 || modeValue >= (int)SleepMode.Max)
		{
			return SleepMode.Normal;
		}
		mode = (SleepMode)modeValue;
		return mode;
	}

	public void UpdateMode()
	{
		// Sleep builds the area only once thanks to the null check. HalfAwake leaves the area as
		// it is, and Normal or Awaking erase it. Sleeping matches no case, so nothing happens.
		switch (currentMode)
		{
			case SleepMode.Sleep:
				if (sleepSearchArea == null)
				{
					sleepSearchArea = CreateAngleArea(360f, sleepRadius, 0f, sleepAreaColor);
				}
				break;
			case SleepMode.HalfAwake:
				break;
			case SleepMode.Normal:
			case SleepMode.Awaking:
				EraseAngleArea(sleepSearchArea, 0f);
				break;
		}
	}

	public void AddSleepVal(int val)
	{
		// Zero changes are skipped. The result is clamped to 0 through sleepMaxVal; for example,
		// 950 + 100 with a max of 1000 gives 1000, and 30 - 50 gives 0.
		if (val == 0)
		{
			return;
		}
		int sleepVal = GetParameter<int>(KEY_NAME_SLEEP_VAL);
		sleepVal += val;
		sleepVal = UnityEngine.Mathf.Clamp(sleepVal, 0, sleepMaxVal);
		SetParameter<int>(KEY_NAME_SLEEP_VAL, sleepVal);
	}

	public void UpdateSleepingVal()
	{
		// This runs only in the Playing stage state. It dereferences sleepSearchArea, so it must
		// be called only after Sleep has created the area.
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing)
		{
			return;
		}
		float consumedVal = 0f;
		bool findCharacter = false;
		float myRadius = GetRadius();
		System.Collections.Generic.List<Character> dtList = sleepSearchArea.GetCharactersInside(TargetFilter);
		if (dtList != null && dtList.Count > 0)
		{
			for (int i = 0; i < dtList.Count; i++)
			{
				UnityEngine.Vector3 targetPosDelta = (dtList[i].GetWeakPointTransform() as UnityEngine.Transform).position - sleepSearchArea.transform.position;
				// Height is ignored, so only horizontal distance counts.
				targetPosDelta.y = 0f;
				// Both measures are taken from the edges: the monster's own radius is subtracted,
				// and the target's weak-point radius widens the range. With myRadius 1,
				// sleepRadius 7 and weak-point radius 0.5, the range is 6.5. A target 3.6 from the
				// centre is 2.6 away, giving (1 - 0.4)^2 * 100 = 36 at gain 1.
				float targetDistance = targetPosDelta.magnitude - myRadius;
				float escapeableRange = sleepRadius + dtList[i].GetWeakPointRadius() - myRadius;
				if (targetDistance < escapeableRange)
				{
					findCharacter = true;
					consumedVal += UnityEngine.Mathf.Pow((1f - targetDistance / escapeableRange), 2) * 100f * sleepValGain;
				}
			}
		}
		// With no target in range, sleepVal recovers by sleepRecoverVal. Otherwise it drops by the
		// summed amount, so the 36 above becomes -36.
		if (!findCharacter)
		{
			consumedVal = (float)sleepRecoverVal;
		}
		else
		{
			consumedVal *= -1f;
		}
		AddSleepVal(Util.Ftoi(consumedVal));
	}

	private bool TargetFilter(StageObject owner, StageObject chara)
	{
		// Only living, non-stealthed Players on another team pass; the monster itself and null
		// never do.
		if (chara == null)
		{
			return false;
		}
		if (owner.gameObject == chara.gameObject)
		{
			return false;
		}
		if (owner.TeamID == chara.TeamID)
		{
			return false;
		}
		Player player = chara as Player;
		if (player == null || player.IsDead() || player.GetStatus(Refer.Status.Stealth) != null)
		{
			return false;
		}
		return true;
	}

	private void GetInsideSearchArea()
	{
		if (controller == null)
		{
			return;
		}
		controller.GetCharactersInsideSensor();
	}

	public void TryBackStep(float distance)
	{
		UnityEngine.Transform myTransform = this.myTransform;
		// This moves the monster itself to height 0, not just the ray origin.
		myTransform.position = new UnityEngine.Vector3(myTransform.position.x, 0f, myTransform.position.z);
		UnityEngine.Ray escapeRay = new UnityEngine.Ray(myTransform.position, myTransform.forward);
		UnityEngine.RaycastHit hit = default(UnityEngine.RaycastHit);
		// Skill 11 runs, after facing the target, only when a stage-layer hit lies within distance
		// straight ahead.
		if (UnityEngine.Physics.Raycast(escapeRay, out hit, distance, (int)ESCAPE_LAYER_MASK))
		{
			LookupTarget();
			Skill(GetEnemySkillId(11));
		}
	}

	public void StageChangeAfterAttack(int skillNo)
	{
		// The stage change fires from the action's completion callback, so it waits until the
		// attack finishes.
		StageChangeEffectable(false);
		CharacterStateAction act = Skill(GetEnemySkillId(skillNo), false);
		act.onCompleteAction += (() => StageChange());
	}

	#region Animation
	/// <summary>
	/// 睡眠モードだったら睡眠のアイドルを鳴らす
	/// </summary>
	/// <param name="isSkillWaitingMode"></param>
	public void PlaySleepAsIdle(bool isSkillWaitingMode = false)
    {
		// There is no sleep check here; the sleeping pose comes from IsIdleSleep in the idle
		// motion overrides.
		Idle(isSkillWaitingMode);
    }

	/// <summary>
	/// 待機モーション再生
	/// </summary>
	public override void PlayMotionIdle()
	{
		string motionName = string.Empty;
		// A sleeping monster uses motion list entry 5, otherwise motion 0. If the animation has no
		// clip by that name, the base idle plays instead.
		if (IsIdleSleep)
		{
			motionName = GetMotionNameWithMotionList(5);
		}
		else
		{
			motionName = GetMotionName(0);
		}

		if (animation.GetClip(motionName) != null)
		{
			currentAnimationName = motionName;
			Motion.CrossFade(animation, currentAnimationName);
		}
		else
		{
			// MotionLibに登録がない
			base.PlayMotionIdle();
		}
	}

	/// <summary>
	/// 怯みモーション再生
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		string motionName = string.Empty;
		// This is the same selection as the idle motion, but the awake case uses motion 3.
		if (IsIdleSleep)
		{
			motionName = GetMotionNameWithMotionList(5);
		}
		else
		{
			motionName = GetMotionName(3);
		}

		if (animation.GetClip(motionName) != null)
		{
			currentAnimationName = motionName;
			Motion.CrossFade(animation, currentAnimationName);
		}
		else
		{
			// MotionLibに登録がない
			base.PlayMotionIdleStun();
		}
	}

	/// <summary>
	/// 移動モーション再生
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running plays the walk motion.
		base.PlayMotionWalk();
	}

	/// <summary>
	/// 被ダメージモーション再生
	/// </summary>
	public override void PlayMotionDamage()
	{
		// The damage motion is suppressed while in Sleep or HalfAwake.
		if (!IsIdleSleep)
		{
			base.PlayMotionDamage();
		}
	}
	#endregion

	#region override
	public override bool IsSpeedUpActionEffect()
	{
		return true;
	}

	public override int AddHp(int num, bool forceHeal = false, bool isStopRecoveryLimiter = false)
	{
		// Afterwards Hp is raised back to LimitHp only for damage, meaning a negative num. For
		// example, with LimitHp 2000, a hit that leaves 1500 resets Hp to 2000 and sends
		// "NextStageChangeAction" again. The method returns num, not the base result.
		base.AddHp(num, forceHeal);

		if( 0 < LimitHp &&
			num < 0 &&
			Hp < LimitHp)
			{
			Hp = LimitHp;
			OnMessageTrriger("NextStageChangeAction");
		}
		return num;
	}

	public override void ShowExplamationMark()
	{
		// The check uses the stage's start mode, so a monster configured to start asleep never
		// shows the mark, even after waking.
		if (GetStartSleepMode() != SleepMode.Sleep)
		{
			base.ShowExplamationMark();
		}
	}

	public override void OnStartCatchTarget(Character target)
	{
		if (target != null)
		{
			base.OnStartCatchTarget(target);
			// The caught target is hidden by scaling it to zero.
			target.myTransform.localScale = UnityEngine.Vector3.zero;
		}
	}
	#endregion

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// Only motion-speed int packets are handled here; everything else goes to the base class.
		// This path relies on behaviourAtkSpeed, which Start creates through ChangeSpeed.
		if (model != null && model.packet_type == PACKET_TYPE.MONSTER_PARAMETER_INT)
		{
			Coop_Model_MonsterParameterInt intModel = model as Coop_Model_MonsterParameterInt;
			if (intModel != null && intModel.Key == KEY_NAME_MOTION_SPEED_AS_INT)
			{
				SetParameter<int>(KEY_NAME_MOTION_SPEED_AS_INT, intModel.IntegerValue);
				motionSpeed = ((float)intModel.IntegerValue / (float)MOTION_SPEED_TO_INT_RATE);
				behaviourAtkSpeed.SpeedUp(motionSpeed, 0f);
				return true;
			}
		}
		return base.HandleCoopEvent(model);
	}

	protected override string GetDefaultAppearCamera()
	{
		return DEFAULT_APPEAR_CAMERA_LARGE;
	}

	protected override string GetPersonalAppearCamera()
	{
		// For example, MonsterType 1056 in Sleep gives "CameraAnime/mns_10010560_appear_cam", and
		// in Normal the digit before "_appear_cam" is 1. Other start modes use the base camera.
		switch (GetStartSleepMode())
		{
			case SleepMode.Sleep:
				return "CameraAnime/mns_100" + MonsterType.ToString("0000") + "0_appear_cam";
			case SleepMode.Normal:
				return "CameraAnime/mns_100" + MonsterType.ToString("0000") + "1_appear_cam";
		}
		return base.GetPersonalAppearCamera();
	}

	private void SyncParamInt(string key, int val)
	{
		// Works for any key despite the variable name. Nothing is written or sent when the value
		// is unchanged, and the packet goes out only for bosses during synchronized coop play.
		int sleepVal = GetParameter<int>(key);
		if (sleepVal != val)
		{
			SetParameter<int>(key, val);

			// 今のところボスだけやる
			if (stageEnemyData != null && stageEnemyData.data.IsBoss() && CoopManager.IsSynchronize)
			{
				Coop_Model_MonsterParameterInt model = new Coop_Model_MonsterParameterInt();
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				model.Key = key;
				model.IntegerValue = val;
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterInt>(model);
			}
		}
	}
}
