/*
 * A boss whose damage intake depends on an attack mode, kept locally and mirrored to the AI
 * graph's AttackMode parameter. ModeChange sets a MonsterStateModeChange on the state context, and
 * OnModeChange stores the mode and locks or unlocks the ConditionalChecker. Damage lets a hit
 * through when a condition matches, after a bind or skill flag set by CreateDamageData, in CORE
 * mode, or from behind. Any other hit requests GUARD and is zeroed. Death outside CORE first plays
 * skill slot 4 and completes in OnActionEnd.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// Monster.
/// 低レベルボス専用
/// </summary>
public class Monster_0022 : LowMonster {
	/// <summary>
	/// These numbers are what ModeChange takes and what OnModeChange stores, compares and writes to
	/// AttackMode, so they must stay as they are; no member uses 3.
	/// </summary>
	private enum AttackModes {
		NORMAL = 0,
		CORE = 1,
		GUARD = 2,
		NORMAL_NO_ACTION = 4,
	}

	private AISystem.IntParameter attackModeParameter;
	private int attackMode = (int)AttackModes.NORMAL;
	private AISystem.BoolParameter isLastSkillParameter;
	/// <summary>
	/// Set by Death when the final skill starts; while it is true, Status, Damage and ModeChange do
	/// nothing.
	/// </summary>
	private bool isLastSkill = false;
	private AISystem.BoolParameter isTimeSetParameter;
	private bool isTimeSet;

	/// <summary>
	/// The conditional checker.
	/// </summary>
	private ConditionalChecker conditionalChecker;

	/// <summary>
	/// Set by CreateDamageData while a bind status is active; the next Damage call that reaches its
	/// check lets that one hit through in full and clears it.
	/// </summary>
	private bool m_hasBadStatus;
	/// <summary>
	/// Set by CreateDamageData while acting with enemy skill 0 or 1; like m_hasBadStatus, it lets
	/// one unguarded hit through and is then cleared.
	/// </summary>
	private bool m_isActingAction;

	/// <summary>
	/// Set this instance to spawn mode.
	/// </summary>
	protected override void SetInitialState() {
		// Only in play mode is a MonsterStateModeChengeContext installed, starting idle;
		// ModeChange and HandleCoopEvent later set their states on it.
		if (Application.isPlaying){
			this.StateContext = new MonsterStateModeChengeContext();
			this.StateContext.SetState(new CharacterStateIdle(this));
		}
	}


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start() {
		base.Start();
		EnemyAIController c = controller as EnemyAIController;
		if ((null != c) && (null != c.aiRuntimeController)) {
			this.attackModeParameter = (AISystem.IntParameter)c.aiRuntimeController.controller.GetParameter("AttackMode");
			if (null != this.attackModeParameter) {
				this.attackModeParameter.Value = this.attackMode;
			}
			this.isLastSkillParameter = (AISystem.BoolParameter)c.aiRuntimeController.controller.GetParameter("IsLastAttack");
			if (null != this.isLastSkillParameter) {
				this.isLastSkillParameter.Value = this.isLastSkill;
			}
			this.isTimeSetParameter = (AISystem.BoolParameter)c.aiRuntimeController.controller.GetParameter("IsTimeSet");
			if (null != this.isTimeSetParameter) {
				this.isTimeSetParameter.Value = this.isTimeSet;
			}
		}

		// 条件指定のロックを管理するクラスを作成する.
		this.conditionalChecker = new ConditionalChecker(stageEnemyData.param);
		
		// 状態変更.
		this.OnModeChange(this.attackMode);
		
		// 初期モーション.
		this.Idle();
	}

	/// <summary>
	/// Update this  instance.
	/// </summary>
	protected override void Update() {
		base.Update();
		EnemyAIController c = controller as EnemyAIController;
		// attackModeParameter doubles as the bound flag, so this block runs once after the AI
		// runtime appears; it also resets isLastSkill, turns hits on and idles.
		if ((null != c) && (null != c.aiRuntimeController) && (null == this.attackModeParameter)) {
			this.isLastSkill = false;
			this.attackModeParameter = (AISystem.IntParameter)c.aiRuntimeController.controller.GetParameter("AttackMode");
			if (null != this.attackModeParameter) {
				this.attackModeParameter.Value = this.attackMode;
			}
			this.isLastSkillParameter = (AISystem.BoolParameter)c.aiRuntimeController.controller.GetParameter("IsLastAttack");
			if (null != this.isLastSkillParameter) {
				this.isLastSkillParameter.Value = this.isLastSkill;
			}
			this.isTimeSetParameter = (AISystem.BoolParameter)c.aiRuntimeController.controller.GetParameter("IsTimeSet");
			if (null != this.isTimeSetParameter) {
				this.isTimeSetParameter.Value = this.isTimeSet;
			}
			this.SetHitMode(true);
			this.Idle();
		}
	}

	/// <summary>
	/// Handles the coop event.
	/// </summary>
	/// <returns>The coop event.</returns>
	public override bool HandleCoopEvent(Coop_Model_Base model) {
		switch (model.packet_type) {
			case PACKET_TYPE.MONSTER_MODECHANGE: {
				// A mode change received as a packet becomes a state set with false as the second
				// argument, unlike the one-argument SetState in ModeChange; other packet types go
				// to the base handler.
				Coop_Model_MonsterStateModeChange monsterModeChange = (Coop_Model_MonsterStateModeChange)model;
				IState nextState = monsterModeChange.ToState();
				this.StateContext.SetState(nextState, false);
				break;
			}
			default:
				return base.HandleCoopEvent(model);
		}
		return true;
	}

	/// <summary>
	/// Statuss the specified status.
	/// </summary>
	/// <param name="status">Status.</param>
	public override void Status(StatusData status) {
		if (isLastSkill) {
			return;
		}
		base.Status(status);
	}

	/// <summary>
	/// Raises the action end event.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill) {
		base.OnActionEnd(skill);
		this.SetHitMode(true);
		// Only the end of skill slot 4, the final skill started by Death, completes death; other
		// skills that end while isLastSkill is set leave the monster alive.
		if ((isLastSkill) && skill != null && (isLastSkill) && (skill.skillId == this.GetEnemySkillId(4))) {
			base.Death();
		}
	}

	/// <summary>
	/// Death is deferred only outside CORE and where IsOriginal or IsStandalone holds: AI thinking
	/// stops, isLastSkill is set and skill slot 4 plays. In CORE, or on any other instance,
	/// base.Death runs at once.
	/// </summary>
	public override void Death() {
		if (isLastSkill) {
			return;
		}
		if (attackMode != (int)AttackModes.CORE) {
			if (IsOriginal || IsStandalone) {
				EnemyAIController eC = controller as EnemyAIController;
				if(eC != null){
					eC.isStopThinking = true;
				}
				isLastSkill = true;
				Idle();
				Skill(this.GetEnemySkillId(4));
				return;
			}
		}
		base.Death();
	}

	/// <summary>
	/// Updates the position.
	/// </summary>
	public override void UpdatePosition() {
		base.UpdatePosition();
	}

	/// <summary>
	/// Modes the change.
	/// </summary>
	public void ModeChange(int mode) {
		if (isLastSkill) {
			return;
		}
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		// Each case passes the same number on as the mode, NORMAL and CORE with an action name and
		// the other two with an empty one; any other value, such as 3, builds a state but never
		// sets it.
		switch (mode) {
			case 0:
				state.Setup((int)AttackModes.NORMAL, "act_10022007", 0f);
				this.StateContext.SetState(state);
				break;
			case 4:
				state.Setup((int)AttackModes.NORMAL_NO_ACTION, "", 0f);
				this.StateContext.SetState(state);
				break;
			case 1:
				state.Setup((int)AttackModes.CORE, "act_10022004", 0f);
				this.StateContext.SetState(state);
				break;
			case 2:
				state.Setup((int)AttackModes.GUARD, "", 0f);
				this.StateContext.SetState(state);
				break;
		}
	}

	/// <summary>
	/// Raises the mode change event.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public override void OnModeChange(int id) {
		this.attackMode = id;
		if (null != this.attackModeParameter) {
			this.attackModeParameter.Value = attackMode;
		}
		
		// NORMAL, NORMAL_NO_ACTION and GUARD relock the checker, so another conditional hit is
		// needed to reach CORE; NORMAL also clears IsTimeSet and GUARD idles first.
		switch (id) {
			case (int)AttackModes.NORMAL:
				conditionalChecker.SetUpLock();
				if (null != this.isTimeSetParameter) {
					this.isTimeSetParameter.Value = false;
				}
				break;
			case (int)AttackModes.NORMAL_NO_ACTION:
				conditionalChecker.SetUpLock();
				break;
			case (int)AttackModes.CORE:
				conditionalChecker.UnLock();
				break;
			case (int)AttackModes.GUARD:
				this.Idle();
				conditionalChecker.SetUpLock();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Plaies the motion idle.
	/// </summary>
	public override void PlayMotionIdle() {
		// CORE uses motion 5 for idle, walk, run, damage and stun alike, while die always uses 6.
		this.currentAnimationName = GetMotionName((this.attackMode == (int)AttackModes.CORE) ? 5 : 0);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	/// <summary>
	/// Plaies the motion walk.
	/// </summary>
	public override void PlayMotionWalk() {
		this.currentAnimationName = GetMotionName((this.attackMode == (int)AttackModes.CORE) ? 5 : 1);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Plaies the motion run.
	/// </summary>
	public override void PlayMotionRun() {
		this.currentAnimationName = GetMotionName((this.attackMode == (int)AttackModes.CORE) ? 5 : 1);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	/// <summary>
	/// Plaies the motion damage.
	/// </summary>
	public override void PlayMotionDamage() {
		this.currentAnimationName = GetMotionName((this.attackMode == (int)AttackModes.CORE) ? 5 : 2);
		animation.CrossFade(currentAnimationName);
	}
	
	/// <summary>
	/// Plaies the motion idle stun.
	/// </summary>
	public override void PlayMotionIdleStun() {
		// Without a bind status, the stun request falls back to the idle motion.
		if (!hasBadStatus()) {
			this.PlayMotionIdle();
			return;
		}
		
		this.currentAnimationName = GetMotionName((this.attackMode == (int)AttackModes.CORE) ? 5 : 3);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	/// <summary>
	/// Plaies the motion die.
	/// </summary>
	public override void PlayMotionDie() {
		this.currentAnimationName = GetMotionName(6);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Damage the specified damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public override int Damage(DamageData damage) {
		if (isLastSkill) {
			return 0;
		}
		// The checks below run in order, and the first match decides. Example: a Character hits
		// from the front at 30° while the monster is in NORMAL, unbound and not acting, so GUARD
		// is requested and the hit deals 0; the same hit from 120° passes IsBack and deals full
		// damage.
		Character attacker = damage.Attacker as Character;
		
		// キャラクター以外の攻撃はすべて有効.
		if (null == attacker) {
			return base.Damage(damage);
		}
		
		// 条件指定による攻撃可能チェック.
		if (conditionalChecker.IsValidAttackableConditional(damage.SkillId, attacker)) {
			// A hit that meets the checker's condition always lands, and while the checker is
			// locked it also requests CORE.
			if (conditionalChecker.IsLocking()) {
				this.ModeChange((int)AttackModes.CORE);
			}
			return base.Damage(damage);
		}
		
		// 拘束状態中の攻撃は有効.
		if (m_hasBadStatus) {
			m_hasBadStatus = false;
			return base.Damage(damage);
		}
		
		// コア状態の時はダメージを受ける.
		if (attackMode == (int)AttackModes.CORE) {
			return base.Damage(damage);
		}
		
		// 行動中または背後からの攻撃は有効.
		if (m_isActingAction || IsBack(damage.Attacker)) {
			// Cleared even when the hit passed only because it came from behind.
			m_isActingAction = false;
			return base.Damage(damage);
		}

		// ガード態勢にさせる.
		this.ModeChange((int)AttackModes.GUARD);
		
		// 被ダメージを軽減.
		damage.IsGuard = true;
		// The guarded hit still goes through base.Damage, with IsGuard set and both physical and
		// element damage at zero.
		damage.DamageValue = 0;
		damage.ElementDamageValue = 0;
		return base.Damage(damage);
	}
	
	/// <summary>
	/// Creates the damage data.
	/// </summary>
	/// <returns>The damage data.</returns>
	/// <param name="hitObj">Hit object.</param>
	/// <param name="ac">Ac.</param>
	/// <param name="isBackAttack">If set to <c>true</c> is back attack.</param>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack) {
		// Damage reads and clears both flags.
		if (hasBadStatus()) {
			m_hasBadStatus = true;
		}
		
		if (IsActingAction() && (this.GetEnemySkillId(0) == this.GetCurrentSkillId() || this.GetEnemySkillId(1) == this.GetCurrentSkillId())) {
			m_isActingAction = true;
		}
		return base.CreateDamageData(hitObj, ac, isBackAttack);
	}

	/// <summary>
	/// Hases the bad status.
	/// </summary>
	/// <returns><c>true</c>, if bad status was hased, <c>false</c> otherwise.</returns>
	private bool hasBadStatus() {
		if (IsBindStatus()) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Forces the idle.
	/// </summary>
	public void ForceIdle() {
		this.Idle();
	}

	protected bool IsBack(StageObject obj) {
		if (null == obj || null == obj.myTransform || null == this.myTransform) {
			return false;
		}
		Vector3 forward = this.myTransform.forward;
		Vector3 direction = obj.myTransform.position - this.myTransform.position;
		float angle = Vector3.Angle(forward, direction);
		// Vector3.Angle gives 0 to 180 degrees. Example: an attacker straight behind gives 180 and
		// counts as behind, while one exactly at the side gives 90 and does not; missing
		// transforms also count as front.
		return (90f < Mathf.Abs(angle));
	}
}
