/*
 * Boss whose barrier field depends on its card partial monsters. Every partial-monster spawn or
 * removal recounts the cards: when the count reaches m_cardMax the field turns on, and when it
 * reaches zero the field turns off. The field flag is the AI parameter PK_HasField, and changing
 * it creates or stops the barrier effect; creating the effect can also update the field radius
 * from its collider. While the field is on, hits from attackers inside the radius are either fully
 * guarded or reduced by a rate. The rate and the card maximum come from the stage data (val1 and
 * val2) unless the spawn trigger already uses those values, and AI parameters with the same
 * meaning override both.
 */
using UnityEngine;

/// <summary>
/// 教団(一体)
/// </summary>
public class Monster_2169 : BossMonster {
	#region PARAMETER_KEY
	/// <summary>
	/// ボスフィールドが発生しているか: bool
	/// </summary>
	private const string PARAM_KEY_HAS_FIELD = "PK_HasField";

	#endregion PARAMETER_KEY

	#region CONSTANT

	/// <summary>
	/// モード変更の攻撃IDのIndex
	/// </summary>
	private const int ATTACK_ID_INDEX_CHANGE_MODE = 6;

	/// <summary>
	/// フィールド範囲
	/// </summary>
	private const float FIELD_RADIUS = 6f;

	/// <summary>
	/// 計算用に２乗したフィールド範囲
	/// </summary>
	private const float FIELD_RADIUS_SQR = FIELD_RADIUS * FIELD_RADIUS;

	/// <summary>
	/// ダメージカット係数 Default: float
	/// </summary>
	private const float DAMAGE_CUT_RATE = 1.0f;
	#endregion CONSTANT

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
		"MoveToSpawnPoint",
		"エフェクト再生",
		"エフェクト停止",
		// 防衛系
		"モンスターパラメータBool設定",
		"モンスターパラメータInt設定",
		// プレイヤー判定
		"キャラ当たり設定"
	};

	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列を取得します。
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		// Returns the shared static list of AI-defence action objects.
		return execActionObjectName;
	}
	#endregion //Properties

	#region MemberValue
	/// <summary>
	/// カード生存数最大値
	/// </summary>
	private int m_cardMax;

	/// <summary>
	/// フィールド範囲の２乗
	/// </summary>
	private float m_fieldRadiusSqr = FIELD_RADIUS_SQR;

	/// <summary>
	/// ダメージカット係数
	/// </summary>
	private float m_damageCutRate = DAMAGE_CUT_RATE;

	/// <summary>
	/// ダメージ無効。true:無効、false:ダメージカット係数を使用する
	/// </summary>
	private bool m_isGuardDamage = true;

	/// <summary>
	/// AIRuntimeController機能
	/// </summary>
	private AIRuntimeController m_aiRuntimeController;

	/// <summary>
	/// AIParameter参照：ダメージカット係数指示
	/// </summary>
	private AISystem.IntParameter m_aiParamDamageCutRate;

	/// <summary>
    /// AIParameter参照：カード生存数最大
	/// </summary>
	private AISystem.IntParameter m_aiParamCardMax;

	#endregion //MemberValue

	protected override void Start()
	{
		base.Start();
		// Setup reads the stage data and then the AI parameters, so the AI values win whenever
		// they exist.
		Setup();
	}

	protected override void Update()
	{
		base.Update();

		// AIController関連が取得できてない場合は再取得
		if (m_aiRuntimeController == null) {
			// Update keeps retrying until the runtime controller is obtained. After that, the AI
			// parameters are not read again.
			FetchAIParam();
		}
	}

	/// <summary>
	/// シャドウのセットアップ
	/// </summary>
	protected override void SetupShadow()
	{
		// Shadows use Root, searched only while the list is empty. The base setup uses size 3.0.
		if (Util.Empty(shadows)) {
			SearchShadows(new string[] { "Root" }, myTransform, ref shadows);
		}
		base.SetupShadow(3.0f);
	}

	/// <summary>
	/// カードモンスターの生存数を確認し、フィールドを切り替える
	/// </summary>
	private void CheckCardMonsters()
	{
		// A card maximum of 0 or less turns off all field switching.
		if (m_cardMax <= 0) { return; }

		var cardMonsters = GetPartialMonsters();
		int cardMonstersCount = cardMonsters.Count;

		// The field switches on only at exactly m_cardMax cards and off only at zero. For example,
		// with max 3: a count of 3 turns it on, counts of 2 and 1 keep it on, and 0 turns it off
		// and plays the break effect.
		bool hasField = GetParameter<bool>(PARAM_KEY_HAS_FIELD);
		if (hasField) {
			if (cardMonstersCount == 0) {
				SetParameterBool(PARAM_KEY_HAS_FIELD, false);
				PlayEffect(Effect.LongRangeBarrierBreak);
			}
		}
		else {
			if (cardMonstersCount == m_cardMax) {
				SetParameterBool(PARAM_KEY_HAS_FIELD, true);
			}
		}
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// 行動挙動の作成
		behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
		// The change-mode behaviour uses attack index 6.
		behaviourChangeMode = CreateBehaviour(MonsterBehaviour.BehaviourType.ChangeMode) as MonsterBehaviourChangeMode;
		behaviourChangeMode.SkillNo = ATTACK_ID_INDEX_CHANGE_MODE;
	}

	/// <summary>
	/// 強制的に死亡
	/// </summary>
	public override void Death()
    {
		// The barrier effect is stopped before the base death runs.
		StopEffect(Effect.LongRangeBarrier);
		base.Death();
	}

	/// <summary>
	/// 部分モンスターの誕生時通知
	/// </summary>
	public override void OnSetPartialMonster()
	{
		// Both a card appearing and a card being removed lead to a recount.
		CheckCardMonsters();
	}

	/// <summary>
	/// 部分モンスターの消滅時通知
	/// </summary>
	public override void OnDestroyPartialMonster(Monster monster)
	{
		CheckCardMonsters();
	}

	public override void OnAvoidInstantDeath()
	{
		OnMessageTrriger("OnAvoidInstantDeath");
	}

	/// <summary>
	/// MonsterDataの取得
	/// </summary>
	/// <returns>モンスターデータテーブル情報</returns>
	public override MonsterTable.Data GetMonsterData()
	{
		// When defence data exists for the current key, its monster data replaces the base table
		// entry.
		DefenceDataParam def = GetDefenceDataParam(defenceDataParamCurrentKey);
		if (def != null) {
			return def.MonsterData;
		}
		else {
			return base.GetMonsterData();
		}
	}

	/// <summary>
	/// ダメージを与える
	/// </summary>
	/// <param name="damage">ダメージ情報</param>
	/// <returns>死亡したか</returns>
	public override int Damage(DamageData damage)
	{
		//ボスフィールドが発生しているかどうか
		if (GetParameter<bool>(PARAM_KEY_HAS_FIELD) && damage.Attacker != null) {
			// Horizontal squared distance is compared against the squared radius. With radius 6
			// (squared 36), an attacker offset by 4 and 4 gives 32, which is inside.
			var targetPos = damage.Attacker.GetCenterPosition();
			float distSqr = Util.SqrMagnitudeIgnoreHeight(targetPos, myTransform.position);
			if (distSqr < m_fieldRadiusSqr)
			{
				// Full guard sets every damage value to 0, including the HP-rate damage. Otherwise
				// a share of the damage is removed. For example, rate 0.3 turns 1000 into 1000
				// minus 300, which is 700.
				if (m_isGuardDamage) {
					damage.IsGuard = true;
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
					damage.HpRateDamageValue = 0;
				}
				else {
					damage.DamageValue -= Util.Ftoi(damage.DamageValue * m_damageCutRate);
					damage.ElementDamageValue -= Util.Ftoi(damage.ElementDamageValue * m_damageCutRate);
				}
				// ヒットエフェクト
				PlayEffect(Effect.LongRangeBarrierHit);
			}
		}
		// Base呼び出し
		return base.Damage(damage);
	}

	/// <summary>
	/// HP割合減少攻撃がヒットするか
	/// </summary>
	/// <returns></returns>
	protected override bool CanHpRateDamageHit()
	{
		// ボスフィールドが発生している中はダメージ無効の場合、HP割合減少攻撃はヒットしない
		if(GetParameter<bool>(PARAM_KEY_HAS_FIELD) && m_isGuardDamage) {
			// HP-rate attacks cannot hit while a full-guard field is up.
			return false;
		}

		return base.CanHpRateDamageHit();
	}

	#region parameterEvent

	protected override void OnParameterChangedImpl(string key, object value)
	{
		// The base handler runs before the field switch is handled here.
		base.OnParameterChangedImpl(key, value);

		switch (key)
		{
		// ボスフィールドが発生し有効ならエフェクト生成
		case PARAM_KEY_HAS_FIELD:
			{
				bool isFieldOn = (bool)value;
				if (isFieldOn) {
					// Turning the field on rebuilds the barrier, and this may update the radius.
					CreateLongRangeBarrier();
				}
				else {
					StopEffect(Effect.LongRangeBarrier);
				}
			}
			break;
		}
	}
	#endregion

	#region PrivateMethod


	/// <summary>
	/// 設定
	/// </summary>
	private void Setup()
	{
		// StageEnemyDataにより初期化

		// ダメージカット係数
		if (!StageManager.IsUseVal1SpawnTrigger((Refer.SpawnTrigger)stageEnemyData.data.appear)) {
			// val1 is in units of 1/10000. A value of 10000 means full guard, and 5000 means half
			// the damage is cut.
			m_damageCutRate = stageEnemyData.data.val1 * 0.0001f;
			m_isGuardDamage = (stageEnemyData.data.val1 == 10000);
		}

		// カード生存数最大
		if (!StageManager.IsUseVal2SpawnTrigger((Refer.SpawnTrigger)stageEnemyData.data.appear)) {
			// val2 is the card count needed to raise the field.
			m_cardMax = stageEnemyData.data.val2;
		}

		// AIにより上書き
		FetchAIParam();
	}

	/// <summary>
	///　AI制御のパラメータ読み込み
	/// </summary>
	private void FetchAIParam() {

		// Without an EnemyAIController the runtime field stays null, so Update keeps calling this
		// method.
		EnemyAIController aiController = controller as EnemyAIController;
		if (aiController == null) {
			return;
		}

		// AIRuntimeControllerの取得
		m_aiRuntimeController = aiController.aiRuntimeController;
		if (m_aiRuntimeController == null) {
			return;
		}

		// ダメージカット係数指示
		m_aiParamDamageCutRate = m_aiRuntimeController.controller.GetParameter("DamageCutRate") as AISystem.IntParameter;
		if (m_aiParamDamageCutRate != null) {
			// AI上書き
			m_damageCutRate = m_aiParamDamageCutRate.Value * 0.0001f;
			m_isGuardDamage = (m_aiParamDamageCutRate.Value == 10000);
		}

		// カード生存数最大
		m_aiParamCardMax = m_aiRuntimeController.controller.GetParameter("CardMax") as AISystem.IntParameter;
		if (m_aiParamCardMax != null) {
			// AI上書き
			m_cardMax = m_aiParamCardMax.Value;
		}
	}

	/// <summary>
	/// Modeの変更
	/// </summary>
	/// <param name="mode">ModeのEnum変換済みの値</param>
	public void ModeChange(int mode)
	{
		// Public entry point that passes the mode straight to ModeChangeImpl.
		ModeChangeImpl(mode);
	}

	/// <summary>
	/// HP全回復
	/// </summary>
	private void HealHpMax() {
		// Heals MaxHp on itself, which refills HP completely.
		Heal( new HealData((int)MaxHp, false, null, Refer.AttackTarget.Myself, false, false, true));
	}

	/// <summary>
	/// 長距離攻撃の完全防御バリア生成
	/// </summary>
	private void CreateLongRangeBarrier() {
		// Any barrier already playing is stopped before a new one is played. If that returns no
		// effect, nothing else changes.
		StopEffect(Effect.LongRangeBarrier);
		EffectController effect = PlayEffect(Effect.LongRangeBarrier);
		if (effect == null) {
			return;
		}
		// Monsterのスケールに合わせる
		effect.LocalScale = myTransform.localScale;

		effect.PlayDefault();

		// If the effect has a CapsuleCollider, its radius squared becomes the field radius.
		// Otherwise the previous radius stays.
		var col = effect.gameObject.GetComponent<CapsuleCollider>();
		if (col != null) {
			float r = col.radius;
			m_fieldRadiusSqr = r * r;
		}
	}
	#endregion PrivateMethod
}
