/// <summary>
/// Holds the status-effect and flinch values that one hit carries. These are the knock-back and
/// faint amounts plus three abnormal-state slots: one from the attack or weapon, one from an
/// accumulation enchant and one from a debuff-grant enchant. Setup(attack, hitData) clears the
/// values, then fills them along a character, monster or placed-object path chosen from Attacker.
/// The long Setup overload instead copies supplied values as they are. Gain properties look the
/// slots up in the order enchant, debuff enchant, attack, while ForceHit properties check only the
/// two enchant slots. Attacker and SkillId must be set before Setup(attack, hitData), because the
/// path choice and skill checks read them.
/// </summary>
public class StatusData
{
	/// <summary>
	/// 異常状態ダメージ構造体.
	/// </summary>
	public struct AbnormalStateData
	{
		/// <summary>
		/// Type decides which Gain and ForceHit properties see this slot; a slot made with new or
		/// default carries the enum's zero value here, so a lookup for that value matches even an
		/// empty slot.
		/// </summary>
		public Refer.AbnormalState Type;	// 異常状態の種類.
		/// <summary>
		/// Only values above 0 count as a grant in IsGainStatus, IsAttackEnchant and
		/// IsDebuffAttackEnchant.
		/// </summary>
		public int GainValue;				// 加算する値.

		public int AttackId;				// 異常状態が発生するID.
		public int HitId;					// 攻撃の決定打のID.
		/// <summary>
		/// Only AbnormalStatus ever gets a StatusId (from hitData.effect or the long Setup
		/// overload); both enchant slots keep 0.
		/// </summary>
		public int StatusId;				// ステータスID.
	}
	/// <summary>
	/// Filled from the hit data or the attacker's weapon, it backs the AttackId, HitId and StatusId
	/// properties and has the lowest priority in GetAbnormalState.
	/// </summary>
	public StatusData.AbnormalStateData AbnormalStatus;				// 攻撃モーションにて現状態.
	/// <summary>
	/// Filled only by the accumulation enchant branch when hitData.target is 5, or by the long
	/// Setup overload; it has first priority in lookups and counts for forced hits.
	/// </summary>
	public StatusData.AbnormalStateData EnchantAbnormalStatus;		// アクセサリーエンチャントによる現状態.
	/// <summary>
	/// Filled from the attacker's DebuffGrant status in the non-action-skill character branch, or
	/// by the long Setup overload; second priority in lookups, and it also counts for forced hits.
	/// </summary>
	public StatusData.AbnormalStateData DebuffEnchantAbnormalStatus;// 敵デバフ状態アクセサリーエンチャントによる現状態.

	/// <summary>
	/// Every slot's Type and GainValue stay zero here, so no state counts as granted until a Setup
	/// call runs.
	/// </summary>
	public StatusData()
	{
    KnockBackGain = 0;
    FaintGain = 0;
		AttackerPosition = UnityEngine.Vector3.zero;
		Attacker = null;
		SkillId = 0;
		ActionUpRate = 0.0f;

		// The -1 ids mark that no attack motion or hit has been recorded yet.
		AbnormalStatus.AttackId = -1;
		AbnormalStatus.HitId = -1;
    AbnormalStatus.StatusId = -1;
		EnchantAbnormalStatus.AttackId = -1;
		EnchantAbnormalStatus.HitId = -1;
		DebuffEnchantAbnormalStatus.AttackId = -1;
		DebuffEnchantAbnormalStatus.HitId = -1;
		// Knock-back use starts on; every other flag starts off.
		IsStatusKnockBack = true;
		IsIgnoreDamage = false;
		IsBadStatusBlock = false;
		IsFromHitData = false;
		IsStatusOnly = false;
        IsLongRange = false;
		IsDuringSuperArmor = false;
        IsBreakNoDamage = false;
	}
    // 弱点時ヒット情報 吹き飛びボーナス.
    private static int ELEMENT_BONUS_KNOCKBACK = 0;
    // 弱点時ヒット情報 気絶ボーナス.
    private static int ELEMENT_BONUS_FAINT = 0;

	/// <summary>
	/// 吹き飛び値.
	/// </summary>
	public int KnockBackGain { get; private set; }
	/// <summary>
	/// Publicly settable, unlike KnockBackGain, but it follows the same reset-then-add flow in
	/// SetupStatusGain.
	/// </summary>
	public int FaintGain { get; set; }

	public UnityEngine.Vector3 AttackerPosition { get; set; }
	/// <summary>
	/// SetupStatusGain picks its path from this: a Character with a weapon, a Character without
	/// one, or anything else, null included.
	/// </summary>
	public StageObject Attacker { get; set; }

	/// <summary>
	/// Must be set before Setup(attack, hitData); the character path checks it in IsActionSkill,
	/// IsSpecialActionSkill and IsValidGrant.
	/// </summary>
	public int SkillId { get; set; }

	public float ActionUpRate { get; set; }

	/// <summary>
	/// 現在発動している異常状態一致の値を返す.
	/// </summary>
	/// <param name="type">異常状態の種類.</param>
	private AbnormalStateData GetAbnormalState(Refer.AbnormalState type)
	{
		// アクセサリーエンチャントによる異常状態付与を優先.
		if (this.EnchantAbnormalStatus.Type == type)
		{
			// The checks run in a fixed order and values are never summed: with the enchant slot
			// at Flame 40 and the attack slot at Flame 10, FlameGain returns 40, not 50.
			return EnchantAbnormalStatus;
		}

		// 敵に与えるアクセサリーエンチャントによる異常状態付与.
		if (this.DebuffEnchantAbnormalStatus.Type == type)
		{
			return DebuffEnchantAbnormalStatus;
		}

		// 攻撃モーションにて現状態.
		if (this.AbnormalStatus.Type == type)
		{
			return this.AbnormalStatus;
		}

		// When no slot matches, the zeroed struct makes every Gain property return 0.
		return default(StatusData.AbnormalStateData);
	}

  /// <summary>
  /// 強制HITを返す.
  /// </summary>
  /// <param name="type">異常状態の種類.</param>
  private bool IsForceHit(Refer.AbnormalState type)
  {
    // アクセサリーエンチャントによる異常状態付与を優先.
    if (this.EnchantAbnormalStatus.Type == type)
    {
      // Only the type is compared, so an enchant slot with GainValue 0 still reports a forced hit;
      // the attack slot never does.
      return true;
    }

    // 敵に与えるアクセサリーエンチャントによる異常状態付与.
    if (this.DebuffEnchantAbnormalStatus.Type == type)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// 攻撃モーションID.
  /// </summary>
  public int AttackId
	{
		get
		{
			// Returns -1 before any Setup and hitData.attackId after Setup(attack, hitData).
			return this.AbnormalStatus.AttackId;
		}
	}

  /// <summary>
  /// ヒットタイミングのID.
  /// </summary>
  public int HitId
	{
		get
		{
			// Taken from hitData.orderId in SetupStatusGain.
			return this.AbnormalStatus.HitId;
		}
	}

  /// <summary>
  /// ステータスID.
  /// </summary>
  public int StatusId
  {
    get
    {
      // Taken from hitData.effect in SetupStatusGain.
      return this.AbnormalStatus.StatusId;
    }
  }

  /// <summary>
  /// エンチャントの攻撃モーションID
  /// </summary>
  public int EnchantAttackId
	{
		get
		{
			// Reads 0 rather than -1 after SetupStatusGain unless the accumulation enchant
			// applies, because that method replaces the slot with a new struct.
			return this.EnchantAbnormalStatus.AttackId;
		}
	}

	/// <summary>
	/// エンチャントのヒットタイミングのID.
	/// </summary>
	public int EnchantHitId
	{
		get
		{
			return this.EnchantAbnormalStatus.HitId;
		}
	}

	/// <summary>
	/// 敵に与えるアクセサリーエンチャントの攻撃モーションID
	/// </summary>
	public int DebuffEnchantAttackId
	{
		get
		{
			// Reads 0 after SetupStatusGain unless the attacker has a DebuffGrant status, since
			// the slot is replaced with a new struct there.
			return this.DebuffEnchantAbnormalStatus.AttackId;
		}
	}

	/// <summary>
	/// 敵に与えるアクセサリーエンチャントのヒットタイミングのID.
	/// </summary>
	public int DebuffEnchantHitId
	{
		get
		{
			return this.DebuffEnchantAbnormalStatus.HitId;
		}
	}

	/// <summary>
	/// 火.
	/// </summary>
	public int FlameGain
	{
		get
		{
      // Like every Gain property below, this returns the GainValue of the first slot whose Type
      // matches, in the order enchant, debuff enchant, attack, or 0 if none does.
      return this.GetAbnormalState(Refer.AbnormalState.Flame).GainValue;
    }
	}

	/// <summary>
	/// 凍結.
	/// </summary>
	public int SlowGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Slow).GainValue;
    }
	}

	/// <summary>
	/// 麻痺.
	/// </summary>
	public int ShockGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Shock).GainValue;
		}
	}

	/// <summary>
	/// 移動不可.
	/// </summary>
	public int DontMoveGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.DontMove).GainValue;
    }
	}

	/// <summary>
	/// 毒.
	/// </summary>
	public int PoisonGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Poison).GainValue;
    }
	}

	/// <summary>
	/// 優良な毒.
	/// </summary>
	public int SuperiorPoisonGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.SuperiorPoison).GainValue;
		}
	}

	/// <summary>
	/// 暗闇.
	/// </summary>
	public int DarkGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Dark).GainValue;
		}
	}

	/// <summary>
	/// 凍結.
	/// </summary>
	public int FreezeGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Freeze).GainValue;
		}
	}

	/// <summary>
	/// 魔封じ.
	/// </summary>
	public int DevilFreezeGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.DevilFreeze).GainValue;
		}
	}

	/// <summary>
	/// 猛毒.
	/// </summary>
	public int SpPoisonGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.SpPoison).GainValue;
		}
	}

	/// <summary>
	/// 睡眠.
	/// </summary>
	public int SleepGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Sleep).GainValue;
		}
	}

	/// <summary>
	/// 混乱.
	/// </summary>
	public int ConfusionGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Confusion).GainValue;
		}
	}

	/// <summary>
	/// チョコダメージ.
	/// </summary>
	public int ChocolateGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.ChocolateCovered).GainValue;
		}
	}

	/// <summary>
	/// HP SP入れ替え.
	/// </summary>
	public int HpSpControlGain
	{
		get
		{
      // HpSpControl is in neither case list of SetAbnormalStatusGain, so on the Setup(attack,
      // hitData) path the attack slot gets no value for it; a non-zero result comes from an
      // enchant slot or the long Setup overload.
      return this.GetAbnormalState(Refer.AbnormalState.HpSpControl).GainValue;
		}
	}

	/// <summary>
	/// 感染.
	/// </summary>
	public int InfectGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Infect).GainValue;
		}
	}

	/// <summary>
	/// スティッキネス.
	/// </summary>
	public int StickinessGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.Stickiness).GainValue;
		}
	}

	/// <summary>
	/// 優良な睡眠.
	/// </summary>
	public int SuperiorSleepGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.SuperiorSleep).GainValue;
		}
	}

	/// <summary>
	/// 優良な炎.
	/// </summary>
	public int SuperiorFlameGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.SuperiorFlame).GainValue;
		}
	}
  
	/// <summary>
	/// 状態異常耐性低下.
	/// </summary>
	public int WeakAbnormalStateGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.WeakAbnormalState).GainValue;
		}
	}
  
	/// <summary>
	/// ロックオン.
	/// </summary>
	public int LockOnGain
	{
		get
		{
      return this.GetAbnormalState(Refer.AbnormalState.LockOn).GainValue;
		}
	}

  /// <summary>
  /// 支配.
  /// </summary>
  public int DominantGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.Dominant).GainValue;
    }
  }

  /// <summary>
  /// 攻撃力ダウン.
  /// </summary>
  public int DebuffAtkDownGain
  {
    get
    {
      // For the Debuff states the attack slot holds the unscaled statGain, because
      // SetAbnormalStatusGain stores debuffValue for them.
      return this.GetAbnormalState(Refer.AbnormalState.DebuffAtkDown).GainValue;
    }
  }

  /// <summary>
  /// 防御力ダウン.
  /// </summary>
  public int DebuffDefDownGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffDefDown).GainValue;
    }
  }

  /// <summary>
  /// 全属性ダウン.
  /// </summary>
  public int DebuffAllElementDownGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffAllElementDown).GainValue;
    }
  }

  /// <summary>
  /// 全属性防御力ダウン.
  /// </summary>
  public int DebuffSprDownGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffSprDown).GainValue;
    }
  }

  /// <summary>
  /// 全ステータスダウン.
  /// </summary>
  public int DebuffAllStatusDownGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffAllStatusDown).GainValue;
    }
  }

  /// <summary>
  /// パラメータダウン.
  /// </summary>
  public int DebuffParamDownGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffParamDown).GainValue;
    }
  }

  /// <summary>
  /// 回復効果増幅阻害.
  /// </summary>
  public int DebuffHealEnhanceBlockGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffHealEnhanceBlock).GainValue;
    }
  }

  /// <summary>
  /// 弱化強化解除.
  /// </summary>
  public int DebuffWeakBlockDownGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.DebuffWeakBlockDown).GainValue;
    }
  }

  /// <summary>
  /// 【デバフ】状態異常耐性低下【火,凍結..】.
  /// </summary>
  public int WeakDebuffStateGain
  {
    get
    {
      return this.GetAbnormalState(Refer.AbnormalState.WeakDebuffState).GainValue;
    }
  }

  /// <summary>
  /// 炎状態Forceの判定.
  /// </summary>
  public bool IsFlameForceHit
	{
		get
		{
			// Like every ForceHit property below, this is true when either enchant slot has this
			// type, whatever its gain.
			return this.IsForceHit(Refer.AbnormalState.Flame);
		}
	}

	/// <summary>
	/// 凍結状態Forceの判定.
	/// </summary>
	public bool IsSlowForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Slow);
		}
	}

	/// <summary>
	/// 麻痺状態Forceの判定.
	/// </summary>
	public bool IsShockForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Shock);
		}
	}

	/// <summary>
	/// 移動不可状態Forceの判定.
	/// </summary>
	public bool IsDontMoveForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.DontMove);
		}
	}

	/// <summary>
	/// 毒状態Forceの判定.
	/// </summary>
	public bool IsPoisonForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Poison);
		}
	}

	/// <summary>
	/// 優良な毒状態Forceの判定.
	/// </summary>
	public bool IsSuperiorPoisonForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.SuperiorPoison);
		}
	}

	/// <summary>
	/// 暗闇状態Forceの判定.
	/// </summary>
	public bool IsDarkForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Dark);
		}
	}

	/// <summary>
	/// 凍結状態Forceの判定.
	/// </summary>
	public bool IsFreezeForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Freeze);
		}
	}

	/// <summary>
	/// 魔封じ状態Forceの判定.
	/// </summary>
	public bool IsDevilFreezeForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.DevilFreeze);
		}
	}

	/// <summary>
	/// 猛毒状態Forceの判定.
	/// </summary>
	public bool IsSpPoisonForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.SpPoison);
		}
	}

	/// <summary>
	/// 睡眠状態Forceの判定.
	/// </summary>
	public bool IsSleepForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Sleep);
		}
	}

	/// <summary>
	/// 混乱状態Forceの判定.
	/// </summary>
	public bool IsConfusionForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Confusion);
		}
	}

	/// <summary>
	/// チョコレートコーティング状態Forceの判定.
	/// </summary>
	public bool IsChocolateForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.ChocolateCovered);
		}
	}

	/// <summary>
	/// HP SP入れ替え状態Forceの判定.
	/// </summary>
	public bool IsHpSpControlForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.HpSpControl);
		}
	}

	/// <summary>
	/// 感染状態Forceの判定.
	/// </summary>
	public bool IsInfectForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Infect);
		}
	}

	/// <summary>
	/// スティッキネス状態Forceの判定.
	/// </summary>
	public bool IsStickinessForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.Stickiness);
		}
	}

	/// <summary>
	/// 優良な睡眠状態Forceの判定.
	/// </summary>
	public bool IsSuperiorSleepForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.SuperiorSleep);
		}
	}

	/// <summary>
	/// 優良な炎状態Forceの判定.
	/// </summary>
	public bool IsSuperiorFlameForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.SuperiorFlame);
		}
	}
  
	/// <summary>
	/// 状態異常耐性低下Forceの判定.
	/// </summary>
	public bool IsWeakAbnormalStateForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.WeakAbnormalState);
		}
	}
  
	/// <summary>
	/// ロックオンForceの判定.
	/// </summary>
	public bool IsLockOnForceHit
	{
		get
		{
			return this.IsForceHit(Refer.AbnormalState.LockOn);
		}
	}


  /// <summary>
  /// 支配強制HitF.
  /// </summary>
  public bool IsDominantHit
  {
    get
    {
      // The name lacks Force, but the check is the same enchant-slot type test as the other
      // ForceHit properties.
      return this.IsForceHit(Refer.AbnormalState.Dominant);
    }
  }

  
  /// <summary>
  /// 攻撃力ダウン強制HitF.
  /// </summary>
  public bool IsDebuffAtkDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffAtkDown);
    }
  }

  
  /// <summary>
  /// 防御力ダウン強制HitF.
  /// </summary>
  public bool IsDebuffDefDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffDefDown);
    }
  }

  
  /// <summary>
  /// 全属性ダウン強制HitF.
  /// </summary>
  public bool IsDebuffAllElementDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffAllElementDown);
    }
  }

  
  /// <summary>
  /// 全属性防御力ダウン強制HitF.
  /// </summary>
  public bool IsDebuffSprDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffSprDown);
    }
  }

  
  /// <summary>
  /// 全ステータスダウン強制HitF.
  /// </summary>
  public bool IsDebuffAllStatusDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffAllStatusDown);
    }
  }

  
  /// <summary>
  /// パラメータダウン強制HitF.
  /// </summary>
  public bool IsDebuffParamDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffParamDown);
    }
  }

  
  /// <summary>
  /// 回復効果増幅阻害強制HitF.
  /// </summary>
  public bool IsDebuffHealEnhanceBlockForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffHealEnhanceBlock);
    }
  }


  /// <summary>
  /// 弱化強化解除強制HitF.
  /// </summary>
  public bool IsDebuffWeakBlockDownForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.DebuffWeakBlockDown);
    }
  }


  /// <summary>
  /// 【デバフ】状態異常耐性低下【火,凍結..】強制HitF.
  /// </summary>
  public bool IsWeakDebuffStateForceHit
  {
    get
    {
      return this.IsForceHit(Refer.AbnormalState.WeakDebuffState);
    }
  }

  /// <summary>
	/// ダメージを与えないのフラグ.
	/// </summary>
	public bool IsIgnoreDamage { get; set; }

	/// <summary>
	/// ノックバック値を用いるかどうか.
	/// </summary>
	public bool IsStatusKnockBack { get; set; }

	/// <summary>
	/// 排他認証を使用するかどうか.
	/// </summary>
	public bool IsBadStatusBlock { get; set; }

	/// <summary>
	/// ヒットデータから取得した属性.
	/// </summary>
	public bool IsFromHitData { get; set; }

	/// <summary>
	/// ステータスのみの付与.
	/// </summary>
	public bool IsStatusOnly { get; set; }

	/// <summary>
	/// 攻撃者との接近情報.
	/// </summary>
	public bool IsLongRange { get; private set; }


	/// <summary>
	/// 攻撃者がスーパーアーマーを利用している接近情報.
	/// </summary>
	public bool IsDuringSuperArmor { get; set; }


  /// <summary>
  /// Breakダメージを与えないフラグ.
  /// </summary>
  public bool IsBreakNoDamage { get; set; }

	/// <summary>
	/// ステータスの付与を考慮する.
	/// </summary>
	/// <returns>ステータスの付与.</returns>
	public bool IsGainStatus()
	{
		// アクセサリーエンチャントによる異常状態付与を優先.
		if (this.EnchantAbnormalStatus.GainValue > 0)
		{
			// One slot with a positive gain is enough, so the order of checks does not change the
			// result; zero or negative gains count as none.
			return true;
		}
		
		// 敵に与えるアクセサリーエンチャントによる異常状態付与.
		if (this.DebuffEnchantAbnormalStatus.GainValue > 0)
		{
			return true;
		}

		// 攻撃モーションにて現状態.
		if (0 < this.AbnormalStatus.GainValue)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// アクセサリーエンチャントによる異常状態付与があるか.
	/// </summary>
	/// <returns>付与があればtrue.</returns>
	public bool IsAttackEnchant()
	{
		// Only the accumulation enchant slot is looked at here.
		if (this.EnchantAbnormalStatus.GainValue > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 敵に与えるアクセサリーエンチャントによる異常状態付与があるか.
	/// </summary>
	/// <returns>付与があればtrue.</returns>
	public bool IsDebuffAttackEnchant()
	{
		// Only the debuff enchant slot is looked at here.
		if (this.DebuffEnchantAbnormalStatus.GainValue > 0)
		{
			return true;
		}

		return false;
	}

  /// <summary>
  /// ヒットデータ情報とキャラクタ各種情報からステータス適用判定。
  /// ステータスの付与計算のみを行うので状態異常確定から実際にステータスを付与する時は、
  /// AbnormalStatus の GainValue を参照する用にする。
  /// </summary>
  /// <param name="hitData"></param>
  private void SetupStatusGain(AttackTable.HitData hitData)
	{
    // Reset first because the helper methods use +=, and without it values from an earlier hit on
    // the same object would stack.
    KnockBackGain = 0;
    FaintGain = 0;

    // 異常状態.
    AbnormalStatus = new AbnormalStateData();
		// The ids are copied before dispatch because the character path passes
		// AbnormalStatus.AttackId and HitId to IsStandAttackStatus.
		this.AbnormalStatus.AttackId = hitData.attackId;
		this.AbnormalStatus.HitId = hitData.orderId;
    this.AbnormalStatus.StatusId = hitData.effect;
		// Both enchant slots are cleared so leftovers from an earlier Setup cannot win the
		// priority lookup; only the character path refills them.
		this.EnchantAbnormalStatus = new StatusData.AbnormalStateData();
		this.DebuffEnchantAbnormalStatus = new StatusData.AbnormalStateData();


        // データ属性を常に利用しないフラグ.
		this.IsFromHitData = false;

		// A Character with no equipped weapon goes down the monster path; any non-Character
		// attacker, null included, goes down the placed-object path.
		Character attackCharacter = this.Attacker as Character;
		if (attackCharacter != null)
		{
			// 武器チェック.
			if (attackCharacter.EquipWeapon != null)
			{
				SetupStatusGainCharacter(hitData);
			}
			else
			{
				SetupStatusGainMonster(hitData);
			}
		}
		else
		{
			SetupStatusGainPlacementObject(hitData);
		}

        // ヒットイフェクトの距離情報を付与.
        this.IsLongRange = hitData.IsLongRange;
	}

	/// <summary>
	/// キャラクタの攻撃による計算.
	/// </summary>
	/// <param name="hitData">ヒットデータ.</param>
	private void SetupStatusGainCharacter(AttackTable.HitData hitData)
	{
    // Reached only when Attacker is a Character with an EquipWeapon, so the cast and the param
    // lookup have something to read.
    Character attackCharacter = this.Attacker as Character;
    float upRate = 1f;
    // データ属性によるステータス付与値計算.
    WeaponModel.Param param = attackCharacter.EquipWeapon.param;

    // upRate is 1 + BadStatusAddUpRate, so 0.5 gives 1.5; it scales ordinary abnormal gains and
    // the accumulation enchant gain, but not debuffValue or the debuff grant.
    upRate += attackCharacter.BadStatusAddUpRate;	// 状態異常強化率適用.

		// Knock-back is the hit data value plus the weapon value, with no rate applied.
		this.KnockBackGain += hitData.knockBack + param.knockBack;
		float faintUpRate = 1.0f + attackCharacter.FaintUpRate;	// 敵怯ませ率適用.
		// Example: hit faint 10, weapon faint 5 and FaintUpRate 1.0 give Ftoi(15 * 2.0) = 30.
		this.FaintGain += Util.Ftoi((hitData.faint + param.faint) * faintUpRate);

		// Action skills take the hit data's state even when hitData.stat is 0 or statGain is not
		// positive, unlike the check further down.
		if (attackCharacter.IsActionSkill(this.SkillId))
		{   // アクションスキルはデータ属性のものを利用する.
			// IsFromHitData records whether the state came from the hit data (true) or from the
			// weapon (false).
			this.IsFromHitData = true;

			// Example: statGain 20 with upRate 1.5 passes 30 as abnormalValue and 20 as
			// debuffValue; the state type decides which one is stored.
			int gain = Util.Ftoi(hitData.statGain * upRate);
			this.SetAbnormalStatusGain((Refer.AbnormalState)hitData.stat, gain, hitData.statGain);
		}
		else
		{
			Player attackPlayer = attackCharacter as Player;
			// Only a Player can be in stand-attack status; other Characters get false here.
			bool isStandAttackStatus = (null != attackPlayer) && attackPlayer.IsStandAttackStatus(this.AbnormalStatus.AttackId, this.AbnormalStatus.HitId);

			bool isChangeStyle = false;
			bool isAreaEffect = false;
			bool isCarryingStyleChange = false;
			if (null != attackPlayer)
			{
        // ModeChangeも攻撃時のステータス付与のために状態異常一致指定が入る.
        // ChangeNormalAttackも付与対象が上書きされるためデータ属性による状態異常を行わない.
        // SuperParamUpもModeChangeと同じと捉えてよい.
        isChangeStyle = (attackPlayer.GetStatus(Refer.Status.ChangeNormalAttack) != null)
          || (attackPlayer.GetStatus(Refer.Status.ModeChange) != null)
          || (attackPlayer.GetStatus(Refer.Status.SuperParamUp) != null);
				isAreaEffect = attackPlayer.IsSpecialActionAreaEffect;
				isCarryingStyleChange = attackPlayer.GetStatus(Refer.Status.CarryingStyleChange);
			}

			// The hit data wins when a player or skill condition holds and the hit data names a
			// non-zero state with positive gain; CarryingStyleChange alone is enough, even without
			// a state in the hit data.
			if (((isStandAttackStatus || isChangeStyle || isAreaEffect || attackCharacter.IsSpecialActionSkill(this.SkillId))
				 && (0 != hitData.stat && 0 < hitData.statGain)) ||
				(isCarryingStyleChange))
			{
				this.IsFromHitData = true;

				int gain = Util.Ftoi(hitData.statGain * upRate);
				this.SetAbnormalStatusGain((Refer.AbnormalState)hitData.stat, gain, hitData.statGain);
			}
			else
			{
				this.IsFromHitData = false;

				// Weapon path: param.statGain scaled by upRate for ordinary states, and raw for
				// debuff states.
				int gain = Util.Ftoi(param.statGain * upRate);
				this.SetAbnormalStatusGain((Refer.AbnormalState)param.stat, gain, param.statGain);
			}

			// Only the non-action-skill branch reads DebuffGrant, so action skills never fill the
			// debuff enchant slot here.
			CharacterStatusDebuffGrantEnchant debuffGrantEnchantStatus = attackCharacter.GetStatus(Refer.Status.DebuffGrant) as CharacterStatusDebuffGrantEnchant;
			// The granted gain is stored as returned, without upRate, and the slot's StatusId
			// stays 0.
			if (debuffGrantEnchantStatus != null)
			{
				// 攻撃受けた者が状態異常を引き起こすためのエンチャント付与.
				this.DebuffEnchantAbnormalStatus = new StatusData.AbnormalStateData
				{
					Type = debuffGrantEnchantStatus.GetStatusType(),
					GainValue = debuffGrantEnchantStatus.GetStatusGain(),
					AttackId = debuffGrantEnchantStatus.GetActionId(),
					HitId = debuffGrantEnchantStatus.GetHitId()
				};
			}
		}

		// Checked after both branches, and only for characters carrying a weapon; the enchant also
		// needs IsValidGrant to accept the current SkillId.
		if (5 == hitData.target)
		{ // アクションスキル使用中の異常状態確約.
			CharacterStatusAbnormalAcumulationEnchant abnormalAcumulationEnchantStatus = attackCharacter.GetStatus(Refer.Status.AbnormalAcumulationGrant) as CharacterStatusAbnormalAcumulationEnchant;
			if (null != abnormalAcumulationEnchantStatus)
			{   // このスキルに適用されたものなら.
				// The gain is scaled by upRate, so 40 with upRate 1.5 becomes 60, and this slot
				// then overrides the attack slot for the same type in every Gain lookup.
				if (abnormalAcumulationEnchantStatus.IsValidGrant(this.SkillId))
				{   // 適用.
					// 現状態異常ダメージを引き上げる.
					this.EnchantAbnormalStatus = new StatusData.AbnormalStateData
					{
						Type = abnormalAcumulationEnchantStatus.GetStatusType(),
						GainValue = Util.Ftoi(abnormalAcumulationEnchantStatus.GetStatusGain() * upRate),
						AttackId = abnormalAcumulationEnchantStatus.GetActionId(),
						HitId = abnormalAcumulationEnchantStatus.GetHitId()
					};
				}
			}
		}
	}

  /// <summary>
	/// モンスターの攻撃による計算.
	/// </summary>
	/// <param name="hitData">ヒットデータ.</param>
	private void SetupStatusGainMonster(AttackTable.HitData hitData)
	{
		// Monsters get no weapon values, faint rate or bad-status rate; every amount comes
		// straight from the hit data.
		this.KnockBackGain += hitData.knockBack;
		this.FaintGain += hitData.faint;

		// モンスターの場合はデータ属性.
		this.IsFromHitData = true;

		// No rate is applied, so the same statGain feeds both abnormalValue and debuffValue.
		int gain = Util.Ftoi(hitData.statGain);
		this.SetAbnormalStatusGain((Refer.AbnormalState)hitData.stat, gain, hitData.statGain);
	}

	/// <summary>
	/// 設置物の攻撃による計算.
	/// </summary>
	/// <param name="hitData">ヒットデータ.</param>
	private void SetupStatusGainPlacementObject(AttackTable.HitData hitData)
	{
		this.KnockBackGain += hitData.knockBack;
		this.FaintGain += hitData.faint;

		// 設置物の場合はデータ属性.
		this.IsFromHitData = true;

		// Same as the monster path, but the gain is passed on without Ftoi.
		int gain = hitData.statGain;
		this.SetAbnormalStatusGain((Refer.AbnormalState)hitData.stat, gain, hitData.statGain);
	}

	/// <summary>
	/// ヒットデータからデータを設定.
	/// </summary>
	/// <param name="attack">攻撃情報.</param>
	/// <param name="hitData">ヒットデータ.</param>
	public void Setup(AttackCollision.Attack attack, AttackTable.HitData hitData)
	{
		// Only the hit data feeds the calculation; Attacker and SkillId must already be set on
		// this object.
		this.SetupStatusGain(hitData);
	}

	/// <summary>
	/// AbnormalStatus.<状態種別> = gain;.
	/// </summary>
	/// <param name="type">異常状態の種類.</param>
	/// <param name="abnormalValue">攻撃対象状態の確約値.</param>
	/// <param name="debuffValue">敵ステータスデバフ状態性能の確約値.</param>
	public void SetAbnormalStatusGain(Refer.AbnormalState type, int abnormalValue, int debuffValue)
	{
		// 異常状態データを保持.
		this.AbnormalStatus.Type = type;

		// Type is recorded first even for a type in neither list, such as HpSpControl; GainValue
		// then keeps its earlier value, which is 0 right after SetupStatusGain.
		switch (type)
		{
			case Refer.AbnormalState.Flame:				// 火.
			case Refer.AbnormalState.Slow:				// 凍結.
			case Refer.AbnormalState.Shock:				// 麻痺.
			case Refer.AbnormalState.Poison:			// 毒.
			case Refer.AbnormalState.Dark:				// 暗闇.
			case Refer.AbnormalState.Freeze:			// 凍結.
			case Refer.AbnormalState.SpPoison:			// 猛毒.
			case Refer.AbnormalState.Sleep:				// 睡眠.
			case Refer.AbnormalState.Confusion:			// 混乱.
			case Refer.AbnormalState.DevilFreeze:		// 魔封じ.
			case Refer.AbnormalState.ChocolateCovered:	// チョコ.
			case Refer.AbnormalState.Infect:            // 感染.
			case Refer.AbnormalState.Stickiness:        // スティッキネス.
			case Refer.AbnormalState.SuperiorSleep:     // 優良な睡眠.
			case Refer.AbnormalState.SuperiorFlame:     // 優良な炎.
			case Refer.AbnormalState.DontMove:          // 移動不可.
			case Refer.AbnormalState.LockOn:			// ロックオン.
      case Refer.AbnormalState.Dominant:      // 支配.
      case Refer.AbnormalState.SuperiorPoison:    //優良な毒.
			case Refer.AbnormalState.WeakAbnormalState:	// 状態異常耐性低下.
				{
					// Ordinary states take abnormalValue, which the character path has already
					// scaled by upRate.
					this.AbnormalStatus.GainValue = abnormalValue;
				}
				break;
      
			case Refer.AbnormalState.DebuffAtkDown:		    // 攻撃力ダウン.
			case Refer.AbnormalState.DebuffDefDown:		    // 防御力ダウン.
			case Refer.AbnormalState.DebuffAllElementDown:  // 全属性ダウン.
			case Refer.AbnormalState.DebuffSprDown:		    // 全属性防御力ダウン.
			case Refer.AbnormalState.DebuffAllStatusDown:   // 全ステータスダウン.
			case Refer.AbnormalState.DebuffParamDown:	    // パラメータダウン.
			case Refer.AbnormalState.DebuffHealEnhanceBlock:// 回復効果増幅阻害
			case Refer.AbnormalState.DebuffWeakBlockDown:	// 弱化強化解除.
			case Refer.AbnormalState.WeakDebuffState:	    // 【デバフ】状態異常耐性低下【火,凍結..】.
				{
					// Debuff states take debuffValue, the raw statGain without upRate.
					this.AbnormalStatus.GainValue = debuffValue;
				}
				break;
		}
	}

	/// <summary>
	/// キャラクタに設定されている値でデータを設定.
	/// </summary>
	/// <param name="attackerPosition">攻撃者の位置.</param>
	/// <param name="attackerObject">攻撃オブジェクト.</param>
	/// <param name="skillId">スキルID.</param>
	/// <param name="knockBackGain">怯み..</param>
	/// <param name="faintGain">ひるみ.</param>
	/// <param name="abnormalStateType">異常状態の種類.</param>
	/// <param name="abnormalStateValue">異常状態ダメージ.</param>
	/// <param name="attackId">攻撃モーションID.</param>
	/// <param name="hitId">ヒットタイミングのID.</param>
	/// <param name="enchantStateType">エンチャント状態異常の種類.</param>
	/// <param name="enchantStateValue">エンチャント状態異常ダメージ.</param>
	/// <param name="enchantAttackId">エンチャント攻撃モーションID.</param>
	/// <param name="enchantHitId">エンチャントヒットタイミングのID.</param>
	/// <param name="debuffStateType">敵に与えるエンチャントステータスデバフ種別</param>
	/// <param name="debuffStateValue">敵に与えるエンチャントステータスデバフダメージ.</param>
	/// <param name="debuffEnchantAttackId">敵に与えるアクセサリーエンチャントの攻撃モーションID.</param>
	/// <param name="debuffEnchantHitId">敵に与えるアクセサリーエンチャントのヒットタイミングのID.</param>
	/// <param name="actionUpRate">アクションスキルに対して付与するアクセサリーによる倍率.</param>
	/// <param name="isStatusKnockBack">値ステータスか.</param>
	/// <param name="isIgnoreDamage">ダメージを与えないのか.</param>
  /// <param name="isBadStatusBlock">排他認証を使用するかどうか.</param>
	/// <param name="isFromHitData">ヒットデータから取得した属性か.</param>
	/// <param name="isStatusOnly">ステータスのみの付与か.</param>
	/// <param name="isLongRange">攻撃者との接近状態か.</param>
	/// <param name="isDuringSuperArmor">攻撃者がスーパーアーマーを利用しているか.</param>
  /// <param name="isBrakNoDamage">Breakダメージを与えないフラグ.</param>
  /// <param name="statusId">ステータスID.</param>
  public void Setup(
		UnityEngine.Vector3 attackerPosition, StageObject attackerObject, int skillId, int knockBackGain, int faintGain,
		int abnormalStateType, int abnormalStateValue, int attackId, int hitId,
		int enchantStateType, int enchantStateValue, int enchantAttackId, int enchantHitId,
		int debuffStateType, int debuffStateValue, int debuffEnchantAttackId, int debuffEnchantHitId,
		float actionUpRate, bool isStatusKnockBack, bool isIgnoreDamage, bool isBadStatusBlock, bool isFromHitData, bool isStatusOnly,
		bool isLongRange, bool isDuringSuperArmor, bool isBrakNoDamage, int statusId)
	{
		// Every value is copied as given, with no rate, type filtering or reset logic, so callers
		// must pass final gains; the int type codes are cast straight to Refer.AbnormalState.
		this.AttackerPosition = attackerPosition;
		this.Attacker = attackerObject;
		this.SkillId = skillId;
		this.KnockBackGain = knockBackGain;
		this.FaintGain = faintGain;
		this.ActionUpRate = actionUpRate;
		this.IsStatusKnockBack = isStatusKnockBack;
		this.IsIgnoreDamage = isIgnoreDamage;
		this.IsBadStatusBlock = isBadStatusBlock;
		this.IsFromHitData = isFromHitData;
		this.IsStatusOnly = isStatusOnly;
		// Besides SetupStatusGain, this overload is the only place IsLongRange can be written,
		// because its setter is private.
		this.IsLongRange = isLongRange;
		this.IsDuringSuperArmor = isDuringSuperArmor;
		this.IsBreakNoDamage = isBrakNoDamage;
    // 状態異常.
		this.AbnormalStatus = new StatusData.AbnormalStateData
		{
			Type = (Refer.AbnormalState)abnormalStateType,
			GainValue = abnormalStateValue,
			AttackId = attackId,
			HitId = hitId,
      StatusId = statusId
		};
		// The enchant slots get no StatusId here either, so theirs stays 0.
		this.EnchantAbnormalStatus = new StatusData.AbnormalStateData
		{
			Type = (Refer.AbnormalState)enchantStateType,
			GainValue = enchantStateValue,
			AttackId = enchantAttackId,
			HitId = enchantHitId
		};
		this.DebuffEnchantAbnormalStatus = new StatusData.AbnormalStateData
		{
			Type = (Refer.AbnormalState)debuffStateType,
			GainValue =  debuffStateValue,
			AttackId = debuffEnchantAttackId,
			HitId = debuffEnchantHitId
		};
	}

    /// <summary>
    /// ステータス付与を取り消します.
    /// 吹き飛びと気絶値のみです.
    /// </summary>
    public void RemoveFlinchGain()
    {
        // ステータス付与値を消して、処理を無視する.
        this.KnockBackGain = 0;
        // The abnormal-state slots are left untouched, so their gains still apply after the flinch
        // values are cleared.
        this.FaintGain = 0;
    }

    /// <summary>
    /// 弱点ボーナスの吹き飛び、気絶の加算を行います.
    /// </summary>
    public void AddElementalBonusFlinchGain()
    {
        // 吹き飛びボーナスを加算.
        if (0 < this.KnockBackGain)
        {
            // Bonuses go only to values already above 0, so a hit with no flinch, or one cleared
            // by RemoveFlinchGain, gets none.
            this.KnockBackGain += StatusData.ELEMENT_BONUS_KNOCKBACK;
        }
        // 気絶ボーナスを加算.
        if (0 < this.FaintGain)
        {
            this.FaintGain += StatusData.ELEMENT_BONUS_FAINT;
        }
    }
}
