/*
 * Drives a stage object that a player mounts, either by touching its trigger or automatically when
 * force-mount is configured. While mounted, it turns virtual-stick touches and swipes into the
 * rider's movement and rotation, and the car copies the rider's position and yaw. SetupQuestData
 * reads tuning values, effect ids, flags and bonus settings from the placement data's
 * talkEventName: a '|'-separated list of ':'-separated entries. The static preload helpers parse
 * the same string. Update gates everything on the stage state, runs timers, checks the rider,
 * updates the camera and manages the attack colliders. UpdateMountedPlayer, given the rider and
 * its CharacterStateMountableCar state, runs the BehindView or TopView movement, then effects,
 * sound and bonus scoring.
 */
using UnityEngine;

public class MountableCar : BreakableObjectBase
{
	//--- Constants ----------------------------------------------------
	protected const float stickMaxRadiusInv = 1f / 250f;
	/// <summary>
	/// Squared form used by TopView, where stick sqrMagnitude times this gives input power; half
	/// deflection (125) gives 0.25, so response there is quadratic, not linear.
	/// </summary>
	private const float stickMaxRadiusSqInv = 1f / (250f*250f);
	/// <summary>
	/// Animator bool set true by StartJump and false by EndJump through ChangeJumpState.
	/// </summary>
	const string animParamBoolJump = "jump";
	/// <summary>
	/// Count of helper seats: Start searches "PosHelper1" to "PosHelper3", and UpdateMountedPlayer
	/// places at most this many helpers.
	/// </summary>
	const int HELPER_POS_NUM = 3;
	//--- Enums --------------------------------------------------------
	public enum ControllType {
		BehindView,
		TopView,
		MAX,
	}
	/// <summary>
	/// Kept only in the public carType field; nothing in this class branches on it.
	/// </summary>
	public enum MountableObjectType {
		Car,
		FloatRing,
		Boat,
		Max,
	}
	enum SubStateID {
		Idle,
		Max,
	}
	/// <summary>
	/// Indexes DefaultEffectIds, EffectKey, effectIds and effectCtrls in step, so all four must
	/// keep this order and MAX entries.
	/// </summary>
	protected enum MyEffectType {
		DriveFumes, // 走行排気
		IdleFumes, // アイドル排気
		DriftFumes, // ドリフト排気
		DriftSpark, // ドリフト火花
		Dash, // ダッシュ
		DashWait, // ダッシュクールタイム
		HiSpeedLine, // 高速移動表現
		Jump,//ジャンプ
		MAX,
	}

	/// <summary>
	/// Copied into effectIds by SetupQuestData and always added by GetPreLoadEffectIds; an effect
	/// plays only while its id is above 0.
	/// </summary>
	static protected int[] DefaultEffectIds = new int[]
	{
		5765,		//									ドリフ車	走行排気
		5766,		//									ドリフ車	アイドル排気
		5767,		//									ドリフ車	ドリフ排気
		5770,		//									ドリフ車	ドリフ火花
		5779,		//									ドリフ車	ダッシュ
		5451,		//									ドリフ車	ダッシュクールタイム
		5778,		//									ドリフ車	高速移動表現
		5778,		//									ドリフ車	ジャンプ
	};

	//
	// リソース参照用
	//
	private static readonly string[] EffectKey = new string[]
	{
		"EfctDrv",	// 走行排気
		"EfctIdle",	// アイドル排気
		"EfctDrf",	// ドリフト排気
		"EfctDrfS",	// ドリフト火花
		"EfctDsh",	// ダッシュ
		"EfctDshWt",// ダッシュクールタイム
		"EfctHSpdL",// 高速移動表現
		"EfctJmp",	// ジャンプ
	};

	// ボーナス演出種類
	enum BonusActionType
	{
		/// <summary>
		/// Indexes BonusActionKey, BonusActionEffectIds and the per-instance bonus arrays;
		/// updateBonusAction loops to a literal 2, matching MAX.
		/// </summary>
		Drift = 0,
		HiSpeed,

		MAX
	}

	/// <summary>
	/// Suffix after "BnsAct" in six-part entries, e.g. "BnsActDrf:id:time:score:subTime:subScore".
	/// </summary>
	private static readonly string[] BonusActionKey = new string[]
	{
		"Drf",		// ドリフト
		"HSpd",		// 高速移動
	};
	/// <summary>
	/// Defaults of 0 mean no bonus effect is played or preloaded unless a BnsAct entry supplies a
	/// positive id.
	/// </summary>
	private static readonly int[] BonusActionEffectIds = new int[]
	{
		0,		// ボーナス演出_開始時
		0,
	};


	/// <summary>
	/// Taken in Start from the stage environment's mulColor and written as start color when
	/// existing fume or drift-fume particles are re-enabled.
	/// </summary>
	private UnityEngine.Color particleColor;

	/// <summary>
	/// Off by default; "BnsActON" sets it and "BnsActOFF" clears it, so the later entry in the
	/// string wins.
	/// </summary>
	private bool isBonusAction;
	/// <summary>
	/// Per-instance effect ids, reset to defaults on each SetupQuestData and then overridden by
	/// EffectKey entries.
	/// </summary>
	private int[] effectIds = new int[(int)MyEffectType.MAX];
	/// <summary>
	/// Live effect per type, created on first need and then only toggled by emission; OnDestroy
	/// releases them.
	/// </summary>
	protected EffectController[] effectCtrls = new EffectController[(int)MyEffectType.MAX];
	/// <summary>
	/// Seconds a drift or high-speed condition must hold before the first bonus fires; config
	/// supplies milliseconds, scaled by 0.001.
	/// </summary>
	private float[] BonusActionTime = new float[] { 0.5f, 0.5f };
	/// <summary>
	/// Racing score dropped on the first bonus of a streak; 0 or less drops nothing.
	/// </summary>
	private float[] BonusActionScore = new float[] { 0.5f, 0.5f };
	/// <summary>
	/// Interval in seconds between repeat drops while the same condition keeps holding.
	/// </summary>
	private float[] BonusActionSubTime = new float[] { 0.3f, 0.3f };
	/// <summary>
	/// Racing score for each repeat drop after the first.
	/// </summary>
	private float[] BonusActionSubScore = new float[] { 0.2f, 0.2f };
	/// <summary>
	/// Set during a pass of updateBonusAction when its condition holds and cleared at the end of
	/// that same pass, so each pass re-tests.
	/// </summary>
	private bool[] bonusActionChecker = new bool[] { false, false };
	/// <summary>
	/// True after the first bonus of a streak, so later firings use the Sub values; cleared when
	/// the condition breaks.
	/// </summary>
	private bool[] bonusActionSubChecker = new bool[] { false, false };
	private int[] bonusActionEffectIds = new int[] { 0, 0 };
	/// <summary>
	/// Countdown per bonus type; starts at 0, so if the very first evaluated pass already meets a
	/// condition the first bonus fires at once.
	/// </summary>
	private float[] bonusActionTimer = new float[] { 0, 0 };

	/// <summary>
	/// Stored as int so the "ctrl" key can assign any number; see ControllType for how values are
	/// treated.
	/// </summary>
	private int carControllType = (int)ControllType.BehindView;

	public MountableObjectType carType = MountableObjectType.Car;

	/// <summary>
	/// Camera distance, vertical polar angle and look offset height, written each frame in
	/// BehindView; only CamV is configurable ("CamV").
	/// </summary>
	protected float CamD = 5f;
	protected float CamV = 90f;
	protected float CamPosOfsY = 0.35f;
	/// <summary>
	/// BehindView: scale of the shaped stick input, in degrees per second of yaw. TopView: the
	/// largest yaw in degrees the rider may differ from the car's current yaw.
	/// </summary>
	protected float carRot = 100f;
	/// <summary>
	/// Extra yaw rate added in proportion to the signed side-swipe timer.
	/// </summary>
	private float carRotSwipe = 200f;
	/// <summary>
	/// Rate at which yaw is pulled toward the measured travel direction, applied to the angle in
	/// radians.
	/// </summary>
	protected float carRotForward = 25f;
	/// <summary>
	/// Dampens steering into an ongoing slide; values at or below 0.001 turn that branch off.
	/// </summary>
	private float carRotReverseResist = 0.5f;
	/// <summary>
	/// Target speed under full acceleration, also the base for thresholds: 1% picks run over idle,
	/// 5% ends stage-clear braking, carParamHiSpdRate marks high speed.
	/// </summary>
	protected float carSpd = 12f;
	/// <summary>
	/// Target speeds for the forward-swipe and side-swipe boosts.
	/// </summary>
	private float carSpdSwipeF = 20f;
	private float carSpdSwipeS = 12f;
	/// <summary>
	/// Fraction of the gap to target speed closed per update, e.g. from 0 toward 12 gives 0.18;
	/// TopView also scales measured momentum by it.
	/// </summary>
	protected float carAcc = 0.015f;
	private float carAccSwipeF = 0.2f;
	private float carAccSwipeS = 0.1f;
	/// <summary>
	/// Fraction of lateral speed lost each update while sliding.
	/// </summary>
	protected float carDynamicFriction = 0.025f;
	/// <summary>
	/// Further fraction of lateral speed removed when lateral speed is below
	/// carStaticFrictionMaxSpd, so small slides die out fast.
	/// </summary>
	protected float carStaticFriction = 0.2f;
	protected float carStaticFrictionMaxSpd = 0.5f;
	/// <summary>
	/// Fraction of forward speed removed per update while the stick is not touched.
	/// </summary>
	protected float carBrkOFF = 0.02f;
	/// <summary>
	/// Brake fraction used instead during stage clear.
	/// </summary>
	protected float carBrkStageClear = 0.02f;
	/// <summary>
	/// Seconds of stage-clear rolling before forced idle; decremented in Update and never restored.
	/// </summary>
	private float carBrkStageClearTime = 1f;

	//ドリフト発動速度
	private float carParamDriftSpd = 4f;
	//高速演出発動速度
	protected float carParamHiSpdRate = 0.8f;

	/// <summary>
	/// Forward boost lasts this long, and a new forward swipe needs carSwipeFwdTimeWait since the
	/// last one.
	/// </summary>
	private float carSwipeFwdTime = 1f;
	private float carSwipeFwdTimeWait = 1.25f;
	/// <summary>
	/// Side boost lasts this long, with carSwipeSideTimeWait as its cooldown.
	/// </summary>
	private float carSwipeSideTime = 1f;
	private float carSwipeSideTimeWait = 0.25f;

	/// <summary>
	/// Appended to the SE prefixes, e.g. "car_acc_on_" + "default" gives "car_acc_on_default"; set
	/// by "SeSet".
	/// </summary>
	protected string carSeSetName = "default";
	protected string carSeNameAccOn = "car_acc_on_";
	protected string carSeNameAccHi = "car_acc_hi_";
	protected string carSeNameSlide = "car_slide_on_";

	protected string carSeNameJump = string.Empty;
	

	/// <summary>
	/// Stage object id of the rider, 0 when nobody is mounted.
	/// </summary>
	public int MountedPlayerId
	{
		get { return mountedPlayerId; }
		set { mountedPlayerId = value; }
	}
	public Player LastUpdatePlayer { get { return lastUpdatePlayer; } }
	public bool IsForceMount { get { return isForceMount; } }

	/// <summary>
	/// Builds a distinct id list: all defaults, positive bonus defaults, then positive ids from
	/// EffectKey entries and six-part BnsAct entries. For
	/// "EfctDrv:1234|BnsActDrf:99:500:500:300:200" that adds 1234 and 99 to the defaults.
	/// </summary>
	public static System.Collections.Generic.List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		System.Collections.Generic.List<int> retVal = new System.Collections.Generic.List<int>();
		int i;
		for (i = 0; i < (int)MyEffectType.MAX; i++)
		{
			if (retVal.Contains(DefaultEffectIds[i])) continue;
			retVal.Add(DefaultEffectIds[i]);
		}
		for (i = 0; i < (int)BonusActionType.MAX; i++)
		{
			if (0 >= BonusActionEffectIds[i]) continue;
			if (retVal.Contains(BonusActionEffectIds[i])) continue;
			retVal.Add(BonusActionEffectIds[i]);
		}
		// With no placement object only the defaults come back.
		if (placementObject != null)
		{
			string talkEventName = placementObject.generateData.talkEventName;
			if (!string.IsNullOrEmpty(talkEventName))
			{
				// Each '|' entry is split on ':'; entry length decides the meaning, matching
				// SetupQuestData.
				string[] elements = talkEventName.Split('|');
				foreach (string _element in elements)
				{
					string[] keyvalue = _element.Split(':');
					if (keyvalue.Length == 2)
					{
						int val = 0;
						if (int.TryParse(keyvalue[1], out val))
						{
							for (i = 0; i < (int)MyEffectType.MAX; i++)
							{
								if (keyvalue[0] == EffectKey[i])
								{
									// Zero or negative ids mean "disabled" and are not preloaded;
									// duplicates are skipped.
									if (0 >= val) continue;
									if (retVal.Contains(val)) continue;
									retVal.Add(val);
								}
							}
						}
					}
					// Only field 1, the effect id, matters for preloading; the timing and score
					// fields are ignored here.
					if (keyvalue.Length == 6)
					{
						for (i = 0; i < (int)BonusActionType.MAX; i++)
						{
							if (keyvalue[0] == "BnsAct" + BonusActionKey[i])
							{
								int val = 0;
								if (int.TryParse(keyvalue[1], out val))
								{
									if (0 >= val) continue;
									if (retVal.Contains(val)) continue;
									retVal.Add(val);
								}
							}
						}
					}
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Returns the goal logo prefab path only when a bare "DL_Goal" entry exists; otherwise an
	/// empty list.
	/// </summary>
	public static System.Collections.Generic.List<string> GetPreLoadPaths(InGameManager.PlacementObject placementObject)
	{
		System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>();
		if (placementObject != null)
		{
			string talkEventName = placementObject.generateData.talkEventName;
			if (!string.IsNullOrEmpty(talkEventName))
			{
				string[] elements = talkEventName.Split('|');
				foreach (string _element in elements)
				{
					string[] keyvalue = _element.Split(':');
					if (keyvalue.Length == 1)
					{
						if (keyvalue[0] == "DL_Goal")
						{
							retVal.Add("Logo/Prefabs/Racing/logo_goal.prefab");
						}
					}
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Resets effect and bonus ids to defaults first so each setup starts clean, then reads attack
	/// data, touch target and talkEventName entries.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		int i;
		for (i = 0; i < (int)MyEffectType.MAX; i++)
		{
			effectIds[i] = DefaultEffectIds [i];
		}
		for (i = 0; i < (int)BonusActionType.MAX; i++)
		{
			bonusActionEffectIds[i] = BonusActionEffectIds [i];
		}

		// Any early return below leaves defaults in place.
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null) return;
		if (placementObject.generateData == null) return;

		int atkid = placementObject.generateData.atkId;
		// An unknown atkId stops setup here, so attackData stays null, no attack colliders are
		// built and no talkEventName entries apply.
		if (!AttackTable.Datas.ContainsKey(atkid)) return;
		attackData = AttackTable.Datas[atkid];

		// A value above 0 replaces the rider's TargetId while mounted; mountPlayer saves the old
		// one.
		touchTargetId = placementObject.generateData.target;

		string talkEventName = placementObject.generateData.talkEventName;

		if (string.IsNullOrEmpty(talkEventName)) return;

		string[] elements = talkEventName.Split('|');
		foreach (string _element in elements)
		{
			string[] keyvalue = _element.Split(':');
			// One-part entries are flags; "NotFinDstry" keeps the car alive through stage clear,
			// which Start also forces in racing.
			if (keyvalue.Length == 1)
			{
				if (keyvalue[0] == "ForceMount") isForceMount = true;
				if (keyvalue[0] == "MountHelper") isMountHelper = true;
				if (keyvalue[0] == "NotFinDstry") IsStageClearDestory = false;
				if (keyvalue[0] == "BnsActON") isBonusAction = true;
				if (keyvalue[0] == "BnsActOFF") isBonusAction = false;
				continue;
			}
			// Two-part entries: "SeSet" takes a string, others must be integers; a non-numeric
			// value is silently ignored.
			if (keyvalue.Length == 2)
			{
				if (keyvalue[0] == "SeSet")
				{
					carSeSetName = keyvalue[1];
					continue;
				}

				int val = 0;
				if (int.TryParse(keyvalue[1], out val))
				{
					ParseKeyNumValPair(keyvalue[0], val);
					continue;
				}
			}
			// Six-part BnsAct entry: id then four millisecond values, e.g.
			// "BnsActHSpd:0:1000:2500:400:100" gives 1 s, score 2.5, 0.4 s, 0.1; each field that
			// fails to parse keeps its prior value.
			if (keyvalue.Length == 6)
			{
				for (i = 0; i < (int)BonusActionType.MAX; i++)
				{
					if (keyvalue[0] == "BnsAct" + BonusActionKey[i])
					{
						int val = 0;
						if (int.TryParse(keyvalue[1], out val))
						{
							bonusActionEffectIds[i] = val;
						}
						if (int.TryParse(keyvalue[2], out val))
						{
							BonusActionTime[i] = val * 0.001f;
						}
						if (int.TryParse(keyvalue[3], out val))
						{
							BonusActionScore[i] = val * 0.001f;
						}
						if (int.TryParse(keyvalue[4], out val))
						{
							BonusActionSubTime[i] = val * 0.001f;
						}
						if (int.TryParse(keyvalue[5], out val))
						{
							BonusActionSubScore[i] = val * 0.001f;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Integer settings from two-part entries. Keys scaled by 0.001 take thousandths, e.g. "acc:15"
	/// gives 0.015 and "PrmDriftSpd:4000" gives 4. "rot", "spd" and "CamV" take whole units. "type"
	/// and "brkON" are accepted and ignored.
	/// </summary>
	protected virtual void ParseKeyNumValPair(string key, int num)
	{
		if (key == "ctrl") carControllType = num;
		else if (key == "CamV") CamV = num;
		else if (key == "type") { }
		else if (key == "rot") carRot = num;
		else if (key == "rotSwp") carRotSwipe = num;
		else if (key == "rotFwd") carRotForward = num;
		else if (key == "rotRst") carRotReverseResist = num * 0.001f;
		else if (key == "spd") carSpd = num;
		else if (key == "spdSwpF") carSpdSwipeF = num;
		else if (key == "spdSwpS") carSpdSwipeS = num;
		else if (key == "acc") carAcc = num * 0.001f;
		else if (key == "accSwpF") carAccSwipeF = num * 0.001f;
		else if (key == "accSwpS") carAccSwipeS = num * 0.001f;
		else if (key == "frcD") carDynamicFriction = num * 0.001f;
		else if (key == "frcS") carStaticFriction = num * 0.001f;
		else if (key == "frcMax") carStaticFrictionMaxSpd = num * 0.001f;
		else if (key == "brkON") { }
		else if (key == "brkOFF") carBrkOFF = num * 0.001f;
		else if (key == "brkStgClr") carBrkStageClear = num * 0.001f;
		else if (key == "brkStgClrTm") carBrkStageClearTime = num * 0.001f;
		else if (key == "PrmDriftSpd") carParamDriftSpd = num * 0.001f;
		else if (key == "PrmHiSpdRt") carParamHiSpdRate = num * 0.001f;
		else if (key == "swpFwdTm") carSwipeFwdTime = num * 0.001f;
		else if (key == "swpFwdTmWt") carSwipeFwdTimeWait = num * 0.001f;
		else if (key == "swpSdTm") carSwipeSideTime = num * 0.001f;
		else if (key == "swpSdTmWt") carSwipeSideTimeWait = num * 0.001f;
		else
		{
			// Any other key is tried as an effect key such as "EfctDrf:5000"; a key matching
			// nothing is dropped.
			int i;
			for (i = 0; i < (int)MyEffectType.MAX; i++)
			{
				if (key == EffectKey[i]) effectIds[i] = num;
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		// In racing the car always survives stage clear, overriding the config.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsRacing)
		{
			IsStageClearDestory = false;
		}

		// ターゲットにしない
		IsTargetable = false;

		Height = 1.5f;
		// Cached heading source for all movement, steering and camera math.
		baseTransform = gameObject.transform;

		if (null != animator)
		{
			animator.SetBool("isAction", false);
		}

		// Attack collider templates come from the inspector or, failing that, child nodes;
		// updateAttack copies their center and size.
		if (null == atkTrnsColF)
		{
			Transform trns = SearchTransform("AttackFront");
			if (null != trns)
			{
				atkTrnsColF = trns.GetComponent<BoxCollider>();
			}
		}
		if (null == atkTrnsColL)
		{
			Transform trns = SearchTransform("AttackLeft");
			if (null != trns)
			{
				atkTrnsColL = trns.GetComponent<BoxCollider>();
			}
		}
		if (null == atkTrnsColR)
		{
			Transform trns = SearchTransform("AttackRight");
			if (null != trns)
			{
				atkTrnsColR = trns.GetComponent<BoxCollider>();
			}
		}

		int i = 0;
		// Seat transforms for helpers; a missing node stays null and that seat is skipped when
		// placing.
		for (; i < HELPER_POS_NUM; i++)
		{
			trnsHelper[i] = SearchTransform("PosHelper" + (i + 1).ToString());
			trnsHelperRider[i] = SearchTransform("PosHelper" + (i + 1).ToString() + "_rider");
		}

		// Without an InGameManager, particleColor keeps its default value.
		if (Singleton<InGameManager>.IsValid())
		{
			int stageId = Singleton<InGameManager>.I.currentStageId;
			InGameManager.Stage currentStage = Singleton<InGameManager> .I.stages [stageId];
			GlobalDataManager.StageEnvironment stageEnvironment = StageManager.GetEnvironment (currentStage.map);
			particleColor = stageEnvironment.mulColor;
		}
	}

	/// <summary>
	/// Restores the camera whenever settings were ever saved, which covers the racing, force-mount
	/// and stage-clear cases where unmountCamera keeps them. Then each live effect is released.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (Singleton<StageManager>.IsValid ()) 
		{
			FieldCamera fieldCameraForDestroy = Singleton<StageManager>.I.mainCamera;
			if (fieldCameraForDestroy && isPostCamSaved)
			{
				fieldCameraForDestroy.endPolar.d = postCamD;
				fieldCameraForDestroy.endPolar.v = postCamV;
				fieldCameraForDestroy.endPolar.h = postCamH;
				fieldCameraForDestroy.lookOffset = postCamOfs;
				fieldCameraForDestroy.isOnMountablePlacementObjFixCameraEnableForced = false;
			}
		}

		int i;
		for (i = 0; i < effectCtrls.Length; i++)
		{
			if (null != effectCtrls[i])
			{
				// Effects go back through EffectManager when it exists, otherwise their objects
				// are destroyed directly.
				if (Singleton<EffectManager>.IsValid())
				{
					Singleton<EffectManager>.I.Destroy(effectCtrls[i], true);
				}
				else
				{
					UnityEngine.Object.Destroy(effectCtrls[i].gameObject);
				}
				effectCtrls[i] = null;
			}
		}
	}

	/// <summary>
	/// Configurable field, true by default and never changed in this class.
	/// </summary>
	public override bool IsAttackableToMonster() { return isAttackableToMonster; }
	/// <summary>
	/// The car never deals friendly fire.
	/// </summary>
	public override bool IsDisableFriendlyFire() { return true; }

	/// <summary>
	/// Unmounts any rider, stops the action animation, zeroes speeds and disables emission on every
	/// effect; effects stay allocated for reuse.
	/// </summary>
	void resetIdle()
	{
		if (null != mountedPlayer)
		{
			unmountPlayer(mountedPlayer);
		}

		if (null != animator)
		{
			animator.SetBool("isAction", false);
		}

		spdForward = 0;
		spdSide = 0;

		int i;
		for (i = 0; i < (int)MyEffectType.MAX; i++)
		{
			StopEffect((MyEffectType)i);
		}
	}

	protected override void Update()
	{
		base.Update();
		// Cached for subclasses; only Playing counts as playing.
		isStagePlaying = Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying;
		if (!isStagePlaying)
		{
			// プレイ中以外はアイドル処理
			if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateSetting)
			    && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn)
			    && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear))
			{
				resetIdle();
				return;
			}

			// On stage clear the camera switches once to LookTarget with no target, then the car
			// keeps rolling until it drops under 5% of carSpd (0.6 at 12) or the timer runs out.
			if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear)
			{
				// ClearStar出現
				if (!isStageClear && fieldCamera != null)
				{
					fieldCamera.lookMode = FieldCamera.LookMode.LookTarget;
					fieldCamera.ForcedLookTarget = null;
					isStageClear = true;
				}

				carBrkStageClearTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (spdForward < carSpd * 0.05f || carBrkStageClearTime <= 0f)
				{
					resetIdle();
					return;
				}
			}
		}

		// Idles when the rider left the mount state, but does not return; the rest of Update still
		// runs on the cleared state.
		if (mountedPlayer == null || mountedPlayer.StateContext == null || mountedPlayer.StateContext.CurrentState == null || !(mountedPlayer.StateContext.CurrentState is CharacterStateMountableCar))
		{
			resetIdle();
		}

		// Retried every frame; mountPlayer ignores the call while someone is mounted.
		if (isForceMount)
		{
			forceMount();
		}

		// Timers freeze during a jump, so boosts, cooldowns and SE intervals resume after landing.
		if (!isJumpState) UpdateTimer();

		updateMountedPlayer();
		// Once stage clear begins the camera is no longer driven, so the LookTarget view set above
		// persists.
		if (!isStageClear)
		{
			updateCamera();
		}
		updateAttack();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Movement is applied to the rider, and here the car snaps to the rider's position after
		// that frame's movement.
		if (null != mountedPlayer)
		{
			transform.position = new Vector3(mountedPlayer.transform.position.x, mountedPlayer.transform.position.y, mountedPlayer.transform.position.z);
		}
	}

	//
	// 各種タイマー更新
	//
	protected virtual void UpdateTimer()
	{
		// Each timer counts down while at or above 0 and stops just below 0. The side timer is
		// signed (positive right, negative left) and decays toward zero from either side until it
		// lands within ±SWIPE_EFFECTIVE_TIME_MIN.
		if (timerAcceleratingSeInterval >= 0)
		{
			timerAcceleratingSeInterval -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		if (timerDriftingSeInterval >= 0)
		{
			timerDriftingSeInterval -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		if (timerSwipeEffectiveForward >= 0)
		{
			timerSwipeEffectiveForward -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		if (timerSwipeEffectiveForwardWait >= 0)
		{
			timerSwipeEffectiveForwardWait -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		if (timerSwipeEffectiveSide >= SWIPE_EFFECTIVE_TIME_MIN)
		{
			timerSwipeEffectiveSide -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		else if (timerSwipeEffectiveSide <= -SWIPE_EFFECTIVE_TIME_MIN)
		{
			timerSwipeEffectiveSide += Singleton<TimeManager>.I.DeltaTime3D;
		}
		if (timerSwipeEffectiveSideWait >= 0)
		{
			timerSwipeEffectiveSideWait -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	//
	// カメラ関連
	//
	bool isCameraMount()
	{
		// Only TopView skips taking over the camera.
		switch (carControllType)
		{
		case (int)ControllType.TopView:
			return false;
		case (int)ControllType.BehindView:
		default:
			return true;
		}
	}

	/// <summary>
	/// Acts only when no camera is held yet: it saves the current polar distance, angles and look
	/// offset once, then places the camera behind the car with h = -(yaw + 90), e.g. yaw 0 gives
	/// -90.
	/// </summary>
	void mountCamera()
	{
		if (!isCameraMount()) return;

		if (fieldCamera == null && Singleton<StageManager>.IsValid())
		{
			fieldCamera = Singleton<StageManager>.I.mainCamera;
			if (fieldCamera)
			{
				// 追加カメラ制御
				fieldCamera.isOnMountablePlacementObjFixCameraEnableForced = true;
				postCamD = fieldCamera.endPolar.d;
				postCamV = fieldCamera.endPolar.v;
				postCamH = fieldCamera.endPolar.h;
				postCamOfs = fieldCamera.lookOffset;
				isPostCamSaved = true;
				fieldCamera.endPolar.d = CamD;
				fieldCamera.endPolar.v = CamV;
				fieldCamera.endPolar.h = -(baseTransform.eulerAngles.y + 90);
				fieldCamera.lookOffset = new Vector3(0, CamPosOfsY, 0);
			}
		}
	}

	/// <summary>
	/// Restores the saved camera except in racing, force-mount or stage clear, where the mounted
	/// view is kept. The reference is always cleared so the next mount re-saves.
	/// </summary>
	void unmountCamera()
	{
		if (fieldCamera != null)
		{
			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsRacing)
			{
				// レース時はアンマウント時にカメラを戻さない
			}
			else if (IsForceMount)
			{
				// 強制マウント時はアンマウント時にカメラを戻さない
			}
			else if (isStageClear)
			{
				// リザルト時はアンマウント時にカメラを戻さない
			}
			else
			{
				fieldCamera.endPolar.d = postCamD;
				fieldCamera.endPolar.v = postCamV;
				fieldCamera.endPolar.h = postCamH;
				fieldCamera.lookOffset = postCamOfs;
				fieldCamera.isOnMountablePlacementObjFixCameraEnableForced = false;
			}
		}
		fieldCamera = null;
	}

	/// <summary>
	/// Eases FOV toward 90 above the high-speed threshold (0.8 × 12 = 9.6) and toward 60 otherwise
	/// at 4 × delta per frame, and re-aims the polar camera so it follows the car's yaw.
	/// </summary>
	protected virtual void updateCamera()
	{
		if (fieldCamera != null)
		{
			//高速移動中視野角度
			if (spdForward > carSpd * carParamHiSpdRate)
			{
				fieldCamera.endFovY = Mathf.Lerp(fieldCamera.endFovY, 90, 4 * Singleton<TimeManager>.I.DeltaTime3D);
			}
			else
			{
				fieldCamera.endFovY = Mathf.Lerp(fieldCamera.endFovY, 60, 4 * Singleton<TimeManager>.I.DeltaTime3D);
			}
			fieldCamera.fovYLerpTime = 1 * Singleton<TimeManager>.I.DeltaTime3D;

			fieldCamera.endPolar.d = CamD;
			fieldCamera.endPolar.v = CamV;
			fieldCamera.endPolar.h = -(baseTransform.eulerAngles.y + 90);
			fieldCamera.lookOffset = new Vector3(0, CamPosOfsY, 0);
		}
	}

	//
	// プレイヤーキャラ関連
	//
	void updateMountedPlayer()
	{
		// Unmounts when the rider's state is missing or is no longer OnMountableCar.
		if (mountedPlayer != null)
		{
			if (mountedPlayer.StateContext != null && mountedPlayer.StateContext.CurrentState != null)
			{
				Character.StateID chrState = (Character.StateID)mountedPlayer.StateContext.CurrentState.GetID();
				if (chrState != Character.StateID.OnMountableCar)
				{
					unmountPlayer(mountedPlayer);
				}
			}
			else
			{
				unmountPlayer(mountedPlayer);
			}
		}
	}

	public void UpdateMountedPlayer(Player player, CharacterStateMountableCar chrState)
	{
		// Movement first, then the run/idle request uses the spdForward just computed.
		switch (carControllType)
		{
		case (int)ControllType.TopView:
			updateMountedPlayerTopView(player, chrState);
			break;
		case (int)ControllType.BehindView:
		default:
			updateMountedPlayerBehindView(player, chrState);
			break;
		}
		UpdatePlayerStatus(chrState);

		// Places up to HELPER_POS_NUM living, non-appearing, non-enemy helpers without a
		// RiderLance on the seats. Gravity goes off and names are hidden. A missing seat still
		// uses up a slot.
		if (isMountHelper && Singleton<CharacterManager>.IsValid())
		{
			int posHelperIdx = 0;
			foreach (Character create_helper in Singleton<CharacterManager>.I.helpers)
			{
				if (create_helper != null)
				{
					Player tmp_helper = create_helper as Player;
					if (!tmp_helper.IsDead() && !tmp_helper.IsAppearing && !tmp_helper.IsEnemy())
					{
						if (tmp_helper.EquipWeapon.type == Refer.WeaponType.RiderLance)
						{
							continue;
						}

						if (trnsHelper[posHelperIdx] != null)
						{
							Vector3 nextPos = trnsHelper[posHelperIdx].position;
							tmp_helper.gameObject.transform.position = nextPos;
							tmp_helper.IsGravity = false;
							tmp_helper.SetActiveUIName(false);
						}
						posHelperIdx++;

						if (posHelperIdx >= HELPER_POS_NUM)
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Asks the rider state to run above 1% of carSpd (0.12 at 12) and idle otherwise.
	/// </summary>
	protected virtual void UpdatePlayerStatus(CharacterStateMountableCar chrState)
	{
		if (spdForward > carSpd * 0.01f)
		{
			chrState.requestStartRun();
		}
		else
		{
			chrState.requestStartIdle();
		}
	}

	/// <summary>
	/// Acceleration and swipe boosts are blocked during the race start wait, Setting, StageIn and
	/// StageClear.
	/// </summary>
	protected bool IsValidAccel()
	{
		// レース開始待機中は加速不可
		if (Singleton<InGameManager>.I.IsRacing && Singleton<InGameManager>.I.RacingStartSignalWait)
		{
			return false;
		}

		// ステージマネージャーがセット中は加速不可
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateSetting)
		{
			return false;
		}

		// ステージマネージャーがステージIN中は加速不可
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn)
		{
			return false;
		}

		// ステージマネージャーがステージクリア中は加速不可
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear)
		{
			return false;
		}

		return true;
	}

	virtual protected void updateMountedPlayerBehindView(Player player, CharacterStateMountableCar chrState)
	{
		// Work is done only while the rider is in OnMountableCar; otherwise nothing moves and no
		// effects update.
		if (player != null && chrState != null && player.StateContext != null && player.StateContext.CurrentState != null)
		{
			Character.StateID chrState2 = (Character.StateID)player.StateContext.CurrentState.GetID();
			if (chrState2 == Character.StateID.OnMountableCar)
			{
				float ang = 0;

				// Swipes count only in force-mount. A mostly horizontal swipe (|x| > 0.75 after
				// normalising) starts a signed side boost and takes priority. A swipe with y above
				// 0.05 starts a forward boost with its SE, each only after its cooldown.
				if (IsForceMount)
				{
					Vector2 swipe = chrState.SwipDirection.normalized;
					if (Mathf.Abs(swipe.x) > 0.75f && timerSwipeEffectiveSideWait <= 0f)
					{
						timerSwipeEffectiveSide = carSwipeSideTime * (swipe.x > 0f ? 1f : -1f);
						timerSwipeEffectiveSideWait = carSwipeSideTimeWait;
					}
					else if (swipe.y > 0.05f && timerSwipeEffectiveForwardWait <= 0f)
					{
						timerSwipeEffectiveForward = carSwipeFwdTime;
						timerSwipeEffectiveForwardWait = carSwipeFwdTimeWait;
						PlaySE(carSeNameAccHi + carSeSetName);
					}
				}

				// Keeps this frame's and last frame's positions; their difference over delta time
				// is the measured velocity.
				posPrev = posPrevTmp;
				posPrevTmp = baseTransform.transform.position;

				//
				// 摩擦計算まで
				//
				Vector3 vDir = Vector3.zero;
				Vector3 vSide = Vector3.zero;
				Vector3 v0f = Vector3.zero;
				float acc = 0f;
				float brk = 0f;

				// Stage clear always brakes with carBrkStageClear. Otherwise touching accelerates
				// when allowed; in every other case carBrkOFF brakes.
				if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear)
				{
					brk = carBrkStageClear;
					isAccelerating = false;
				}
				else
				{
					if (Singleton<InGameManager>.I.virtualStick.IsDuringTouch && IsValidAccel())
					{
						acc = 1f;
						isAccelerating = true;
					}
					else
					{
						brk = carBrkOFF;
						isAccelerating = false;
					}

					// Touching during the race start wait marks wheelspin: acc stays 0 since
					// IsValidAccel fails, but the animation and drive fumes still show.
					if (Singleton<InGameManager>.I.virtualStick.IsDuringTouch && Singleton<InGameManager>.I.IsRacing && Singleton<InGameManager>.I.RacingStartSignalWait)
					{
						isWheelspin = true;
					}
				}

				float spdv0f = 0f;
				float spdv0s = 0f;

				// The first six updates after a mount skip measuring, since posPrev may hold a
				// position from before mounting; vDir stays zero.
				if (posPrevSkip > 5)
				{
					vDir = (posPrevTmp - posPrev) / Singleton<TimeManager>.I.DeltaTime3D;
				}
				else
				{
					posPrevSkip++;
				}

				// Only horizontal motion feeds the speed split.
				vDir.y = 0f;
				if (vDir.sqrMagnitude > 0.00001f)
				{
					// Splits measured speed into forward (cos) and lateral (signed sin, positive
					// to the right) parts. E.g. 10 at 30° right while not touching gives forward
					// 10 × 0.866 × 0.98 = 8.49 and side 10 × 0.975 × 0.5 = 4.875, too fast for
					// static friction.
					float angToDir = 0.01745329f * Vector3.Angle(baseTransform.transform.forward, vDir.normalized);
					Vector3 crossToDir = Vector3.Cross(baseTransform.transform.forward, vDir.normalized);
					float spdv0total = vDir.magnitude;

					spdv0f = spdv0total * Mathf.Cos(angToDir) * (1f - brk);
					ang = Mathf.Sin(angToDir) * ((crossToDir.y > 0f) ? 1f : -1f);
					spdv0s = spdv0total * (1.0f - carDynamicFriction) * ang;
					if (Mathf.Abs(spdv0s) < carStaticFrictionMaxSpd)
					{
						spdv0s *= (1.0f - carStaticFriction);
					}
				}

				// Also stores spdForward and spdSide, which the effects, attacks and bonus checks
				// below read.
				v0f = CalcForwardSpeed(player, spdv0f, acc);
				vSide = CalcSideSpeed(spdv0s);


				//
				// ベロシティまで取得
				//
				speed = CalcVelocity(v0f, vSide, acc);

				// Gravity added in CalcVelocity is part of this vector, so direction and magnitude
				// include the downward pull.
				player.MoveDirection = speed.normalized;
				player.MoveSpeed = speed.magnitude;

				//
				// プレイヤ回転計算
				//
				float eyAngle = CalcRotateSteering(vDir, ang);

				// Applies the yaw step to the rider's target and actual rotation, keeping x and z,
				// then copies the result to the car.
				player.TargetRotate = Quaternion.Euler(player.TargetRotate.eulerAngles.x, baseTransform.eulerAngles.y + eyAngle, player.TargetRotate.eulerAngles.z);
				player.transform.rotation = Quaternion.Euler(player.transform.eulerAngles.x, baseTransform.eulerAngles.y + eyAngle, player.transform.eulerAngles.z);
				baseTransform.rotation = player.transform.rotation;

				lastUpdatePlayer = player;

				if (null != animator)
				{
					// The action animation plays while accelerating or wheelspinning.
					animator.SetBool("isAction", isAccelerating || isWheelspin);
				}

				// UpdateEffectDrive clears isWheelspin, so later steps see it as false.
				UpdateEffectDrive();
				updateEffectDrift();
				updateBonusAction();
			}
		}
	}

	//
	// 前進移動計算
	//
	virtual protected Vector3 CalcForwardSpeed(Player player, float v0f, float acc)
	{
		// Starts from the braked measured speed. When input is allowed, each boost closes part of
		// its gap to target from v0f, e.g. v0 6, carSpd 12: 6 + 6 × 0.015 = 6.09; full forward
		// boost adds (20 − 6) × 0.2 = 2.8; full side boost adds (12 − 6) × 0.1 = 0.6.
		spdForward = v0f;

		// ステージマネージャーの状態が値を返す状態のときのみ入力受付、それ以外のときはスワイプが効かないようにしておく
		if (IsValidAccel())
		{
			if (acc > 0)
			{
				spdForward = v0f + (carSpd * acc * getSpeedRate(player) - v0f) * carAcc;
			}
			if (timerSwipeEffectiveForward > 0)
			{
				spdForward += (timerSwipeEffectiveForward / carSwipeFwdTime) * (carSpdSwipeF * getSpeedRate(player) - v0f) * carAccSwipeF;
			}
			if (Mathf.Abs(timerSwipeEffectiveSide) > SWIPE_EFFECTIVE_TIME_MIN)
			{
				spdForward += (Mathf.Abs(timerSwipeEffectiveSide) / carSwipeSideTime) * (carSpdSwipeS * getSpeedRate(player) - v0f) * carAccSwipeS;
			}
		}

		return baseTransform.transform.forward * spdForward;
	}

	// 左右移動計算
	protected Vector3 CalcSideSpeed(float v0s)
	{
		// Lateral speed along the car's right; its sign picks the left or right attack collider.
		spdSide = v0s;
		return baseTransform.transform.right * spdSide;
	}

	// 旋回計算
	virtual protected float CalcRotateSteering(Vector3 v0, float v0sRate)
	{
		// Stick x over 250, clamped to ±1, is shaped by 1 − cos(x·π/2), so 0.5 gives 0.293 and ×
		// carRot 100 gives 29.3°/s. It then adds a pull toward travel direction and the side-swipe
		// term, and scales by delta time.
		float eyAngle = 0;
		if (Singleton<InGameManager>.I.virtualStick.IsDuringTouch)
		{
			eyAngle = Singleton<InGameManager>.I.virtualStick.StickDirection.x * stickMaxRadiusInv;
		}
		if (eyAngle > 1f) eyAngle = 1f;
		if (eyAngle < -1f) eyAngle = -1f;

		// StopEffect only disables emission, so once drift fumes have been created this branch
		// applies whenever steering shares spdSide's sign; e.g. input 0.5 gives sin² 0.5, and with
		// resist 0.5 and rate 0.2 gives 0.5 × 0.6 = 0.3.
		if (carRotReverseResist > 0.001 && effectCtrls[(int)MyEffectType.DriftFumes] != null && (eyAngle * spdSide) > 0)
		{
			float num = Mathf.Cos(eyAngle * Mathf.PI * 0.5f);
			eyAngle = (1 - num * num) * (1f - carRotReverseResist * (1 - v0sRate)) * ((eyAngle > 0) ? 1f : -1f);
		}
		else
		{
			eyAngle = (1.0f - Mathf.Cos(eyAngle * Mathf.PI * 0.5f)) * ((eyAngle > 0) ? 1f : -1f);
		}

		eyAngle *= carRot;

		// Adds the signed travel angle in radians times carRotForward, so heading follows motion;
		// 0.2 rad × 25 adds 5°/s.
		if (v0.sqrMagnitude > 0.00001f)
		{
			float angToDir = 0.01745329f * Vector3.Angle(baseTransform.transform.forward, v0.normalized);
			Vector3 crossToDir = Vector3.Cross(baseTransform.transform.forward, v0.normalized);
			float tarAngle = angToDir * ((crossToDir.y > 0f) ? 1f : -1f);
			eyAngle += tarAngle * carRotForward;
		}

		if (Mathf.Abs(timerSwipeEffectiveSide) > 0.01f)
		{
			eyAngle += timerSwipeEffectiveSide * carRotSwipe;
		}

		eyAngle *= Singleton<TimeManager>.I.DeltaTime3D;

		return eyAngle;
	}

	// ベロシティ計算
	virtual protected Vector3 CalcVelocity(Vector3 vForward, Vector3 vSide,  float acc)
	{
		// Adds Physics.gravity as a velocity term each update.
		return vForward + vSide + Physics.gravity;
	}

	public void updateMountedPlayerTopView(Player player, CharacterStateMountableCar chrState)
	{
		// TopView: pushes the rider along its own forward at carSpd × MoveSpeedCoefficient × input
		// power, plus measured momentum scaled by carAcc. It then limits how far the rider's yaw
		// may drift from the car's.
		if (player != null && chrState != null && player.StateContext != null && player.StateContext.CurrentState != null)
		{
			Character.StateID chrState2 = (Character.StateID)player.StateContext.CurrentState.GetID();
			if (chrState2 == Character.StateID.OnMountableCar)
			{
				posPrev = posPrevTmp;
				posPrevTmp = baseTransform.transform.position;

				// 力で移動
				float inputPower = Singleton<InGameManager>.I.virtualStick.StickDirection.sqrMagnitude * stickMaxRadiusSqInv;
				if (inputPower > 1f) inputPower = 1f;
				float power = carSpd * player.MoveSpeedCoefficient * inputPower;
				Vector3 velo = player.transform.forward * power;

				Vector3 posDiff = Vector3.zero;
				if (posPrevSkip > 5)
				{
					// Momentum is skipped for the first six updates after mounting, as in
					// BehindView.
					posDiff = (posPrevTmp - posPrev) * carAcc / Singleton<TimeManager>.I.DeltaTime3D;
				}
				else
				{
					posPrevSkip++;
				}
				posDiff.y = 0;

				Vector3 finalVelo = velo + posDiff;
				player.MoveDirection = finalVelo.normalized;
				player.MoveSpeed = finalVelo.magnitude;
				float elapse = 0;
				Vector3 vDummy;
				vDummy = baseTransform.eulerAngles;
				// DeltaAngle wraps to −180..180, so with car yaw 0 and rider 130 the rider is
				// clamped to 100 when carRot is 100.
				elapse = Mathf.DeltaAngle(vDummy.y, player.transform.eulerAngles.y);

				if (elapse > carRot)
				{
					player.transform.rotation = Quaternion.Euler(player.transform.eulerAngles.x, baseTransform.eulerAngles.y + carRot, player.transform.eulerAngles.z);
				}
				if (elapse < -carRot)
				{
					player.transform.rotation = Quaternion.Euler(player.transform.eulerAngles.x, baseTransform.eulerAngles.y - carRot, player.transform.eulerAngles.z);
				}

				vDummy = baseTransform.eulerAngles;
				// The same clamp is applied to the target rotation so the rider does not turn back
				// past the limit.
				elapse = Mathf.DeltaAngle(vDummy.y, player.TargetRotate.eulerAngles.y);
				if (elapse > carRot)
				{
					player.TargetRotate = Quaternion.Euler(player.TargetRotate.eulerAngles.x, baseTransform.eulerAngles.y + carRot, player.TargetRotate.eulerAngles.z);
				}
				if (elapse < -carRot)
				{
					player.TargetRotate = Quaternion.Euler(player.TargetRotate.eulerAngles.x, baseTransform.eulerAngles.y - carRot, player.TargetRotate.eulerAngles.z);
				}

				baseTransform.rotation = player.transform.rotation;
				lastUpdatePlayer = player;
				if (null != mountedPlayer)
				{
					transform.position = new Vector3(mountedPlayer.transform.position.x, mountedPlayer.transform.position.y, mountedPlayer.transform.position.z);
				}
			}
		}
	}

	/// <summary>
	/// Adds each status rate to 1; if SpeedUp gave 0.2 and SpeedDown −0.1 the rate would be 1.1,
	/// scaling every target speed.
	/// </summary>
	protected float getSpeedRate(Player player)
	{
		float rate = 1f;
		if (player != null)
		{
			rate += player.GetStatusUpRate(Refer.Status.SpeedUp);
			rate += player.GetStatusUpRate(Refer.Status.SpeedDown);
			rate += player.GetStatusUpRate(Refer.Status.DebuffSpeedDown);
			rate += player.GetStatusUpRate(Refer.Status.BeeInfest);
		}
		return rate;
	}

	bool hasStatusSpeedUp()
	{
		float rate = 1f;
		if (mountedPlayer != null)
		{
			rate += mountedPlayer.GetStatusUpRate(Refer.Status.SpeedUp);
		}
		return rate > 1f;
	}

	virtual public void mountPlayer(Player player, bool isSetState = true)
	{
		// Only one rider at a time; a disabled controller or a blocking state stops the mount.
		if (mountedPlayer != null) return;
		if (!player) return;

		if (player && player.controller && !player.controller.enabled)
		{
			return;
		}

		if (!isUserPossibleMount(player))
		{
			return;
		}

		// Restarts the six-update wait before velocity is measured.
		posPrevSkip = 0;

		mountedPlayer = player;
		mountedPlayerId = Singleton<StageManager>.I.GetStageObjectId(player);
		lastUpdatePlayer = player;

	    // The car joins the rider's team.
	    TeamID = mountedPlayer.TeamID;

		// Only the standalone or original player takes over the camera.
		if (player.IsStandalone || player.IsOriginal)
		{
			mountCamera();
		}

		// Pass false when the caller sets the rider's state itself.
		if (isSetState)
		{
			CharacterStateMountableCar newChrState = new CharacterStateMountableCar(mountedPlayer, this, mountedPlayer.transform.rotation, CharacterStateMountableCar.SubStateID.NormalStart);
			mountedPlayer.StateContext.SetState(newChrState, true);
		}

		// Saves the rider's own TargetId so unmountPlayer can restore it.
		if (touchTargetId > 0)
		{
			touchTargetIdOrg = mountedPlayer.TargetId;
			mountedPlayer.TargetId = touchTargetId;
		}
	}

	public bool isUserPossibleMount(Player player)
	{
		// 死亡状態に乗れない
		if (player.IsDead())
		{
			return false;
		}
		// 一部の状態に乗れない
		Character.StateID current = (Character.StateID)player.StateContext.CurrentState.GetID();
		// OnMountableCar is in the list, so a player already riding cannot mount again.
		if (current == Character.StateID.DamageBlast || current == Character.StateID.DamageUpper
		    || current == Character.StateID.Action || current == Character.StateID.Predation || current == Character.StateID.OnMountableCar)
		{
			return false;
		}
		// 各種ステータス変化状態では乗れない
		if (player.IsBindStatus())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ignores null and anyone but the rider. A rider whose controller is disabled is not
	/// unmounted.
	/// </summary>
	public void unmountPlayer(Player player)
	{
		if (player == null)
		{
			return;
		}
		if (player && player.controller && !player.controller.enabled)
		{
			return;
		}

		if (player == mountedPlayer)
		{
			// Releases every qualifying helper, seated or not: gravity back on, moved to the
			// rider, and knocked back along its horizontal offset from the car × 1.5.
			if (isMountHelper && Singleton<CharacterManager>.IsValid())
			{
				foreach (Character create_helper in Singleton<CharacterManager>.I.helpers)
				{
					if (create_helper != null)
					{
						Player tmp_helper = create_helper as Player;
						if (!tmp_helper.IsDead() && !tmp_helper.IsAppearing && !tmp_helper.IsEnemy())
						{
							if (tmp_helper.EquipWeapon.type == Refer.WeaponType.RiderLance)
							{
								continue;
							}

							Vector3 spd = tmp_helper.transform.position - this.transform.position;
							spd.y = 0;

							tmp_helper.IsGravity = true;
							tmp_helper.gameObject.transform.position = mountedPlayer.gameObject.transform.position;
							tmp_helper.DamageKnockBack(spd.normalized * 1.5f);
						}
					}
				}
			}

			// Clearing speeds and the skip counter makes the next mount start from rest.
			mountedPlayer = null;
			mountedPlayerId = 0;
			lastUpdatePlayer = null;

			spdForward = 0f;
			spdSide = 0f;

			posPrevSkip = 0;

			unmountCamera();

			if (touchTargetId > 0)
			{
				player.TargetId = touchTargetIdOrg;
			}
		}
	}

	/// <summary>
	/// Runs only in Playing or StageIn with bonus actions on. E.g. drift with time 0.5 and sub time
	/// 0.3: after 0.5 s of continuous drift the effect plays and racing drops 0.5, then 0.2 every
	/// 0.3 s. Any pass without drift resets the streak.
	/// </summary>
	protected virtual void updateBonusAction()
	{
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) &&
		    !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn))
		{
			return;
		}

		if (!isBonusAction) return;

		// Uses the same threshold as the drift effect.
		if (Mathf.Abs(spdSide) > carParamDriftSpd)
		{
			bonusActionChecker[(int)BonusActionType.Drift] = true;
		}
		if (spdForward > carSpd * carParamHiSpdRate)
		{
			bonusActionChecker[(int)BonusActionType.HiSpeed] = true;
		}

		int i;
		for (i = 0; i < 2; i++)
		{
			// タイマー更新
			if (bonusActionChecker[i])
			{
				bonusActionTimer[i] -= Singleton<TimeManager>.I.DeltaTime3D;
				if (bonusActionTimer[i] <= 0)
				{
					if (!bonusActionSubChecker[i])
					{
						if (0 < bonusActionEffectIds[i])
						{
							PlayEffectPlayer(bonusActionEffectIds[i]);
						}
						if (Singleton<InGameManager>.I.IsRacing &&
						    0f < BonusActionScore[i])
						{
							Vector3 effectposition = mountedPlayer.statusTransform.position;
							effectposition += Vector3.up * 0.5f;

							DropRacingScore (BonusActionScore [i], effectposition, 0.75f, 1.2f);
						}
					}
					else
					{
						if (Singleton<InGameManager>.I.IsRacing &&
						    0f < BonusActionSubScore[i])
						{
							Vector3 effectposition = mountedPlayer.statusTransform.position;
							effectposition += Vector3.up * 0.5f;

							DropRacingScore (BonusActionSubScore [i], effectposition, 0.5f, 1.0f);
						}
					}
					// Both the first firing and repeats re-arm the countdown with the sub
					// interval.
					bonusActionTimer[i] = BonusActionSubTime[i];
					bonusActionSubChecker[i] = true;
				}
			}
			else
			{
				bonusActionSubChecker[i] = false;
				bonusActionTimer[i] = BonusActionTime[i];
			}
			bonusActionChecker[i] = false;
		}
	}

	/// <summary>
	/// Keeps one attack collider per side: created the first update its condition holds and a
	/// template exists, destroyed the first update it fails. Front needs forward above 1, left side
	/// below −1, right side above 1; all need attack data and a rider.
	/// </summary>
	void updateAttack()
	{
		if (isVallidAttackFront())
		{
			if (null == atkColF && null != atkTrnsColF)
			{
				// Infinite duration, so the collider lives until destroyed below; shape and hit
				// data come from the template and the first hit entry.
				atkColF = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, atkTrnsColF.size, "AttackFront", float.PositiveInfinity);
				atkColF.SetCollisionData(float.PositiveInfinity, atkTrnsColF.center, atkTrnsColF.size, GetAttackValueFromGenerateData(100), attackData.hitDatas[0].num0);
				atkColF.SetupAttacker(this);
				atkColF.attack.IsSurehit = true;
				atkColF.hit = attackData.hitDatas[0];
				atkColF.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
			}
		}
		else
		{
			if (null != atkColF)
			{
				Destroy(atkColF.gameObject);
				atkColF = null;
			}
		}

		if (isVallidAttackLeft())
		{
			if (null == atkColL && null != atkTrnsColL)
			{
				atkColL = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, atkTrnsColL.size, "AttackLeft", float.PositiveInfinity);
				atkColL.SetCollisionData(float.PositiveInfinity, atkTrnsColL.center, atkTrnsColL.size, GetAttackValueFromGenerateData(100), attackData.hitDatas[0].num0);
				atkColL.SetupAttacker(this);
				atkColL.attack.IsSurehit = true;
				atkColL.hit = attackData.hitDatas[0];
				atkColL.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
			}
		}
		else
		{
			if (null != atkColL)
			{
				Destroy(atkColL.gameObject);
				atkColL = null;
			}
		}

		if (isVallidAttackRight())
		{
			if (null == atkColR && null != atkTrnsColR)
			{
				atkColR = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, atkTrnsColR.size, "AttackRight", float.PositiveInfinity);
				atkColR.SetCollisionData(float.PositiveInfinity, atkTrnsColR.center, atkTrnsColR.size, GetAttackValueFromGenerateData(100), attackData.hitDatas[0].num0);
				atkColR.SetupAttacker(this);
				atkColR.attack.IsSurehit = true;
				atkColR.hit = attackData.hitDatas[0];
				atkColR.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
			}
		}
		else
		{
			if (null != atkColR)
			{
				Destroy(atkColR.gameObject);
				atkColR = null;
			}
		}
	}

	bool isVallidAttackFront()
	{
		if (attackData != null && mountedPlayer != null && spdForward > 1f)
		{
			return true;
		}
		return false;
	}

	bool isVallidAttackLeft()
	{
		if (attackData != null && mountedPlayer != null && spdSide < -1f)
		{
			return true;
		}
		return false;
	}

	bool isVallidAttackRight()
	{
		if (attackData != null && mountedPlayer != null && spdSide > 1f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fire-and-forget effect parented to the rider's status transform without following rotation;
	/// it is not stored, so nothing stops it.
	/// </summary>
	public virtual void PlayEffectPlayer(int id)
	{
		if (Singleton<EffectManager>.IsValid())
		{
			if (0 < id)
			{
				if (null != mountedPlayer)
				{
					EffectController eff = Singleton<EffectManager>.I.Create(id, mountedPlayer.statusTransform.position, Quaternion.identity);
					if (eff != null)
					{
						eff.Parent = mountedPlayer.statusTransform;
						eff.LocalPosition = Vector3.zero;
						eff.LocalScale = Vector3.one;
						eff.LocalRotation = Quaternion.identity;
						eff.isDependRotation = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Parents to the named child, or to myTransform if the name is empty or not found, and copies
	/// the parent's local transform values onto the effect.
	/// </summary>
	public virtual EffectController PlayEffect(int id, string parent_node_name)
	{
		if (!Singleton<EffectManager>.IsValid())
            return null;

		Transform parent = null;
		if (!string.IsNullOrEmpty(parent_node_name))
		{
			parent = SearchTransform(parent_node_name);
		}
		if (parent == null)
		{
			parent = myTransform;
		}
		EffectController eff = Singleton<EffectManager>.I.Create(id, parent);
		if (eff == null)
			return null;

		eff.Parent = parent;
		eff.LocalPosition = parent.localPosition;
		eff.LocalRotation = parent.localRotation;
		eff.LocalScale = parent.localScale;
		return eff;
	}

	/// <summary>
	/// Same, but parented to the UI screen-effect layer.
	/// </summary>
	public virtual EffectController PlayEffectScreen(int id)
	{
		if (!Singleton<EffectManager>.IsValid())
            return null;

		Transform parent = Singleton<UIManager>.I.UIScreenEffect.transform;
		if (parent == null)
			return null;

		EffectController eff = Singleton<EffectManager>.I.Create(id, parent);
		if (eff == null)
			return null;

		eff.Parent = parent;
		eff.LocalPosition = parent.localPosition;
		eff.LocalRotation = parent.localRotation;
		eff.LocalScale = parent.localScale;
		return eff;
	}

	/// <summary>
	/// Order matters: the idle step clears isWheelspin, so the drive step must run before it.
	/// </summary>
	virtual protected void UpdateEffectDrive()
	{
		UpdateEffectDriveOnDrive();

		UpdateEffectDriveOnIdle();

		UpdateEffectDriveOnDash();

		UpdateEffectDriveOnHiSpeed();
	}

	/// <summary>
	/// Each effect is created on first need and afterwards only re-enabled; stopping only turns
	/// emission off.
	/// </summary>
	protected void UpdateEffectDriveOnDrive()
	{
		// 走行排気
		if (isAccelerating || isWheelspin)
		{
			if (0 < effectIds[(int)MyEffectType.DriveFumes])
			{
				if (null == effectCtrls[(int)MyEffectType.DriveFumes])
				{
					effectCtrls[(int)MyEffectType.DriveFumes] = PlayEffect(effectIds[(int)MyEffectType.DriveFumes], "EffectDrift");
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.DriveFumes].particles)
					{
						ps.enableEmission = true;
						ps.startColor = particleColor;
					}
				}
			}

			PlayAccOnSE();
		}
		else
		{
			StopEffect(MyEffectType.DriveFumes);
		}
	}

	/// <summary>
	/// Plays once the interval reaches 0 and rearms to 1 s. Continuous acceleration pins the timer
	/// at 0.1, so the sound plays once per press; after release the timer drains below 0 and the
	/// next press plays again.
	/// </summary>
	virtual protected void PlayAccOnSE()
	{
		if (timerAcceleratingSeInterval <= 0)
		{
			PlaySE(carSeNameAccOn + carSeSetName);
			timerAcceleratingSeInterval = 1f;
		}
		if (timerAcceleratingSeInterval <= 0.1f)
		{
			timerAcceleratingSeInterval = 0.1f;
		}
	}

	protected void UpdateEffectDriveOnIdle()
	{
		// アイドル排気
		if (isAccelerating || isWheelspin)
		{
			StopEffect(MyEffectType.IdleFumes);
		}
		else
		{
			if (0 < effectIds[(int)MyEffectType.IdleFumes])
			{
				if (null == effectCtrls[(int)MyEffectType.IdleFumes])
				{
					effectCtrls[(int)MyEffectType.IdleFumes] = PlayEffect(effectIds[(int)MyEffectType.IdleFumes], "EffectDrift");
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.IdleFumes].particles)
					{
						ps.enableEmission = true;
						ps.startColor = particleColor;
					}
				}
			}
		}
		// Wheelspin lasts one update and is set again by the next BehindView pass.
		isWheelspin = false;
	}

	/// <summary>
	/// Dash plays during a forward boost; DashWait plays after the boost ends while the cooldown
	/// still runs.
	/// </summary>
	void UpdateEffectDriveOnDash()
	{
		// ダッシュ
		if (timerSwipeEffectiveForward > 0)
		{
			if (0 < effectIds[(int)MyEffectType.Dash])
			{
				if (null == effectCtrls[(int)MyEffectType.Dash])
				{
					effectCtrls[(int)MyEffectType.Dash] = PlayEffect(effectIds[(int)MyEffectType.Dash], "EffectDrift");
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.Dash].particles)
					{
						ps.enableEmission = true;
					}
				}
			}
		}
		else
		{
			StopEffect(MyEffectType.Dash);
		}
		// ダッシュ待機時間
		if (timerSwipeEffectiveForward <= 0 && timerSwipeEffectiveForwardWait > 0)
		{
			if (0 < effectIds[(int)MyEffectType.DashWait])
			{
				if (null == effectCtrls[(int)MyEffectType.DashWait])
				{
					effectCtrls[(int)MyEffectType.DashWait] = PlayEffect(effectIds[(int)MyEffectType.DashWait], "EffectDrift");
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.DashWait].particles)
					{
						ps.enableEmission = true;
					}
				}
			}
		}
		else
		{
			StopEffect(MyEffectType.DashWait);
		}
	}

	/// <summary>
	/// Uses a screen-space effect while above carSpd × carParamHiSpdRate, the same threshold as the
	/// wide FOV.
	/// </summary>
	void UpdateEffectDriveOnHiSpeed()
	{
		// 高速移動表現
		if (spdForward > carSpd * carParamHiSpdRate)
		{
			if (0 < effectIds[(int)MyEffectType.HiSpeedLine])
			{
				if (null == effectCtrls[(int)MyEffectType.HiSpeedLine])
				{
					effectCtrls[(int)MyEffectType.HiSpeedLine] = PlayEffectScreen(effectIds[(int)MyEffectType.HiSpeedLine]);
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.HiSpeedLine].particles)
					{
						ps.enableEmission = true;
					}
				}
			}
		}
		else
		{
			StopEffect(MyEffectType.HiSpeedLine);
		}
	}

	/// <summary>
	/// Drift fumes, sparks and slide SE run while |spdSide| exceeds carParamDriftSpd (4 by
	/// default). The SE pins at 0.25 the same way PlayAccOnSE pins at 0.1.
	/// </summary>
	virtual protected void updateEffectDrift()
	{
		if (Mathf.Abs(spdSide) > carParamDriftSpd)
		{
			if (0 < effectIds[(int)MyEffectType.DriftFumes])
			{
				if (null == effectCtrls[(int)MyEffectType.DriftFumes])
				{
					effectCtrls[(int)MyEffectType.DriftFumes] = PlayEffect(effectIds[(int)MyEffectType.DriftFumes], "EffectDrift");
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.DriftFumes].particles)
					{
						ps.enableEmission = true;
						ps.startColor = particleColor;
					}
				}
			}
			if (0 < effectIds[(int)MyEffectType.DriftSpark])
			{
				if (null == effectCtrls[(int)MyEffectType.DriftSpark])
				{
					effectCtrls[(int)MyEffectType.DriftSpark] = PlayEffect(effectIds[(int)MyEffectType.DriftSpark], "EffectDrift");
				}
				else
				{
					foreach (ParticleSystem ps in effectCtrls[(int)MyEffectType.DriftSpark].particles)
					{
						ps.enableEmission = true;
					}
				}
			}



			if (timerDriftingSeInterval <= 0)
			{
				PlaySE(carSeNameSlide + carSeSetName);
				timerDriftingSeInterval = 1.5f;
			}
			if (timerDriftingSeInterval <= 0.25f)
			{
				timerDriftingSeInterval = 0.25f;
			}
		}
		else
		{
			StopEffect(MyEffectType.DriftFumes);
			StopEffect(MyEffectType.DriftSpark);
		}
	}

	/// <summary>
	/// Mounts a player-layer object on contact during Playing, Setting or StageIn. Mirrors, puppets
	/// and players in the middle of a weapon change are refused.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) &&
		    !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateSetting) &&
		    !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn))
		{
			return;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			StageObject obj = collider.gameObject.GetComponent<StageObject>();
			if (obj == null)
			{
				return;
			}
			Player player = obj as Player;
			if (null == player || player.IsMirror || player.IsPuppet)
			{
				return;
			}
			if (player.IsChangingChanger())
			{
				return;
			}
			mountPlayer(player);
		}
	}

	/// <summary>
	/// Tries to mount the local character each frame in Playing or StageIn, switching its sub
	/// weapon type to 0 first instead of refusing it.
	/// </summary>
	void forceMount()
	{
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) && 
		    !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn))
		{
			return;
		}
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if (null == player || player.IsMirror || player.IsPuppet)
		{
			return;
		}
		if (player.IsChangingChanger())
		{
			player.ChaingeSubWeaponType(0);
		}
		mountPlayer(player);
	}

	public override void Death()
	{
		// The rider is released before the base death handling runs.
		unmountPlayer(mountedPlayer);
		base.Death();
	}

	public override void PlayBreakEffect()
	{
		Singleton<EffectManager>.I.Create(EffectManager.Effect.Bomb, myTransform);
	}

	public override void PlayBreakSE()
	{
	}

	/// <summary>
	/// Picks the jump clip from the rider's card for its weapon subtype and job style.
	/// </summary>
	virtual public AnimationClip LoadJumpMotion(Player player)
	{
		return Singleton<CharacterManager>.I.LoadCharacterAnimation(player.unit.Card.GetMountableObjectJumpMotion(player.unit.Card.WeaponSubType, player.jobStyleScene));
	}

	/// <summary>
	/// Restarts the jump effect by deactivating it and playing it again, stops both exhaust effects
	/// and enters the jump state, which freezes UpdateTimer.
	/// </summary>
	virtual public void StartJump()
	{
		if (0 < effectIds[(int)MyEffectType.Jump])
		{
			if (null == effectCtrls[(int)MyEffectType.Jump])
			{
				effectCtrls[(int)MyEffectType.Jump] = PlayEffect(effectIds[(int)MyEffectType.Jump], "EffectDrift");
			}
			else
			{
				effectCtrls[(int)MyEffectType.Jump].gameObject.SetActive(false);
				effectCtrls[(int)MyEffectType.Jump].PlayDefault();
			}
		}
		StopEffect(MyEffectType.IdleFumes);
		StopEffect(MyEffectType.DriveFumes);
		ChangeJumpState(true);
	}

	/// <summary>
	/// Only turns emission off; the controller stays so it can be re-enabled.
	/// </summary>
	void StopEffect(MyEffectType effectType)
	{
		if (effectCtrls[(int)effectType] != null)
		{
			foreach (ParticleSystem ps in effectCtrls[(int)effectType].particles)
			{
				ps.enableEmission = false;
			}
		}
	}

	virtual public void EndJump()
	{
		ChangeJumpState(false);
	}

	/// <summary>
	/// Sets the jump bool, forces the jump animation on start, and records the state for Update.
	/// </summary>
	void ChangeJumpState(bool b)
	{
		if (animator != null)
		{
			animator.SetBool(animParamBoolJump, b);

			if (b)
			{
				animator.Play("ACTION_JUMP");
			}
		}
		isJumpState = b;
	}

	protected virtual void PlaySE(string seName)
	{
		Singleton<SoundManager>.I.PlaySE(seName);
	}

	virtual public void UpdateForceMoveDirection(Vector3 dir, float magnitude) { }

	virtual public void StartSE() { }
	virtual public void StopSE() { }

	// 変数
	Player mountedPlayer;
	/// <summary>
	/// Last rider to run a movement update; cleared on unmount.
	/// </summary>
	protected Player lastUpdatePlayer;
	protected Transform baseTransform;
	/// <summary>
	/// Signed speed along the car's forward from the last movement update.
	/// </summary>
	protected float spdForward;
	float spdSide;
	/// <summary>
	/// Counts updates since mount; velocity is measured only once it passes 5.
	/// </summary>
	int posPrevSkip = 0;
	protected bool isAccelerating;
	protected bool isWheelspin;
	protected float timerAcceleratingSeInterval = 0;
	float timerDriftingSeInterval = 0;
	float timerSwipeEffectiveForward = 0;
	float timerSwipeEffectiveForwardWait = 0;
	float timerSwipeEffectiveSide = 0;
	float timerSwipeEffectiveSideWait = 0;

	/// <summary>
	/// Non-null only while this car controls the camera.
	/// </summary>
	protected FieldCamera fieldCamera;

	float postCamD;
	float postCamV;
	float postCamH;
	Vector3 postCamOfs;
	/// <summary>
	/// Never reset once set, so OnDestroy restores the camera even after an earlier unmount.
	/// </summary>
	bool isPostCamSaved = false;

	protected Vector3 speed = Vector3.zero;
	Vector3 posPrev = new Vector3(0, 0, 0);
	Vector3 posPrevTmp = new Vector3(0, 0, 0);
	int mountedPlayerId = 0;

	/// <summary>
	/// Dead zone for the signed side-swipe timer, used in decay and in the boost check.
	/// </summary>
	float SWIPE_EFFECTIVE_TIME_MIN = 0.01f;

	/// <summary>
	/// Null unless SetupQuestData found the atkId; no attack colliders are built without it.
	/// </summary>
	AttackTable.Data attackData;
	bool isAttackableToMonster = true;

	/// <summary>
	/// Size and center templates for the three attack colliders.
	/// </summary>
	public BoxCollider atkTrnsColF;
	public BoxCollider atkTrnsColL;
	public BoxCollider atkTrnsColR;
	/// <summary>
	/// Live attack colliders built and destroyed by updateAttack.
	/// </summary>
	public AttackCollision atkColF;
	public AttackCollision atkColL;
	public AttackCollision atkColR;

	private int touchTargetIdOrg = 0;
	/// <summary>
	/// Default −1 means the rider's TargetId is left alone.
	/// </summary>
	private int touchTargetId = -1;
	private bool isForceMount;
	/// <summary>
	/// Set by "MountHelper"; enables placing and releasing helpers.
	/// </summary>
	private bool isMountHelper;

	Transform[] trnsHelper = new Transform[HELPER_POS_NUM];
	Transform[] trnsHelperRider = new Transform[HELPER_POS_NUM];
	
	/// <summary>
	/// Set once on entering stage clear and never cleared; stops camera updates and keeps the
	/// camera on unmount.
	/// </summary>
	bool isStageClear = false;

	/// <summary>
	/// True between StartJump and EndJump.
	/// </summary>
	bool isJumpState = false;

	protected bool isStagePlaying;
}
