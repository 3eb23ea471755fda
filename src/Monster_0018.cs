// ミノタウロス
public class Monster_0018 : LowMonster
{
	/// <summary>
	/// Mirrors isGuard for the AI graph; isGuardCounterParam and actionCountParam mirror the fields
	/// below in the same way.
	/// </summary>
	private AISystem.BoolParameter isGuardParam = null;
	private AISystem.BoolParameter isGuardCounterParam = null;
	private AISystem.IntParameter actionCountParam = null;
	/// <summary>
	/// Chooses whether the next guard motion plays the start clip (true) or goes straight to the
	/// loop.
	/// </summary>
	private bool firstGuard = false;
	private bool firstGuardAnimation = false;
	/// <summary>
	/// Remaining guard seconds, counted down in Update while isGuard is set.
	/// </summary>
	private float guardTime = 0.0f;
	/// <summary>
	/// True for the whole guard window.
	/// </summary>
	private bool isGuard = false;
	/// <summary>
	/// True only once the loop clip plays; Damage and Status rely on this stance.
	/// </summary>
	private bool isGuardCounter = false;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		EnemyAIController monster = controller as EnemyAIController;
		if (null != monster && null != monster.aiRuntimeController)
		{
			isGuardParam = monster.aiRuntimeController.controller.GetParameter("isGuard") as AISystem.BoolParameter;
			if (null != isGuardParam)
			{
				isGuardParam.Value = false;
			}
			isGuardCounterParam = monster.aiRuntimeController.controller.GetParameter("isGuardCounter") as AISystem.BoolParameter;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}

			actionCountParam = monster.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
			if (null != actionCountParam)
			{
				actionCountParam.Value = 0;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		EnemyAIController monster = controller as EnemyAIController;
		// Retries binding every frame until isGuard is found, then clears any guard and idles.
		if (null != monster && null != monster.aiRuntimeController && null == isGuardParam)
		{
			isGuardParam = monster.aiRuntimeController.controller.GetParameter("isGuard") as AISystem.BoolParameter;
			if (null != isGuardParam)
			{
				isGuardParam.Value = false;
			}
			isGuardCounterParam = monster.aiRuntimeController.controller.GetParameter("isGuardCounter") as AISystem.BoolParameter;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}

			actionCountParam = monster.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
			if (null != actionCountParam)
			{
				actionCountParam.Value = 0;
			}

			guardTime = 0.0f;
			isGuard = false;
			isGuardCounter = false;

			Idle(false);
		}

		if (isGuard)
		{
			string guardMotionName = GetMotionName(MotionList.Name.anmGuard);
			// After the "_s" start clip finishes, the "_l" loop starts and the counter stance
			// begins.
			if (firstGuardAnimation && !Motion.IsPlaying(animation, guardMotionName + "_s"))
			{
				animation.Play(guardMotionName + "_l");
				firstGuardAnimation = false;
				isGuardCounter = true;
				if (null != isGuardCounterParam)
				{
					isGuardCounterParam.Value = true;
				}
			}

			// Example: GuardMode(4) guards for 4 s; when the timer runs out the flags clear, and a
			// running guard state is ended through its time, otherwise the monster idles.
			if (0.0f < guardTime)
			{
				guardTime -= Singleton<TimeManager>.I.DeltaTime3D;
			}
			else
			{
				guardTime = 0.0f;
				isGuard = false;
				isGuardCounter = false;

				if (null != isGuardParam)
				{
					isGuardParam.Value = false;
				}
				if (null != isGuardCounterParam)
				{
					isGuardCounterParam.Value = false;
				}

				// 防御後に一応回避アニメがあるので
                // 基本的に防御ステートが使われている場合は何もしない
				var state = StateContext.CurrentState as CharacterStateGuard;
				if (null != state)
				{
					state.time = 0.0f;
				}
				else
				{
					Idle(false);
				}
			}
		}
	}

	public override int Damage(DamageData damage)
	{
		// ガードしたら
		// バインド状態の場合は、ガードしない
		if (!IsBindStatus() && isGuard && isGuardCounter)
		{
			Character attacker = damage.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon)	// 武器装備時のみ
			{
				if (attacker.EquipWeapon.type != Refer.WeaponType.Axe && attacker.EquipWeapon.type != Refer.WeaponType.Glove)
				{
					// 会心ガードは鎖骨に関わるので無視
					if (!damage.IsCritical || !Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification)
					{
						damage.IsGuard = true;
						damage.DamageValue = 0;
						damage.ElementDamageValue = 0;
					}
				}
			}
		}

		return base.Damage(damage);
	}

	public override void Status(StatusData status)
	{
		// バインド状態の場合は、状態異常はかからない
		if (!IsBindStatus() && isGuard && isGuardCounter)
		{
			Character attacker = status.Attacker as Character;
			if (null != attacker && null != attacker.EquipWeapon)	// 武器装備時のみ
			{
				// During the counter stance an axe sets faint gain to the full block value, and a
				// glove sets it to a quarter of that.
				if (attacker.EquipWeapon.type == Refer.WeaponType.Axe)
				{
					// 防御中の斧は3回で怯む
					status.FaintGain = defence.StatusAilmentsBlock.faint;
				}
				else if (attacker.EquipWeapon.type == Refer.WeaponType.Glove)
				{
					// 防御中の拳は12回で怯む
					status.FaintGain = defence.StatusAilmentsBlock.faint / 4;
				}
			}
		}

		base.Status(status);
	}
	
	/// <summary>
	/// Starts a fresh guard window with the start clip and resets ActionCount.
	/// </summary>
	public void GuardMode(float time)
	{
		if (null != actionCountParam)
		{
			actionCountParam.Value = 0;
		}
		firstGuard = true;
		guardTime = time;
		isGuard = true;
		isGuardCounter = false;
		if (null != isGuardParam)
		{
			isGuardParam.Value = true;
		}
		Guard(guardTime);
	}

	/// <summary>
	/// Re-enters the guard with the remaining guardTime and skips the start clip, so the counter
	/// stance resumes at once.
	/// </summary>
	public void ContinueGuard()
	{
		if (null != actionCountParam)
		{
			actionCountParam.Value = 0;
		}
		firstGuard = false;
		Guard(guardTime);
	}

	public override void PlayMotionGuard()
	{
		// 何故かダメージの場合で処理
		base.PlayMotionDamage();

		// 防御の場合
		string s = GetMotionName(MotionList.Name.anmGuard);
		// The loop name is stored even when the start clip plays, because Update later switches to
		// it.
		currentAnimationName = s+ "_l";
		if (firstGuard)
		{
			firstGuardAnimation = true;
			animation.Play(s + "_s");
			isGuardCounter = false;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}
		}
		else
		{
			firstGuardAnimation = false;
			animation.Play(s + "_l");
			isGuardCounter = true;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = true;
			}
		}
	}

	public override void PlayMotionGuardEnd()
	{
		base.PlayMotionGuardEnd();

		// The "_e" end clip plays only after the guard window is over.
		if (!isGuard)
		{
			isGuardCounter = false;
			if (null != isGuardCounterParam)
			{
				isGuardCounterParam.Value = false;
			}
			currentAnimationName = GetMotionName(MotionList.Name.anmGuard) + "_e";
			animation.Play(currentAnimationName);
		}
	}

	public override void PlayMotionIdleStun()
	{
		// A stun cancels the guard and counter stance at once.
		isGuard = false;
		isGuardCounter = false;
		guardTime = 0.0f;
		if (null != isGuardParam)
		{
			isGuardParam.Value = false;
		}
		if (null != isGuardCounterParam)
		{
			isGuardCounterParam.Value = false;
		}

		base.PlayMotionIdleStun();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// 攻撃時のダメージ無効化
		SetHitMode(true);

		if (null != actionCountParam)
		{
			// Counts actions since the last guard; GuardMode and ContinueGuard reset it to 0.
			actionCountParam.Value += 1;
		}
	}
}
