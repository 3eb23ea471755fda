/*
 * A middle monster that absorbs one element and can enter a timed flame-skin mode. Subclasses fill
 * absorbElement, skinEffectId and enemySkinSkillNum in SetupMajinInfo during Awake, and Start
 * resolves that skill to its first attack table. OnModeChange with id 1 turns the mode on for 30
 * seconds of 3D time. During that time, direct hits from original or standalone characters trigger
 * a counter attack on the attacker. Ending the mode sets the AI's isFlameSkinCount to 15, which
 * Update counts down to zero, and the flame-skin flag is mirrored into the AI's isFlameSkin
 * parameter.
 */
using UnityEngine;

/// <summary>
/// 魔神.
/// </summary>
public class Monster_MajinBase : MiddleMonster
{
	#region Private
	// 焔の結界発動フラグ.
	private const int MODEID_FLAMESKIN_START = 1;
	// 焔の結界持続時間.
	private const float FLAME_SKIN_ACTIVE_TIME_MAX = 30f;
	// 追加ノーダメカウント時間.
	private const float FLAME_SKIN_COUNT_MAX = 15f;
	#endregion

	#region Properties
	// 捕食吸収属性種類.
	protected Refer.ElementType absorbElement = Refer.ElementType.None;
	// 焔の結界エフェクトID.
	protected int skinEffectId = 0;
	// 焔の結界スキル番号.
	protected int enemySkinSkillNum = 0;
	// 焔の結界スキルID.
	int flameSkinSkillId = 0;
	// 焔の結界攻撃テーブル.
	AttackTable.Data flameSkinAttackTable;
	// AIコントローラ.
	AIRuntimeController aiRuntimeController;
	// 焔の結界発動フラグのパラメータ.
	AISystem.BoolParameter isFlameSkinParameter;
	// 焔の結界発動フラグの値.
	bool isFlameSkinValue = false;
	/// <summary>
	/// The setter copies the value into the AI bool parameter when it was found, so the AI sees
	/// every change.
	/// </summary>
	bool isFlameSkin
	{
		get
		{
			return isFlameSkinValue;
		}
		set
		{
			isFlameSkinValue = value;
			if(isFlameSkinParameter != null)
			{
				isFlameSkinParameter.Value = isFlameSkinValue;
			}
		}
	}
	// 焔の結界エフェクト.
	EffectController flameSkinEffect = null;
	// 焔の結界持続時間.
	float isFlameSkinActiveTime = 0f;

	// 追加ノーダメカウントのパラメータ.
	AISystem.FloatParameter isFlameSkinCountParameter;

	public Refer.ElementType AbsorbElement
	{
		get
		{
			return this.absorbElement;
		}
	}

	#endregion
	protected override void Awake()
	{
		base.Awake();
		// Runs before the block display so it uses the subclass's element.
		this.SetupMajinInfo();
		//ブロック表示の設置.
		this.SetVisibleElementBlock((int)this.absorbElement, false);
	}

	/// <summary>
	/// The base does nothing, leaving absorbElement at None.
	/// </summary>
	protected virtual void SetupMajinInfo()
	{
	}

	protected override void Start()
	{
		base.Start();

		EnemyAIController enemyController = this.controller as EnemyAIController;
		if(enemyController != null)
		{
			this.aiRuntimeController = enemyController.aiRuntimeController;
			if(this.aiRuntimeController != null)
			{
				this.isFlameSkinParameter = this.aiRuntimeController.controller.GetParameter("isFlameSkin") as AISystem.BoolParameter;
				this.isFlameSkin = false;

				//追加ノーダメカウント
				this.isFlameSkinCountParameter =  this.aiRuntimeController.controller.GetParameter("isFlameSkinCount") as AISystem.FloatParameter;
				if(this.isFlameSkinCountParameter != null)
				{
					this.isFlameSkinCountParameter.Value = 0f;
				}

			}
		}
		//焔検索
		this.flameSkinSkillId = GetEnemySkillId(this.enemySkinSkillNum);
		// The skill id must exist in ActionSkillTable and have at least one attack id, otherwise
		// these indexers throw.
		int attackId = ActionSkillTable.Datas[this.flameSkinSkillId].attackIds[0];
		this.flameSkinAttackTable = AttackTable.Datas[attackId];
	}
	protected override void Update()
	{
		base.Update();
		// Retries when the AI controller was missing at Start. Once found, it also resets the
		// monster: releases caught characters, shows the renderer, enables hits, ends the flame
		// skin and idles. Because FlameSkinEnd runs here, isFlameSkinCount starts at 15 on this
		// path.
		if(this.aiRuntimeController == null)
		{
			EnemyAIController enemyController = this.controller as EnemyAIController;
			if(enemyController != null)
			{
				this.aiRuntimeController = enemyController.aiRuntimeController;
				if(this.aiRuntimeController != null)
				{
					this.isFlameSkinParameter = this.aiRuntimeController.controller.GetParameter("isFlameSkin") as AISystem.BoolParameter;
					this.isFlameSkin = false;

					//追加ノーダメカウント
					this.isFlameSkinCountParameter =  this.aiRuntimeController.controller.GetParameter("isFlameSkinCount") as AISystem.FloatParameter;
					if(this.isFlameSkinCountParameter != null)
					{
						this.isFlameSkinCountParameter.Value = 0f;
					}

					this.ReleaseAllCatchCharacter(false);
					this.SetShowRender(true);
					this.SetHitMode(true);
					this.FlameSkinEnd();
                    this.Idle(false);
				}
			}
		}
		if(this.isFlameSkin)
		{
			// Counts the 30-second duration down with 3D time and ends the mode at zero or below.
			this.isFlameSkinActiveTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if(this.isFlameSkinActiveTime <= 0f)
			{
				this.FlameSkinEnd();
			}
		}

		if(null != this.isFlameSkinCountParameter)
		{
			// Clamps at zero. For example, 0.01 minus a delta of 0.016 gives -0.006, which is set
			// to 0.
			if(this.isFlameSkinCountParameter.Value > 0f)
			{
				this.isFlameSkinCountParameter.Value -= Singleton<TimeManager>.I.DeltaTime3D;
				if(this.isFlameSkinCountParameter.Value <0)
				{
					this.isFlameSkinCountParameter.Value =0;
				}
			}

		}
	}

	/// <summary>
	/// アニメーション再生.
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running plays the walk motion.
		this.PlayMotionWalk();
	}

	#region Proc
	private void SetStateCautionIdle()
	{
		MonsterStateCautionIdle state = new MonsterStateCautionIdle(this, 2f, 2.5f, 1f, 1.5f);
		this.StateContext.SetState(state);
	}
	#endregion

	public override void PlayWalkStealthily(bool isRight)
	{
		if(isRight)
		{
			// Motion 6 is used for the right side and motion 5 for the left.
			this.currentAnimationName = this.GetMotionName(6);
		}
		else
		{
			this.currentAnimationName = this.GetMotionName(5);
		}
		Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
	}


	#region override
	protected override int EvaluateDamageData(DamageData damage)
	{
		// 吸収の場合.
		int absorbDamage = 0;
		// Matching element damage is held back from the base evaluation and healed instead. For
		// example, 120 matching damage: the base sees 0, the monster heals 120, and the value is
		// set back to 120.
		if(this.absorbElement == damage.Element)
		{
			// 数値を退避しておいて.
			absorbDamage = damage.ElementDamageValue;
			// 消す.
			damage.ElementDamageValue = 0;
		}
		int result = base.EvaluateDamageData(damage);
		if(this.absorbElement == damage.Element && 0 < absorbDamage)
		{
			// No healing once the monster is in the dead state.
			if(!(this.StateContext.CurrentState is CharacterStateDead))
			{
				// 回復効果.
				this.EvaluateHeal(absorbDamage, true, false, false, false);
				// アドバイスの更新.
				this.UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.AbsorptElement);
			}
			// 保存してあった数値を戻しておく（状態異常のエフェクトの情報が入ってるので）.
			damage.ElementDamageValue = absorbDamage;
		}

		// 焔の結界.
		if(this.isFlameSkin && !damage.IsProjectileWeapon && !damage.IsBow && !this.IsActionSkill(damage.SkillId) && !damage.IsLongRange && damage.Attacker is Character)
		{
			Character chara = damage.Attacker as Character;
			if(chara.IsOriginal || chara.IsStandalone)
			{
				this.BurningCounter(chara, damage.AttackerPosition);
			}
		}

		this.SetHpSlider();
		// Every evaluated hit refreshes the HP slider and shows the bar for 3 seconds.
		this.hpBar.DispOn(3f);
		return result;
	}

	public override void Death()
	{
		// Ends the flame skin before the base runs so the effect stops and the AI flags reset.
		this.FlameSkinEnd();
		base.Death();
	}

	protected override void OnDestroy()
	{
		this.FlameSkinEnd();
		base.OnDestroy();
	}

	private void BurningCounter(Character attacker, Vector3 attackerPosition)
	{
		if(!Singleton<InGameManager>.IsValid() || attacker == null || attacker.gameObject == null)
		{
			return;
		}

		GameObject target = attacker.gameObject;
		// Builds a box collision from the flame-skin attack table with hit id 0 and zero offset
		// and size, and applies it straight to the attacker.
		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, target, this.flameSkinAttackTable, 0, Vector3.zero, Vector3.zero, string.Empty, 1f);
		attacker.BeHurt(target, attack);
	}
	#endregion

	public void ModeChange(int mode)
	{
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		// Passes the mode together with the flame-skin skill id to the mode-change state.
		state.Setup(mode, this.flameSkinSkillId);
		this.StateContext.SetState(state);
	}

	public override void OnModeChange(int id)
	{
        
		// Only id 1 is handled; other ids do nothing.
		if(id == MODEID_FLAMESKIN_START)
		{
			this.FlameSkinShoot();
		}
        
	}

	private void FlameSkinShoot()
	{
		this.isFlameSkin = true;
		this.isFlameSkinActiveTime = FLAME_SKIN_ACTIVE_TIME_MAX;

		// Plays the effect at Root, half a unit up, scaled to match the monster.
		this.flameSkinEffect = this.PlayEffect(this.skinEffectId, "Root", Vector3.up * 0.5f);
		if(null != this.flameSkinEffect)
		{
			this.flameSkinEffect.LocalPosition = Vector3.up * 0.5f;
			this.flameSkinEffect.LocalScale = this.myTransform.localScale;
			this.flameSkinEffect.PlayDefault();
		}
	}

	/// <summary>
	/// Called on timeout, death, destroy and the late AI setup; it also starts the no-damage count
	/// at 15.
	/// </summary>
	private void FlameSkinEnd()
	{
		this.isFlameSkin = false;
		this.isFlameSkinActiveTime = 0f;
		//ノーダメカウント
		if(null != this.isFlameSkinCountParameter)
		{
			this.isFlameSkinCountParameter.Value = FLAME_SKIN_COUNT_MAX;
		}

		//焔の結界エフェクト停止
		this.StopEffect(this.flameSkinEffect);
	}

	protected override Vector3 GetHealFontPosition()
	{
		Vector3 pos = base.GetHealFontPosition();
		// Shifts the heal number slightly right and up from the base position.
		pos.x += 0.05f;
		pos.y += 0.15f;
		return pos;
	}
}
