using System.Collections.Generic;
using System.Linq;
using AISystem;

/// <summary>
/// Monster.
/// 低レベルボス専用
/// </summary>
public class Monster_0020 : LowMonster {
	private AIRuntimeController aiRuntimeController;
	private float sensorRadiusOrg = 0.0f;
	private float sensorRadius = 0.0f;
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
		controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		EnemyAIController c = controller as EnemyAIController;
		if ((null != c) && (null != c.aiRuntimeController)) {
			this.aiRuntimeController = c.aiRuntimeController;
		}
		// Both radii start at the base value. The Change*Target methods always rebuild
		// sensorRadius from sensorRadiusOrg, so repeated calls never compound.
		this.sensorRadiusOrg = this.sensorRadius = base.GetSensorRadius();
	}

	/// <summary>
	/// Update this  instance.
	/// </summary>
	protected override void Update() {
		base.Update();
		EnemyAIController c = controller as EnemyAIController;
		// This runs once, when the AI runtime controller appears after Start. Caching it stops
		// SetHitMode and Idle from repeating every frame.
		if ((null != c) && (null != c.aiRuntimeController) && (null == this.aiRuntimeController)) {
			this.aiRuntimeController = c.aiRuntimeController;
			this.SetHitMode(true);
			this.Idle();
		}
	}

	/// <summary>
	/// Gets the sensor radius.
	/// </summary>
	/// <returns>The sensor radius.</returns>
	public override float GetSensorRadius() {
		return this.sensorRadius;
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

	public void ClearTarget() {
		SetTargetObject(null);
	}
	public void ChangeFriendTarget() {
		// A base radius of 5 becomes 10 while seeking friends. SetupSensorArea must run after the
		// change so the area uses the new radius.
		this.sensorRadius = this.sensorRadiusOrg * 2f;
		this.SetupSensorArea();
		this.controller.targetMode = ControllerBase.TargetMode.NearFriend;
		this.controller.Thinking();
	}
	public void ChangeEnemyTarget() {
		this.sensorRadius = this.sensorRadiusOrg;
		this.SetupSensorArea();
		this.controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		this.controller.Thinking();
	}
	public void ChangeDefaultTarget() {
		this.sensorRadius = this.sensorRadiusOrg;
		this.SetupSensorArea();
		this.controller.targetMode = ControllerBase.TargetMode.MaxHate;
	}

	/// <summary>
	/// Death this instance.
	/// </summary>
	public override void Death() {
		if (isLastSkill) {
			return;
		}
		// The flag is set before drops and the death record. A second Death call therefore returns
		// early and drops nothing, and Damage and Status are ignored from here on.
		isLastSkill = true;
		DropItems(items.ToArray());
		DeathEnemyRecode();
		// Non-original, non-standalone copies stop after dropping and do not call base.Death here.
		if (!IsOriginal && !IsStandalone) {
			return;
		}
		Idle();
		int skillId = this.GetEnemySkillId(3);
		// A skill id of 0 or less means there is no final skill, so the monster dies at once.
		if (0 < skillId) {
			Skill(skillId);
		} else {
			base.Death();
		}
	}

	/// <summary>
	/// Raises the action end event.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill) {
		base.OnActionEnd(skill);
		// Once dying, the next action end completes the death, whichever skill ended.
		if (isLastSkill) {
			base.Death();
		}
	}

	/// <summary>
	/// Gets the characters inside sensor area.
	/// </summary>
	/// <returns>The characters inside sensor area.</returns>
	public override System.Collections.Generic.List<Character> GetCharactersInsideSensorArea() {
		if (null == SensorArea) {
			return new System.Collections.Generic.List<Character>();
		}
		return SensorArea.GetCharactersInside((owner, chara) => {
			// Excludes itself and every other Monster_0020 from the sensor results.
			return (owner.gameObject != chara.gameObject) && !(chara is Monster_0020);
		});
	}
}
