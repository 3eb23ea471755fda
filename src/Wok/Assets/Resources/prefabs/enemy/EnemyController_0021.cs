using System.Linq;
using AISystem;

/// <summary>
/// Monster.
/// 低レベルボス専用
/// </summary>
public class Monster_0021 : LowMonster {
	private AISystem.IntParameter attackModeParameter;
	private int attackMode = 0;
	private AISystem.BoolParameter isLastSkillParameter;
	private bool isLastSkill = false;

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
			// A null parameter is skipped. A parameter of another type makes the cast throw.
			this.attackModeParameter = (AISystem.IntParameter)c.aiRuntimeController.controller.GetParameter("AttackMode");
			if (null != this.attackModeParameter) {
				this.attackModeParameter.Value = this.attackMode;
			}
			this.isLastSkillParameter = (AISystem.BoolParameter)c.aiRuntimeController.controller.GetParameter("IsLastAttack");
			if (null != this.isLastSkillParameter) {
				this.isLastSkillParameter.Value = this.isLastSkill;
			}
		}
		// Sets attackMode and pushes it to the AI even before any idle motion, so mode 0 motions
		// are used from the first frame.
		this.OnModeChange(this.attackMode);
		this.Idle();
	}

	/// <summary>
	/// Update this  instance.
	/// </summary>
	protected override void Update() {
		base.Update();
		EnemyAIController c = controller as EnemyAIController;
		// Late AI binding: isLastSkill is cleared before being mirrored, so the AI starts with
		// false.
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
			this.SetHitMode(true);
			this.Idle();
		}
	}

	/// <summary>
	/// Gets the sensor radius.
	/// </summary>
	/// <returns>The sensor radius.</returns>
	public override float GetSensorRadius() {
		float f = base.GetSensorRadius();
		// Mode 0 doubles the radius; for example, a base of 5 becomes 10.
		if (this.attackMode == 0) {
			f = f * 2f;
		}
		return f;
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
	/// Damage the specified damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public override int Damage(DamageData damage) {
		if (isLastSkill) {
			return 0;
		}
		return base.Damage(damage);
	}

	/// <summary>
	/// Death this instance.
	/// </summary>
	public override void Death() {
		if (isLastSkill) {
			return;
		}
		// The flag is set before the AI parameter is written below, so the AI sees true. Only the
		// original or standalone path writes it.
		isLastSkill = true;
		DropItems(items.ToArray());
		DeathEnemyRecode();
		if (!IsOriginal && !IsStandalone) {
			return;
		}
		Idle();
		if (null != this.isLastSkillParameter) {
			this.isLastSkillParameter.Value = this.isLastSkill;
		}
		// The final skill depends on the current mode.
		if (this.attackMode == 0) {
			Skill(10021103);
		} else {
			Skill(10021102);
		}
	}

	/// <summary>
	/// Raises the action end event.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill) {
		base.OnActionEnd(skill);
		// Hit mode is restored after every action, not only the final one.
		this.SetHitMode(true);
		if (isLastSkill) {
			base.Death();
		}
	}

	/// <summary>
	/// Updates the position.
	/// </summary>
	public override void UpdatePosition() {
		// In mode 0 the monster never moves.
		if (this.attackMode == 0) {
			return;
		}
		base.UpdatePosition();
	}

	/// <summary>
	/// Modes the change.
	/// </summary>
	public void ModeChange() {
		// Mode changes are refused once the final skill has started.
		if (isLastSkill) {
			return;
		}
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(1, "act_10021035", 0f);
		this.StateContext.SetState(state);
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
	}

	/// <summary>
	/// Plaies the motion idle.
	/// </summary>
	public override void PlayMotionIdle() {
		// Mode 0 uses the 30-range motions (30, 32, 33, 34); other modes use 0, 2, 3, 4.
		this.currentAnimationName = GetMotionName((this.attackMode == 0) ? 30 : 0);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Plaies the motion damage.
	/// </summary>
	public override void PlayMotionDamage() {
		this.currentAnimationName = GetMotionName((this.attackMode == 0) ? 32 : 2);
		animation.CrossFade(currentAnimationName);
	}

	/// <summary>
	/// Plaies the motion idle stun.
	/// </summary>
	public override void PlayMotionIdleStun() {
		this.currentAnimationName = GetMotionName((this.attackMode == 0) ? 33 : 3);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Plaies the motion die.
	/// </summary>
	public override void PlayMotionDie() {
		this.currentAnimationName = GetMotionName((this.attackMode == 0) ? 34 : 4);
		Motion.CrossFade(animation, currentAnimationName);
	}

}
