/*
 * Base component for a player's skills. Setup binds the owning Player and looks up the skill id
 * for the type GetID returns. The virtual hooks give neutral defaults that subclasses override for
 * charge, touch, damage and combo events: allow charge and idle, pass damage through unchanged, no
 * motion override. Static helpers walk unit extend data to collect the effect ids and sound names
 * that special actions may use. Other static helpers combine CanCharge or CanTouchUpAction across
 * a list of actions, refusing if any one action refuses.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル抽象クラス
/// </summary>
public abstract class SpecialAction : MonoBehaviour
{
	/// <summary>
	/// 状態
	/// </summary>
	public enum ActionState
	{
		Judge,   // 判定
		Play,    // アクション中
		Idle     // アクションしていない

	}

	// 状態
	protected ActionState state;
	public ActionState State { get { return state; } }

	// 所持者
	protected Player owner;

	// スキルIDを取得し、プレイヤーに設定したIDも参照するようにする
	protected int skillId = -1;

	/// <summary>
	/// Drives the default IsControllable; subclasses set it while their action runs.
	/// </summary>
	[SerializeField]
	protected bool isPlaying = false;

	
	/// <summary>
	/// チャージによって移動力などの強化倍率を無効化する処理
	/// </summary>
	protected bool isIgnoreChargeRangeBoost = false;
	/// <summary>
	/// チャージ中の移動速度を通常のままとするスキルで使用する変数
	/// </summary>
	protected bool isKeepMoveSpeedInCharging = false;
	
	/// <summary>
	/// Cached stage object id of the owner; a negative value means it is not yet looked up, see
	/// GetOwnerObjectId.
	/// </summary>
	protected int ownerObjId = -1;

	public virtual int GetID()
	{
		return (int)Refer.SpecialActionType.None;
	}

	/// <summary>
	/// ユーザーデータのセットアップ
	/// </summary>
	public virtual void Setup(Player player)
	{
		// A null player leaves owner unset, skillId at -1 and state at its default first member,
		// Judge.
		if (player != null)
		{
			owner = player;
			SetState(ActionState.Idle);

			// プレイヤーからスキルIDを取得 GetIDは一応サブタイプの値が返ってくるので、これを代入しない。
			skillId = owner.GetSpecialAttackSkillIdFromType((Refer.SpecialActionType)GetID());
		}
	}
	
	/// <summary>
	/// 状態更新
	/// </summary>
	protected void SetState(ActionState state)
	{
		this.state = state;
	}
	
	// Update is called once per frame
	protected virtual void Update()
	{
	}
	
	public virtual void Play()
	{
	}
	
	/// アクションを継続できるかどうかを返す
	public virtual bool CanTouchUpAction() {
		return true;
	}
	
	/// チャージを続行できるかどうか
	public virtual bool CanCharge(UserController uc) {
		return true;
	}

	public virtual bool IsEnableLookTarget()
	{
		return true;
	}

	public virtual bool IsResetRotationForAlma()
	{
		return true;
	}

	public virtual void OnTouchUp() {}
	public virtual void OnTouchUpCharge() {}

	/// アクションが終了したタイミングで呼ばれるメソッド
	public virtual void OnActionEnd(ActionSkillTable.Data skill) 
	{
	}

	public virtual int GetChargeMax(UserController uc, int defNum)
	{
		return defNum;
	}

	public virtual bool CanChargeAttack()
	{
		return true;
	}
	public virtual bool CanChargeDoneIdle(UserController uc)
	{
		return true;
	}

	public virtual void ChargeStartAction(UserController uc) {
	}

	/// <summary>
	/// Lets a subclass swap the attack type just before a charge attack executes; the default keeps
	/// it.
	/// </summary>
	public virtual Refer.SpecialActionType PreprocessForExecuteChargeAttack(Refer.SpecialActionType type) { return type; }

	public virtual void PreprocessForInvokeSkill()
	{
		// nothing to do
	}

	/// <summary>
	/// -1 signals that no start action exists for that attack index.
	/// </summary>
	public virtual int GetChargeStartActionId(int attackIndex)
	{
		return -1;   // 何もしない
	}

	public virtual void ResetCharge() {}

	public virtual bool IsSkillWithDrawingPunicon(int _skillId)
	{
		return false;
	}

	/// <summary>
	/// Returns the damage unchanged; overrides may alter it and return it, as the Parry action
	/// does.
	/// </summary>
	public virtual DamageData OnDamaged(DamageData damage) {
		DamageData damageData = damage;
		return damageData;
	}
	
	/// <summary>
	/// 敵に与えたダメージが確定した後に呼ばれます。
	/// </summary>
	public virtual void OnHitAttack(StageObject other, DamageData damage){}

	public virtual DamageData OnEvaluateDamage(DamageData damage) {
		DamageData damageData = damage;
		return damageData;
	}

	public virtual void OnCommonDeath()
	{
		// nothing to do.
	}
	
	public virtual bool IsDuringSuperArmor()
	{
		return false;
	}

	public virtual bool IsControllable()
	{
		return !isPlaying;
	}
	
	public virtual bool CanChangeMotion(Refer.DefaultSettingMotion motionType)
	{
		return false;
	}
	
	public virtual string GetMotion(Refer.DefaultSettingMotion motionType)
	{
		return string.Empty;
	}

	public virtual void HandleCoopEvent(Coop_Model_SpecialAction model)
	{
		// nothing to do
	}

	public virtual void OnDisconnect()
	{
		// nothing to do
	}
	
	public virtual void OnIncrementsChargeAttackIndex(int index)
	{
		//nothing to do
	}
	public virtual void OnDecrementsChargeAttackIndex(int index)
	{
		//nothing to do
	}
	
	public bool IsIgnoreChargeRangeBoost()
	{
		return isIgnoreChargeRangeBoost; 
	}

	public bool IsKeepMoveSpeedInCharging()
	{
		return isKeepMoveSpeedInCharging;
	}


	protected int GetOwnerObjectId()
	{
		// Asks StageManager only while the cached value is negative, e.g. a first lookup returning
		// 5 is reused on every later call.
		if (ownerObjId < 0)
		{
			ownerObjId = Singleton<StageManager>.I.GetStageObjectId(owner);
		}
		return ownerObjId;
	}

	/// <summary>
	/// ForStory用。
	/// 各必殺技(サブタイプ)のエフェクトIdを取得
	/// </summary>
	public static List<int> GetAllEffectIds(List<UnitModel.Param> units)
	{
		// Units without extend data, skill or type list are skipped. Effect ids are read from the
		// attack arrays at the same index as each type, so those lists must line up, and
		// duplicates are kept.
		List<int> ids = new List<int>();
		for (int numOfUnits = 0; numOfUnits < units.Count; numOfUnits++)
		{
			UnitModel.Param unit = units[ numOfUnits ];
			var ed = unit.GetExtendData();

			if (ed == null)
			{
				continue;
			}

			if (ed.skill == null)
			{
				continue;
			}

			if (ed.skill.specialAttackType == null)
			{
				continue;
			}

			for (int no = 0; no < ed.skill.specialAttackType.Count; no++)
			{
				int specialActionType = ed.skill.specialAttackType[ no ];
				switch (specialActionType)
				{
				case (int)Refer.SpecialActionType.JustGuard:
					ids.Add(1308);
					ids.Add(1309);
					ids.Add(1334);
					break;

				case (int)Refer.SpecialActionType.Parry:
					ids.AddRange(SpecialActionParry.GetEffectIds());
					break;

				case (int)Refer.SpecialActionType.ShieldField:
					// These are the same columns that ShieldField.SetShieldField reads as its two
					// effect ids.
					ids.Add((int)ed.attack.chargeTime[no]);
					ids.Add((int)ed.attack.chargeAtkBoost[no]);
					break;

				// MultiTargetting and MultiSkillTargetting differ only in the slot count passed;
				// the latter adds one slot per extra effect type.
				case (int)Refer.SpecialActionType.MultiTargetting:
					// エフェクトが呼ばれうるのでとりあえず格納しておく
					ids.AddRange(MultiLockOn.GetEffectIds((int)ed.attack.num[no], MultiLockOn.MultiLockOnEffectMax));
					break;
				
				case (int)Refer.SpecialActionType.MultiSkillTargetting:
					ids.AddRange(MultiLockOn.GetEffectIds((int)ed.attack.num[no], MultiLockOnWithSkill.MultiLockOnWithSkillEffectMax));
					break;

				}
			}
		}

		return ids;
	}

	/// <summary>
	/// ForStory用
	/// 各必殺技のseを取得
	/// </summary>
	public static List<string> GetAllSeName(List<UnitModel.Param> units)
	{
		// Only Parry and MultiSkillTargetting contribute sound names, and duplicates across units
		// are not removed.
		List<string> seNames = new List<string>();
		for (int numOfUnits = 0; numOfUnits < units.Count; numOfUnits++)
		{
			UnitModel.Param unit = units[numOfUnits];
			var ed = unit.GetExtendData();
			if (ed == null)
			{
				continue;
			}

			if (ed.skill == null)
			{
				continue;
			}

			if (ed.skill.specialAttackType == null)
			{
				continue;
			}

			for (int no = 0; no < ed.skill.specialAttackType.Count; no++)
			{
				int specialActionType = ed.skill.specialAttackType[no];
				switch (specialActionType)
				{
				case (int)Refer.SpecialActionType.Parry:
					seNames.AddRange(SpecialActionParry.GetSeNames());
					break;
				
				case (int)Refer.SpecialActionType.MultiSkillTargetting:
					List<string> skillSeNames = MultiLockOnWithSkill.GetSeNameList((int)ed.attack.num[no]);
					if (skillSeNames != null)
					{
						seNames.AddRange(skillSeNames);
					}
					break;
				}
			}
		}

		return seNames;
	}

	
	
	
	/// チャージを続行できるかどうか
	public static bool CanCharge(List<SpecialAction> actions, UserController uc) {

		// A null or empty list counts as allowed; the first action that refuses ends the loop with
		// false.
		if (actions != null) {
			for (int i = 0; i < actions.Count; i++) {
				if (! actions[i].CanCharge(uc)) {
					return false;
				}
			}
		}

		return true;
	}



	/// アクションを継続できるかどうかを返す
	public static bool CanTouchUpAction(List<SpecialAction> actions) {
		// Same rule as CanCharge: a null or empty list allows the touch-up action.
		if (actions != null) {
			for (int i = 0; i < actions.Count; i++) {
				if ( !actions[i].CanTouchUpAction()) {
					return false;
				}
			}
		}

		return true;
	}

}
