/// <summary>
/// 毒王ロンワ
/// </summary>
public class Monster_2161 : BossMonster {
	#region PARAMETER_KEY

	/// <summary>
	/// 即死を回避するHPの割合: int
	/// </summary>
	private const string PARAM_KEY_AVOID_INSTANT_DEATH_HP_RATE = "PK_AvoidHpRate";

	/// <summary>
	/// 防御無視でダメージを受けるか: bool
	/// </summary>
	private const string PARAM_KEY_ONE_DAMAGE = "PK_OneDamage";
	#endregion //PARAMETER_KEY

	#region CONSTANT
	/// <summary>
	/// 即死を回避するHPの割合: %
	/// </summary>
	private const int AVOID_INSTANT_DEATH_HP_RATE = 50;
	#endregion //CONSTANT

	#region Properties

	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列
	/// </summary>
	private static readonly string[] execActionObjectName = new string[] {
		"SetTargetable",
		"SetHitMode",
		"SetNodeActive",
		"Visible",
		"SetupRotateSpeed",
		"SetupDefenceDataParam",
		"EndBarrierSafely",
		"エフェクト再生",
		"エフェクト停止",
		// 防衛系
		"モンスターパラメータBool設定",
		"モンスターパラメータInt設定"
	};

	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列を取得します。
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		// Returns the same static array on every call, so callers share one instance and must not
		// change its entries.
		return execActionObjectName;
	}
	#endregion //Properties

	/// <summary>
	/// Hooks the parameter-change handler first and only then writes the avoid-instant-death rate
	/// of 50, so that if setting the parameter raises the change event, the handler is already
	/// listening and passes 50 on to SetAvoidInstantDeathTargetHpRate.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		OnParameterChanged += OnParameterChangedImpl;							// AIのパラメータイベント登録
		SetParameterInt(PARAM_KEY_AVOID_INSTANT_DEATH_HP_RATE, AVOID_INSTANT_DEATH_HP_RATE);	// 即死を回避するHPの割合設定
	}

	/// <summary>
	/// 無効時
	/// </summary>
	protected override void OnDestroy()
	{
		// Unhooks the handler before the base teardown, so no parameter change reaches this object
		// while it is being destroyed.
		OnParameterChanged -= OnParameterChangedImpl;		// AIのパラメータイベント登録解除
		base.OnDestroy();
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// 行動挙動の作成
		behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
	}

	/// <summary>
	/// Passes the avoid-instant-death event on to the AI as the message "OnAvoidInstantDeath", so
	/// the AI decides how to react.
	/// </summary>
	public override void OnAvoidInstantDeath()
	{
		OnMessageTrriger("OnAvoidInstantDeath");
	}

	/// <summary>
	/// バリアのエフェクトIdを取得します。
	/// </summary>
	/// <returns></returns>
	public override int[] GetBarrierEffectIds()
	{
		// Builds a new three-element array on each call, so callers may keep or change the result
		// without affecting this monster.
		return new int[] { 1950, 1951, 1952 };
	}

	/// <summary>
	/// ダメージを与える
	/// </summary>
	/// <param name="damage">ダメージ情報</param>
	/// <returns>死亡したか</returns>
	public override int Damage(DamageData damage)
	{
		// パラメータが有効な場合、防御無視でダメージを与える
		if(GetParameter<bool>(PARAM_KEY_ONE_DAMAGE)) {
			// Makes the hit count as perfect while PK_OneDamage is true. OnActionEnd sets that
			// flag back to false after every action, so the AI must set it again for each action
			// that should take perfect hits.
			damage.SetPerfect(this);
		}

		// Base呼び出し
		return base.Damage(damage);
	}

	/// <summary>
	/// ダメージを与えた時のリアクション
	/// </summary>
	/// <param name="damage">ダメージ情報</param>
	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		//攻撃者が弓装備になっているか判定
		var atkChara = damage.Attacker as Character;
		// The message fires only when all of these hold: the attacker is a style-job Character, a
		// bow is equipped, and the skill is a level 4 or level 5 charge attack. Every other hit
		// gets only the base reaction.
		if (atkChara != null && atkChara.IsStyleJob()) {
			if (atkChara.EquipWeapon != null && atkChara.EquipWeapon.type == Refer.WeaponType.Bow) {
				//弓のチャージ4または5を与えたか
				if (InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.ChargeAttack4) ||
					InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.ChargeAttack5)) {
					OnMessageTrriger("OnDamageSkillBurstArrow");
				}
			}
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// 防御無視でダメージを受ける状態を解除
		SetParameter<bool>(PARAM_KEY_ONE_DAMAGE, false);
	}

	#region parameterEvent
	/// <summary>
	/// Only the avoid-rate key is handled here. Changes to any other key are ignored.
	/// </summary>
	private void OnParameterChangedImpl(string key, object value)
	{
        switch (key)
        {
            // 即死を回避するHPの割合設定
            case PARAM_KEY_AVOID_INSTANT_DEATH_HP_RATE:
                // The value is cast straight to int, so this key must always be set with an int
                // (Start sets it with SetParameterInt).
                int rate = (int)value;
                SetAvoidInstantDeathTargetHpRate(rate);
                break;
        }
	}
	#endregion parameterEvent
}
