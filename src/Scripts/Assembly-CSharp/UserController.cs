/*
 * Turns touch, tap and swipe input into player movement, rolling, back steps, normal combos,
 * charge attacks and action skills, and keeps the on-screen stick and skill icons in step with
 * that state. On enable it builds one timing table per attack-info id: cancel times, charge
 * thresholds, rolling windows and combo jumps. The other methods then read the active table
 * through GetNowAtkInfoIndex. A touch down clears charge state. Each held-touch callback either
 * moves the player or adds charge time until isChargeDone is set, and the touch up then fires the
 * skill under the finger, releases a charge attack or queues a normal attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Refer;
using System;

/// <summary>
/// Charge progress is spread over several fields (currentChargeTime, chargeAttackTime,
/// chargeAttackIndex, isChargeDone and the best-timing fields). ResetCharge and ResetChargeAttack
/// clear them together, so a new charge field must be added there too.
/// </summary>
public class UserController : UserControllerBase
{
	//----------------------------------------------------------------------------
	// 定数/列挙/構造体
	//============================================================================
	public class AttackInfo {
		/// <summary>
		/// Minimum time in the rolling action before a tap turns into a rolling attack. It stays -1
		/// until set, and RequestRollingAttack only accepts values above 0.
		/// </summary>
		public float rollingAttackStartTime;
		/// <summary>
		/// Copied into RollingAttackEndTime by each Rolling call. Thinking then counts it down once
		/// the roll has ended, and while it stays positive a tap still gives a rolling attack.
		/// </summary>
		public float rollingAttackEndTimeLimit;
		/// <summary>
		/// Indexed by the combo step that was just played (rollingNormalAttackIndex). A roll may
		/// cancel that attack only after the action timer passes the entry.
		/// </summary>
		public List<float> attackCancelTimes = new List<float>();
		/// <summary>
		/// Entry k belongs to special action type k+1, or to the extend-data index when extend data
		/// exists. A positive entry both makes that special attack available in CanSpecialAttack
		/// and sets how long it runs before a roll can cancel it.
		/// </summary>
		public List<float> exAttackCancelTimes = new List<float>();
		/// <summary>
		/// Seconds of charging needed for each successive charge level. Its Count is the number of
		/// levels, and level k releases special action type 2+k in ChargeAttack.
		/// </summary>
		public List<float> chargeAttackTimes = new List<float>();
		/// <summary>
		/// Only element 0 is read. It is the hold time, counted in OnTouchChargeUpdate, after which
		/// AttackInCharge fires.
		/// </summary>
		public List<float> AttackInChargeTimes = new List<float>();
		/// <summary>
		/// Indexed by special action type minus one. Each entry is the combo step to resume at
		/// after that special attack, and 0 means no jump.
		/// </summary>
		public List<int> comboUpAfterSpecialAttack = new List<int>();
	}
	/// <summary>
	/// Ids 0 and 1 name the default and weapon-sub-type tables. Ids from Max upward come from
	/// InGameManager.CarryingStyleChangeIds.
	/// </summary>
	public enum InfoType
	{
		DefaultType=0,
		SpecialType=1,
		Max=2
	}

	/// <summary>
	/// Lower bound on the multiplier from CalcChargeReducePercentage, so reduced charge thresholds
	/// never drop below a tenth of the table value.
	/// </summary>
	const float REDUCE_CHARGE_RATE_MAX = 0.1f;	// 最大減少ためくらい割合
	
	/// <summary>
	/// Default hold time that GetChargeTime returns when no guard or lancer variant overrides it.
	/// </summary>
	private const float ChargeShortTime	= 0.18f;	// 溜めに必要な時間
    private const float ChargeLongTime = 1.0f;	// 溜めに必要な時間


	/// <summary>
	/// Besides the swipe window in ControlOnSwipe, this value is reused as the duration of the
	/// forced skill camera, the time scale during it, and the wait in EndSkillCameraCoroutine.
	/// </summary>
	public const float EnableRollingTime	= 0.2f;		// タップしてからロール攻撃できる時間
	/// <summary>
	/// UpdateComboStiffTime clears isDuringComboStiffTime once the timer passes this value. Until
	/// then NormalAction ignores taps.
	/// </summary>
	private const float ComboStiffTime		= 0.3f;		// 最終攻撃後の後隙

	/// <summary>
	/// Adventure-skill actions can be roll-cancelled only after their timer passes this value.
	/// </summary>
	private const float adventureSkillCanelableTime = 0.3f;

	//----------------------------------------------------------------------------
	// メンバ変数
	//============================================================================
	private bool isShowPuniconDuringSkill;

	/// <summary>
	/// Set by NormalAttackComboUp. OverStateActionArray uses it once, as the next combo step, and
	/// then zeroes it.
	/// </summary>
	private int				normalAttackIndexUp;	// コンボ更新の値
	/// <summary>
	/// The combo step just played, stored by UpdateNormalAttackIndex before it advances the index.
	/// It is the row used when checking whether that attack can be cancelled into a roll.
	/// </summary>
	private int				rollingNormalAttackIndex;

	/// <summary>
	/// Set true on every touch down and false when a release lands on the rune drive menu. OnSwipe
	/// drops the swipe while it is false.
	/// </summary>
	private bool			isValidSwipe = true;
	/// <summary>
	/// Fixed per-weapon cancel-time rows, indexed by equipped weapon type minus one as computed in
	/// OnEnable. The row lengths differ between weapons.
	/// </summary>
	private float[][] defaultCancelableTimes = new float[][] {
		new float[] { 0.3f,  0.35f, 0.3f, 0.2f,  0.45f, 0.35f, 0.3f, 0.23f, 1.0f}, // 剣
		new float[] { 0.46f, 0.53f, 0.26f, 0.2f, 0.2f, 0.3f, 0.2f, 0.2f, 0.25f, 0f, 0.57f, 0.2f, 0, 0, 0.65f},// 槍
		new float[] { 1.3f,  0.65f, 0.7f,  1.1f,  1.3f,  1.85f}, // 弓矢
		new float[] { 0.8f,  0.85f, 0.9f,  0f,    0.55f, 1.5f,  1.3f}, // 魔杖
		new float[] { 0.55f, 0.7f,  0.8f,  0.9f,  0.6f,  1.45f}, // 拳
		new float[] { 0.95f, 0.9f,  0.65f, 0.9f,  0.65f, 1.5f}, // 弓（ボウガン）
		new float[] { 0.6f,  0.5f,  0.5f,  0.7f,  0.8f,  1.0f}, // ナックル
		new float[] { 0.6f,  0.3f,  0.3f,  0.8f,  0.3f,  0.35f, 0.55f, 0.67f, 1.0f}, // ガンスラッシュ
	};

	/// <summary>
	/// Entries are added in OnEnable and never removed. The setup methods index every id in
	/// atkInfoIds directly, so the entries must exist before they run.
	/// </summary>
	private Dictionary<int, AttackInfo> atkInfos = new Dictionary<int, AttackInfo>();
	private List<int>	atkInfoIds;
	/// <summary>
	/// Per-slot hold time toward turning a charge-change skill into its changed form. It is reset
	/// when the charge ends or is abandoned.
	/// </summary>
	private float[] chargeSkillTimer = new float[(int)ActionSkillTable.Slot.MAX];

	/// <summary>
	/// A value strictly between None and Maximum makes NormalAction skip normal attacks while in an
	/// action. OverStateActionArray then plays this special attack instead.
	/// </summary>
	public Refer.SpecialActionType NextSpecialAttackType = Refer.SpecialActionType.None;	// 予約している特殊行動の種類

	private float currentChargeTime;		// 現在の溜め時間
	private float currentChargeTimeForSpecialSkill;	// 現在の溜め時間

	/// <summary>
	/// Reset on touch down and increased while the finger is held. A swipe only rolls if it arrives
	/// within EnableRollingTime of the touch.
	/// </summary>
	private float currentEnableRollingTime;	// ロールの操作有効タイマー
	/// <summary>
	/// Runs only while isDuringComboStiffTime is set, and goes back to 0 when the stiff period
	/// ends.
	/// </summary>
	private float currentComboStiffTimer;	// 最終攻撃後の後隙タイマー

	private bool			isLastComboAttack;			// 最終コンボ攻撃か
	private bool			isDuringComboStiffTime;		// 最後攻撃の後隙時間か

	public bool				isPlayingSpecialAction = false;	// 特殊行動中か

	public bool				CanControll;				// 操作可能か
	public bool				FixedPosition;				// 位置変更を固定
	public bool				FixedRotation;				// 向きの変更を固定
	public bool				IsMoveVectorReverce;		// 移動方向を反転する

	/// <summary>
	/// A value of -1 means no recast is tracked. OnTouchChangeSkillUpdate fills it from skill data
	/// when a recast starts and sets it back to -1 when the recast ends.
	/// </summary>
	private float[] recastTime = new float[(int)ActionSkillTable.Slot.MAX] { -1, -1, -1, -1 };

	public bool IsInvokeNextNormalAttack { get; set; }

	private Vector3			stickDirectionOnSwiping;

	private SpecialActionType specialActionType;

	/// <summary>
	/// Time built up toward the next charge level. It restarts from 0 at each level up and is kept
	/// across InvalidatePunicon while an automatic charge keep is active.
	/// </summary>
	private float			chargeAttackTime;			// 溜め攻撃考慮時間
	/// <summary>
	/// -1 means no charge level has been reached. 0 and above is the highest level reached so far,
	/// and it indexes chargeAttackTimes.
	/// </summary>
	public int				chargeAttackIndex;			// 溜め攻撃管理Index

	private bool			isChargeAttack;				// 溜め攻撃中か
	/// <summary>
	/// End of the just-tap window. The effect plays while chargeBestAttackTime lies between the
	/// best time and this limit, and both must be positive to enable it.
	/// </summary>
	private float			chargeBestAttackLimitTime;	// ジャストタップ攻撃時間
	private float			chargeBestAttackBestTime;	// ジャストタップ攻撃効果時間開始時間
	private float			chargeBestAttackTime;		// ジャストタップ攻撃考慮時間
	private bool			isChargeBestAttackBestTiming;// ジャストタップ攻撃中か

	/// <summary>
	/// -1 disables rolling attacks. SetupRollingAttackStartTimes sets it to 6 when the default or
	/// sub-type table has a positive start time.
	/// </summary>
	private int rollingAttackIndex = -1;
	
	/// <summary>
	/// Held time since charging finished, compared against AttackInChargeTimes[0]. It is only
	/// cleared by a full ResetChargeAttack after an attack-in-charge has fired.
	/// </summary>
	private float attackInChargeTime;				// 溜め発動攻撃考慮時間
	public bool				IsAttackInCharge;				// 溜め発動攻撃中か
	public bool				IsAttackInChargeFromStatus;		// 溜め発動攻撃中かステータス

	/// <summary>
	/// Set by StartKeepCharge on release. While true, InvalidatePunicon keeps chargeAttackTime so
	/// charge progress survives the release.
	/// </summary>
	private bool isDuringChargeKeepAuto;

	/// <summary>
	/// False on the first SetupChargeAttackTimes call, so AdjustmentChareAttackTimes is skipped
	/// then. It runs on every later setup.
	/// </summary>
	private bool bResetAdjustmentChareAttackTimes;

	/// <summary>
	/// Grows only while the owner is in the Idle state, in UpdateOnTouchTime. It is compared
	/// against drawing times in IsSkillWithDrawingPunicon and reset at the end of ControlOnTouchUp.
	/// </summary>
	private float drawingPuniconTimer;	// ぷにコン表示タイマー

	public bool				IsAcceleratedMotion;			//加速度モーション有効か
	private float			moveAcceleration;				//加速度
	private float			acceleratedMotionSpeedMax;	//移動速度上限
	private float			acceleratedMotionTime;			//時間
	private float			acceleratedMotionMaxTime;		//速度上限に達する時間
	/// <summary>
	/// Marks that the current charge was completed during a skill, through RunChargeOnNormalSkill.
	/// It is passed to SetChargeAttackMode when a level is gained.
	/// </summary>
	private bool isChargeDoneOnSkill;	// 溜め完了スキル中かどうか
	/// <summary>
	/// Post-roll window for a rolling attack. Rolling sets it, Thinking decreases it outside the
	/// rolling action, and RollingAttack zeroes it.
	/// </summary>
	public float RollingAttackEndTime { get; set; }

	/// <summary>
	/// Skill ids whose action keeps the skill icons shown. OnEnable may replace it with the list
	/// from the player info, which is then shared rather than copied.
	/// </summary>
	protected List<int> skillWithDrawingPunicon = new List<int>();	// ぷにコンを表示するスキルID

	/// <summary>
	/// Set once the hold passes the charge time. While set, swipes are ignored, touch up goes down
	/// the skill path, and level progression runs in OnTouchChargeUpdate.
	/// </summary>
	public bool isChargeDone { get; private set; }

	/// <summary>
	/// Skill id to damage-cut rate, filled in OnEnable and read by
	/// GetDamageCutRateDuringSpecifiedSkill.
	/// </summary>
	protected Dictionary<int, float> damageCutRateDict = new Dictionary<int, float>();

	// 一時的な値を保持 コンボフレールに渡す用
	public int tmpNormalAttackIndex { get; set; }

	//----------------------------------------------------------------------------
	// プロパティ
	//============================================================================
	public int NormalAttackIndex {get;set;}
	/// <summary>
	/// Reservation made when a swipe arrives before the current attack can be cancelled.
	/// UpdateRolling rolls and clears it once cancelling becomes allowed.
	/// </summary>
	public bool IsInvokeNextRolling{get;set;}

	/// <summary>
	/// Awake sets all of these callbacks to no-op lambdas, because the touch handlers call Invoke
	/// without a null check. Assigning null would make those calls throw.
	/// </summary>
	public Action<Vector2> OnShortTapDelegate{get;set;}
	public Action<Vector2> OnDFShortTapDelegate{get;set;}
	public Action<Vector2> OnTouchDownDelegate{get;set;}
	public Action<Vector2> OnTouchUpDelegate{get;set;}
	public Action<Vector2> OnTouchDelegate{get;set;}
	public Action<SwipeInfo> OnSwipeDelegate{get;set;}
	public Action OnRollingDelegate{get;set;}
	/// <summary>
	/// Read-only view of the normal charge timer, which counts up toward GetChargeTime.
	/// </summary>
	public float CurrentChargeTime {
		get { return currentChargeTime; }
	}

	//----------------------------------------------------------------------------
	// メソッド.Set/Get
	//============================================================================
	public void SetStickDirectionOnSwiping(Vector3 vDir)
	{
		// Sets the direction used by Rolling and TryToBackStep directly. SetRollingDirection
		// instead derives it from a swipe vector.
		stickDirectionOnSwiping = vDir;
	}
	
	/// <summary>
	/// Write-only. This records which special action is current for
	/// IsCancelableActionStateToRolling and NormalAction.
	/// </summary>
	public SpecialActionType SpecialActionType {
		set { specialActionType = value; }
	}

	/// <summary>
	/// When true, held movement calls owner.UpdatePosition instead of SetMoveUniformlyByDirectCall.
	/// SetPlayingSkillNormalMove turns it on.
	/// </summary>
	public bool CanPlayingSkillNormalMove { get; set; }
	/// <summary>
	/// A positive value replaces the base move speed in ControlOnTouch, scaled by the owner's move
	/// and carrying coefficients.
	/// </summary>
	public float OverrdeBaseMoveSpeed { get; set; }
	
	//----------------------------------------------------------------------------
	// メソッド
	//============================================================================
	protected override void Awake() {
		// The base Awake runs first, then pending attack reservations and the rolling and
		// special-action flags are cleared before any input arrives.
		base.Awake();
		this.ResetNextActionReserve();
		IsInvokeNextRolling = false;
		isPlayingSpecialAction = false;

		this.targetMode			= ControllerBase.TargetMode.FrontAndDistance;

		// No-op defaults so the handlers can invoke these before any listener subscribes.
		OnShortTapDelegate = (Vector2 pos) => {};
		OnDFShortTapDelegate = (Vector2 pos) => {};
		OnTouchDownDelegate = (Vector2 pos) => {};
		OnTouchUpDelegate = (Vector2 pos) => {};
		OnTouchDelegate = (Vector2 pos) => {};
		OnSwipeDelegate = (SwipeInfo sw) => {};
		OnRollingDelegate = () => {};
	}

	protected override void OnEnable() {
		base.OnEnable();
		// Must run first: the loop below and every Setup method walk atkInfoIds.
		SetAtkInfoIds();
		specialActionType = SpecialActionType.None;
		int weaponType = 0;
		// Weapon types are shifted to a zero-based index to select rows in per-weapon tables.
		// Without a weapon the index stays 0.
		if (player.EquipWeapon != null) {
			weaponType = (int)player.EquipWeapon.type - 1;
		}
		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			// Only missing ids are added. Existing tables are kept, and each Setup method clears
			// its own list before refilling it.
			if (!atkInfos.ContainsKey(id)) {
				atkInfos.Add(id, new AttackInfo());
			}
		}

		// A positive sub type makes the setups fill the SpecialType table, keyed by that sub type,
		// next to the default table.
		int cardSubType = player.unit.Card.WeaponSubType;

		// The order matters. The special-cancel setup can fall back to the first normal cancel
		// time, and the charge setup runs AdjustmentChareAttackTimes on the charge lists it has
		// just built.
		SetupNormalAttackRollingCancelTimes(weaponType, cardSubType);
		SetupSpecialAttackRollingCancelTimes(weaponType, cardSubType);
		SetupChargeAttackTimes(weaponType, cardSubType);
		SetupRollingAttackStartTimes(weaponType, cardSubType);
		SetupRollingAttackEndLimitTimes(weaponType, cardSubType);
		SetupChargeCompleteAttackTimes(weaponType, cardSubType);
		SetupComboUpAfterSpecialAttack(weaponType, cardSubType);

		// When present, the player-info list replaces the local one by reference.
		if (Singleton<GlobalDataManager>.I.m_Player.info.skillWithDrawingPunicon != null) {
			skillWithDrawingPunicon = Singleton<GlobalDataManager>.I.m_Player.info.skillWithDrawingPunicon;
		}

		if (Singleton<GlobalDataManager>.I.m_Player.info.damageCutRateDuringSpecifiedSkill != null) {
			// Only the first rate for each skill id is kept. The dictionary is never cleared, so
			// entries from an earlier enable persist.
			foreach (UserInfoModel.damageCutRateDuringSpecifiedSkill data in Singleton<GlobalDataManager>.I.m_Player.info.damageCutRateDuringSpecifiedSkill) {
				if (!damageCutRateDict.ContainsKey(data.skillId)) {
					damageCutRateDict.Add(data.skillId, data.rate);
				}
			}
		}
    }

    protected override void OnDisable() {
		base.OnDisable();

		// Clears charge effects, stick visuals and charge counters so no charge state outlives the
		// disable.
		this.ResetCharge();
    }

	/// <summary>
	/// Builds the id list from scratch: ids 0 through InfoType.Max-1, then each carrying-style
	/// change id when an InGameManager exists.
	/// </summary>
	protected virtual void SetAtkInfoIds() {
		atkInfoIds = new List<int>();
		for (int i = 0; i < (int)InfoType.Max; i++) {
			atkInfoIds.Add(i);
		}
		if (Singleton<InGameManager>.IsValid()) {
			// Ids added here are filled from card data keyed by the id itself, in the dedicated
			// loops of each Setup method.
			for (int j = 0; j < Singleton<InGameManager>.I.CarryingStyleChangeIds.Count; j++) {
				atkInfoIds.Add(Singleton<InGameManager>.I.CarryingStyleChangeIds[j]);
			}
		}
	}

	protected virtual void SetupNormalAttackRollingCancelTimes(int weaponIndex, int cardSubType) {
		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			// The lists persist across enables, so they are emptied before refilling. Otherwise
			// cancel times would pile up.
			atkInfos[id].attackCancelTimes.Clear();
		}
		bool isSetData = false;

		CardModel.Param.ExtendData extendData = player.GetExtendData();
		// Extend data fills only the default table. The SpecialType table stays empty on this
		// path.
		if (extendData != null && 0 < extendData.attack.normalAttackCancelTime.Count) {
			foreach (float time in extendData.attack.normalAttackCancelTime) {
				atkInfos[0].attackCancelTimes.Add(time);
			}
			isSetData = true;
		//サブタイプデータ
		} else {
			// Card defaults give 20 entries, for steps 0 through 19. The sub-type table is filled
			// only when cardSubType is positive, using the sub type as the lookup key, and the
			// default table uses key 0.
			atkInfos[(int)InfoType.DefaultType].attackCancelTimes.Capacity = 20;
			atkInfos[(int)InfoType.SpecialType].attackCancelTimes.Capacity = (cardSubType <= 0) ? 0 : 20;
			float time = 0f;
			for (int i = 0; i <= 19; i++) {
				if (0 < cardSubType) {
					time = player.unit.Card.GetDefaultDataNormalAttackCancelTime(i, cardSubType);
					atkInfos[(int)InfoType.SpecialType].attackCancelTimes.Add(time);
				}
				time = player.unit.Card.GetDefaultDataNormalAttackCancelTime(i, 0);
				atkInfos[(int)InfoType.DefaultType].attackCancelTimes.Add(time);
			}
			isSetData = true;
		}
		// プレイヤーデータから
		if (!isSetData && Singleton<GlobalDataManager>.I.m_Player.info.pmct.Count > weaponIndex) {
			UserInfoModel.AttackCancelTimes pmct = Singleton<GlobalDataManager>.I.m_Player.info.pmct[weaponIndex];
			if (0 < pmct.ct.Count) {
				foreach (float time in pmct.ct) {
					atkInfos[(int)InfoType.DefaultType].attackCancelTimes.Add(time);
				}
				isSetData = true;
			}
		}
		// デフォルト値から
		if (!isSetData && defaultCancelableTimes.Length > weaponIndex) {
			foreach (float time in defaultCancelableTimes[weaponIndex]) {
				atkInfos[(int)InfoType.DefaultType].attackCancelTimes.Add(time);
			}
		}

		// Each carrying-style id gets its own 20 entries from card data, looked up with that id in
		// place of a sub type.
		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			if (id1 < (int)InfoType.Max) {
				continue;
			}
			atkInfos[id1].attackCancelTimes.Capacity = 20;
			float time = 0f;
			for (int j = 0; j <= 19; j++) {
				time = player.unit.Card.GetDefaultDataNormalAttackCancelTime(j, id1);
				atkInfos[id1].attackCancelTimes.Add(time);
			}
		}
		// The fill is finished, so spare capacity reserved above is released.
		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			atkInfos[id1].attackCancelTimes.TrimExcess();
		}
	}

	protected virtual void SetupSpecialAttackRollingCancelTimes(int weaponIndex, int cardSubType) {
		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			// Cleared before refilling, for the same reason as the normal cancel times.
			atkInfos[id].exAttackCancelTimes.Clear();
		}
		bool isSetData = false;

		CardModel.Param.ExtendData extendData = player.GetExtendData();
		// ウェポン用データがあったときキャンセルタイムをセットする
		if (extendData != null && 0 < extendData.attack.specialAttackCancelTime.Count) {
			foreach (float time in extendData.attack.specialAttackCancelTime) {
				atkInfos[(int)InfoType.DefaultType].exAttackCancelTimes.Add(time);
			}
			isSetData = true;
		// ウェポンデータがないときキャンセルタイムをセットする
		} else {
			// Card defaults give 38 entries. The loop runs from 1 to 38 but reads i-1, so entry k
			// holds the value for special action type k+1, matching the type-1 lookup in
			// CanSpecialAttack.
			atkInfos[(int)InfoType.DefaultType].exAttackCancelTimes.Capacity = 38;
			atkInfos[(int)InfoType.SpecialType].exAttackCancelTimes.Capacity = (cardSubType <= 0) ? 0 : 38;
			float time = 0f;
			for (int i = 1; i < 39; i++) {
				if (0 < cardSubType) {
					time = player.unit.Card.GetDefaultDataSpecialAttackCancelTime(i - 1, cardSubType);
					atkInfos[(int)InfoType.SpecialType].exAttackCancelTimes.Add(time);
				}
				time = player.unit.Card.GetDefaultDataSpecialAttackCancelTime(i - 1, 0);
				atkInfos[(int)InfoType.DefaultType].exAttackCancelTimes.Add(time);
			}
			isSetData = true;
		}
		// プレイヤーデータから
		if (!isSetData && Singleton<GlobalDataManager>.I.m_Player.info.expmct.Count > weaponIndex) {
			isSetData = true;
			UserInfoModel.AttackCancelTimes expmct = Singleton<GlobalDataManager>.I.m_Player.info.expmct[weaponIndex];
			foreach (float time in expmct.ct) {
				atkInfos[(int)InfoType.DefaultType].exAttackCancelTimes.Add(time);
			}
		}
		// 同じくプレイヤーデータより NomalAttackCantimetableから使い返している
		if (!isSetData && 0 < atkInfos[(int)InfoType.DefaultType].attackCancelTimes.Count) {
			atkInfos[(int)InfoType.DefaultType].exAttackCancelTimes.Add(atkInfos[(int)InfoType.DefaultType].attackCancelTimes[0]);
		}

		// Carrying-style tables get the same 38-entry layout, keyed by their own id.
		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			if (id1 < (int)InfoType.Max) {
				continue;
			}
			atkInfos[id1].exAttackCancelTimes.Capacity = 38;
			float time = 0f;
			for (int j = 1; j < 39; j++) {
				time = player.unit.Card.GetDefaultDataSpecialAttackCancelTime(j - 1, id1);
				atkInfos[id1].exAttackCancelTimes.Add(time);
			}
		}
		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			atkInfos[id1].exAttackCancelTimes.TrimExcess();
		}
	}

	public virtual void AdjustmentChareAttackTimes()
	{
		// Five charge levels are allowed by default. Only a present MentalConcentration hit data
		// can lower this.
		int unitChargeLimit = 5;
			
		AttackTable.HitData HitData = this.owner.GetHitData(Status.MentalConcentration);
		if(null != HitData)
		{
			AttackTable.HitData maxChargeLimit = this.owner.GetHitData(Status.MentalConcentrationLv2);
			bool unlock = false;
			if( null != maxChargeLimit )
			{
				// A statVal2 of 0 unlocks the full cap outright. A value of 1 unlocks it only if
				// the UnlockAbilitiy passive grants MentalConcentrationLv2, and any other value
				// leaves it locked.
				if( maxChargeLimit.statVal2 == 0 ) unlock = true;
				else if (maxChargeLimit.statVal2 == 1) {
					PassiveSkill p = player.GetPassiveSkill(PassiveSkillCategory.UnlockAbilitiy);
					unlock = p != null && p.IsUnlockAbility(PassiveSkill.UnlockAbilitiy.MentalConcentrationLv2);
				}
			}
			// When locked, the cap becomes def-1. For example, a style job gets 3-1 = 2 levels and
			// any other unit 2-1 = 1 level, so a four-entry charge list is cut to 1.
			int def = this.owner.IsStyleJob() ? 3 : 2;
			if (!unlock) {
				unitChargeLimit = Mathf.Min(unitChargeLimit, def - 1);
			}
		}
		// Only the default table is trimmed. The sub-type and carrying-style tables keep their
		// length.
		List<float> chargeTimes = atkInfos[(int)InfoType.DefaultType].chargeAttackTimes;
		if (unitChargeLimit < chargeTimes.Count) {
			chargeTimes.RemoveRange(unitChargeLimit, chargeTimes.Count - unitChargeLimit);
		}
		
		// Appends card charge times for levels 1 to 5 to each carrying-style table, skipping
		// non-positive values, so its Count is the number of configured levels.
		for( int i = 0; i < atkInfoIds.Count; i++ ) {
			int id = atkInfoIds[i];
			if ( id < (int)InfoType.Max ) {
				continue;
			}
			atkInfos[id].chargeAttackTimes.Capacity = 5;
			float time = 0;
			for( int j = 1 ; j < 6 ; j++ ) {
				time = player.unit.Card.GetDefaultDataSpecialAttackTime(j, id);
				if ( 0 < time ) {
					atkInfos[id].chargeAttackTimes.Add(time);
				}
			}
		}
		for( int i = 0; i < atkInfoIds.Count; i++ ) {
			int id = atkInfoIds[i];
			atkInfos[id].chargeAttackTimes.TrimExcess();
		}
	}

	protected virtual void SetupChargeAttackTimes(int weaponIndex, int cardSubType)
	{	
		// Starts with no charge level and no charge or attack-in-charge flags, before the
		// thresholds are rebuilt.
		chargeAttackIndex = -1;
		isChargeAttack = false;
		IsAttackInCharge = false;
		IsAttackInChargeFromStatus = false;

		int id;
		for( int i = 0; i < atkInfoIds.Count; i++ ) {
			id = atkInfoIds[i];
			atkInfos[id].chargeAttackTimes.Clear();
		}
		
		CardModel.Param.ExtendData extendData = player.GetExtendData();
		// ウェポンデータがあったときキャンセルタイムをセットする
		if (extendData != null && 0 < extendData.attack.chargeTime.Count) {
			int idx = -1;
			// Extend data maps charge levels to special action types 2 to 6. Each type found by
			// GetSpecialAttackIdx with a valid index adds one threshold, in level order.
			for (int i = 2; i <= 6; i++) {
				idx = extendData.GetSpecialAttackIdx(i);
				if (0 <= idx && extendData.attack.chargeTime.Count > (int)idx) {
					atkInfos[(int)InfoType.DefaultType].chargeAttackTimes.Add(extendData.attack.chargeTime[idx]);
				}
			}
		// ウェポンデータがないとき
		} else {
			atkInfos[(int)InfoType.DefaultType].chargeAttackTimes.Capacity = 5;
			atkInfos[(int)InfoType.SpecialType].chargeAttackTimes.Capacity = (cardSubType <= 0) ? 0 : 5;
			float time = 0f;
			// Card levels 1 to 5 are read, and non-positive times are skipped so the list holds
			// only configured levels.
			for (int i = 1; i < 6; i++) {
				if (0 < cardSubType) {
					time = player.unit.Card.GetDefaultDataSpecialAttackTime(i, cardSubType);
					if (0 < time) {
						atkInfos[(int)InfoType.SpecialType].chargeAttackTimes.Add(time);
					}
				}
				time = player.unit.Card.GetDefaultDataSpecialAttackTime(i, 0);
				if (0 < time) {
					atkInfos[(int)InfoType.DefaultType].chargeAttackTimes.Add(time);
				}
			}
			// For a bow without the released charge level, the default table is cut to
			// defaultArcherChargeLimit levels, plus one for a style job. GetRange swaps in a new
			// list, it does not trim the old one.
			if ((weaponIndex + 1 == (int)WeaponType.Bow) && !player.HasReleaseChargeLevelForBow) {
				int chargeMax = Singleton<GlobalDataManager>.I.m_Player.info.defaultArcherChargeLimit;
				if (player.IsStyleJob()) {
					++chargeMax;
				}
				if (atkInfos[(int)InfoType.DefaultType].chargeAttackTimes.Count > chargeMax) {
					atkInfos[(int)InfoType.DefaultType].chargeAttackTimes = atkInfos[(int)InfoType.DefaultType].chargeAttackTimes.GetRange(0, chargeMax);
				}
			}
		}

		// Set must time
		if( Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponIndex ) {
			chargeBestAttackBestTime	= Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponIndex].ct;
			chargeBestAttackLimitTime	= Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponIndex].lt;
		}
		else {
			chargeBestAttackBestTime = 0.0f;
			chargeBestAttackLimitTime = 0.0f;
		}
		chargeBestAttackTime = 0.0f;
		isChargeBestAttackBestTiming = false;

		// Skipped on the first call and applied on every call after it, since the flag is only set
		// below.
		if (bResetAdjustmentChareAttackTimes)
		{
			AdjustmentChareAttackTimes();
		}

		bResetAdjustmentChareAttackTimes = true;
	}

	protected virtual void SetupRollingAttackStartTimes(int weaponIndex, int cardSubType)
	{
		rollingAttackIndex = -1;

		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			// -1 marks each table as having no rolling attack until a positive time is found.
			atkInfos[id].rollingAttackStartTime = -1f;
		}
		CardModel.Param.ExtendData extendData = player.GetExtendData();
		// ウェポンデータがあったときキャンセルタイムをセットする
		if (extendData != null && 0 < extendData.attack.chargeTime.Count) {
			// With extend data, the rolling-attack type's mapped index picks the start time. An
			// invalid index falls back to the card default for index 6.
			int idx = extendData.GetSpecialAttackIdx((int)SpecialActionType.RollingAttack);
			if (0 <= idx && extendData.attack.chargeTime.Count > (int)idx) {
				atkInfos[(int)InfoType.DefaultType].rollingAttackStartTime = extendData.attack.chargeTime[idx];
			} else {
				atkInfos[(int)InfoType.DefaultType].rollingAttackStartTime = player.unit.Card.GetDefaultDataSpecialAttackTime(6, 0);
			}
		// ウェポンデータがないとき
		} else {
			if (0 < cardSubType) {
				atkInfos[(int)InfoType.SpecialType].rollingAttackStartTime = player.unit.Card.GetDefaultDataSpecialAttackTime(6, cardSubType);
			}
			atkInfos[(int)InfoType.DefaultType].rollingAttackStartTime = player.unit.Card.GetDefaultDataSpecialAttackTime(6, 0);
		}
		// Rolling attacks are enabled when either the default or the sub-type table has a positive
		// start time. Carrying-style tables do not affect the flag.
		if (0f < atkInfos[(int)InfoType.DefaultType].rollingAttackStartTime || 0f < atkInfos[(int)InfoType.SpecialType].rollingAttackStartTime) {
			rollingAttackIndex = 6;
		}

		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			if (id1 < (int)InfoType.Max) {
				continue;
			}
			// Carrying-style ids take their own card start time for index 6.
			atkInfos[id1].rollingAttackStartTime = player.unit.Card.GetDefaultDataSpecialAttackTime(6, id1);
		}
	}

	protected virtual void SetupRollingAttackEndLimitTimes(int weaponIndex, int cardSubType)
	{
		// The running post-roll window is cleared along with the per-table limits.
		RollingAttackEndTime= 0f;

		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			atkInfos[id].rollingAttackEndTimeLimit = 0f;
		}
		float time = 0f;
		// Only positive card values are stored. A table without one keeps 0, so Rolling gives it
		// no post-roll window.
		if (0 < cardSubType) {
			time = player.unit.Card.GetDefaultDataRollingDefermentTime(cardSubType);
			if (time > 0f) {
				atkInfos[(int)InfoType.SpecialType].rollingAttackEndTimeLimit = time;
			}
		}
		time = player.unit.Card.GetDefaultDataRollingDefermentTime(0);
		if (time > 0f) {
			atkInfos[(int)InfoType.DefaultType].rollingAttackEndTimeLimit = time;
		}

		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			if (id1 < (int)InfoType.Max) {
				continue;
			}
			time = player.unit.Card.GetDefaultDataRollingDefermentTime(id1);
			if (time > 0f) {
				atkInfos[id1].rollingAttackEndTimeLimit = time;
			}
		}
	}

	protected virtual void SetupChargeCompleteAttackTimes(int weaponIndex, int cardSubType)
	{
		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			atkInfos[id].AttackInChargeTimes.Clear();
		}
		// Start and end are the same type, so exactly one slot is filled and attactInChargeIndex
		// works out to 1.
		int startActionNumber = (int)SpecialActionType.AttackInCharge;
		int endActionNumber = (int)SpecialActionType.AttackInCharge;
		int attactInChargeIndex = 1 + (endActionNumber - startActionNumber);
		CardModel.Param.ExtendData extendData = player.GetExtendData();
		// ウェポンデータがあったときキャンセルタイムをセットする
		if (extendData != null && 0 < extendData.attack.chargeTime.Count) {
			int idx = -1;
			// Extend data looks the type up through GetSpecialAttackIdx. The card path below reads
			// index type-1, in a loop that runs exactly once.
			for (int i = startActionNumber; i <= endActionNumber; i++) {
				idx = extendData.GetSpecialAttackIdx(i);
				if (0 <= idx && extendData.attack.chargeTime.Count > (int)idx) {
					atkInfos[(int)InfoType.DefaultType].AttackInChargeTimes.Add(extendData.attack.chargeTime[idx]);
				}
			}
		// ウェポンデータがないとき
		} else {
			atkInfos[(int)InfoType.DefaultType].AttackInChargeTimes.Capacity = attactInChargeIndex;
			atkInfos[(int)InfoType.SpecialType].AttackInChargeTimes.Capacity = (cardSubType <= 0) ? 0 : attactInChargeIndex;
			float time = 0f;
			for (int i = startActionNumber - 1; i < endActionNumber; i++) {
				if (0 < cardSubType) {
					time = player.unit.Card.GetDefaultDataSpecialAttackTime(i, cardSubType);
					if (0 < time) {
						atkInfos[(int)InfoType.SpecialType].AttackInChargeTimes.Add(time);
					}
				}
				time = player.unit.Card.GetDefaultDataSpecialAttackTime(i, 0);
				if (0 < time) {
					atkInfos[(int)InfoType.DefaultType].AttackInChargeTimes.Add(time);
				}
			}
		}

		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			if (id1 < (int)InfoType.Max) {
				continue;
			}
			atkInfos[id1].AttackInChargeTimes.Capacity = attactInChargeIndex;
			float time = 0f;
			// Carrying-style tables read the same single index with their own id, keeping only a
			// positive time.
			for (int j = startActionNumber - 1; j < endActionNumber; j++) {
				time = player.unit.Card.GetDefaultDataSpecialAttackTime(j, id1);
				if (0 < time) {
					atkInfos[id1].AttackInChargeTimes.Add(time);
				}
			}
		}
	}

	protected virtual void SetupComboUpAfterSpecialAttack(int weaponIndex, int cardSubType)
	{
		int id;
		for (int i = 0; i < atkInfoIds.Count; i++) {
			id = atkInfoIds[i];
			atkInfos[id].comboUpAfterSpecialAttack.Clear();
		}
		int time = 0;
		// Entries 0 to 38 are stored for every table, and non-positive values become 0. This keeps
		// each position equal to special action type minus one for the lookups in the attack
		// methods.
		for (int i = 0; i < 39; i++) {
			if (0 < cardSubType) {
				time = player.unit.Card.GetDefaultDataSpecialAttackAddAttackIndex(i, cardSubType);
				if (0 < time) {
					atkInfos[(int)InfoType.SpecialType].comboUpAfterSpecialAttack.Add(time);
				} else {
					atkInfos[(int)InfoType.SpecialType].comboUpAfterSpecialAttack.Add(0);
				}
			}
			time = player.unit.Card.GetDefaultDataSpecialAttackAddAttackIndex(i,0);
			if (0 < time) {
				atkInfos[(int)InfoType.DefaultType].comboUpAfterSpecialAttack.Add(time);
			} else {
				atkInfos[(int)InfoType.DefaultType].comboUpAfterSpecialAttack.Add(0);
			}
		}

		for (int i = 0; i < atkInfoIds.Count; i++) {
			int id1 = atkInfoIds[i];
			if (id1 < (int)InfoType.Max) {
				continue;
			}
			// Carrying-style ids get the same 39 entries, keyed by their own id.
			for (int j = 0; j < 39; j++) {
				time = player.unit.Card.GetDefaultDataSpecialAttackAddAttackIndex(j, id1);
				if (time > 0) {
					atkInfos[id1].comboUpAfterSpecialAttack.Add(time);
				} else {
					atkInfos[id1].comboUpAfterSpecialAttack.Add(0);
				}
			}
		}
	}

	public override bool Thinking() {
		CharacterStateAction stateAction = owner.StateContext.CurrentState as CharacterStateAction;
		// The post-roll window only counts down outside the rolling action, so its length is
		// measured from the moment the roll ends.
		if (stateAction == null || !stateAction.IsRolling) {
			if (RollingAttackEndTime > 0f) {
				RollingAttackEndTime -= Singleton<TimeManager>.I.DeltaTime3D;				
			}
		}

		// Target choice runs before the camera and timers update, so they use this call's target.
		UpdateTarget();
		UpdateTargetEffect();

		UpdateCamera();
		UpdateComboStiffTime();
		UpdateFookTarget();

		return true;
	}

	private void UpdateFookTarget() {
		// The hook target is only maintained when the quest provides adventure skill 1.
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.GetAdventureSkill(1) == null) {
			return;
		}

		if (IsDisableThinking()) {
			return;
		}

		FookShotTarget target = ChoiceFookTarget();
		if (owner.FookTarget != target) {
			owner.FookTarget = target;
		}
	}

	private FookShotTarget ChoiceFookTarget() {
		// A dead owner, or a state where targets may not be chosen, gives no hook target.
		if (owner.IsDead()) {
			return null;
		}
		
		if (!IsValidChoiceTarget()) {
			return null;
		}
		
		return owner.GetNearestFookShotTarget(6, 120);
	}

	public override bool IsEnableLookTarget() {
		// Only these weapon types can lose auto-look. Any other weapon always returns true.
		if (player.unit.Card.WeaponType == Refer.WeaponType.Glove
			|| player.unit.Card.WeaponType == Refer.WeaponType.Spear
			|| player.unit.Card.WeaponType == Refer.WeaponType.Orb
			|| player.unit.Card.WeaponType == Refer.WeaponType.Berserker
			|| player.unit.Card.WeaponType == Refer.WeaponType.RuneSaber
			) {
			// At the top charge level of a style job, or when the accumulation-loop special action
			// refuses, the character does not turn toward the target.
			if (IsStyleJobBurstCharging()) {
				return false;
			}

			var action = owner.GetSpecialAction(Refer.SpecialActionType.AccumulationSkillLoop);
			if (action != null && !action.IsEnableLookTarget()) {
				return false;
			}
		}

		return true;
	}

	private bool IsStyleJobBurstCharging() {
		// A missing player, unit or card counts as burst charging, so IsEnableLookTarget turns
		// auto-look off instead of reading the tables.
		if (player == null || player.unit == null || player.unit.Card == null) {
			return true;
		}
		if (player.IsStyleJob() && !player.IsCarryingStyleChange()) {
			int index = GetNowAtkInfoIndex();
			int max = atkInfos[index].chargeAttackTimes.Count;
			// True only at the top level. For example, with 3 thresholds this holds when
			// chargeAttackIndex is 2.
			if (max > 0 && (max - 1) == chargeAttackIndex) {
				return true;
			}
		}
		return false;
	}

	private void UpdateTarget() {
		StageObject target = null;
		if (!IsDisableThinking()) {
			// While a charge attack is held at completion, the owner keeps facing the target each
			// update when look-target is allowed.
			if (isChargeDone && isChargeAttack && IsEnableLookTarget()) {
				owner.LookupTarget();
			}
			UpdateSensorInside();
			target = ChoiceTarget();
		}
		// On a target switch the old target's shader goes back to default before the new one is
		// set. When no target is chosen the current one is reset and lost.
		if (target != null && target != owner.TargetObject) {
			if (owner.TargetObject != null) {
				owner.TargetObject.SetupDefaultShader();
			}
			owner.SetTargetObject(target);
		}
		else if (target == null && owner.TargetObject != null) {
			owner.TargetObject.SetupDefaultShader();
			owner.LostTarget();
		}
	}

	// 攻撃タイミング調整
	private void UpdateComboStiffTime() {
		if (isDuringComboStiffTime) {
			// Counts up in DeltaTime3D. Once past ComboStiffTime the stiff period ends and the
			// timer goes back to 0, ready for the next final combo hit.
			currentComboStiffTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (currentComboStiffTimer > ComboStiffTime) {
				isDuringComboStiffTime = false;
				currentComboStiffTimer = 0f;
			}
		}
	}
		
	// 死亡した
	public override void Death() {
		base.Death();
		
		// The target is dropped and its shader reset before the charge is cleared, so no highlight
		// or charge effect stays on a dead player.
		owner.LostTarget();
		
		if( owner.TargetObject != null ) owner.TargetObject.SetupDefaultShader();
		
		ResetCharge();
	}

	protected override void OnTouch(Vector2 pos) {
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause) {
			return;
		}

		// コープのキック対策
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsSelfKickDialogEnable) {
			Singleton<CoopManager>.I.ResetSelfKickTimer();
		}

		// Multi-touch is ignored entirely, so two fingers never move or charge the player.
		if (Input.touchCount > 1) {
			// 2点タップ中
			return;
		}
			
		if (virtualStick == null) {
			return;
		}
		
		// The gameplay handling runs before the listeners are notified.
		ControlOnTouch();
		OnTouchDelegate.Invoke(pos);
	}

	protected override void OnTouchUp(Vector2 pos) {
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause) {
			return;
		}

		// Read before the menu receives the release. When the finger was on the menu, the swipe
		// from this touch is invalidated and nothing else happens.
		bool isTouchingRuneDriveMenu = this.IsTouchingRuneDriveMenu();
		CallRuneDriveOnTouchUp(pos);
		if (isTouchingRuneDriveMenu) {
			isValidSwipe = false;
			return;
		}

		// With keep-charge enabled and at least one level reached, releasing starts an automatic
		// keep instead of dropping the progress.
		if (EnableKeepCharge()) {
			StartKeepCharge();
		}

		ControlOnTouchUp();
		OnTouchUpDelegate.Invoke(pos);
	}

	protected override void OnTouchDown(Vector2 pos) {
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause) {
			return;
		}
		// Reset as soon as the game is not paused, so a swipe blocked by an earlier menu release
		// is allowed again on the next touch.
		isValidSwipe = true;

		// コープのキック対策
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsSelfKickDialogEnable) {
			Singleton<CoopManager>.I.ResetSelfKickTimer();
		}

		if (Input.touchCount > 1) {
			// 2点タップ中
			return;
		}

		// A touch that starts on a UI collider does not begin gameplay input, so the charge and
		// roll timers are not reset.
		if (UICamera.lastHit.collider != null) {
			return;
		}
	
		ControlOnTouchDown(pos);
		OnTouchDownDelegate.Invoke(pos);
	}

	protected override void OnShortTap(Vector2 pos) {
		if (CheckTapIgnore()) {
			return;
		}
		if(Input.touchCount > 1) {
			// 2点タップ中
			return;
		}
			
		// Rolling attacks are requested before the listeners hear about the tap.
		ControlonShortTapRollingAction();
		OnShortTapDelegate.Invoke(pos);
	}

	protected override void OnDFShortTap(Vector2 pos) {
		if (CheckTapIgnore()) {
			return;
		}
		// Exactly two touches are ignored here. Other double-tap input only reaches the listener.
		if(Input.touchCount == 2) {
			// 2点タップ中
			return;
		}

		OnDFShortTapDelegate.Invoke(pos);
	}

	private bool CheckTapIgnore() {
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause) {
			return true;
		}
		// Taps are ignored during a pause or when the last UI raycast hit a collider.
		if (UICamera.lastHit.collider != null) {
			return true;
		}

		return false;
	}

	protected override void OnSwipe(SwipeInfo sw) {
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause) {
			return;
		}
		if (!isValidSwipe) {
			return;
		}

		// The swipe is converted to a camera-relative ground direction before ControlOnSwipe reads
		// it for rolling or a back step.
		stickDirectionOnSwiping = GetRollingDirection(sw.direction).normalized;
			
		ControlOnSwipe();
		OnSwipeDelegate.Invoke(sw);
	}

	Vector3 GetRollingDirection(Vector3 swipeDirection) {
		Vector3 target;
		// Camera forward and right are flattened onto the XZ plane. A swipe of (1,0) therefore
		// maps to the camera's ground-level right, whatever the camera pitch.
		Vector3 forward = mainCamera.transform.TransformDirection(Vector3.forward);
		Vector3 right = mainCamera.transform.TransformDirection(Vector3.right);
		forward = new Vector3(forward.x, 0, forward.z);
		right = new Vector3(right.x, 0, right.z);
		target = swipeDirection.x * right.normalized + swipeDirection.y * forward.normalized;
		return (target);
	}

	public void SetRollingDirection(Vector3 swipeDirection) {
		stickDirectionOnSwiping = GetRollingDirection(swipeDirection).normalized;
	}
	
	// スワイプスタート
	protected override void OnSwipeStart(SwipeInfo sw) {
	}
	
	// スワイピング
	protected override void OnSwiping(SwipeInfo sw) {
		// Dragging also keeps the co-op self-kick timer from running out.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsSelfKickDialogEnable) {
			Singleton<CoopManager>.I.ResetSelfKickTimer();
		}
	}
	
	// public
	private void ControlOnTouchUp() {
		// Release does nothing for a dead owner or in snipe mode. Over the rune drive menu it only
		// hides the stick.
		if (owner.IsDead()) {
			return;
		}

		// スナイプモードでは何もしない
		if (player.IsSnipeMode()) {
			return;
		}
		if (this.IsTouchingRuneDriveMenu()) {
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		// Every special action sees the release before the charge or attack decision below.
		if (player.specialActions != null) {
			for (int i = 0; i < player.specialActions.Count; ++i) {
				player.specialActions[i].OnTouchUp();
			}
		}

		// A completed charge, or icons shown during a skill, means the release picks a skill or
		// charge attack. Otherwise the release is treated as a tap attack.
		if (isChargeDone || isShowPuniconDuringSkill) {
			// スキル入力
			for (int i = 0; i < player.specialActions.Count; ++i) {
				player.specialActions[i].OnTouchUpCharge();
			}
			
			// While a special action plays, the release only hides the icons and does not fire
			// anything.
			if (!isPlayingSpecialAction) ControlInvokeSkill();
			else {
				// ぷニコンを消したり消さなかったりする
				InvalidatePunicon();
			}
		} else {
			InvalidatePunicon();
			
			// When user control is off or the finger is on UI, the combo restarts. Movement stops
			// and the player idles only if the current state is not one of the listed states.
			if( !Singleton<StageManager>.I.IsUserControlable() || UICamera.lastHit.collider != null )
			{
				NormalAttackIndex = 0;

				bool isStop = true;
				isStop = isStop && !(owner.StateContext.CurrentState is CharacterStateAction);
				isStop = isStop && !(owner.StateContext.CurrentState is CharacterStateDamageBlast);
				isStop = isStop && !(owner.StateContext.CurrentState is CharacterStateDamageUpper);
				isStop = isStop && !owner.IsPredation();
				isStop = isStop && !(owner.StateContext.CurrentState is CharacterStateMountableCar);
				isStop = isStop && !(owner.StateContext.CurrentState is PlayerStateExtremeKnockDown);
				isStop = isStop && !(owner.StateContext.CurrentState is PlayerStateMoveOutside);
				
				if (isStop)
				{
					player.MoveSpeed	= 0f;
					player.Idle(isChargeDone);
				}
				return;
			}
			else
			{
				// 通常攻撃
				PlayAction();
			}
		}

		// Reached only after a skill or attack decision. The early returns above leave the
		// touching flags and icon timer unchanged.
		drawingPuniconTimer = 0f;
		owner.IsNowUserSwiping = false;
		owner.IsNowUserTouching = false;
	}

	public void InvalidatePunicon() {
		// An automatic charge keep keeps chargeAttackTime. Both hold timers are cleared either
		// way.
		if (!isDuringChargeKeepAuto) chargeAttackTime = 0f;

		this.currentChargeTime = 0f;
		this.currentChargeTimeForSpecialSkill = 0f;
		virtualStick.OnTouchUpArrowAction();
		virtualStick.powerController.SetSkillVisible(false);	// ぷにコンを消す
	}

	private void ControlInvokeSkill()
	{	
		// Skills fire only when the player is not in normal acting mode or is in a skill that
		// draws the icons. A starting quick-time event cancels this.
		bool isShouldInvokeSkill = this.player.ActingAction != Character.ActingActionMode.Normal || IsSkillWithDrawingPunicon();
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsStartQuickTimeEvent()) {
			isShouldInvokeSkill = false;
		}

		if (isShouldInvokeSkill && Singleton<StageManager>.I.IsUserControlable())
		{
			if (UICamera.lastHit.collider != null) {
				// The slot comes from the collider under the finger, Skill1 to Skill4 giving slots
				// 0 to 3. Any other collider leaves slotNo at -1.
				string name = UICamera.lastHit.collider.name;
				int slotNo = -1;
				switch (name) {
				case "Skill1": slotNo = 0; break;
				case "Skill2": slotNo = 1; break;
				case "Skill3": slotNo = 2; break;
				case "Skill4": slotNo = 3; break;
				}

				if (slotNo != -1) {
					int actionSkillId = -1;
					actionSkillId = player.GetSlotActionSkillId(slotNo);

					// スキル側の分岐
					if (actionSkillId >= 0 && CanDoActionSkill(slotNo, actionSkillId)) {
						ActionSkillTable.Data data = null;
						// Change skills skip the data lookup, so they take no cooldown and use no
						// use count.
						if (!player.IsChangeSkill(actionSkillId)) {
							data = player.GetCurActionSkillData(slotNo);
						}
						// A skill with a recast starts its cooldown and records the recast for the
						// gauge. If a status-based change skill was used, the slot reverts to its
						// normal skill.
						if (data != null && data.skillRecastTime > 0) {
							player.SetSkillCoolTime(slotNo);
							recastTime[slotNo] = data.skillRecastTime;

							ActionSkillTable.Data normalSkill = player.GetNormalActionSkill(slotNo);
							if (!object.ReferenceEquals(normalSkill, data) && normalSkill.IsChangeSkillByStatusType()) {
								player.ChangeActionSkillStatus(slotNo, Player.ActionSkillStatus.Normal);
								player.DeleteChangeSkillEffect();
							}
						}
						// Limited-use skills lose one use per successful fire. A use count of 0
						// stays unchanged.
						if (data != null && data.useCount > 0) {
							data.useCount--;
						}

						CharacterStateAction.SKILL_TYPE skillType = player.GetSkillType(slotNo);

						this.DoActionSkill(actionSkillId, skillType);

						return;
					}
				}
			}

			// A release away from any usable slot, with a charge level held, releases the charge
			// attack.
			if (isChargeAttack) {
				ChargeAttack();
				ResetCharge(true);
				return;
			}
		}

		// Every path that did not fire a skill ends here: charge is reset toward keep when
		// allowed, and the player stops. The player idles unless a skill is still drawing the
		// icons.
		ResetCharge(true);
		player.MoveSpeed = 0;
		if (!IsSkillWithDrawingPunicon()) {
			player.Idle(isChargeDone);
		}
	}

	private bool CanDoActionSkill(int slotNo, int actionSkillId) {

		// Change skills bypass all checks below.
		if (player.IsChangeSkill(actionSkillId)) {
			return true;
		}

		// All conditions must hold: no skill-ban status, no slot-specific invalidation (only slots
		// 0 and 1 have such flags), enough SP, no slot ban, no cooldown and no running
		// normal-skill recast.
		if ((this.owner.GetStatus(Status.SkillBan) == null)
			&& !(slotNo == 0 && this.owner.BuffParams.addParam.invalidActionSkill1)
			&& !(slotNo == 1 && this.owner.BuffParams.addParam.invalidActionSkill2)
			&& player.IsNeedSpSkill(actionSkillId)
			&& player.HasSkillSp(actionSkillId)
			&& !player.IsBanSkillBySlotNo(slotNo)
			&& !player.IsCoolTimeSkillBySlotNo(slotNo)
			&& !this.HasNormalSkillRecastTime(slotNo))
		{
			return true;
		}
		return false;
	}

	private bool HasNormalSkillRecastTime(int slotNo) {
		ActionSkillTable.Data normalSkill = player.GetNormalActionSkill(slotNo);
		// True only when the slot's normal skill has a positive recast and the slot's recast timer
		// is still running.
		if (normalSkill != null && normalSkill.skillRecastTime > 0f && player.skillRecastTimer[slotNo] > 0f) {
			return true;
		}
		return false;
	}
	
	public void DoActionSkill(int actionSkillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		// Any charge is always reset after a direct skill call, keeping levels when keep-charge
		// allows.
		this.InvokeSkill(actionSkillId, skillType);
		this.ResetCharge(true);
	}
	
	private void ControlOnTouch() {
		// Runs on each held-touch callback. Without user control the player stops and the stick is
		// hidden.
		if (!Singleton<StageManager>.I.IsUserControlable())
		{
			player.MoveSpeed = 0f;
			virtualStick.SetVirtualStickDisp(false);		
			return;
		}

		if(IsInvalidOnTouch() == true)
		{
			virtualStick.SetVirtualStickDisp(false);		
			return;
		}
		
		if( this.IsTouchingRuneDriveMenu() == true )
		{
			virtualStick.SetVirtualStickDisp(false);		
			return;
		}

		// During quick-time-event judging the player only stops. No charging or movement happens.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsJudgeQuickTimeEvent()) {
			player.MoveSpeed = 0f;
			return;
		}

		// Advances the roll window and the Idle-only icon timer before any charge logic reads
		// them.
		UpdateOnTouchTime();

		// Charge levels only progress after the basic charge has completed.
		if( isChargeDone == true ) {
			OnTouchChargeUpdate();
		}
		
		// Charge-change gauges only update while the skill icons are active.
		if( IsCharge() == true ) {
			OnTouchChangeSkillUpdate();
		}

		RunChargeOnSkill();

		// A drag below 20 units of stick distance counts as holding still, which is where charging
		// happens. Movement is handled only beyond it.
		if (virtualStick.StickDirection.magnitude < 20f) {	// マジックナンバー20は座標
			OnTouchMinRoundingOffMagnitude();
		}
		else {
			bool isMoveNow = player.ActingAction == Character.ActingActionMode.Normal;
			// In normal acting mode without control permission the touch is ignored, and the stick
			// is not shown.
			if (isMoveNow && !CanControll) {
				return;
			}
			
			virtualStick.IsCharging = false;

			virtualStick.UpdatePowerStick();

			// Speed sources take priority in this order: direction-only input (no movement at
			// all), blocked override speed, operable rush, the override base speed with
			// coefficients, accelerated motion, then the normal player speed.
			if (isMoveNow && CanControll) {
				if (owner.IsInputDirectionOnly) {
					return;
				}
				else if (owner.IsBlockOverrideSpeed) {
					owner.MoveSpeed = owner.BeforeSetSpeed;
				} else if (owner.IsOperableRush) {
					owner.MoveSpeed = owner.GetOperableRushSpeed();
				}
				else if (0 < OverrdeBaseMoveSpeed) {
					float speed = OverrdeBaseMoveSpeed * owner.MoveSpeedCoefficient * owner.CarryingSpeedCoefficient;
					
					owner.MoveSpeed = speed * GetPlayerMoveSpeedRate();
				} else if (IsAcceleratedMotion) {
					owner.MoveSpeed = GetMoveAccelerationSpeed();
				}
				else {
					owner.MoveSpeed = GetPlayerMoveSpeed();
				}
				
				owner.IsNowUserSwiping	= true;
				owner.IsNowUserTouching	= true;

				// FixedRotation keeps the current facing and target rotation even though a
				// direction was input.
				if (!FixedRotation) {
					owner.MoveDirection		= GetMoveVector().normalized;
					owner.TargetRotate		= Util.LookRotation(owner.MoveDirection);
				}
				
				// FixedPosition zeroes the speed after it was chosen, so the character turns
				// without moving.
				if (FixedPosition) {
					owner.MoveSpeed = 0f;
				} else if( CanPlayingSkillNormalMove ) {
					owner.UpdatePosition();
				}else{
					owner.SetMoveUniformlyByDirectCall(owner.MoveSpeed,false);
				}
			}
			else {
				// Outside normal acting mode, a single non-controllable special action blocks the
				// move for this update.
				for (int i = 0; i < player.specialActions.Count; ++i) {
					if (!player.specialActions[i].IsControllable()) {
						return;
					}
				}
				Move();
			}
			
			// スティックを表示する
			if( virtualStick.IsDispVirtualStick == false ) {
				virtualStick.SetVirtualStickDisp(true);
			}
		}
	}

	private int GetChargeIdxLimit(int idx) {
		// Returns how many charge levels can currently be reached. By default this is the full
		// threshold count.
		var chargeTimes = atkInfos[idx].chargeAttackTimes;
		int chargeTimesInfoCount = chargeTimes.Count;
		if (player != null) {
			var accumulationSkill = player.GetSpecialAction(Refer.SpecialActionType.AccumulationSkillLoop);
			if (accumulationSkill != null) {
				// The accumulation-loop special action may override the count with any
				// non-negative value.
				int maxEx = accumulationSkill.GetChargeMax(this, chargeTimesInfoCount);
				if (0 <= maxEx) {
					chargeTimesInfoCount = maxEx;
				}
			}
			else if (player.unit.Card.GetDefaultData(DefaultSettingOther.GaugeSkillType, player.CurrentWeaponSubType) == 1 && player.burstSkillGaugeController != null && !player.burstSkillGaugeController.CanPlay && chargeTimesInfoCount - 1 >= 0
				&& !player.IsCarryingStyleChange()) {
					// For gauge-skill type 1 with the burst not ready and no carrying style, the
					// last level is held back. For example, 4 thresholds give a limit of 3.
					chargeTimesInfoCount--;
			}
		}

		return chargeTimesInfoCount;
	}

	private float CalcChargeReducePercentage () {
		// The result is 1 minus the reduction rate, floored at 0.1. A rate of 0.3 gives 0.7, while
		// a rate of 0.95 would give 0.05 and is raised to 0.1.
		return (1.0f - player.ReduceChargeTimeRate <= REDUCE_CHARGE_RATE_MAX) ? REDUCE_CHARGE_RATE_MAX : 1.0f - player.ReduceChargeTimeRate;
	}

	private void OnTouchChargeUpdate() {
		// Any special action that refuses charge attacks stops all progression in this update.
		for (int i = 0; i < player.specialActions.Count; i++) {
			if (!player.specialActions[i].CanChargeAttack()) {
				return;
			}
		}
		int	currentAtkInfoIndex = GetNowAtkInfoIndex();
		int idx = GetChargeIdxLimit(currentAtkInfoIndex);
		// A next level exists while the limit is above index+1. For example, at index -1 with a
		// limit of 3, level 0 is next.
		if( idx > chargeAttackIndex+1) {	// +1はマジックナンバー
			if (0.0f < atkInfos[currentAtkInfoIndex].chargeAttackTimes[chargeAttackIndex+1]) {

				if( player.IsPlayEffect(EffectManager.Effect.Charging) == false )
				{				
					player.PlayEffect( EffectManager.Effect.Charging, player.name, Vector3.zero);
				}
				
				// 減らす計算
                float reduceChargeTime	= atkInfos[currentAtkInfoIndex].chargeAttackTimes[chargeAttackIndex+1] * CalcChargeReducePercentage();
				
				// The threshold is the table time times the reduction multiplier. With 1.0s and a
				// 0.7 multiplier, the level rises on the first update after chargeAttackTime
				// passes 0.7.
				if( reduceChargeTime < chargeAttackTime )
				{
					isChargeAttack = true;

					// The timer restarts from 0 for the next level, and both the special actions
					// and the player gauge are told the new index.
					chargeAttackIndex++;	// +1はマジックナンバー

					chargeAttackTime = 0;
					
					// パッシブとかはこっち
					for( int i = 0 ; i < player.specialActions.Count ; ++i ) {
						player.specialActions[i].OnIncrementsChargeAttackIndex(chargeAttackIndex);
					}
					
					// プレイヤー用ゲージとか点滅エフェクトはあっち
					player.SetChargeAttackMode(true, chargeAttackIndex, true, isChargeDoneOnSkill, atkInfos[currentAtkInfoIndex].chargeAttackTimes.Count );
				}
				
				chargeAttackTime += Singleton<TimeManager>.I.DeltaTime3D;
			}
		}
		else {
			// At the reachable maximum the charging effect stops and no further time builds up.
			player.StopEffect( EffectManager.Effect.Charging );
		}

		if( atkInfos[currentAtkInfoIndex].AttackInChargeTimes.Count > 0 ) {
			if (0.0f < atkInfos[currentAtkInfoIndex].AttackInChargeTimes[0]) {
				float time	= atkInfos[currentAtkInfoIndex].AttackInChargeTimes[0];
			
				// Attack-in-charge fires once when the held time passes the threshold.
				// IsAttackInCharge blocks repeats until a full reset.
				if((time < attackInChargeTime) && (IsAttackInCharge == false)) {
					AttackInCharge();
				}
			
				attackInChargeTime += Singleton<TimeManager>.I.DeltaTime3D;
			}
		}
		
		chargeBestAttackTime	+= Singleton<TimeManager>.I.DeltaTime3D;
		
		// エフェクトOn/Off
		if( 0.0f < chargeBestAttackBestTime 
		   && 0.0f < chargeBestAttackLimitTime ) {
			
			// The best-timing effect plays once on entering the window between the best time and
			// the limit, and stops outside it. Both bounds must be positive for either to happen.
			if (chargeBestAttackBestTime <= chargeBestAttackTime
				&& chargeBestAttackLimitTime >= chargeBestAttackTime ) {
				if( isChargeBestAttackBestTiming == false ) {
					isChargeBestAttackBestTiming = true;
					
					player.PlayEffect( EffectManager.Effect.ChargeBestTime, player.name, Vector3.zero);
				}
			} else {
				isChargeBestAttackBestTiming = false;
				player.StopEffect( EffectManager.Effect.ChargeBestTime );
			}
		}
	}

	private void OnTouchChangeSkillUpdate() {
		for (int i = 0; i < (int)ActionSkillTable.Slot.MAX; i++) {
			// Handicap-banned slots and empty slots get no gauge updates.
			if (player.handicapParam.IsHandicapSkillBanned && player.IsBanSkillBySlotNo(i)) {
				continue;
			}
			ActionSkillTable.Data normalSkill = player.GetCurActionSkillData(i);
			if (normalSkill == null) {
				continue;
			}

			float recastTimer = player.skillRecastTimer[i];
			bool isReacast = recastTimer > 0f;
			// A tracked recast that has ended restores the icon and clears the gauge, and
			// recastTime goes back to -1.
			if (!isReacast && recastTime[i] > 0) {
				SetPunicon(true, i, normalSkill.skillId);
				virtualStick.ResetRecastGauge(i);
				recastTime[i] = -1f;
			}
			if (isReacast) {
				// On the first update of a recast, the changed skill's recast time is used,
				// falling back to the normal skill's.
				if (recastTime[i] <= 0) {
					ActionSkillTable.Data changeSkill = player.GetActionSkillData(i, Player.ActionSkillStatus.Changed);
					if (changeSkill != null) {
						recastTime[i] = changeSkill.skillRecastTime;
					}
					if (recastTime[i] <= 0) {
						recastTime[i] = normalSkill.skillRecastTime;
					}
				}
				if (recastTime[i] > 0 && !normalSkill.useCoolTime) {
					// The gauge shows the remaining fraction. For example, 3s left of a 10s recast
					// gives 0.3, never below 0.
					float newTime = Mathf.Max(recastTimer / (float)recastTime[i], 0f);
					bool isSpecial = player.IsNeedSpSkill((normalSkill).skillId) && player.HasSkillSp((normalSkill).skillId);
					virtualStick.UpdateRecastGauge(i, newTime, isSpecial);
				}
			}
			else if (normalSkill.IsChangeSkillCharge()) {
				// Charge-change only proceeds when the changed skill exists and has SP, still has
				// uses, and, for charisma skills, when at least one summon player is enabled.
				if (normalSkill.changeSkillId == 0 || !player.IsNeedSpSkill(normalSkill.changeSkillId) || !player.HasSkillSp(normalSkill.changeSkillId)) {
					continue;
				}
				ActionSkillTable.Data changeSkill = Util.GetActionSkillTableData(normalSkill.changeSkillId);
				if (changeSkill != null) {
					if (changeSkill.useCount == 0) {
						continue;
					}
					else if (changeSkill.IsCharismaSkill && Singleton<CharacterManager>.I.GetEnableSummonPlayers().Count <= 0) {
						continue;
					}
				}
			
				float changeTime = normalSkill.changeSkillChargeTime;
				if (changeTime <= 0) {
					continue;
				}
				if (!player.IsChargeChangeActionSkill(i, normalSkill)) {
					// When the slot is not being charged, any partial progress is discarded. If it
					// had already passed the change time, its frame reverts.
					if (chargeSkillTimer[i] > 0) {
						if (chargeSkillTimer[i] > changeTime) {
							virtualStick.ChangeSpecialSkillFrame(i, false, player.IsSkillBan(i));
						}
						virtualStick.HideGauge(i);
						chargeSkillTimer[i] = 0;
					}
					continue;
				}
			
				chargeSkillTimer[i] += Singleton<TimeManager>.I.DeltaTime3D;
			
				// Gauge fill is the timer over the change time, capped at 1.
				float chargeRate = Mathf.Min(chargeSkillTimer[i] / changeTime, 1f);
				virtualStick.UpdateChargeGauge(i, chargeRate);
			
				// Past the change time the slot switches to its changed skill, plays the effect
				// and refreshes the icons and frame.
				if (chargeSkillTimer[i] > changeTime) {
					player.ChangeActionSkillStatus(i);
					player.PlayEffectFollow(QuestGenerateModel.ActionSkill.ChargeChangeSkillPlayerEffectId);
					SetSkillCategoryIcon();
					virtualStick.ChangeSpecialSkillFrame(i, true, player.IsSkillBan(i));
				}
			}
		}
	}

	public void ResetChargeSkillTimer(int slot) {
		chargeSkillTimer[slot] = 0f;
	}

	private float GetChargeTime () {
		// Priority: advanced lancer guard, then lancer improvement, then sword guard, otherwise
		// ChargeShortTime.
		float chargeBeginTime = ChargeShortTime;
		if (player.AdvLancerGuardEnable) {
			// For the advanced lancer, state id 0, or a current skill that maps to a normal
			// attack, uses the combo charge time. Other skill states use the plain charge time.
			if (player.StateContext.CurrentState.GetID() == 0 || player.GetNormalAttackSkillIndex(player.GetCurrentSkillId())!= -1	) {
				// プレイヤー状態がDefaultか、スキルから計算可能なときはスキルの通常行動の判定
				chargeBeginTime = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algComboChargeTime;
			}
			else {
				// スキル状態のときはチャージ行動
				chargeBeginTime = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algChargeTime;
			}
		}
		else if (player.LancerImproveEnable) {
			chargeBeginTime = Singleton<GlobalDataManager>.I.m_Player.info.chargeJustGurdTime;
		}
		else if (player.SwordGuardEnable) {
			chargeBeginTime = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardChargeTime;
		}
		return chargeBeginTime;
	}

	private bool EnableKeepCharge() {
		// Keeping needs at least one reached level as well as the player's keep-charge ability.
		return player.EnableKeepCharge && chargeAttackIndex != -1;
	}

	private void StartKeepCharge() {
		// Carrying-style change does not start the automatic keep.
		if (!player.IsCarryingStyleChange()) {
			isDuringChargeKeepAuto = true;
		}
	}

	public void ClampChargeIndexUnderBurst() {
		int index = GetNowAtkInfoIndex();
		int max = atkInfos[index].chargeAttackTimes.Count;
		// At the top level the charge is knocked down one level. Below it nothing changes. For
		// example, 3 thresholds at index 2 drop to 1.
		if (chargeAttackIndex + 1 == max) {
			DecreaseCharge(index);
		}
	}

	private void DecreaseCharge(int attackInfoIndex) {
		chargeAttackIndex--;
		// Falling below level 0 clears the whole charge instead of leaving a negative index.
		if (chargeAttackIndex < 0) {
			ResetCharge(false);
		}
		else {
			// The timer is set to the reduced threshold of the level now held, and special actions
			// and the gauge are told about the decrement.
			float reduceChargeTime = atkInfos[attackInfoIndex].chargeAttackTimes[chargeAttackIndex] * CalcChargeReducePercentage();

			chargeAttackTime = reduceChargeTime;
			
			for (int i = 0; i < player.specialActions.Count; ++i) {
				player.specialActions[i].OnDecrementsChargeAttackIndex(chargeAttackIndex);
			}
			player.SetChargeAttackMode(true, chargeAttackIndex, true, true, atkInfos[attackInfoIndex].chargeAttackTimes.Count);
		}
	}

	private void StartPuniconAnime() {
		// Shows the icons, refreshes the category icons, clears the stick's charging motion and
		// then applies per-slot icon states through SetPunicon.
		virtualStick.powerController.SetSkillVisible(true);
		SetSkillCategoryIcon();
		virtualStick.OnTouchUpArrowAction();
		virtualStick.IsCharging = false;
		virtualStick.StartPuniconAnime();
		SetPunicon();
	}

	private bool IsEnableChargeOnPlayerState() {
		// Charging needs an ongoing touch and a player that is neither returning nor appearing.
		bool result = this.virtualStick.IsDuringTouch && !(
			this.player.IsReturning || this.player.IsAppearing);
		var oState = this.player.StateContext.CurrentState as CharacterStateAction;
		// Glove and rod users cannot charge while in a special-action skill.
		if (oState != null && oState.SkillId != -1 && this.player.EquipWeapon != null) {
			switch (this.player.EquipWeapon.type) {
				case WeaponType.Glove: 
				case WeaponType.Rod:
					result = result && !this.player.IsSpecialActionSkill(oState.SkillId);
					break;
			}
		}
		return result;
	}

	/// <summary>
	/// 各種状態を見てチャージを行って良いか判定を行う
	/// </summary>
	/// <returns>チャージ可能か</returns>
	private bool IsEnableCharge() {
		// A player carrying something cannot charge.
		if (player.isCarrying()) {
			return false;
		}

		// Ballista, car and move-outside states never allow charging.
		Character.StateID stateId = (Character.StateID)this.owner.StateContext.CurrentState.GetID();
		switch (stateId) {
			case Character.StateID.OnMountableBallista:
			case Character.StateID.OnMountableCar:
			case Character.StateID.MoveOutside:
				return false;
		}

		// If a special action forbids charging, the charge is also fully reset, not just paused.
		if (this.player.specialActions != null
			&& this.player.specialActions.Count > 0
			&& !SpecialAction.CanCharge(this.player.specialActions, this)) {
			ResetCharge(false);
			return false;
		}

		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsStartQuickTimeEvent()) {
			return false;
		}
		
		return true;
	}

	private void RunChargeOnActionSkill() {
		// This path only applies in normal acting mode with control permission.
		bool isMoveNow = player.ActingAction == Character.ActingActionMode.Normal;
		if (isMoveNow && CanControll) {
			player.IsNowUserTouching = true;

			// For skills that draw icons, holding past the charge time shows the icons once.
			// Before that the stick plays its charging motion.
			if (IsSkillWithDrawingPunicon() && !isShowPuniconDuringSkill) {
				float chargeTime = this.GetChargeTime();
				
				if (currentChargeTimeForSpecialSkill > chargeTime) {
					isShowPuniconDuringSkill = true;
					StartPuniconAnime();
				}
				else{
					// チャージモーションを有効にする
					virtualStick.IsCharging = true;
				}

				currentChargeTimeForSpecialSkill += Singleton<TimeManager>.I.DeltaTime3D;

				if (virtualStick.powerController.IsSkillActive()) {
					SetPuniconColor();
				}
			}
		}
	}

	private void RunChargeOnNormalSkill() {
		// Charging inside a skill requires every gate below: charge allowed, normal acting mode
		// with control, in-skill charging on, not yet charged, and a suitable player state.
		if (!IsEnableCharge()) {
			return;
		}

		bool isMoveNow = player.ActingAction == Character.ActingActionMode.Normal;
		if (!isMoveNow || !CanControll) {
			return;
		}

		if (!player.IsEnableChargeInSkill) {
			return;
		}

		if (isChargeDone) {
			// もともと溜め状態にある
			return;
		}

		if (!IsEnableChargeOnPlayerState()) {
			return;
		}

		currentChargeTime += Singleton<TimeManager>.I.DeltaTime3D;
		
		float chargeTime = this.GetChargeTime();
		// Uses the same check-after-add timing as the idle charge. Completion marks the charge as
		// done during a skill and restarts the combo.
		if (currentChargeTime <= chargeTime) {
			return;
		}

		isChargeDone		= true;	// ここtrueにすると、ためアクションに移行するみたい
		isChargeDoneOnSkill = true;
		player.OnSkillChargeEnter(true);
		
		NormalAttackIndex	= 0;
	}

	private void RunChargeOnSkill() {
		// Both in-skill charge paths are skipped unless the player allows charging in skills.
		if (!player.IsEnableChargeInSkill) {
			return;
		}

		RunChargeOnActionSkill();
		RunChargeOnNormalSkill();
	}

	/// <summary>
	/// タッチしているが、現在の座標とタップした座標の乖離が小さすぎるので何もしない
	/// </summary>
	private void OnTouchMinRoundingOffMagnitude() {
		// Accelerated motion keeps its current speed here. Any other motion stops when the stick
		// is near its centre.
		if (IsAcceleratedMotion) {
		}
		else{
			player.MoveSpeed = 0f;	
		}

		if (!IsEnableCharge()) {
			return;
		}

		bool isMoveNow = player.ActingAction == Character.ActingActionMode.Normal;
		// In normal acting mode with control, only the icon-drawing skill charge may run, and only
		// when in-skill charging is off. The ordinary charge below is skipped.
		if (isMoveNow && CanControll) {
			if (!player.IsEnableChargeInSkill) {
				RunChargeOnActionSkill();
			}
			return;
		}

		// チャージ開始待ちのキャラのときに処理を行う
		if (!isChargeDone
			&& (this.IsEnableChargeOnPlayerState()))
		{
			// A parry special action, when one is present, supplies its own charge time in place
			// of GetChargeTime.
			float chargeTime = this.GetChargeTime();
			// 現在装備しているウェポンとスペシャルによってチャージ時間上書き
			if (player.specialActions != null && player.specialActions.Count > 0) {
				SpecialActionParry parry = player.GetSpecialAction<SpecialActionParry>(20);
				if (parry != null) {
					chargeTime = parry.GetChargeTime();
				}
			}

			// ここでタイミングが始まる
			if(currentChargeTime > chargeTime)
			{
				// Completion marks the charge done, enters skill charge and turns on shielding.
				isChargeDone	= true;	// ここtrueにすると、ためアクションに移行するみたい

				player.OnSkillChargeEnter(true);
				player.SetShielding(true);

				// スペシャルでAttackInChargeは無効化できるので、AttackInChargeをなしにする用
				bool canChargeDoneIdle = true;
				// Any special action that refuses a charge-done idle stops the idle transition
				// below.
				for(int i=0 ; i<player.specialActions.Count ; ++i) {
					SpecialAction action = player.specialActions[i];
					if(!action.CanChargeDoneIdle(this)) {
						canChargeDoneIdle = false;
						break;
					}
				}

				// プニコンを出したりアイドリングに遷移したり
				if(!isPlayingSpecialAction)
				{
					if (canChargeDoneIdle) {
						player.Idle(isChargeDone);
					}
				}
					
				// Under carrying-style change, the icon animation and the specials' charge start
				// are skipped.
				if (!player.IsCarryingStyleChange()) {
					// バースト中はドラムがないのでチャージチャレンジしない
					StartPuniconAnime();
					
					// Specialに対し溜め開始を促す
					for (int i = 0; i < player.specialActions.Count; ++i) {
						SpecialAction action = player.specialActions[i];
						action.ChargeStartAction(this);
					}
				}

				NormalAttackIndex = 0;
			}
			else	// チャージモーション中
			{
				// チャージモーションを有効にする
				virtualStick.IsCharging = true;
			}

			// The time is added after the check, so completion comes one update late. With a 0.18s
			// charge time and 0.05s steps, 0.20 is reached on the fourth update and detected on
			// the fifth.
			currentChargeTime += Singleton<TimeManager>.I.DeltaTime3D;
		}

		// While icons are active their colours are refreshed each update.
		if( virtualStick.powerController.IsSkillActive() == true ) {
			SetPuniconColor();
		}
	}

	// public
	private void ControlOnTouchDown(Vector2 pos) {
		// A touch without user control only stops the player, and the charge state from earlier is
		// left in place.
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed	= 0f;
			return;
		}
		
		// Charge levels survive the new touch when keep-charge is enabled. The roll window and
		// charge flags restart for this touch.
		ResetChargeAttack(player.EnableKeepCharge);

		currentEnableRollingTime = 0f;
		isChargeDone = false;
		isShowPuniconDuringSkill = false;

		player.OnSkillChargeExit(true, !player.EnableKeepCharge);	// プレイヤー状態をもとに。。
		player.SetShielding(false);
		isChargeDoneOnSkill = false;
	}
	
	private void ControlOnSwipe() {
		if (!Singleton<StageManager>.I.IsUserControlable()) {
			player.MoveSpeed = 0f;
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		// An active action-skill rolling cancel lets the swipe through even when touch input is
		// otherwise invalid.
		if (IsInvalidOnTouch()==true && !player.actionSkillRollingCancel.isActive)
		{
			virtualStick.SetVirtualStickDisp(false);		
			return;
		}

		if( this.IsTouchingRuneDriveMenu() == true )
		{
			virtualStick.SetVirtualStickDisp(false);		
			return;
		}
		if (owner.IsDead()) {
			return;
		}
		//チャージ中は　攻撃も特性にもなれませ
		if (isChargeDone) {
			return;
		}

		// タッチ経過時間を加算せよ
		if (currentEnableRollingTime > EnableRollingTime) {
			return;
		}

		// タッチしたままのスワイプは何もしない
		if( !virtualStick.IsDuringTouch ) {
			bool isBackStep = TryToBackStep();
			if(!isBackStep){
				TryToRolling();
			}
		}
	}

	public void TryToRolling () {
		Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch (stateId) {
		case Character.StateID.Action: {
				CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
				// In an action, only a non-rolling skill is considered. A normal attack rolls if
				// cancellable or reserves the roll, and an action skill rolls only through an
				// active rolling cancel.
				if (oState.SkillId != -1
				    && !oState.IsRolling
					) {
					if (!player.IsActionSkill(oState.SkillId)) {
						if (IsCancelableActionStateToRolling()) {
							Rolling();
						}
						else {
							// ロール可能になったら、かみつく。。
							IsInvokeNextRolling = true;
						}
					}
					else if (player.actionSkillRollingCancel.isActive) {
						player.actionSkillRollingCancel.PlayEffect();
						PlayActionAfterSkillCancel();
					}
				}
			}
			break;

			// These states never roll.
			case Character.StateID.ExtremeKnockDown:
			case Character.StateID.MoveOutside:
			case Character.StateID.DamageBlast:
			case Character.StateID.DamageUpper:
			case Character.StateID.MoveStraight:
			case Character.StateID.Predation:
				break;
			case Character.StateID.OnMountableCar: {
					CharacterStateMountableCar mount = (owner.StateContext.CurrentState as CharacterStateMountableCar);
					// On a mounted car, rolling depends on the mount's own permission.
					if(mount.IsCanRolling) {
						Rolling();
					}
				}
				break;
		default:
			Rolling();
			break;
		}
	}

	private void PlayActionAfterSkillCancel() {
		// After a skill cancel the follow-up is either a plain roll or a forced action skill.
		// Other cancel types do nothing more.
		switch (player.actionSkillRollingCancel.GetCancelAfterType()) {
			case ActionSkillRollingCancel.ActionAfterSkillCancelType.Avoid:
				Rolling();
				break;
			case ActionSkillRollingCancel.ActionAfterSkillCancelType.PlayActionSkill:
				player.PlayForceActionSkillByOAT(player.actionSkillRollingCancel.changeActionId);
				break;
		}
	}

	// ロール回避
	public void Rolling() {
		// Rolling clears the roll reservation and restarts the combo, and anything carried is
		// dropped first.
		IsInvokeNextRolling = false;
		NormalAttackIndex	= 0;

		if (player.isCarrying()) {
			player.RemoveCarrying();
		}
		
		float dir = 1.0f;
		// Confusion reverses the swipe direction. The rotation is applied to the transform at
		// once, not eased.
		if( player.IsConfusion() ) dir = -1.0f;
		
		player.TargetRotate	= Util.LookRotation(stickDirectionOnSwiping * dir);
		player.transform.rotation = player.TargetRotate;
		
		int skillId = player.GetRollingSkillId();
		
		specialActionType	= SpecialActionType.Avoidance;

		CharacterStateAction state;
		// A skill-table entry is played as a skill. Otherwise the card's named rolling action is
		// played in normal acting mode.
		if ( ActionSkillTable.Datas.ContainsKey(skillId) ) {
			state = player.Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE);
		} else {
			string name = player.unit.Card.GetRollingActionName(skillId);
			state = player.PlayActionPath( name, Character.ActingActionMode.Normal, true );
		}

		// The resulting state is marked as rolling with thinking off, and the roll start position
		// is saved. The post-roll attack window comes from the active table.
		state.IsRolling = true;
		state.isThinkingValid = false;
		player.isRoll = true;
		player.beforeRollPos = player.myTransform.position;
		RollingAttackEndTime = atkInfos[GetNowAtkInfoIndex()].rollingAttackEndTimeLimit;

		OnRollingDelegate.Invoke();
	}

	private bool IsCancelableActionStateToRolling() {
		CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;

		// Action skills can never be cancelled into a roll here.
		if (owner.IsActionSkill(oState.SkillId)) {
			return false;
		}

		if (oState.SkillType == CharacterStateAction.SKILL_TYPE.ADVENTURE_SKILL) {
			if (oState.Timer <= adventureSkillCanelableTime) {
				return false;
			}
			return true;
		}

		int id = -1;

		// For a style job in its accumulation-loop skill, a card cancel time of 0 or more decides
		// on its own. A negative value falls through to the checks below.
		if (owner.IsStyleJob()) {
			id = player.GetSpecialAttackSkillIdFromType(SpecialActionType.AccumulationSkillLoop);
			if (id == oState.SkillId) {
				float time = player.unit.Card.GetDefaultData(DefaultSettingOther.GaugeSkillCancelTime, player.CurrentWeaponSubType);
				// 上位のCardDataから値を持ってきているので-1を特殊値に使う
				if (time >= 0f) {
					return (oState.Timer > time);					
				}
				// 下記の処理に引き継ぐ
			}
		}

		// RuneSaber outside carrying-style change can always roll-cancel.
		if (player != null && player.unit != null && player.unit.Card != null
			&& player.unit.Card.WeaponType == WeaponType.RuneSaber && !player.IsCarryingStyleChange())
		{
			return true;
		}

		int index	= GetNowAtkInfoIndex();
		
		// 特殊行動？の判定
		id = player.GetSpecialAttackSkillIdFromType(specialActionType);
		// If the current state is the recorded special action's skill, its extend-data or type-1
		// cancel time decides. A missing entry or the None type blocks the roll.
		if (id == oState.SkillId) {
			if (SpecialActionType.None == specialActionType) {
				return false;
			}
			int no				= 0;
			CardModel.Param.ExtendData extendData	= player.GetExtendData();
			if (extendData != null && 0 < extendData.attack.specialAttackCancelTime.Count
				&& !player.IsCarryingStyleChange()) {
				no = extendData.GetSpecialAttackIdx((int)specialActionType);
			} else {
				no = ((int)specialActionType) - 1;
			}

			if (no < 0
				||atkInfos[index].exAttackCancelTimes.Count <= no
				) {
				return false;
			}
			if (index >= 0 && oState.Timer <= atkInfos[index].exAttackCancelTimes[no]) {
				return false;
			}
			return true;
		}
		
		// Otherwise the normal attack's cancel time applies. For example, with
		// attackCancelTimes[2] = 0.3 and a timer of 0.25 after step 2, the roll is refused.
		if (atkInfos[index].attackCancelTimes.Count <= rollingNormalAttackIndex)
			return false;

		if (oState.Timer <= atkInfos[index].attackCancelTimes[rollingNormalAttackIndex]) {
			return false;
		}
		
		return true;
	}

	// バックステップ判定
	bool TryToBackStep(){
		// A back step needs a target, an available back-step special attack and a current normal
		// attack.
		if (player == null || player.TargetObject == null) {
			return false;
		}

		//　バックステップを使おうとしてる
		if (!CanSpecialAttack(SpecialActionType.BackStep)) {
			return false;
		}

		// 通常攻撃中かチェック
		bool isNormalAttack = false;
		Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();
		if (stateId == Character.StateID.Action){
			CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
			if (oState.SkillId != -1 && InGameUtility.IsNormalAttack(oState.SkillId)) {
				isNormalAttack = true;
			}
		}
		if(!isNormalAttack){
			return false;
		}

		Vector3 otherDir = player.TargetObject.myTransform.position - player.myTransform.position;
		otherDir.y = 0;

		// バックステップ判定角度
		int effectiveSize = 45;
		// データから取得する場合
		int tempUseSize;
		// The judge angle defaults to 45 and is replaced by card data only when it lies within 0
		// to 180.
		if(player.unit != null && player.unit.Card != null){
			tempUseSize = player.unit.Card.GetDefaultData(DefaultSettingOther.BackStepJudgeAngle, player.CurrentWeaponSubType);
			// データから取得値を使うかどうか（通常攻撃のため０以上であることの判定必要）
			if(0 <= tempUseSize && tempUseSize <= 180)
			{
				effectiveSize = tempUseSize;
			}
		}

		// The threshold is angle/90 - 1. At 45 this gives -0.5, so a swipe more than 120 degrees
		// away from the target direction triggers a back step. At 0 the threshold is -1, which the
		// dot product can never fall below.
		float fMinter = Mathf.Clamp(effectiveSize / 90.0f - 1.0f, -1.0f, 1.0f);
		// 内積で判定する
		float dot = Vector3.Dot(otherDir.normalized, stickDirectionOnSwiping.normalized);
		if(dot < fMinter) {
			BackStep();
			return true;
		}
		return false;
	}

	// バックステップ
	void BackStep() {
		// The roll reservation is cleared even when no back-step skill exists. The type is
		// recorded only after the attack is invoked.
		IsInvokeNextRolling = false;

		int skillId = player.GetSpecialAttackSkillIdFromType(SpecialActionType.BackStep);
		if (0 < skillId) {
			InvokeSpecialAttack(skillId);
			SpecialActionType = SpecialActionType.BackStep;
		}
	}

	public bool CanSpecialAttack(SpecialActionType type) {
		// None is never available. Availability means a positive cancel time in the active table.
		if (type == SpecialActionType.None) {
			return false;
		}

		int index = GetNowAtkInfoIndex();
		int no = 0;
		CardModel.Param.ExtendData extendData = player.GetExtendData();
		// The table position comes from extend data when present and not in carrying-style change,
		// otherwise from type-1.
		if (extendData != null && 0 < extendData.attack.specialAttackCancelTime.Count
			&& !player.IsCarryingStyleChange()) {
			no = extendData.GetSpecialAttackIdx((int)type);
		} else {
			no = ((int)type) - 1;
		}

		List<float> limitTimes = atkInfos[index].exAttackCancelTimes;
		if (no < 0
			|| limitTimes.Count <= no
			) {
			return false;
		}
		if (index >= 0 && 0f < limitTimes[no]) {
			return true;
		}

		return false;
	}

	public void SetSkillCategoryIcon() {
		// Refreshes the category icon of every slot. Empty slots keep their previous icon.
		for (int i = 0; i < (int)ActionSkillTable.Slot.MAX; i++) {
			this.SetSkillCategoryIcon(i);
		}
	}
	
	public void SetSkillCategoryIcon(int slotNo) {
		int actionSkillId = player.GetSlotActionSkillId(slotNo);
		if (actionSkillId >= 0) {
			virtualStick.powerController.SetSkillCategoryIcon(slotNo, GetSlotActionSkillCategory(slotNo));
		}
	}
	
	protected override void Move()
	{
		// ミファールのチャージ攻撃もここの判定を回避する
		if ((int)Character.StateID.PlayingSkillNormalMove == owner.StateContext.CurrentState.GetID()) {
			owner.MoveSpeed = GetPlayerMoveSpeed();
		} else {
			Move( isChargeDone );
			
			// ベルセルク的な判定がくるはず
			if( player != null ) {
				// Non-berserker players lose the saved combo index whenever they move.
				if( player.IsBerserker() == false ) {
					tmpNormalAttackIndex	= 0;
				}
			}
		}

		// Movement always restarts the combo.
		NormalAttackIndex	= 0;
	}

	protected override float GetPlayerMoveSpeed() {
		// Returns the base speed unchanged.
		float speed = base.GetPlayerMoveSpeed();
		
		return speed;
	}

	// private
	private void PlayAction()
	{
		Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();

		// A tap in Move or MoveOutside only idles the player. Any other state selects an attack.
		switch (stateId) {
		case Character.StateID.Move:
		case Character.StateID.MoveOutside:
			break;		
			
		default:
			// ここでプレイヤーのアクション逆引からキャラ判定＆処理へ飛ばす
			SelectAndPlayAction();
			return;
		}
		if( stateId == Character.StateID.Move || stateId == Character.StateID.Idle ) {
			player.Idle( isChargeDone );
		}
	}

	private void SelectAndPlayAction() {
		// The first open window wins, in this order: counter, just attack, the six move pursuits,
		// then the two counter pursuits. Each window is zeroed when used, and with no open window
		// a normal attack follows.
		if ( 0 < owner.JustTouchAttackTime && CanSpecialAttack(SpecialActionType.Counter)) {
			owner.JustTouchAttackTime = 0;
			TimingAttack();
		}else if ( 0 < owner.JustTouchPursuitTime && CanSpecialAttack(SpecialActionType.JustAttack)) {
			owner.JustTouchPursuitTime = 0;
			PursuitAttack(SpecialActionType.JustAttack);
		}else if ( 0 < owner.MovePursuitTime[0] && CanSpecialAttack(SpecialActionType.MovePursuit1)) {
			owner.MovePursuitTime[0] = 0;
			PursuitAttack(SpecialActionType.MovePursuit1);
		}else if ( 0 < owner.MovePursuitTime[1] && CanSpecialAttack(SpecialActionType.MovePursuit2)) {
			owner.MovePursuitTime[1] = 0;
			PursuitAttack(SpecialActionType.MovePursuit2);
		}else if ( 0 < owner.MovePursuitTime[2] && CanSpecialAttack(SpecialActionType.MovePursuit3)) {
			owner.MovePursuitTime[2] = 0;
			PursuitAttack(SpecialActionType.MovePursuit3);
		}else if ( 0 < owner.MovePursuitTime[3] && CanSpecialAttack(SpecialActionType.MovePursuit4)) {
			owner.MovePursuitTime[3] = 0;
			PursuitAttack(SpecialActionType.MovePursuit4);
		}else if ( 0 < owner.MovePursuitTime[4] && CanSpecialAttack(SpecialActionType.MovePursuit5)) {
			owner.MovePursuitTime[4] = 0;
			PursuitAttack(SpecialActionType.MovePursuit5);
		}else if ( 0 < owner.MovePursuitTime[5] && CanSpecialAttack(SpecialActionType.MovePursuit6)) {
			owner.MovePursuitTime[5] = 0;
			PursuitAttack(SpecialActionType.MovePursuit6);
		}else if ( 0 < owner.CounterPursuitTime[0] && CanSpecialAttack(SpecialActionType.CounterPursuit1)) {
			owner.CounterPursuitTime[0] = 0;
			PursuitAttack(SpecialActionType.CounterPursuit1);
		}else if ( 0 < owner.CounterPursuitTime[1] && CanSpecialAttack(SpecialActionType.CounterPursuit2)) {
			owner.CounterPursuitTime[1] = 0;
			PursuitAttack(SpecialActionType.CounterPursuit2);
		}else{
			NormalAction();
		}
	}

	public void TimingAndPursuitAttackTimeReset() {
		// Clears every just-touch and pursuit window, so no pending window can fire on the next
		// tap.
		if (owner == null) {
			return;
		}
		owner.JustTouchAttackTime = 0;
		owner.JustTouchPursuitTime = 0;
		if (owner.MovePursuitTime != null) {
			for(int i=0 ; i<owner.MovePursuitTime.Length ; i++ ) {
				owner.MovePursuitTime[i] = 0;
			}
		}
		if (owner.CounterPursuitTime != null) {
			for(int i=0 ; i<owner.CounterPursuitTime.Length ; i++) {
				owner.CounterPursuitTime[i] = 0;
			}
		}
	}

	/**
	* 通常攻撃
	*/
	private void NormalAction() {
		// Taps during the post-combo stiff period are ignored.
		if( isDuringComboStiffTime == true ) return;

		virtualStick.powerController.EndController(true);
		// With a special attack reserved while an action plays, the normal-attack reservation and
		// combo jump are dropped so that the special one wins.
		if ((int)SpecialActionType.None < (int)NextSpecialAttackType 
			&& (int)SpecialActionType.Maximum > (int)NextSpecialAttackType) {
			CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
			if (oState != null)
			{
				IsInvokeNextNormalAttack = false;
				normalAttackIndexUp = 0;
				// スキルの後隙に入ったので通常攻撃をスキップしている
				return;
			}
		}

		// At combo step 0, a tap outside an action starts a combo. During the recorded special
		// action's skill it reserves the next normal attack.
		if (NormalAttackIndex == 0) {
			CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
			if (oState != null)
			{
				if (player.GetSpecialAttackSkillIdFromType(specialActionType) == oState.SkillId) {
					IsInvokeNextNormalAttack = true;
				}
			}
			else {
				normalAttackIndexUp = 0;
				InvokeNormalAttack();
			}

			// Special actions and job-sword skills cancel that reservation.
			if (isPlayingSpecialAction || (oState != null && oState.Skill != null && oState.Skill.subType == (int)Refer.ActionSkillSubType.JobSword)) {
				IsInvokeNextNormalAttack = false;
			}
		}
		else {
			CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
			// Mid-combo taps reserve the next hit. A reservation already pending while outside an
			// action restarts the combo instead.
			if (IsInvokeNextNormalAttack
				&& null == oState) {
				NormalAttackIndex	= 0;
				IsInvokeNextNormalAttack = false;
			}else {
				IsInvokeNextNormalAttack = true;
			}
			
			// Special actions, job-sword skills and in-skill charging restart the combo and clear
			// the reservation.
			if (isPlayingSpecialAction || (oState != null && oState.Skill != null && oState.Skill.subType == (int)Refer.ActionSkillSubType.JobSword) || (player != null && player.IsEnableChargeInSkill)) {
				NormalAttackIndex = 0;
				IsInvokeNextNormalAttack = false;
			}
		}
	}

	/**
	* 臨時追撃
	*/
	// 関係ないキャラの割り込み対策 : CanSpecialAttack()
	void PursuitAttack(SpecialActionType pursuitType = SpecialActionType.JustAttack) {
		// A pursuit cannot interrupt an action skill.
		CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
		if (oState != null && player.IsActionSkill(oState.SkillId)) {
			return;
		}

		virtualStick.powerController.EndController(true);
		
		int index					= GetNowAtkInfoIndex();
		specialActionType			= pursuitType;
		// The combo jump for this pursuit type is applied before the attack, so it is pending when
		// the attack ends.
		if (0 < (int)specialActionType
			&& atkInfos[index].comboUpAfterSpecialAttack.Count > ((int)specialActionType-1)
			) {
			NormalAttackComboUp(atkInfos[index].comboUpAfterSpecialAttack[((int)specialActionType-1)]);
		}
		
		// A just attack gets its own buff. Every move or counter pursuit gets the first
		// counter-pursuit buff.
		switch ( specialActionType ) {
			case SpecialActionType.JustAttack:
				player.SpecialActionBuff(SpecialActionType.JustAttack);
				break;
			case SpecialActionType.MovePursuit1:
			case SpecialActionType.MovePursuit2:
			case SpecialActionType.MovePursuit3:
			case SpecialActionType.CounterPursuit1:
			case SpecialActionType.CounterPursuit2:
			case SpecialActionType.MovePursuit4:
			case SpecialActionType.MovePursuit5:
			case SpecialActionType.MovePursuit6:
				player.SpecialActionBuff(SpecialActionType.CounterPursuit1);
				break;
		}

		int skillId = -1;
		skillId = player.GetAttackSkillId(ActionType.SpecialAttack, (int)specialActionType);
		InvokeSpecialAttack(skillId);
	}
	
	public int GetPursuitAttackIndex() {
		// Counts the timing positions before the pursuits. For example, 3 charge levels, a
		// positive best time and a rolling attack give 5.
		int index = 0;
		int atkIndex = GetNowAtkInfoIndex();
		if(0 < atkInfos[atkIndex].chargeAttackTimes.Count) {
			index = atkInfos[atkIndex].chargeAttackTimes.Count;

			if(0.0f < chargeBestAttackBestTime) {
				index++;
			}
		}
		if (atkInfos[atkIndex].rollingAttackStartTime > 0f) {
			++index;
		}
		return index;
	}

	// ジャスト攻撃			
	// 関係ないキャラの割り込み対策 : CanSpecialAttack()
	public void TimingAttack(){
		// A counter cannot interrupt an action skill. The combo jump, buff and hit-parameter
		// update run before the skill is chosen.
		CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
		if (oState != null && player.IsActionSkill(oState.SkillId)) {
			return;
		}

		virtualStick.powerController.EndController(true);
		
		int index					= GetNowAtkInfoIndex();
		specialActionType			= SpecialActionType.Counter;
		if (atkInfos[index].comboUpAfterSpecialAttack.Count > ((int)specialActionType-1)
			) {
			NormalAttackComboUp(atkInfos[index].comboUpAfterSpecialAttack[((int)specialActionType-1)]);
		}
		
		player.SpecialActionBuff(SpecialActionType.Counter);
		if (player.PsAttackHitParam != null) {
			player.PsAttackHitParam.UpdateAttackHit(player, AttackHitParam.AttackHitUpParam.ParamUpType.PlayCounter);
		}
		// Without a weapon no counter skill is played, though the buff above still applied.
		if (player.EquipWeapon == null) {
			return;
		}
		int id = player.GetAttackSkillId(ActionType.SpecialAttack, (int)specialActionType);
		if (ActionSkillTable.Datas.ContainsKey(id)) {
			ActionSkillTable.Data skill = ActionSkillTable.Datas[id];
			int condition = skill.counterSkillCondition;
			switch (condition) {
			// Condition 1 swaps to the alternative counter skill when the given status is active
			// and that skill exists.
			case 1:
				// ステータスがあったら
				if (null != player.GetStatus((Status)skill.counterSkillParametor) && ActionSkillTable.Datas.ContainsKey(skill.counterSkillId)) {
					id = skill.counterSkillId;
				}
				break;
			default:
				break;
			}
		}
		// The final id is played as an action skill when the table marks it as one, otherwise as a
		// special attack.
		if (ActionSkillTable.IsActionSkill(id)) {
			InvokeSkill(id);
		} else {
			InvokeSpecialAttack(id);
		}
	}
	
	// ジャスト攻撃の判定数を取得
	public int GetTimingAttackIndex(){
		// Same count as GetPursuitAttackIndex, but without the rolling-attack position.
		int index = 0;
		int atkIndex = GetNowAtkInfoIndex();
		if(0 < atkInfos[atkIndex].chargeAttackTimes.Count) {
			index = atkInfos[atkIndex].chargeAttackTimes.Count;

			if(0.0f < chargeBestAttackBestTime) {
				index++;
			}
		}
		return index;
	}

	// チャージ攻撃
	// 関係ないキャラの割り込み対策 : CanSpecialAttack()
	public void ChargeAttack() {
		// Nothing happens without a reached level.
		if (0 > chargeAttackIndex) {
			return;
		}

		if (IsEnableLookTarget()) {
			owner.FoceLookupTarget();
		}

		virtualStick.powerController.EndController(true);
		
		int index			= GetNowAtkInfoIndex();
		// Level k releases special action type 2+k, up to 6. A level beyond that, or an
		// unavailable type, clears the index and the recorded type.
		int id = 2 + chargeAttackIndex;
		if (id <= 6 && CanSpecialAttack((SpecialActionType)id)) {
			specialActionType	= (SpecialActionType)id;
		}
		else {
			chargeAttackIndex = -1;
			specialActionType = SpecialActionType.None;
			return;
		}
		// Each special action may remap the type before it is used.
		for (int i = 0; i < player.specialActions.Count; i++) {
			specialActionType = player.specialActions[i].PreprocessForExecuteChargeAttack(specialActionType);
		}
		if (SpecialActionType.None < specialActionType
			&& atkInfos[index].comboUpAfterSpecialAttack.Count > ((int)specialActionType-1)
			) {
			NormalAttackComboUp(atkInfos[index].comboUpAfterSpecialAttack[((int)specialActionType-1)]);
		}
		
		int skillId = player.GetAttackSkillId(ActionType.SpecialAttack, (int)specialActionType);
		InvokeSpecialAttack(skillId);
		// Revival is allowed only if normal attacks are possible now and a skill id was found.
		player.SetRevivalAble( IsPossibleNormalAttack() && skillId != -1 );
		
		// Charge levels are cleared unless keep-charge applies, and every status is told that a
		// charge attack fired.
		ResetChargeAttack(player.EnableKeepCharge);

		foreach (CharacterStatus status in player.GetStatusList()) {
			if (status != null) {
				status.OnChargeAttack();
			}
		}
	}

	private void NormalAttackComboUp(int upNum) {
		// A jump is kept only when it fits within the combo. With ComboNum 5, a jump of 3 is
		// stored and a jump of 5 becomes 0.
		if (upNum <= player.ComboNum -1) {
			normalAttackIndexUp = upNum;
		}
		else {
			normalAttackIndexUp = 0;
		}
	}

	// ショートタップ ローリング攻撃
	void ControlonShortTapRollingAction() {
		// Short taps only request a rolling attack, and only with user control and a living owner.
		if (!Singleton<StageManager>.I.IsUserControlable()) {
			return; 
		}
		if (owner.IsDead()) {
			return;
		}
		
		RequestRollingAttack();
	}

	void AttackInCharge() {
		int index = GetNowAtkInfoIndex();

		// Requires the attack-in-charge special to be available and a threshold to exist. The flag
		// set below blocks any repeat until a full reset.
		bool isPlayAttackInCharge = true;
		isPlayAttackInCharge = isPlayAttackInCharge && CanSpecialAttack(SpecialActionType.AttackInCharge);
		isPlayAttackInCharge = isPlayAttackInCharge && atkInfos[index].AttackInChargeTimes.Count > 0;

		if (isPlayAttackInCharge) {
			specialActionType = SpecialActionType.AttackInCharge;
			if (SpecialActionType.None < specialActionType
				&& atkInfos[index].comboUpAfterSpecialAttack.Count > ((int)specialActionType-1)
				) {
				NormalAttackComboUp(atkInfos[index].comboUpAfterSpecialAttack[((int)specialActionType-1)]);
			}
			
			IsAttackInCharge	= true;
			int id				= player.GetAttackSkillId(ActionType.SpecialAttack, (int)specialActionType);
			InvokeSpecialAttack(id, true);
		}
	}

	// ロール後の攻撃を要求する
	public bool RequestRollingAttack() {
		int index = GetNowAtkInfoIndex();
		// Needs a positive start time, rolling attacks enabled and the special available. During a
		// roll the timer must reach the start time. After a roll the post-roll window must be open
		// and no action skill running.
		if (0f < atkInfos[index].rollingAttackStartTime
			&& 0 <= rollingAttackIndex
			&& CanSpecialAttack(SpecialActionType.RollingAttack)
			) {
			Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();
			if (stateId == Character.StateID.Action){
				CharacterStateAction oState = owner.StateContext.CurrentState as CharacterStateAction;
				if (oState.IsRolling) {
					
					if (oState.Timer >= atkInfos[index].rollingAttackStartTime) {
						RollingAttack();
						return true;
					}
				} else if (RollingAttackEndTime > 0f && !owner.IsActionSkill(oState.SkillId)) {
					RollingAttack();
					return true;
				}
			}
		}
		return false;
	}

	public void RollingAttack() {
		// Closing the window first means one roll yields at most one rolling attack.
		RollingAttackEndTime = 0f;
		// 関係ないキャラの割り込み対策 : CanSpecialAttack()
		int index = GetNowAtkInfoIndex();
		if (0 <= rollingAttackIndex) {			
			virtualStick.powerController.EndController(true);

			specialActionType			= SpecialActionType.RollingAttack;
			if (SpecialActionType.None < specialActionType
				&& atkInfos[index].comboUpAfterSpecialAttack.Count > ((int)specialActionType-1)
				) {
				NormalAttackComboUp(atkInfos[index].comboUpAfterSpecialAttack[((int)specialActionType-1)]);
			}

			int skillId = player.GetAttackSkillId(ActionType.SpecialAttack, (int)specialActionType);
			InvokeSpecialAttack(skillId);
		}
	}
	
	private bool IsPossibleNormalAttack() {
		// Normal and special attacks are blocked without user control, when dead, in the listed
		// damage or mount states, during a quick-time event, or while bound.
		if (!Singleton<StageManager>.I.IsUserControlable()) {
			return false;
		}

		if (owner.IsDead()) {
			return false;
		}

		Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();
		if (stateId == Character.StateID.DamageBlast
		|| stateId == Character.StateID.DamageUpper
		|| stateId == Character.StateID.OnMountableBallista
	    || stateId == Character.StateID.OnMountableCar
		|| stateId == Character.StateID.ExtremeKnockDown) {
			return false;
		}

		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsStartQuickTimeEvent()) {
			return false;
		}

		if (owner.IsBindStatus()) {
			return false;
		}

		return true;
	}

	public void ResetNextActionReserve() {
		// Clears every queued follow-up: combo step, normal-attack reservation and special
		// reservation.
		NormalAttackIndex = 0;
		IsInvokeNextNormalAttack = false;
		NextSpecialAttackType = SpecialActionType.None;
	}

	public void InvokeNormalAttack()
	{
		if(!IsPossibleNormalAttack()) {
			return;
		}

		// The final combo hit is flagged so OnActionEnd can start the stiff period. For example,
		// with ComboNum 3 the hit at index 2 is the last.
		if (0 < player.ComboNum) {
			if (NormalAttackIndex == player.ComboNum - 1) {
				isLastComboAttack = true;
			}
			else {
				isLastComboAttack = false;
			}
		}
		
		int skillId = player.GetNormalAttackSkillId(NormalAttackIndex);
		
		// The index advances before the skill is checked, so a missing skill still moves the combo
		// forward.
		this.UpdateNormalAttackIndex(player.ComboNum);

        if (!ActionSkillTable.Datas.ContainsKey(skillId))
        {
            return;
        }
		
		IsInvokeNextNormalAttack = false;
		NextSpecialAttackType = SpecialActionType.None;
		
		player.Skill(skillId);
	}
	
	public void UpdateNormalAttackIndex(int comboMax)
	{
		// Wraps the index with the combo length. With 3 steps, index 2 goes to 0. A combo length
		// of 0 sets the index to 1.
		if (comboMax != 0) {
			rollingNormalAttackIndex		= NormalAttackIndex;
			NormalAttackIndex = (NormalAttackIndex + 1) % comboMax;
		}
		else {
			NormalAttackIndex = 1;
		}
		tmpNormalAttackIndex	= NormalAttackIndex;
	}
	
	public void InvokeSpecialAttack(int skillId, bool isAbsolutePlay = false)
	{
		if(!IsPossibleNormalAttack()) {
			return;
		}
		
		if ( !ActionSkillTable.Datas.ContainsKey(skillId) ) {
			return;
		}
		
		// Pending reservations are cleared before the skill starts, so they cannot replay over it.
		ResetNextActionReserve();
		player.Skill(skillId);
		
		//カメラ前提
		ActionSkillTable.Data actData = null;
		if (ActionSkillTable.Datas.ContainsKey(skillId)) {
			actData = ActionSkillTable.Datas[skillId];
		}
		// Skills flagged for forced camera motion play their camera right away.
		if (actData != null && actData.IsForceCameraMotion && player != null)
		{
			player.PlaySkillCamera(actData.cameraMotionName);
		}

	}

	public void InvokeSkill(int actionSkillId, CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE)
	{
		// skillId実処理
		if (!owner.IsSkillPlaying) {
			if (player.IsChangeSkill(actionSkillId)) {
				player.Skill(actionSkillId, skillType);
				player.IsSkillPlaying = true;
				player.IsChangeAmbientColor = true;
				ResetNextActionReserve();
				return;
			}
			else if (!player.PlaySkill(actionSkillId, skillType)) {
				return;
			}

			if (player.specialActions != null) {
				for (int i = 0; i < player.specialActions.Count; ++i) {
					player.specialActions[i].PreprocessForInvokeSkill();
				}
			}

			ResetNextActionReserve();
			// Every successful skill counts toward the result totals. Heal skills also count
			// separately.
			Singleton<InGameManager>.I.result.TotalUseActionSkillNum++;
			ActionSkillTable.Data actData = null;
			if(ActionSkillTable.Datas.ContainsKey(actionSkillId)){
				actData = ActionSkillTable.Datas[actionSkillId];
				if (actData.category == ActionSkillCategory.Heal) {
					Singleton<InGameManager>.I.result.TotalUseHealActionSkillNum++;
				}
			}

			//4th スキルカメラ制御
			//命令するだけ 内部であとの時間制御してくれるので、制御の必要なしです
			FieldCamera fieldC = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
			//スキルカメラ前提
			//ダイジンでスキルカメラオフなときは抜けさせる
			if (fieldC != null) {
				// A fixed-camera stage or disabled skill production skips all camera work.
				if (fieldC.IsCameraFixStage() || fieldC.IsInvalidSkillProduction) {
					return;
				}
			}
			// Forced camera motion and manual camera keys replace the zoom and the production
			// below.
			if (actData != null && actData.IsForceCameraMotion && player != null)
			{
				player.PlaySkillCamera(actData.cameraMotionName);
				return;
			}
			else if (actData != null && actData.HasManualSkillCameraKey) {
				// マニュアルの場合はスキップさせる
				return;
			}
			ControlSkillCamera(actData);
			// スキルプロダクション
			if (Singleton<CoopManager>.I.IsCoop) {
				return;
			}
			if (Singleton<InGameManager>.I.IsTimeAttack) {
				return;
			}
			if (Singleton<InGameManager>.I.IsTowerAttack) {
				return;
			}
			if (Singleton<InGameManager>.I.IsTowerTimeAttack) {
				return;
			}
			if (Singleton<InGameManager>.I.IsRacing) {
				return;
			}
			if (Singleton<InGameManager>.I.IsScoreAttack) {
				return;
			}
			if (Singleton<InGameManager>.I.JudgeQuestGameType(QuestGameType.DefenceScoreAttack)) {
				return;
			}

			if (!Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction) {
				return;
			}
			
			if( player.IsEnemyPuppet )
			{
				return;
			}
			FieldCamera firldC = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
			float targetAngle;
			Quaternion rot = owner.transform.rotation;
			Vector3 tmpVec = rot.eulerAngles;
			targetAngle = tmpVec.y;
			if (owner.TargetObject != null)
			{
				var target = owner.TargetObject.transform.position - owner.transform.position;
				// With a target, the polar angle is derived from the offset to it and then turned
				// 90 degrees toward whichever screen side the target is on.
				targetAngle	= Mathf.Atan2(target.y, -target.x) * Mathf.Rad2Deg;
				
				Camera mainCamera = Singleton<CameraManager>.I.root3D;
				Vector3 tagPos = mainCamera.WorldToScreenPoint(owner.TargetObject.transform.position);
				Vector3 ownPos = mainCamera.WorldToScreenPoint(owner.transform.position);
				if(tagPos.x > ownPos.x)
				{
					targetAngle = Mathf.LerpAngle(targetAngle, targetAngle + 90, 1.0f);
				}else
				{
					targetAngle = Mathf.LerpAngle(targetAngle, targetAngle - 90, 1.0f);
				}
			}
			// The camera is forced to a fixed polar and time is scaled down. The coroutine undoes
			// both after the wait.
			firldC.ForcedPolar(new Polar(3.0f, 70.0f, targetAngle), EnableRollingTime);
			firldC.lookMode = FieldCamera.LookMode.PolarCenter;
			firldC.isIgnoreShake = true;
			firldC.IsSlideValid = false;
			Singleton<TimeManager>.I.SetTimeScale(EnableRollingTime);
			Singleton<CameraManager>.I.StartCoroutine(EndSkillCameraCoroutine(actionSkillId));
		}
	}

	private IEnumerator EndSkillCameraCoroutine(int actionSkillId)
	{
		// After the wait the cut-in plays unless the UI is hidden or low-memory mode is on. Sub
		// types 3 and 4 use the prefab cut-in.
		yield return new WaitForSeconds(EnableRollingTime);
		
		//カットインを実行
		if (!Singleton<InGameManager>.I.InGameUI.IsHideWithoutMap 
			&& !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode
			){
			Singleton<InGameManager>.I.InGameUI.RemoveForSkillCutIn();
			ActionSkillTable.Data actData = ActionSkillTable.Datas[actionSkillId];
			switch (actData.subType) {
			case 3:
			case 4:
				Singleton<InGameManager>.I.InGameUI.cutIn.PlayPrefabCutIn((Player)owner, actData, () =>{
					Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
				});
				break;
			default:
				Singleton<InGameManager>.I.InGameUI.cutIn.Play((Player)owner, actData, () =>{
					Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
				});
				break;
			}
        }
		
		// The time scale and camera are restored whether or not a cut-in played.
		Singleton<TimeManager>.I.SetTimeScale(1f);
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		cam.ReturnPolarFromForced();
		cam.IsSlideValid = true;
		cam.isIgnoreShake = false;
	}

	/// <summary>
	/// スキルスロットタイプ（通常スキル/チャージスキル/シャードスキル）の取得
	/// </summary>
	/// <param name="slotNo"></param>
	/// <returns></returns>
	private ActionSkillCategory GetSlotActionSkillCategory (int slotNo) {

		// Indexes the table directly. SetSkillCategoryIcon only calls this for slots with a
		// non-negative skill id.
		int	actionSkillId = player.GetSlotActionSkillId(slotNo);
		return ActionSkillTable.Datas[actionSkillId].category;
	}

	private void ControlSkillCamera(ActionSkillTable.Data skillData) {
		if (Singleton<GlobalDataManager>.I.m_Config.cameraZoom == false) {
			return;
		}

		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		if (cam.IsCameraFixStage()) {
			return;
		}

		// Zooms to the minimum distance with a 0.5s lerp. ReturnSkillCamera restores the saved
		// distance one second later.
		float backupDistance = cam.endPolar.d;
		cam.endPolar.d = cam.minDistance;
		cam.zoomLerpTime = 0.5f;
		cam.isAutoZoomOutForTarget = false;

		StartCoroutine(ReturnSkillCamera(backupDistance));
	}
	private IEnumerator ReturnSkillCamera(float backupDistance) {
		yield return new WaitForSeconds(1f);
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		cam.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		cam.endPolar.d = backupDistance;
		cam.isAutoZoomOutForTarget = true;
	}

	public override void OnActionEnd(ActionSkillTable.Data endskill)
	{
		// Ending the final combo hit starts the stiff period when the player allows combo
		// stiffness.
		if (isLastComboAttack) {
			if (player.IsEnableComboStiff) {
				currentComboStiffTimer = 0f;
				isDuringComboStiffTime = true;
			}
		}

		// When icons were shown during the skill, the charge is reset unless it completed, and the
		// flag clears either way.
		if (isShowPuniconDuringSkill) {
			if (!isChargeDone) {
				ResetCharge();
			}
			isShowPuniconDuringSkill = false;
		}
	}

	public override void OnIdle() {
		// ベルセルク的な判定がくるはず
		if( player != null ) {
			// Non-berserker players lose the saved combo index on idle.
			if( player.IsBerserker() == false ) {
				tmpNormalAttackIndex	= 0;
			}
		}
	}

	private void SetPuniconColor() {
		bool isMoveNow = player.ActingAction == Character.ActingActionMode.Normal;
		// In normal acting mode outside an icon-drawing skill every slot is greyed. Otherwise a
		// slot is white when its SP is ready or it is a change skill.
		bool isAllSpeicalSkillEnable = isMoveNow && !IsSkillWithDrawingPunicon();

		if (isAllSpeicalSkillEnable) {
			// スキルが使用不可（行動不可）のときに色を変える
			for (int slotNo = 0; slotNo < (int)ActionSkillTable.Slot.MAX; slotNo++) {
				virtualStick.SetPuniconSpriteColor(slotNo, Color.gray);
			}
		}
		else {
			for (int slotNo = 0; slotNo < (int)ActionSkillTable.Slot.MAX; slotNo++) {
				int actionSkillId = player.GetSlotActionSkillId(slotNo);
				if (actionSkillId >= 0) {
					if ((player.IsNeedSpSkill(actionSkillId) && player.HasSkillSp(actionSkillId)) || player.IsChangeSkill(actionSkillId)) {
						virtualStick.SetPuniconSpriteColor(slotNo, Color.white);					
					}
					else {
						virtualStick.SetPuniconSpriteColor(slotNo, Color.gray);						
					}
				}
				else {
					virtualStick.SetPuniconSpriteColor(slotNo, Color.gray);					
				}
			}
		}
	}

	private void SetPunicon(bool isPlayAnimation = true) {
		bool isMoveNow = player.ActingAction == Character.ActingActionMode.Normal;
		// The icons are hidden and reset only when the player is free-moving, not in an
		// icon-drawing skill, not in any attack-in-charge, and not firing charge bullets.
		bool isAllSpeicalSkillEnable = isMoveNow && !IsSkillWithDrawingPunicon();
		// 溜め攻撃できないときに色を変える
		isAllSpeicalSkillEnable = isAllSpeicalSkillEnable && !IsAttackInCharge;
		// 溜め攻撃不能状態のときに色を変える
		isAllSpeicalSkillEnable = isAllSpeicalSkillEnable && !IsAttackInChargeFromStatus;
		// ベルセルクの溜め攻撃のときは色消すない
		isAllSpeicalSkillEnable = isAllSpeicalSkillEnable && !player.IsChargeBulletAttack;

		//スキルが使用可能なときは戻す
		if (isAllSpeicalSkillEnable) {
			// コンボ派生のアニメーションを表示している場合 Visible を切らない
			if ( !CanSpecialAttack(SpecialActionType.ComboDerive) ) {
				//ぷにコンを消す
				virtualStick.powerController.SetSkillVisible(false);
			}

			for (int i = 0; i < (int)ActionSkillTable.Slot.MAX; i++) {
				virtualStick.SetPunicon(i, flag: false, isPlayAnim: true);
				virtualStick.SetPuniconSweep(i, flag: false, isPlayAnim: true);
				virtualStick.powerController.SetSkillActive(i, false);
				virtualStick.SetChargeSprite(i, false);
			}
		} else {
			for (int slotNo = 0; slotNo < (int)ActionSkillTable.Slot.MAX; slotNo++) {
				int actionSkillId = player.GetSlotActionSkillId(slotNo);
				if (actionSkillId >= 0) {
					this.SetPunicon(isPlayAnimation, slotNo, actionSkillId);
				}
				else {
					// Empty slots below MAX_NORMAL_SKILL_NO also clear their icon and sweep. All
					// empty slots are marked inactive and valid.
					if (slotNo < (int)ActionSkillTable.Slot.MAX_NORMAL_SKILL_NO) {
						virtualStick.SetPunicon(slotNo, flag: false, isPlayAnim: isPlayAnimation);
						virtualStick.SetPuniconSweep(slotNo, flag: false, isPlayAnim: isPlayAnimation);
					}
					virtualStick.powerController.SetSkillActive(slotNo, false);
					virtualStick.powerController.SetSkillInvalidActive(slotNo, enable: false);
				}
			}
		}
	}

	public void SetPunicon(bool isPlayAnimation, int slotNo, int actionSkillId) {
		bool isChangedActionSkill = player.IsChangeActionSkill(slotNo);
		// Change skills always show as usable. Banned or recasting skills show as invalid,
		// SP-ready skills as usable, and the rest as inactive.
		if (player.IsChangeSkill(actionSkillId)) { 
			virtualStick.SetPunicon(slotNo, flag: true, isPlayAnim: isPlayAnimation);
			virtualStick.SetPuniconSweep(slotNo, flag: true, isPlayAnim: isPlayAnimation);
			virtualStick.powerController.SetSkillActive(slotNo, true);
			virtualStick.powerController.SetSkillInvalidActive(slotNo, enable: false);
		}
		else if (player.IsSkillBan(slotNo) || this.HasNormalSkillRecastTime(slotNo)) { // クールタイム中のスキルはアイコン表示を変えておく
			virtualStick.SetPunicon(slotNo, flag: false, isPlayAnim: isPlayAnimation);
			virtualStick.SetPuniconSweep(slotNo, flag: false, isPlayAnim: isPlayAnimation);
			virtualStick.powerController.SetSkillActive(slotNo, true);
			virtualStick.powerController.SetSkillInvalidActive(slotNo, true, false);
			
			if (isChangedActionSkill) {
				virtualStick.ChangeSpecialSkillFrame(slotNo, true, true);
			}
		}
		else if (player.IsNeedSpSkill(actionSkillId)
			&& player.HasSkillSp(actionSkillId)) {
			virtualStick.SetPunicon(slotNo, flag: true, isPlayAnim: isPlayAnimation);
			virtualStick.SetPuniconSweep(slotNo, flag: true, isPlayAnim: isPlayAnimation);
			virtualStick.powerController.SetSkillActive(slotNo, true);
			virtualStick.powerController.SetSkillInvalidActive(slotNo, enable: false);
			
			if (isChangedActionSkill) {
				virtualStick.ChangeSpecialSkillFrame(slotNo, true, false);
			}
		} else {
			virtualStick.SetPunicon(slotNo, flag: false, isPlayAnim: isPlayAnimation);
			virtualStick.SetPuniconSweep(slotNo, flag: false, isPlayAnim: isPlayAnimation);
			virtualStick.powerController.SetSkillActive(slotNo, true);
			virtualStick.powerController.SetSkillInvalidActive(slotNo, enable: true);
		}
		// The handicap ban is applied last, so it overrides whichever state was set above.
		if (player.handicapParam.IsHandicapSkillBanned && player.IsBanSkillBySlotNo(slotNo)) {
			virtualStick.SetPunicon(slotNo, flag: false, isPlayAnim: isPlayAnimation);
			virtualStick.SetPuniconSweep(slotNo, flag: false, isPlayAnim: isPlayAnimation);
			virtualStick.powerController.SetSkillActive(slotNo, true);
			virtualStick.powerController.SetSkillInvalidActive(slotNo, true, false);
		}
	}

	public void SetPuniconSpecialInVisible(int slotNo) {
		// Hides the special icon of one slot and finishes its gauge animation.
		virtualStick.powerController.SetSpecialVisible(slotNo, false);
		virtualStick.FinishGaugeAnimation(slotNo);
	}

	public override void OverStateActionArray(int skillId, float actionTimer)
	{
		// At the end of an action: rolling defers to the base class. Otherwise a reserved special
		// attack plays first, then a reserved normal attack with any pending combo jump, else the
		// combo resets and the player idles.
		if (player.IsRolling()) {
			base.OverStateActionArray(skillId, actionTimer);
		} else if ((int)SpecialActionType.None < (int)NextSpecialAttackType 
			&& (int)SpecialActionType.Maximum > (int)NextSpecialAttackType) {
			int id = player.GetSpecialAttackSkillIdFromType(NextSpecialAttackType);
			if (0 < id) {
				InvokeSpecialAttack(id, false);
			}
		} else if (IsInvokeNextNormalAttack) {
			if (0 < normalAttackIndexUp) {
				NormalAttackIndex		= normalAttackIndexUp;
				normalAttackIndexUp	= 0;
			}
			InvokeNormalAttack();
		} else{
			NormalAttackIndex = 0;
			// The idle transition is told whether the finished skill was an attack-in-charge.
			bool isCharge	= InGameUtility.IsSpecialActionTypeSkillId(skillId, SpecialActionType.AttackInCharge);
			player.IdleFromAction(skillId, actionTimer, isCharge);
		}
	}

	public override bool UpdateRolling () {
		// ロール予約があり、キャンセル可能になったらロールする
		if (this.IsInvokeNextRolling) {
			if (IsCancelableActionStateToRolling()) {
				Rolling();
				return true;
			}
		}
		return false;
	}

	private void UpdateOnTouchTime () {
		// The roll window always advances while the finger is held. The icon timer only advances
		// in Idle.
		currentEnableRollingTime += Singleton<TimeManager>.I.DeltaTime3D;

		if( owner != null && owner.StateContext!=null && owner.StateContext.CurrentState!=null
			&& owner.StateContext.CurrentState.GetID()==(int)Character.StateID.Idle)
		{
			drawingPuniconTimer += Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	public void ResetCharge (bool resetToKeep = false) {
		// Keeping is honoured only when the player has keep-charge. Charge levels then survive,
		// while hold timers, the icons and shielding are cleared.
		resetToKeep &= player.EnableKeepCharge;

		player.OnSkillChargeExit(true, !resetToKeep);
		player.SetShielding(false);
		virtualStick.HideMoveCircleForced();
		virtualStick.OnTouchUpArrowAction();
		virtualStick.powerController.SetSkillVisible(false);	// ぷにコンを消す

		isChargeDone				= false;
		currentChargeTime			= 0f;
		currentChargeTimeForSpecialSkill = 0f;
		isShowPuniconDuringSkill = false;

		ResetChargeAttack(resetToKeep);

		// A full reset also ends the automatic keep and in-skill charging.
		if (!resetToKeep) {
			isDuringChargeKeepAuto = false;
			player.IsEnableChargeInSkill = false;
			isChargeDoneOnSkill = false;
		}
	}
	
	private void ResetChargeAttack(bool resetToReduce = false) {		
		// Effects and per-slot change timers are always reset, and charge-change skills revert to
		// normal.
		player.StopEffect(EffectManager.Effect.Charging);
		player.StopEffect(EffectManager.Effect.ChargeBestTime);

		for (int i = 0; i < (int)ActionSkillTable.Slot.MAX; i++) {
			chargeSkillTimer[i] = 0f;
			ActionSkillTable.Data skill = player.GetNormalActionSkill(i);
			if (skill != null && skill.IsChangeSkillCharge()) {
				player.ChangeActionSkillStatus(i, Player.ActionSkillStatus.Normal);
			}
		}
		// Special actions reset unless this is a keep with a level held.
		if (chargeAttackIndex < 0 || !resetToReduce) {
			for (int i = 0; i < player.specialActions.Count; ++i) {
				player.specialActions[i].ResetCharge();
			}
		}

		// A full reset clears the charge-attack state, removes any attack-in-charge status and
		// resets the gauge to level 0.
		if( resetToReduce == false ) {
			isChargeAttack				= false;
		
			if( IsAttackInCharge ) {
				player.RemoveAttackInChargeStatus();
				attackInChargeTime		= 0;
				IsAttackInCharge		= false;
			}
			IsAttackInChargeFromStatus = false;
				
			chargeAttackTime			= 0.0f;
			chargeAttackIndex			= -1;
			
			chargeBestAttackTime		= 0.0f;
			isChargeBestAttackBestTiming= false;
			
			player.SetChargeAttackMode( false, 0, true, false, 1);
		}
	}
	
	public void UpdatePunicon(bool isPlayAnimation = true) {
		// Icons are refreshed only for a completed charge outside carrying-style change.
		if( isChargeDone == true && player.IsCarryingStyleChange() == false ) {
			this.SetPunicon(isPlayAnimation);
		}
	}

	protected override bool ShouldUpdateCamera() {
		
		// No state context stops camera updates. A context without a current state still updates,
		// and warp states pause it.
		if(player.StateContext == null) {
			return false;
		}
		if(player.StateContext.CurrentState == null) { // ステートないとダメなのにまだ未設定
			return true;
		}

		if (owner.StateContext.CurrentState is CharacterStateStandbyWarp ||
			owner.StateContext.CurrentState is CharacterStateWarp) {
			return false;
		}

		return true;
	}

	public void TryToAdventureSkill (QuestGenerateModel.AdventureSkill advSkill, WeaponType weaponType) {
		if (!IsEnableAdventureSkill(advSkill)) {
			return;
		}

		// A rider lance uses the rider variant of the skill id.
		int adSkillId = advSkill.adSkillId;

		if (weaponType == WeaponType.RiderLance) {
			adSkillId = advSkill.adSkillIdRider;
		}

		AdventureSkillAction(adSkillId);
	}

	private void AdventureSkillAction (int skillId) {
		// The start time is recorded before the skill check, so the recast applies even when the
		// id has no table entry.
		Singleton<InGameManager>.I.SetAdventureSkillStartTime(skillId);

		if (ActionSkillTable.Datas.ContainsKey(skillId)) {
			player.Skill(skillId, CharacterStateAction.SKILL_TYPE.ADVENTURE_SKILL);
			return;
		}
	}

	private bool IsEnableAdventureSkill(QuestGenerateModel.AdventureSkill advSkill) {
		int adSkillId = advSkill.adSkillId;

		// Adventure skills require playing-stage operation and a skill-free owner that is not in
		// normal acting mode and not bound.
		if (!Singleton<InGameManager>.I.IsValidOperation) {
			return false;
		}
		if (!Singleton<StageManager>.IsValid()) {
			return false;
		}
		if (Singleton<StageManager>.I.StateContext == null) {
			return false;
		}
		if (Singleton<StageManager>.I.StateContext.CurrentState == null) {
			return false;
		}
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
			return false;
		}
		if (!Singleton<CharacterManager>.IsValid()) {
			return false;
		}
		if (owner == null) {
			return false;
		}
		if (owner.IsSkillPlaying) {
			return false;
		}
		if (owner.ActingAction == Character.ActingActionMode.Normal) {
			return false;
		}
		if (owner.IsBindStatus()) {
			return false;
		}
		if (owner.StateContext == null || owner.StateContext.CurrentState == null) {
			return false;
		}
		// None of these states allow an adventure skill, and the state itself may also refuse.
		Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch (stateId) {
		case Character.StateID.Damage:
		case Character.StateID.DamageBlast:
		case Character.StateID.DamageUpper:
		case Character.StateID.Dead:
		case Character.StateID.Rolling:
		case Character.StateID.Action:
		case Character.StateID.InCapsule:
		case Character.StateID.Predation:
		case Character.StateID.Warp:
		case Character.StateID.OnMountableBallista:
		case Character.StateID.OnMountableCar:
		case Character.StateID.ExtremeKnockDown:
			return false;
		default:
			break;
		}

		var state = owner.StateContext.CurrentState as CharacterState;
		if (state != null && !state.IsEnablePlayAdventureSkill()) {
			return false;
		}

		if (Singleton<InGameManager>.I == null) {
			return false;
		}

		float skillRecast = Singleton<InGameManager>.I.GetSkillRecast(adSkillId);
		float startTime = Singleton<InGameManager>.I.GetAdventureSkillStartTime(adSkillId);
		// A recast blocks reuse until Time.time minus the recorded start time reaches it.
		if (skillRecast > 0 && Time.time - startTime < skillRecast) {
			return false;
		}

		return true;
	}

	private bool IsSkillWithDrawingPunicon () {
		// スキル詠唱中は確定でぷにコンを表示する
		CharacterStateAction state = player.StateContext.CurrentState as CharacterStateAction;
		if (state != null) {

			// ユニットデータから指定秒数を抽出 ぷにコン表示
			var extendData = player.GetExtendData();
			// Extend data sets a drawing time per skill sub type, scaled by attack speed. A
			// required 1.0s at AttackSpeedRate 2 needs more than 0.5s on drawingPuniconTimer.
			if (extendData != null && state.Skill != null && extendData.attack.drawingPuniconTime.Count > 0) {
				int idx = extendData.GetSpecialAttackIdx(state.Skill.subType);
				if (0 <= idx && extendData.attack.drawingPuniconTime.Count > idx ) {
					float requireTime = extendData.attack.drawingPuniconTime[idx];
					if (owner.AttackSpeedRate > 0 && requireTime > 0f && drawingPuniconTimer > requireTime / owner.AttackSpeedRate) {
						return true;
					}
					else {
						return false;
					}
				}
			}

			int stateId = state.SkillId;
			// Without an extend-data entry, any special action or the configured id list decides.
			for (int i = 0; i < player.specialActions.Count; ++i) {
				if (player.specialActions[i].IsSkillWithDrawingPunicon(stateId)) {
					return true;
				}
			}
			// ユーザーインフォから読み込む
			return skillWithDrawingPunicon.Contains(stateId);
		}
		return false;
	}

	public float GetDamageCutRateDuringSpecifiedSkill () {
		// Returns the configured cut rate for the current action's skill, or 0 outside such
		// skills.
		var state = player.StateContext.CurrentState as CharacterStateAction;
		if (state != null) {
			int stateId = state.SkillId;
			if (damageCutRateDict.ContainsKey(stateId)) {
				return damageCutRateDict[stateId];
			}
		}
		return 0f;
	}

	private int GetNowAtkInfoIndex() {
		int index = 0;
		// A weapon sub type selects table 1 while the changer is active. Carrying-style change
		// overrides this with its style id, which is why those ids have their own tables.
		if (player.unit.Card.WeaponSubType > 0) {
			index = (player.IsChangingChanger() ? 1 : 0);
		}
		if (player.IsCarryingStyleChange()) {
			index = player.CarryingStyleId;
		}
		return index;
	}

	public void SetPlayingSkillNormalMove( float speed, float acceleration ) {
		this.CanControll					= true;
		this.FixedPosition					= false;
		this.CanPlayingSkillNormalMove		= true;
		// A positive acceleration switches to accelerated motion with no speed override. The top
		// speed is the given speed, or walk speed when it is not positive.
		if (0f < acceleration) {
			this.OverrdeBaseMoveSpeed = 0f;
			this.IsAcceleratedMotion = true;
			this.moveAcceleration = acceleration;
			if (0f < speed) {
				this.acceleratedMotionSpeedMax = speed;
			}
			else {
				this.acceleratedMotionSpeedMax = this.owner.GetWalkSpeed();
			}
			// The time to reach top speed is top speed over acceleration. For example, 6 over 3
			// gives 2s, and UpdateAcceleratedTime clamps to it.
			acceleratedMotionMaxTime = this.acceleratedMotionSpeedMax / this.moveAcceleration;
			acceleratedMotionTime = 0f;
		}
		else {
				// Without acceleration the given speed becomes the override base speed.
				this.OverrdeBaseMoveSpeed = speed;
		}
	}
	
	public void ResetPlayingSkillNormalMove() {
		// Turns off control, fixed position, skill normal-move, override speed and acceleration
		// all at once.
		this.CanControll					= false;
		this.FixedPosition					= false;
		this.CanPlayingSkillNormalMove		= false;
		this.OverrdeBaseMoveSpeed			= 0f;
		this.IsAcceleratedMotion			= false;
	}

	public bool IsCharge () {
		// Reports whether the skill icons are active, and false when the stick or its controller
		// is missing.
		if (virtualStick == null || virtualStick.powerController == null) {
			return false;
		}
		return virtualStick.powerController.IsSkillActive();
	}

	public float GetMoveAccelerationSpeed () {
		//係数を元に移動速度更新 moveAccelerationは等加速度運動の物理式を使う
		return Mathf.Min(this.moveAcceleration * this.acceleratedMotionTime, this.acceleratedMotionSpeedMax);
	}

	public void UpdateAcceleratedTime () {
		// The time ramps up while touching and back down otherwise, staying between 0 and the time
		// to top speed.
		if (this.owner.IsNowUserTouching) {
			this.acceleratedMotionTime += Singleton<TimeManager>.I.DeltaTime3D;
			//ここで上限攻め
			if (this.acceleratedMotionMaxTime < this.acceleratedMotionTime) {
				this.acceleratedMotionTime = this.acceleratedMotionMaxTime;
			}
		}
		else {
			this.acceleratedMotionTime -= Singleton<TimeManager>.I.DeltaTime3D;
			//ここで下限攻め
			if (this.acceleratedMotionTime < 0) {
				this.acceleratedMotionTime = 0;
			}
		}
	}

	private void CallRuneDriveOnTouchUp (Vector2 pos) {
		// Forwards the release to the rune drive menu when one exists.
		if (Singleton<InGameManager>.IsValid()) {
			UI_InGameRuneDrive m = Singleton<InGameManager>.I.InGameUI.RuneDriveMenu;
			if (m != null) {
				m.OnTouchUp(pos);
			}
		}
	}

	public bool IsTouchingRuneDriveMenu () {
		// True only while the rune drive menu reports a touch in progress.
		if (Singleton<InGameManager>.IsValid()) {
			UI_InGameRuneDrive m = Singleton<InGameManager>.I.InGameUI.RuneDriveMenu;
			if (m != null && m.IsTouching) {
				return true;
			}
		}
		return false;
	}
}
