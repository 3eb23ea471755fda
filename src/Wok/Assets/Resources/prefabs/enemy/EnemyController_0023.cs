using UnityEngine;

/// <summary>
/// Monster.
/// 低レベルボス専用
/// </summary>
public class Monster_0023 : LowMonster {
	private int actionMode = 0;
	private AIRuntimeController aiRuntimeController;
	private AISystem.IntParameter actionModeParameter;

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
		// Applies the shader before the first motion, so mode 0 starts with the cut shader.
		this.SetupDefaultShader();
		EnemyAIController c = controller as EnemyAIController;
		if (null != c) {
			this.aiRuntimeController = c.aiRuntimeController;
			if (null != this.aiRuntimeController) {
				this.actionModeParameter = (AISystem.IntParameter)this.aiRuntimeController.controller.GetParameter("ActionMode");
				if (null != this.actionModeParameter) {
					this.actionModeParameter.Value = actionMode;
				}
			}
		}
		this.PlayMotionIdle();
	}

	/// <summary>
	/// Update this  instance.
	/// </summary>
	protected override void Update() {
		base.Update();
		// Late binding: the renderer is shown and hits are enabled only once the AI controller
		// exists.
		if (null == this.aiRuntimeController) {
			EnemyAIController c = controller as EnemyAIController;
			if (null != c) {
				this.aiRuntimeController = c.aiRuntimeController;
				if (null != this.aiRuntimeController) {
					this.actionModeParameter = (AISystem.IntParameter)this.aiRuntimeController.controller.GetParameter("ActionMode");
					if (null != this.actionModeParameter) {
						this.actionModeParameter.Value = actionMode;
					}
					this.SetShowRender(true);
					this.SetHitMode(true);
					this.Idle();
				}
			}
		}
	}

	/// <summary>
	/// Gets the default shader.
	/// </summary>
	/// <returns>The default shader.</returns>
	public override Shader GetDefaultShader() {
		// Mode 0 uses the stage object cut shader.
		if (this.actionMode == 0) {
			return CharacterManager.I.stageObjectCutShader;
		}
		return base.GetDefaultShader();
	}

	/// <summary>
	/// Plaies the motion idle.
	/// </summary>
	public override void PlayMotionIdle() {
		if (this.actionMode == 0) {
			this.currentAnimationName = GetMotionName(5);
			// Play rather than CrossFade, so the mode 0 idle starts without blending.
			Motion.Play(animation, currentAnimationName);
		} else {
			base.PlayMotionIdle();
		}
	}

	/// <summary>
	/// Plaies the motion idle stun.
	/// </summary>
	public override void PlayMotionIdleStun() {
		if (this.actionMode == 0) {
			this.PlayMotionIdle();
		} else {
			base.PlayMotionIdleStun();
		}
	}

	/// <summary>
	/// Plaies the motion run.
	/// </summary>
	public override void PlayMotionRun() {
		this.PlayMotionWalk();
	}

	/// <summary>
	/// Modes the change.
	/// </summary>
	public void ModeChange(int mode) {
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		// The action comes from enemy skill slot 0, not a name.
		state.Setup(mode, this.GetEnemySkillId(0), 0f);
		this.StateContext.SetState(state);
	}

	/// <summary>
	/// Raises the mode change event.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public override void OnModeChange(int id) {
		this.actionMode = id;
		if (null != this.actionModeParameter) {
			this.actionModeParameter.Value = actionMode;
		}
		// Re-applies the shader because GetDefaultShader depends on actionMode.
		this.SetupDefaultShader();
	}

	/// <summary>
	/// Determines whether this instance is mimicry the specified finder.
	/// </summary>
	/// <returns><c>true</c> if this instance is mimicry the specified finder; otherwise, <c>false</c>.</returns>
	/// <param name="finder">Finder.</param>
	public override bool IsMimicry(Character finder) {
		// A null finder or a finder without a controller is never fooled. User-controlled finders
		// always see through the mimicry; AI finders are fooled in mode 0.
		if (null == finder) {
			return false;
		}
		if (null == finder.controller) {
			return false;
		}
		if (finder.controller is UserController) {
			return false;
		}
		if (this.actionMode == 0) {
			return true;
		}
		return base.IsMimicry(finder);
	}

	/// <summary>
	/// Determines whether this instance is display minimap.
	/// </summary>
	/// <returns><c>true</c> if this instance is display minimap; otherwise, <c>false</c>.</returns>
	public override bool IsDisplayMinimap() {
		// Hidden from the minimap in mode 0.
		if (this.actionMode == 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Determines whether this instance is enable push.
	/// </summary>
	/// <returns><c>true</c> if this instance is enable push; otherwise, <c>false</c>.</returns>
	public override bool IsEnablePush() {
		// Cannot be pushed in mode 0.
		if (this.actionMode == 0) {
			return false;
		}
		return base.IsEnablePush();
	}

	/// <summary>
	/// Shows the explamation mark.
	/// </summary>
	public override void ShowExplamationMark() {
	}
}
