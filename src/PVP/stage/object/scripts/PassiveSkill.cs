/*
 * Turns one passive-skill record (a category, a subcategory, a value type, six integer slots and a
 * free-text AddInfo1 string) into typed fields and parameter objects that other code reads through
 * the public properties. Every constructor first builds or stores the shared Param holder and then
 * calls SetupPassiveSkill. That method fills the action-skill category buff array and then runs
 * SetupParameters, which switches once on Category and hands the slots to one Setup or Set method,
 * so an instance fills only the fields of its own category and leaves the rest at their defaults.
 * Slot meanings and scales differ per category: some slots are percentages (×0.01), some per-mille
 * (×0.001), some ten-thousandths, some raw counts or ids, and -1 or non-positive values usually
 * mark an unused slot. GetEffectIds, GetMotionIds and GetSeNameList read the same slots again to
 * report the effect, motion and sound resources the chosen category needs.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class PassiveSkill
{
	/// <summary>
	/// Set only by SetupPenetrateParam from Nums[0]; slot values 1 to 4 map one to one onto these
	/// members, and any other value leaves the field at NONE.
	/// </summary>
	public enum PenetrateType
	{
		NONE					= 0,
		ALWAYS					= 1,//属性無視
		ONCRITICAL				= 2,//属性無視（クリティカルのみ）
		ALWAYS_IGNORE_REGIST		= 3,//属性無視し常にレジスト貫通
		ONCRITICAL_IGNORE_REGIST	= 4,//属性無視し常にレジスト貫通（クリティカルのみ）
	}
	///<summary>
	/// 特殊なダメージ軽減タイプ
	/// </summary>
	public enum SpecialDamageOff
	{
		///<summary>
		/// 通常攻撃時
		/// </summary>
		OnNormalAttack = 0,
	}
	///<summary>
	///効果先タイプ
	///</summary>
	public enum TargetType
	{
	    ///<summary>
	    ///自分
	    ///</summary>
	    Own = 0,
	    ///<summary>
	    ///味方全員
	    ///</summary>
	    All = 1,
	}
	/// <summary>
	/// スタート時バフパッシブスキルの独自エフェクトID
	/// </summary>
	public enum EffectId
	{
	    /// <summary>
	    /// Fixed effect ids used by GetEffectIds and the buff setups: eStartUpBuff has the same
	    /// value as AttackHitBuffParam's default effectId, ePatienceBuff is assigned by
	    /// SetupPatienceBuff, and eAllGuardBuff has the same value as GuardField's default
	    /// shieldFieldEffectId.
	    /// </summary>
	    eStartUpBuff = 6239,
        ePatienceBuff = 6910,
        eAllGuardBuff = 6936,
	}
	/// <summary>
	/// ゲーム解放機能
	/// </summary>
	public enum UnlockAbilitiy
	{
		/// <summary>
		/// Compared by IsUnlockAbility against every Nums slot of a ReleaseGameAbility skill; the
		/// record needs no setup step of its own.
		/// </summary>
		None								= 0, // なんにも解放しない
		MentalConcentrationLv2				= 1, // タイプ別メンタル集中LvUPパッシブ２
	}
	private enum SummonsMonsterType
	{
		/// <summary>
		/// Type code that opens each three-slot group in Nums; HasSummonMonsterType and
		/// GetSummonMonsterValue look for a group whose first slot equals this number.
		/// </summary>
		Resurrection						= 1, // 死亡時に召喚するモンスターを復活させるか
	}
    /// <summary>
    /// 条件での体力回復タイプ
    /// </summary>
    public enum HpSpRegenExType
    {
        /// <summary>
        /// Decoded by SetHpSpRegenEx from the last two decimal digits of a slot and tested in
        /// HpSpRegenEx.IsEnable, where None or any code outside the listed cases makes the
        /// condition false.
        /// </summary>
        None = 0,
        HP_Upper,    //HP上限（閾値以上）
        HP_Lower,    //HP下限（閾値以下）
        SP_Upper,    //SP上限（閾値以上）
        SP_Lower,    //SP下限（閾値以下）
        PLAYER_STATUS,//対象キャラクターに特定ステータス付与中
        PLAYER_CHANGING,//交代中
    }
	/// <summary>
	/// A summon-monster group is one type code followed by this many values, so groups take
	/// SM_VALUE_COUNT+1 = 3 slots; with six slots they start at Nums[0] and Nums[3].
	/// </summary>
	const int SM_VALUE_COUNT								= 2; // 召喚モンスターの設定値数

	/// <summary>
	/// Holds the raw record. SkillId, Category, SubCategory, ValueType, Nums and AddInfo1 all read
	/// and write through it, so it has to be assigned before SetupPassiveSkill runs.
	/// </summary>
	private PassiveSkill.Param m_PassiveParam;

	/// <summary>
	/// Flat and rate stat bonuses. For a category with both forms, ValueType 0 fills the Value
	/// field with the raw slot number and ValueType 1 fills the Rate field with a fraction;
	/// SetupParameterDown and SetupSpoilParam store negative numbers here instead.
	/// </summary>
	private float hpUpValue;
	private float hpUpRate;
	private float spUpValue;
	private float spUpRate;
	private float atkUpValue;
	private float atkUpRate;
	private float defUpValue;
	private float defUpRate;
	private float hitUpValue;
	private float hitUpRate;
	private float attackSprUpValue;
	private float attackSprMaxUpValue;
	private float backAttackDamageUpValue;
	private float backAttackDamageUpRate;
	private float sensorUpValue;
	private float sensorUpRate;
	private int   startupJustGuardNum;
	private float damageOffRate;
	private float damageOffWhileFlyingRate;
	private float hpAbsorptionRate;
	/// <summary>
	/// Public field that also backs the HpAbsorptionRateWithChange property, so outside code can
	/// write it directly even though the property setter is private.
	/// </summary>
	public  float hpAbsorptionRateWithChange;
	private float counterRate;
	private int   hpRegenerationValue;
	private float hpRegenerationRate;
	private float spOffRate;
	private float spLeakRate;
	private float actionSkillBuffRate;
	private float changeSpOffRate;
	private float guardRate;
	private float instantDeathRate;
	private int   raceKillerGroupId;
	/// <summary>
	/// Stays NONE unless the PenetrateDamage category is set up with a recognised mode in Nums[0].
	/// </summary>
	public  PenetrateType penetrateType;
	/// <summary>
	/// Raised only by the BuffCaster category through SetupBaffCaster; no slot value is read for
	/// it.
	/// </summary>
	public  bool  EnableSpreadBuff;
	private float attackSpeedUp;
	private float moveSpeedUp;
	private float buffTimeUpValue;
	private float buffTimeUpRate;
	private float buffForceTimeUpRate;
	private float skillCoolTimeValue;
	private float skillCoolTimeRate;
	private float healUpValue;
	private float healUpRate;
	private float shieldUpValue;
	private float shieldUpRate;
	private float shieldSPRUpValue;
	private int   changeSPRUpValue;
	private float killerBoostRate;
	private float counterSpRecoverValue;
	private float buffBoostRate;
	private float orchestraBuffBoostRate;
	/// <summary>
	/// Null unless SetHpSpRatioUpParam runs with ValueType 1 and more than three slots, so readers
	/// must check it before use.
	/// </summary>
	public  HpSpRatioUpParam OnHpSpRatioUp;
	private float spDistributeRate;
	/// <summary>
	/// Per-mille reduction: SetupReduceChargeTime stores Nums[0] × 0.001, so a slot of 150 becomes
	/// 0.15.
	/// </summary>
	public  float reduceChargeTimeRate;
	public  int   reduceComboChargeNum;
	private float justGuardHpRecoverRate;
	private float justGuardSpRecoverRate;
	private float parryHpRecoverRate;
	private float parrySpRecoverRate;
	/// <summary>
	/// Null unless the DistanceAmplification category is set up with ValueType 1.
	/// </summary>
	public  DistanceAmplificationInfo distanceAmplificationInfo;

	public int SkillId {
		get { return m_PassiveParam.id;			}
		private set	{ m_PassiveParam.id = value;}
	}
	public int Category {
		get { return m_PassiveParam.category;	}
		private set	{ m_PassiveParam.category = value;}
	}
	public int SubCategory {
		get { return m_PassiveParam.SubCategory; }
		private set	{ m_PassiveParam.SubCategory = value; }
	}
	public int ValueType {
		get { return m_PassiveParam.ValueType;   }
		private set	{ m_PassiveParam.ValueType = value; }
	}
	/// <summary>
	/// Returns the live list held in m_PassiveParam, not a copy, so a setup step that edits it
	/// (SetChargeLevelDamageUp removes its first slot) changes the record that later readers of
	/// Nums see.
	/// </summary>
	public List<int> Nums {
		get { return m_PassiveParam.Nums; }
		private set { m_PassiveParam.Nums = value;	}
	}
	public string AddInfo1 {
		get { return m_PassiveParam.addInfo1; }
		set { m_PassiveParam.addInfo1 = value; }
	}
	/// <summary>
	/// Conditional stat boosts for low-HP (Pinch) and high-HP (Enough) states, written by the
	/// Force, DescentForce, OnHpConditionSpOff, OnHpConditionNormalAttackDamageUp and
	/// CondBuffEffectWithHpFinthJewel setups; HasHpPinch and HasHpEnough report whether anything
	/// was stored.
	/// </summary>
	public PassiveSkillParameterUpBase.ParameterUp PinchHpParamUp     = new PassiveSkillParameterUpBase.ParameterUp();
	public PassiveSkillParameterUpBase.ParameterUp EnoughHpParamUp    = new PassiveSkillParameterUpBase.ParameterUp();

	/// <summary>
	/// Character ids collected by ParseParameterUpWithCharaID from Nums[0], Nums[1] and the cId
	/// entries of AddInfo1, and tested by IsParameterUpWithCharaID.
	/// </summary>
	private List<int> m_parameterUpWithCharaIDList 	= new List<int>();																//IDだけでパッシブ
	//属性ステータス
	private float[]             elementUpRateArray                  = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// Each element array is sized to the count of names in Refer.ElementType and indexed by an
	/// element's numeric value; one SetElementUpData call writes exactly one entry of one of the
	/// rate or fixed arrays.
	/// </summary>
	private int[]               elementUpFixedArray                 = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	private float[]				elementNormalUpRateArray            = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	private int[]             	elementNormalUpFixedArray           = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	private float[]				elementActionSkillUpRateArray       = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	private int[]				elementActionSkillUpFixedArray      = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// Per-element critical damage multiplier bonus, filled pairwise from the slots by
	/// SetupCriticalElementDamageUp as fractions.
	/// </summary>
	private float[]				elementCriticalBaseDamageUp         = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

	public SpecialActionBuffParam	    specialActionBuffParam      = new SpecialActionBuffParam();
	public SpecialActionAreaEffectParam specialActionAreaEffectParam= new SpecialActionAreaEffectParam();
    public CounterTimeUp                counterTimeUp               = new CounterTimeUp();
	/// <summary>
	/// Per-element attack bonus applied while a status is present, written as percent fractions by
	/// the Element cases of SetupCheckStatusParamUp; the damage-cut array below is written by its
	/// ElementDamageCut cases.
	/// </summary>
	public float[]						StatusAilmentUpElementUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];	//指定ステータス付き属性アップ
	public float[]                      StatusDamageElementDamageCutRateArray	= new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];//指定ステータス付き属性ダメージカット
	/// <summary>
	/// The elements stay null until InitActionSkillCategoryBuff creates them, which
	/// SetupPassiveSkill does before SetActionSkillCategoryBuff can write into them.
	/// </summary>
	private ActionSkillCategoryBuff[]   actionSkillCategoryBuffArray = new ActionSkillCategoryBuff[System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];	//アクションスキルカテゴリ別バフ

	/// <summary>
	/// Killer parameter holders are created by the field initialisers, so the null checks in their
	/// setup methods pass unless outside code has cleared the fields.
	/// </summary>
	public BadStatusKillerInfo 			BadStatusKiller				= new BadStatusKillerInfo();	//マルチ
	public MultiBadStatusKillerInfo 	MultiBadStatusKiller		= new MultiBadStatusKillerInfo();
	public BadStatusKillerElementInfo	BadStatusKillerElement		= new BadStatusKillerElementInfo();
	//キル時バフ
	public KillParam 					OnKillBuff					= new KillParam();
	public KillSpecialParam				OnKillSpecialBuff			= new KillSpecialParam();
	public KillAndHpCondParam			OnKillAndHpCondBuff			= new KillAndHpCondParam();
	public OnActionSkillParam			OnActionSkillBuff			= new OnActionSkillParam();
	public OnActionSkillParam2			OnActionSkillBuff2			= new OnActionSkillParam2();
	public KillElementParam				OnKillElementParam			= new KillElementParam();
	//被ダメージ時バフ
	public OnDamageParameterUp			OnDamageParam				= new OnDamageParameterUp();

    /// <summary>
    /// Charge-related holders: ChargeUp is filled by SetChargeUp, chargeLevelDamageUp by
    /// SetChargeLevelDamageUp and ChargeParamUp by SetChargeParamUp; each keeps its defaults when
    /// the category does not match.
    /// </summary>
    public ChargeUpInfo					ChargeUp					= new ChargeUpInfo();
	public ChargeLevelDamageUpInfo		chargeLevelDamageUp			= new ChargeLevelDamageUpInfo();	//溜め段階別属性ダメージアップ
	public ChargeParamUpInfo			ChargeParamUp				= new ChargeParamUpInfo();	//溜め中ステータスアップ
	public ParameterUpBuffNumBoostParam	parameterUpBuffNumBoostParam= new ParameterUpBuffNumBoostParam();
	public ShieldLevelBuffBoostParam	shieldLevelBuffBoostParam	= new ShieldLevelBuffBoostParam();
	public CondReduceChargeTimeParam	OnCondReduceChargeTimeParam	= new CondReduceChargeTimeParam();	//条件達成時に溜めチャージタイム減少一時保存用
	public ParameterUpBySpeedParam		OnSpeedParamterUpParam		= new ParameterUpBySpeedParam();	//移動速度条件ステータスアップ一時保存用

	/// <summary>
	/// Shared target for the AttackHitUp and AttackHitUpCustom categories and for the HP-condition
	/// hit and evade categories, which all write into this one instance.
	/// </summary>
	private AttackHitParam.AttackHitUpParam m_attackHitUpParam		= new AttackHitParam.AttackHitUpParam();	//攻撃ヒットアップパラメータ
	/// <summary>
	/// Timer and limit values plus rate bonuses written by SetupHpConditionAndTimerParamUp for the
	/// HpConditionAndBurstDriveParamUp category.
	/// </summary>
	private TimerUpParam.Param				m_timerUpParam			= new TimerUpParam.Param();					//タイマーアップ

	public OnActionHpConditionAndUseSkillBuffParam		OnActionHpConditionAndUseSkillBuff = new OnActionHpConditionAndUseSkillBuffParam();	//HP条件、技使用時バフ

	public SpGainDownParam	SpGainDown		 = new SpGainDownParam();
    public float[]          ElementDamageCutRates = new float[6];
	/// <summary>
	/// Packs the six numeric slots in order into Nums, so a skill built here has exactly six
	/// entries for the setup methods that index up to Nums[5].
	/// </summary>
	public PassiveSkill (int skillId, int category, int subCategory, string name, string description, int valueType,
				int num1, int num2, int num3, int num4, int num5, int num6, string addInfo1, int dispType, int target, int advancedJobLevel)
	{
		List<int> nums = new List<int>();
		nums.Add (num1);
		nums.Add (num2);
		nums.Add (num3);
		nums.Add (num4);
		nums.Add (num5);
		nums.Add (num6);

		// dispType and target go into Param only; none of the setup methods in this class read
		// them.
		m_PassiveParam = new PassiveSkill.Param (skillId, category, subCategory, name, description,
										   valueType, nums, addInfo1, dispType, target, advancedJobLevel);
		SetupPassiveSkill ();
	}

	/// <summary>
	/// Builds the same six-slot list from the user-status record; display type and target are
	/// passed as 0.
	/// </summary>
	public PassiveSkill (UserStatusModel.AddPassiveSkill ps)
	{
		List<int> nums = new List<int>();
		nums.Add (ps.psNum1);
		nums.Add (ps.psNum2);
		nums.Add (ps.psNum3);
		nums.Add (ps.psNum4);
		nums.Add (ps.psNum5);
		nums.Add (ps.psNum6);
		
		m_PassiveParam = new PassiveSkill.Param (ps.psId, ps.psCategory, ps.psSubcategory, ps.psName,
										ps.psDesc,ps.psType, nums, ps.psAddInfo1, 0, 0, ps.psAdvancedJobLevel);
		SetupPassiveSkill ();
	}

	/// <summary>
	/// Used when the record carries XorInt slots: SetupNums rebuilds the plain int Nums list from
	/// them, which must happen before SetupPassiveSkill reads Nums.
	/// </summary>
	public PassiveSkill(PassiveSkill.Param param)
	{
		if(param != null)
		{
			param.SetupNums();
		}

		m_PassiveParam = param;
		SetupPassiveSkill ();
	}
    public   float HpUpValue								{ get { return hpUpValue; } private set { hpUpValue = value; } }//HPアップ値
	public   float HpUpRate									{ get { return hpUpRate; } private set { hpUpRate = value; } }//HPアップレート

    public   float SpUpValue								{ get { return spUpValue; } private set { spUpValue = value; } }//SPアップ値
	public   float SpUpRate									{ get { return spUpRate; } private set { spUpRate = value; } }//SPアップレート

    public   float AtkUpValue								{ get { return atkUpValue; } private set { atkUpValue = value; } }//攻撃アップ値
	public   float AtkUpRate								{ get { return atkUpRate; } private set { atkUpRate = value; } }//攻撃アップレート

    public   float DefUpValue								{ get { return defUpValue; } private set { defUpValue = value; } }//防御アップ値
	public   float DefUpRate								{ get { return defUpRate; } private set { defUpRate = value; } }//防御アップレート

    public   float HitUpValue								{ get { return hitUpValue; } private set { hitUpValue = value; } }//命中アップ値
	public   float HitUpRate								{ get { return hitUpRate; } private set { hitUpRate = value; } }//命中アップレート

    public   float  AttackSprUpValue                        { get { return attackSprUpValue; } private set { attackSprUpValue = value; } }//SPアップ値(通常攻撃時の通常のSP回復量)
    public   float  AttackSprMaxUpValue                     { get { return attackSprMaxUpValue; } private set { attackSprMaxUpValue = value; } }//SPアップ値(通常攻撃時の通常のSP回復量)

    public  float   BackAttackDamageUpValue                 { get { return backAttackDamageUpValue; } private set { backAttackDamageUpValue = value; } }//背後攻撃時ダメージ増加
    public  float   BackAttackDamageUpRate                  { get { return backAttackDamageUpRate; } private set { backAttackDamageUpRate = value; } }//背後攻撃時ダメージ増加

    public   float CounterAttackDamageUpRate                { get; private set; }//カウンター攻撃時ダメージ増幅
    public   float CounterAttackElementUpRate               { get; private set; }//カウンター攻撃時属性ダメージ増幅

    public   float SensorUpValue							{ get { return sensorUpValue; } private set { sensorUpValue = value; } }//感知サイズ変更値
	public   float SensorUpRate								{ get { return sensorUpRate; } private set { sensorUpRate = value; } }//感知サイズ変更増幅レート

    public   int   StartupJustGuardNum                      { get { return startupJustGuardNum; } private set { startupJustGuardNum = value; } }
    public   bool  IsPreventStatusAilments                  { get; private set; }//状態異常無効

    public   bool  IsBurningInvalid                         { get; private set; }//火傷無効
    public   bool  IsSlowInvalid                            { get; private set; }//行動遅延無効
    public   bool  IsShockInvalid                           { get; private set; }//麻痺無効
    public   bool  IsPoisonInvalid                          { get; private set; }//毒無効
    public   bool  IsSpPoisonInvalid                        { get; private set; }//SP毒無効
    public   bool  IsDarkInvalid                            { get; private set; }//暗闇無効
    public   bool  IsFreezeInvalid                          { get; private set; }//凍結無効
    public   bool  IsStunInvalid                            { get; private set; }//スタン無効
    public   bool  IsConfusionInvalid                       { get; private set; }//混乱無効
    public   bool  IsChocolateCoveredInvalid                { get; private set; }//チョココーティング無効
    public   bool  IsHpSpControlInvalid                     { get; private set; }//HP・SP操作無効
    public   bool  IsInfectInvalid                          { get; private set; }//感染無効
    public   bool  IsSleepInvalid                           { get; private set; }//睡眠無効
    public   bool  IsStickinessInvalid                      { get; private set; }//粘性無効
    public   bool  IsFireInvalid                            { get; private set; }//火属性異常状態無効
	public   bool  IsWaterInvalid                           { get; private set; }//水属性異常状態無効
	public   bool  IsThunderInvalid                         { get; private set; }//雷属性異常状態無効

	public   bool  IsSkillBanInvalid                        { get; private set; }//スキル使用不能無効
	public   bool  IsConversionInvalid                      { get; private set; }//変換無効

	/// <summary>
	/// Filled by SetupRateUp, so DamageOff with Nums [12, 5, ...] gives (12×10 + 5) × 0.001 =
	/// 0.125.
	/// </summary>
	public   float DamageOffRate							{ get { return damageOffRate; } private set { damageOffRate = value; } }
	public   float DamageOffWhileFlyingRate					{ get { return damageOffWhileFlyingRate; } private set { damageOffWhileFlyingRate = value; } }

	public   float HpAbsorptionRate							{ get { return hpAbsorptionRate; } private set { hpAbsorptionRate = value; } }//通常攻撃HP吸収増幅レート
    public   float HpAbsorptionRateWithChange               { get { return hpAbsorptionRateWithChange; } private set { hpAbsorptionRateWithChange = value; } }//HP吸収補正（交代者攻撃)
    public   float CounterRate								{ get { return counterRate; } private set { counterRate = value; } }

	public   int   HpRegenerationValue						{ get { return hpRegenerationValue; } private set { hpRegenerationValue = value; } }
	public   float HpRegenerationRate						{ get { return hpRegenerationRate; } private set { hpRegenerationRate = value; } }

    public SpOverflowParam.Param    SpOverflowData          { get; private set; }

	public   float SpOffRate								{ get { return spOffRate; } private set { spOffRate = value; } }
	public   float SpLeakRate								{ get { return spLeakRate; } private set { spLeakRate = value; } }

	public   float ActionSkillBuffRate						{ get { return actionSkillBuffRate; } private set { actionSkillBuffRate = value; } }
    /// <summary>
    /// Public setter, unlike most neighbours, so outside code can overwrite the value that
    /// SpOffByChanging set.
    /// </summary>
    public   float ChangeSpOffRate							{ get { return changeSpOffRate; } set { changeSpOffRate = value; } }
	public   float HateAddRate								{get ; private set;}//ヘイトアディショナルレート
	public   float HateAddValue								{get ; private set;}//ヘイトアビショナル値
	
	/// <summary>
	/// Raised only when both the HP threshold slot and at least one boost slot are present; the
	/// matching rate may be stored even when the flag stays false.
	/// </summary>
	public   bool HasHpPinch								{ get; private set; }
	public   float PinchHpRate								{ get; private set; }
	public   bool HasHpEnough								{ get; private set; }
	public   float EnoughHpRate								{ get; private set; }

	public   bool HasMultiSpPinch							{get ; private set;}
	public   float MultiPinchSpRate							{get ; private set;}
	public   float MultiSpPinchAttackBoostRate				{get ; private set;}
	public   float MultiSpPinchActionBoostRate				{get ; private set;}
	public   bool HasMultiSpEnough							{get ; private set;}
	public   float MultiEnoughSpRate						{get ; private set;}
	public   float MultiSpEnoughAttackBoostRate				{get ; private set;}
	public   float MultiSpEnoughActionBoostRate				{get ; private set;}
	public   PassiveSkillConditionRegen.Description ConditionRegenDescription	{get ; private set;}

	public   bool HasPatience								{get ; private set;}
	public   float PatienceRate								{get ; private set;}

	public   bool HasGuard									{get ; private set;}
	public   float GuardRate								{ get { return guardRate; } private set { guardRate = value; } }

	public   bool HasInstantDeath							{get ; private set;}
	public   float InstantDeathRate							{ get { return instantDeathRate; } private set { instantDeathRate = value; } }

	public   bool HasRaceKiller								{get ; private set;}
	public   int RaceKillerGroupId							{ get { return raceKillerGroupId; } private set { raceKillerGroupId = value; } }

	/* 種族パッシブ */
	public   bool HasTribeGroupUp							{get ; private set;}
	public   int TribeGroupUpTribe							{get ; private set;}
	public   int TribeGroupUpHp								{get ; private set;}
	public   int TribeGroupUpSp								{get ; private set;}
	public   int TribeGroupUpAtk							{get ; private set;}
	public   int TribeGroupUpDef							{get ; private set;}
	public   int TribeGroupUpHit							{get ; private set;}
	/* タイプ別パッシブ */
	public   bool HasJobGroupUp								{get ; private set;}
	public   int JobGroupUpHp								{get ; private set;}
	public   int JobGroupUpSp								{get ; private set;}
	public   int JobGroupUpAtk								{get ; private set;}
	public   int JobGroupUpDef								{get ; private set;}
	public   int JobGroupUpHit								{get ; private set;}
	/* 属性別パッシブ */
	public   bool HasEffectPerCharacterType					{get ; private set;}
	public   int EPCTType									{get ; private set;}
	public   float EPCTSpCut								{get ; private set;}
	public   float EPCTActionSkillUp						{get ; private set;}
	public   float EPCTAttackSpeedUp						{get ; private set;}
	public   float EPCTMoveSpeedUp							{get ; private set;}
	public   float EPCTDamageCut							{get ; private set;}

	public   bool HasLoneWolfUp								{get ; private set;}
	public   int LoneWolfUpHp								{get ; private set;}
	public   int LoneWolfUpSp								{get ; private set;}
	public   int LoneWolfUpAtk								{get ; private set;}
	public   int LoneWolfUpDef								{get ; private set;}
	public   int LoneWolfUpHit								{get ; private set;}

	public   bool HasParameterUpWithChara					{get ; private set;}
	public   int ParameterUpWithCharaAtk					{get ; private set;}
	public   int ParameterUpWithCharaDef					{get ; private set;}
	public   int ParameterUpWithCharaHit					{get ; private set;}
	public   int ParameterUpWithCharaAtkSpd					{get ; private set;}

	/// <summary>
	/// Derived from whether SetupParameterUpWithChange created an object, so there is no separate
	/// flag to keep in step.
	/// </summary>
	public   bool HasParameterUpWithChange					{get { return null != parameterUpWithChange;}}
	public   ParameterUp parameterUpWithChange;	

	public   bool HasParameterUpWithTargetJob				{get ; private set;}
	public   ParameterUpWithTarget parameterUpWithTargetJob;
	public   bool HasParameterUpWithTargetCharacter			{get{ return parameterUpWithTargetCharacter != null; }}
	public   PassiveSkillParameterUpTargetCharacter parameterUpWithTargetCharacter;
	public   bool HasParameterUpWithTargetEventType			{get{ return parameterUpWithTargetEventType != null; }}
	public   PassiveSkillParameterUpTargetEventType parameterUpWithTargetEventType;
	public   bool HasParameterUpWithTargetTribeType			{get{ return parameterUpWithTargetTribeType != null; }}
	public   PassiveSkillParameterUpTargetTribeType parameterUpWithTargetTribeType;
	public   bool HasParameterUpWithTargetElementType		{get{ return parameterUpWithTargetElementType != null; }}
    public   PassiveSkillParameterUpTargetElementType parameterUpWithTargetElementType;

	/// <summary>
	/// Raw attack number copied from Nums[0] by SetupDtBarrierAttack.
	/// </summary>
	public	 int DtBarrierAttackVal							{get; private set;}	// DTバリアの攻撃力

	/* 属性ステータスアップ系パッシブ */
	public   float[] ElementUpRateArray{
		get { return elementUpRateArray; }
	}

	public   int[] ElementUpFixedArray{
		get { return elementUpFixedArray; }
	}
	
	public   float[] ElementNormalUpRateArray{
		get { return elementNormalUpRateArray; }
	}

	public   int[] ElementNormalUpFixedArray{
		get { return elementNormalUpFixedArray; }
	}

	public   float[] ElementActionSkillUpRateArray{
		get { return elementActionSkillUpRateArray; }
	}

	public   int[] ElementActionSkillUpFixedArray{
		get { return elementActionSkillUpFixedArray; }
	}

	public   float[] ElementCriticalBaseDamageUp{
		get { return elementCriticalBaseDamageUp; }
	}
	
	/// <summary>
	/// Fractions from SetupRateUp for the speed categories; SetupSpecialParamDown stores negative
	/// per-mille values here instead.
	/// </summary>
	public   float AttackSpeedUp							{ get { return attackSpeedUp; } private set { attackSpeedUp = value; } }//攻撃速度アップレート
	public   float MoveSpeedUp								{ get { return moveSpeedUp; } private set { moveSpeedUp = value; } }//移動速度アップレート

	public   float BuffTimeUpValue							{ get { return buffTimeUpValue; } private set { buffTimeUpValue = value; } }//バフ継続時間増加値[秒]
	public   float BuffTimeUpRate							{ get { return buffTimeUpRate; } private set { buffTimeUpRate = value; } }//バフ継続時間強化レート
	public   float BuffForceTimeUpRate						{ get { return buffForceTimeUpRate; } private set { buffForceTimeUpRate = value; } }//発動時間バフ強化レート

	public   float SkillCoolTimeValue						{ get { return skillCoolTimeValue; } private set { skillCoolTimeValue = value; } }//アクションスキルクールタイム短縮値
	public   float SkillCoolTimeRate						{ get { return skillCoolTimeRate; } private set { skillCoolTimeRate = value; } }//アクションスキルクールタイム短縮レート

	public   float HealUpValue								{ get { return healUpValue; } private set { healUpValue = value; } }//回復量アップ値
	public   float HealUpRate								{ get { return healUpRate; } private set { healUpRate = value; } }//回復率アップレート

    public   float ShieldUpValue							{ get { return shieldUpValue; } private set { shieldUpValue = value; } }//シールドレベルアップ値
    public   float ShieldUpRate								{ get { return shieldUpRate; } private set { shieldUpRate = value; } }//シールドレベルアップレート

	/// <summary>
	/// Raw Nums[0] copied by SetupShieldSPRUp, without scaling.
	/// </summary>
	public	 float	ShieldSPRUpValue						{ get { return shieldSPRUpValue; } private set { shieldSPRUpValue = value; } }//シールドレベルアップ値

	private	 SpecialActionUp specialActionUp;

    /// <summary>
    /// Null unless one of the special-action SP categories ran; both share and lazily create the
    /// same SpecialActionUp object.
    /// </summary>
    public SpecialActionUp GetSpecialActionUp( ){ return specialActionUp; }

	public   int ChangeSPRUpValue							{ get { return changeSPRUpValue; } private set { changeSPRUpValue = value; } }//交代が起こった攻撃のSP上昇値

	public   float KillerBoostRate							{ get { return killerBoostRate; } private set { killerBoostRate = value; } }//戦闘のHPゲージが赤の敵に与えるダメージ上昇率

	public   bool HasSpecialActionBuff						{get ; private set;}
	public	 bool HasSpecialActionAreaEffect				{get ; private set;}

	public   bool HasStatusAilmentUp						{get ; private set;}
	public   int StatusAilmentUpTarget						{get ; private set;}
	public   int StatusAilmentUpAttack						{get ; private set;}
	public   int StatusAilmentUpDef							{get ; private set;}
	public   int StatusAilmentUpHit							{get ; private set;}
	public   int StatusAilmentUpAtkSpeed					{get ; private set;}
	public   int StatusAilmentUpMoveSpeed					{get ; private set;}
	public   float StatusAilmentUpActionSkillRate			{get ; private set;}
	public   float StatusAilmentUpDamageCutRate				{get ; private set;}
	public	 float StatusAilmentAbsorptionRate				{get ; private set;}
	public	 float StatusAilmentAbsorptionRateAS			{get ; private set;}
	public	 float StatusAilmentAbsorptionRateNormal		{get ; private set;}
	public	 float StatusAilmentUpExtendSensor				{get ; private set;}
	public	 float StatusAilmentUpAtkNormDmgRate			{get ; private set;}
	public	 float StatusAilmentUpCrtclDmgRate				{get ; private set;}
	public	 float StatusAilmentUpChargTimeRate				{get ; private set;}
	public	 float StatusAilmentUpSpCostOffRate				{get ; private set;}
    public   bool StatusAilmentBadStatusBlock               { get; private set; }
    public   bool StatusAilmentDownStatusBlock              { get; private set; }
    public   float StatusAilmentUpHpRegenRate               { get; private set; }
    public   float StatusAilmentUpSpRegenRate               { get; private set; }

	public   bool HasStatusAilmentDown						{get ; private set;}
	public   int StatusAilmentDownTarget					{get ; private set;}
	public   int StatusAilmentDownAttack					{get ; private set;}
	public   int StatusAilmentDownDef						{get ; private set;}
	public   int StatusAilmentDownHit						{get ; private set;}

	public ActionSkillCategoryBuff[] GetActionSkillCategoryBuffArray() { return actionSkillCategoryBuffArray; }
	private void InitActionSkillCategoryBuff()
	{
		int typeCount = System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
		for(int i = 0; i < typeCount; i++)				{ actionSkillCategoryBuffArray[i] = new ActionSkillCategoryBuff(); }
	}

	/* キーワード：キル獲得 */
    public   bool HasKillGain								{ get; private set; }
	public   int IntervalKillGainCount						{ get; private set; }
	public   int GainEffectId								{ get; private set; }
    public   float HPKillGainValue							{ get; private set; }
	public   float HPKillGainRate							{ get; private set; }
    public   float SPKillGainValue							{ get; private set; }
	public   float SPKillGainRate							{ get; private set; }

    public   bool HasKillBuff                               { get; private set; }
	public   bool HasKillSpecialBuff						{ get; private set; }
	public   bool HasKillAndHpCondBuff						{ get; private set; }
    public   bool HasKillBuffFriends                        { get; private set; }
	public   bool HasOnActionSkillBuff						{ get; private set; }
	public   bool HasOnActionSkillBuff2						{ get; private set; }
	public   bool HasKillElementParam						{ get; private set; }

	public	 float CounterSpRecoverValue					{ get { return counterSpRecoverValue; } private set { counterSpRecoverValue = value; } }

	public   bool HasOnDamageBuff							{ get; private set; }

	public   float BuffBoostRate							{ get { return buffBoostRate; } private set { buffBoostRate = value; } }
	public	 float OrchestraBuffBoostRate					{ get { return orchestraBuffBoostRate; } private set { orchestraBuffBoostRate = value; } }

	public	 bool HasParameterUpBuffNumBoost				{ get; private set; }

    public   float SpDistributeRate							{ get { return spDistributeRate; } set { spDistributeRate = value; } }

    public   bool HasReduceChargeTime						{ get; private set; }
    public   bool HasReduceComboCharge						{ get; private set; }

	public	 float JustGuardHpRecoverRate					{ get { return justGuardHpRecoverRate; } private set { justGuardHpRecoverRate = value; } }
	public	 float JustGuardSpRecoverRate					{ get { return justGuardSpRecoverRate; } private set { justGuardSpRecoverRate = value; } }
	public	 float ParryHpRecoverRate						{ get { return parryHpRecoverRate; } private set { parryHpRecoverRate = value; } }
	public	 float ParrySpRecoverRate						{ get { return parrySpRecoverRate; } private set { parrySpRecoverRate = value; } }

    public   bool HasShieldLevelBuffBoost					{ get; private set; }
    public   bool HasCondReduceChargeTimeParam				{ get; private set; }
    public   bool HasSpeedParamterUpParam					{ get; private set; }

	public	 float CriticalActionDamageUpRate				{ get; private set; }
	public	 float CriticalNormalDamageUpRate				{ get; private set; }

	public   bool HasReleaseChargeLevelForBow				{ get; private set; }

	public ChainUpParam.Param	GetChainUpParam					{ get { return chainUpParam; } }
	private ChainUpParam.Param	chainUpParam;
	public ChainUpParam.Param	GetSkillChainUpParam			{ get { return skillChainUpParam; } }
	private ChainUpParam.Param	skillChainUpParam;
	public	ParamUpFixed.Param	GetParamUpFixed					{ get { return paramUpFixed; } }
	private ParamUpFixed.Param	paramUpFixed;

	public	 float CriticalOccurrenceUpRate					{ get; private set; }

	public	 float AtkNormDamageUpRate						{get; private set;}
	public	 float FaintUpRate								{get; private set;}

	public	 float SpecialDamageOffRate						{get; private set;}

	private AttackHitParam.AttackHitHeal		m_attackHeal;					//攻撃ヒットHP/SP回復
    public AttackHitParam.AttackHitHeal         GetAttackHitHeal() { return m_attackHeal; }
	public AttackHitParam.AttackHitUpParam		GetAttackHitUpParam() { return m_attackHitUpParam;}
	public TimerUpParam.Param					GetTimerUpParam() { return m_timerUpParam; }

	public ParamUpLvGap GetParamUpLvGap         { get { return OnParamUpLvGap; } private set { OnParamUpLvGap = value; } }
	private ParamUpLvGap OnParamUpLvGap;

	public StartUpBuffParam GetStartUpBuffParam() { return startUpBuffParam; }
	private StartUpBuffParam startUpBuffParam;
	public       AttackHitBuffParam GetAttackHitBuffParam()   { return attackHitBuffParam; }
	private      AttackHitBuffParam    attackHitBuffParam;    //	ヒット時バフ
	public      PatienceBuffParam GetPatienceBuffParam()   { return patienceBuffParam; }
	private         PatienceBuffParam    patienceBuffParam;     //	忍耐力バフ

	/// <summary>
	/// Reads Nums[0] and Nums[1] directly whatever the category, so the values mean something only
	/// for a record whose slots were authored as type and count.
	/// </summary>
	public Refer.AvoidGimmickType AvoidGimmckType		{ get { return (Refer.AvoidGimmickType)Nums[0]; } }
	public int AvoidGimmickCount						{ get { return Nums[1];}}


	public GuardField GetGuardField() { return guardField; }
	private GuardField guardField;

	public ActUpByNeedSp GetActUpByNeedSpParam() { return actUpByNeedSpMaxParam; }
	private ActUpByNeedSp actUpByNeedSpMaxParam;

	public SkillDamageUpByUsedSp SkillDamageUpByUsedSpParam { get; private set; }	//消費SPに伴いスキル効果量アップ

	public RaysPowerUp GetRaysPowerUp()							{ return raysPowerUp; }
	private RaysPowerUp raysPowerUp;

	public ForceTargetComponentParam GetForceTargetComponentParam()	{ return forceTargetComponent; }
	private ForceTargetComponentParam forceTargetComponent;

	public ParamUpTargetJobExist TargetJobExistParamUp			{ get { return targetJobExistParamUp; } }
	private ParamUpTargetJobExist		targetJobExistParamUp;

	/// <summary>
	/// Percent fraction from Nums[0] of the BadStatusUp category; stays 0 when the slot is not
	/// positive.
	/// </summary>
	public float BadStatusTimeUpRate							{ get { return badStatusTimeUpRate; } }
	private float			badStatusTimeUpRate;

	public ParamUpStatusRateCondition HPConditionParamUp		{ get { return hpConditionParamUp; } }
	private ParamUpStatusRateCondition	hpConditionParamUp;

	public ParamUpStatusRateCondition SPConditionParamUp		{ get { return spConditionParamUp; } }
	private ParamUpStatusRateCondition	spConditionParamUp;

	public ParamUpStatusRateCondition CompositConditionParamUp	{ get { return compositConditionParamUp; } }
	private ParamUpStatusRateCondition	compositConditionParamUp;

	public ParamUpStatusRateCondition HpConditionAndUseSkillParamUp			{ get { return hpConditionAndUseSkillParamUp; } }
	private ParamUpStatusRateCondition	hpConditionAndUseSkillParamUp;

    public bool                         HasOnActionHpConditionAndUseSkillBuff   { get; private set; }

	/// <summary>
	/// Percent fraction from Nums[0] of the BadStatusAddUp category; stays 0 when the slot is not
	/// positive.
	/// </summary>
	public float BadStatusAddUpRate								{ get{ return badStatusAddUpRate; }}
	private float			badStatusAddUpRate;

	public StatusEffectEnhancer.Param StatusEffectEnhanceParam		{ get { return statusEnhancementParam; } }
	private StatusEffectEnhancer.Param statusEnhancementParam = null;

	/// <summary>召喚モンスターパッシブスキルである場合はtrue</summary>
	public bool IsSummonMonsterType						{get{ return Category == (int)Refer.PassiveSkillCategory.SummonMonster; }}
	/// <summary>召喚モンスターの復活動作を可能とするか</summary>
	public bool IsSummonMonsterResurrection				{get{ return IsSummonMonsterType && HasSummonMonsterType(SummonsMonsterType.Resurrection); }}
	/// <summary>召喚モンスター復活動作の指定抽選者（0～100）</summary>
	public int SummonMonsterResurrectionPercentage		{get{ return GetSummonMonsterValue(SummonsMonsterType.Resurrection, 0); }}
	/// <summary>召喚モンスター復活動作時に再生する動作ID</summary>
	public int SummonMonsterResurrectionAnimID			{get{ return GetSummonMonsterValue(SummonsMonsterType.Resurrection, 1); }}
	/// <summary>
	/// Scans the three-slot groups for one whose first slot equals the type code. The condition
	/// iNum+2 &lt; Count stops before a group that would run past the list, so with six slots only
	/// starts 0 and 3 are checked.
	/// </summary>
	private bool HasSummonMonsterType(SummonsMonsterType type)
	{
		int typeValue = (int)type;
		for( int iNum=0; iNum+SM_VALUE_COUNT<Nums.Count; iNum+=(SM_VALUE_COUNT+1) )
		{
			if( Nums[iNum]==typeValue ){ return true; } // 指定タイプの設定であったら、Trueを返す
		}
		return false; // 設定に入っていなければ、Falseを返す
	}
	/// <summary>
	/// Returns value number valueIndex (0 or 1) of the first matching group, or 0 when valueIndex
	/// is out of range or no group matches. Example: Nums [1, 30, 77, 0, 0, 0] gives 30 for index
	/// 0, the resurrection percentage, and 77 for index 1, the motion id.
	/// </summary>
	private int GetSummonMonsterValue(SummonsMonsterType type, int valueIndex=0)
	{
		int typeValue = (int)type;

		if( valueIndex<SM_VALUE_COUNT ) // 設定があると思われる範囲でなければ、探さない
		{
			for( int iNum=0; iNum+SM_VALUE_COUNT<Nums.Count; iNum+=(SM_VALUE_COUNT+1) )
			{
				if( Nums[iNum]==typeValue ){ return Nums[iNum+1+valueIndex]; } // 指定タイプの設定であったら、抽出して返る
			}
		}
		return 0; // 設定の指定がなければ、0で返る
	}
    /// <summary>
    /// 条件達成でのHP回復
    /// </summary>
    public HpSpRegenEx HpRegenEx { get { return m_HpRegenEx; } }
    /// <summary>
    /// Set by SetHpSpRegenEx only when the HP half of the slots gives a positive amount and time;
    /// otherwise null.
    /// </summary>
    private HpSpRegenEx m_HpRegenEx;
    /// <summary>
    /// 条件達成でのSP回復
    /// </summary>
    public HpSpRegenEx SpRegenEx { get { return m_SpRegenEx; } }
    /// <summary>
    /// Set by SetHpSpRegenEx from the SP half of the slots (Nums[3..5]) under the same positive
    /// amount and time rule.
    /// </summary>
    private HpSpRegenEx m_SpRegenEx;
    /// <summary>
    /// 武器切替時のステータスアップ情報
    /// </summary>
    public ParamUpWeaponTypeCondition WeaponTypeConditionParamUp { get { return weaponTypeConditionParamUp; } }
    /// <summary>
    /// The weapon-type, burst, rune, fever and spell-burst holders below are created only in their
    /// own category's case of SetupParameters and are null for every other skill.
    /// </summary>
    private ParamUpWeaponTypeCondition weaponTypeConditionParamUp;
    /// <summary>バースト発動状態時のパラメーターアップ効果</summary>
    public ParamUpBurstCondition BurstConditionParamUp{ get { return burstConditionParamUp; } }
    private ParamUpBurstCondition burstConditionParamUp;
    /// <summary>ルーン発動状態時のパラメーターアップ効果</summary>
    public ParamUpRuneDrive          RuneDriveParamUp         { get { return runeDriveParamUp; } }
    private ParamUpRuneDrive         runeDriveParamUp;
    /// <summary>FEVER状態時のパラメーターアップ効果</summary>
    public ParamUpFeverCondition     FeverConditionParamUp    { get { return feverConditionParamUp; } }
    private ParamUpFeverCondition    feverConditionParamUp;
    /// <summary>定期的にBG回復パッシブ情報</summary>
    public AutoAddBurstGaugeData AutoAddBurstGauge { get { return m_AutoAddBurstGauge; } }
    /// <summary>
    /// Created just before SetupAutoHealBurstGauge fills it, because that method writes into the
    /// object without creating it.
    /// </summary>
    private AutoAddBurstGaugeData m_AutoAddBurstGauge;
    public ParamUpSpellBurstEnd EndSpellBurstParamUp { get { return m_EndSpellBurstParamUp; } }
    private ParamUpSpellBurstEnd m_EndSpellBurstParamUp;

    public bool                         HasInvincibleDash   { get; private set; }
    public SkillDamageUpDashTime        GetSkillDamageUpDashTime() { return m_SkillDamageUpDashTime; }
    private SkillDamageUpDashTime m_SkillDamageUpDashTime;
    /// <summary>開始時のSP設定情報</summary>
    public StartUpSpParam StartUpSp { get { return m_startUpSpParam; } }
    private StartUpSpParam m_startUpSpParam;
    private HpSpRecoveryLimit m_HpSpRecoveryLimitParam;
    public HpSpRecoveryLimit GetHpSpRecoveryLimitParam() { return m_HpSpRecoveryLimitParam; }

    /// <summary>
    /// Own flag set by the DeleteFieldBulletOnActiveSkill category; the public getter also looks at
    /// the HP-condition parameter sets.
    /// </summary>
    private bool m_HasDeleteFieldBullet;
    /// <summary>敵の攻撃フィールドエフェクト削除持ちか</summary>
    public bool HasDeleteFieldBullet
    {
        get
        {
            // True when this skill's own category set the flag or when either HP-condition
            // parameter set enables field-bullet deletion.
            if(m_HasDeleteFieldBullet) { return true; }
            if(HPConditionParamUp != null && HPConditionParamUp.DeleteFieldBullet) { return true; }
            if(HpConditionAndUseSkillParamUp != null && HpConditionAndUseSkillParamUp.DeleteFieldBullet) { return true; }
            return false;
        }
        private set
        {
            this.m_HasDeleteFieldBullet = value;
        }
    }
    
    /// <summary>敵の攻撃フィールドエフェクトIDを削除するエフェクト</summary>
    public int DeleteFieldBulletEffectId
    {
        get
        {
            // The HP-condition sets take priority over the skill's own id, and each is used only
            // when it enables deletion and gives a positive id.
            if(HPConditionParamUp != null && HPConditionParamUp.DeleteFieldBullet && HPConditionParamUp.DeleteFieldBulletEffectId > 0)
            {
                return HPConditionParamUp.DeleteFieldBulletEffectId;
            }
            if(HpConditionAndUseSkillParamUp != null && HpConditionAndUseSkillParamUp.DeleteFieldBullet && HpConditionAndUseSkillParamUp.DeleteFieldBulletEffectId > 0)
            {
                return HpConditionAndUseSkillParamUp.DeleteFieldBulletEffectId;
            }
            // A stored id of zero or below falls back to the same default value the backing field
            // starts with.
            if(m_DeleteFieldBulletEffectId <= 0) { return 459; }
            return m_DeleteFieldBulletEffectId;
        }
        private set
        {
            m_DeleteFieldBulletEffectId = value;
        }
    }
    private int m_DeleteFieldBulletEffectId = 459;

    /// <summary>
    /// バーストドライヴ延長
    /// </summary>
    public class BurstTimeExtendInfo
    {
        /// <summary>
        /// 延長対象武器種
        /// </summary>
        public Refer.WeaponType WeaponType = Refer.WeaponType.Sword;
        /// <summary>
        /// 割合指定か
        /// </summary>
        public bool             IsRatio;
        /// <summary>
        /// 延長値か
        /// </summary>
        public float            Value;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="param">int型パラメター</param>
        public BurstTimeExtendInfo(int param) : 
            this(param / 10000, param / 1000 % 10, param % 1000)
        {
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="weaponTypeId">武器ID</param>
        /// <param name="ratioOrNumber">割合or絶対値</param>
        /// <param name="value">延長値</param>
        public BurstTimeExtendInfo(int weaponTypeId, int ratioOrNumber, int value)
        {
            this.Set(weaponTypeId, ratioOrNumber, value);
        }
        /// <summary>
        /// 設定処理
        /// </summary>
        /// <param name="weaponTypeId">武器ID</param>
        /// <param name="ratioOrNumber">割合or絶対値</param>
        /// <param name="value">延長値</param>
        public void Set(int weaponTypeId, int ratioOrNumber, int value)
        {
            this.WeaponType = (Refer.WeaponType)weaponTypeId;
            // Only a flag of exactly 1 selects ratio mode, where the value is a percentage turned
            // into a fraction. Example: the packed int 21050 splits into weapon 2 (21050/10000),
            // flag 1 (21050/1000%10) and value 50 (21050%1000), giving IsRatio true and Value 0.5;
            // with flag 0 the value would stay 50.
            if(1 != ratioOrNumber)
            {
                this.IsRatio = false;
                this.Value = value;
            }
            else
            {
                this.IsRatio = true;
                this.Value = value / 100f;
            }
        }
    }
    public BurstTimeExtendInfo BurstDriveExtensionTime
    {
        get
        {
            // An extension held by the HP-condition parameter set replaces this skill's own one
            // whenever it is not null.
            if(HPConditionParamUp != null && HPConditionParamUp.BurstDriveExtensionTime != null){
                return HPConditionParamUp.BurstDriveExtensionTime;
            }
            return m_BurstDriveExtensionTime;
        }
        private set
        {
            m_BurstDriveExtensionTime = value;
        }
    }
    private BurstTimeExtendInfo m_BurstDriveExtensionTime;

    public ResurrectionParam Resurrection { get { return resurrectionParam; } }
    private ResurrectionParam resurrectionParam;

	public ResidentBuffParam GetResidentBuffParam(){ return residentBuffParam; }
	private ResidentBuffParam residentBuffParam;

	public MentalUpsageParamChangeParam GetMentalUpsageParamChangeParam()		{ return mentalUpsageParamChangeParam; }
	private MentalUpsageParamChangeParam mentalUpsageParamChangeParam;

	public class Param {
		/// <summary>
		/// Holds two numeric lists: nums keeps XorInt slots and is read only by SetupNums, while
		/// Nums is the plain int list every PassiveSkill setup reads. The int constructor assigns
		/// Nums directly and leaves nums null.
		/// </summary>
		public XorInt id = -1;
		public XorInt category = -1;
		public XorInt subcategory;
		public string name;
		public string desc;
		public XorInt type;
		public List<XorInt> nums;
		public string addInfo1 = string.Empty;
		public XorInt dType = 0;
		public XorInt target = 0;
		public XorInt advancedJobLevel;
		
		/// <summary>
		/// The initial capacity of 6 only presizes the list; the int constructor replaces this list
		/// and SetupNums refills it.
		/// </summary>
		public List<int> Nums = new List<int>(6);
		
		public Param(){}
		
		public Param(int id, int category, int subcategory, string name, string desc, int type, List<int> nums,
					string addInfo1, int dType, int target, int advancedJobLevel)
		{
			this.id = id;
			this.category = category;
			this.subcategory = subcategory;
			this.name = name;
			this.desc = desc;
			this.type = type;
			// Stores the caller's list itself, so later edits through PassiveSkill.Nums reach this
			// same list.
			this.Nums = nums;
			this.addInfo1 = addInfo1;
			this.dType = dType;
			this.target = target;
			this.advancedJobLevel = advancedJobLevel;
		}
		
		/// <summary>
		/// Returns the plain int held in the XorInt, and the setter converts an int back into an
		/// XorInt.
		/// </summary>
		public int ValueType{
			get { return type.value;   }
			set	{ type = value; }
		}
		
		public int SubCategory{
			get { return subcategory.value; }
			set	{ subcategory = value; }
		}
		
		/// <summary>
		/// Clears and refills the existing Nums object instead of replacing it, so references
		/// already taken to Nums stay valid and see the new slots.
		/// </summary>
		public void SetupNums()
		{
			Nums.Clear();
			Nums.AddRange(Util.XorIntListToIntArray(this.nums));
		}
	}
    /// <summary>
    /// 特殊行動のパラメータアップ情報
    /// </summary>
    public class SpecialActionUp
    {
        /// <summary>能動してくる職業を関知するかどうか</summary>
        public int	targetJob;

        /// <summary>SPの減少量</summary>
        public int	specialActionSPRUpValue;

        /// <summary>特殊行動のカテゴリ</summary>
        public HashSet<int>	specialActionSPRUpTypes = new HashSet<int>();

        /// <summary>SPの減少量</summary>
        public float	specialActionDamageUpRate;

        /// <summary>特殊行動のカテゴリ</summary>
        public HashSet<int>	specialActionDamageUpTypes = new HashSet<int>();

        /// <summary>与えたダメージ時のHP回復量</summary>
        public float	specialActionElementDamageUpRate;

        /// <summary>特殊行動のカテゴリ</summary>
        public HashSet<int>	specialActionElementDamageUpTypes = new HashSet<int>();
    }
    public class SpecialActionBuffParam
    {
        public int skillId;
        public int attackId;
        /// <summary>
        /// Three order numbers copied from Nums[2..4] by SetupSpecialActionBuff.
        /// </summary>
        public int[] orderNos = new int[3];
        public int priority;
        public Refer.SpecialActionType subType;
    }
	public class SpecialActionAreaEffectParam
    {
        public float	radius;
        public int skillId;
        public int attackId;
        /// <summary>
        /// Three order numbers copied from Nums[2..4] by SetupSpecialActionAreaEffect; radius comes
        /// from the raw Nums[5].
        /// </summary>
        public int[] orderNos = new int[3];
        public Refer.SpecialActionType subType;
    }
    public class CounterTimeUp
    {
        /// <summary>
        /// Filled by SetUpCounterTimeUp: the two rates are percent fractions and actionId is a raw
        /// slot, each set only when its slot is positive.
        /// </summary>
        public int actionId;
        public float justTouchTimeUpRate;
        public float justDodgeColliderSizeUpRate;
    }
    public class ActionSkillCategoryBuff
	{
		/// <summary>
		/// Percent fractions written by SetActionSkillCategoryBuff into the entry for the category
		/// numbered in Nums[0].
		/// </summary>
		public float atkUpRate;
		public float elementAtkUpRate;
	}

	public class BadStatusKillerInfo
	{
		public bool IsActive;				//有効か
		/// <summary>
		/// -1 means no target until SetupBadStatusKiller copies Nums[0] here.
		/// </summary>
		public int TargetStatus = -1;		//対象となる異常
		public float Ratio;					//与ダメ補正
	}
	public class MultiBadStatusKillerInfo
	{
		public bool IsActive;				//有効か
		/// <summary>
		/// Filled by SetupMultiBadStatusKiller, which puts a 0 in front of the status codes read
		/// from the slots.
		/// </summary>
		public List<int> TargetStatuses = new List<int>();	//対象となる異常リスト
		public float Ratio;					//与ダメ補正
	}
	public class BadStatusKillerElementInfo
	{
		/// <summary>
		/// Filled by SetupMultiBadStatusKillerElement straight from the slots, without the leading
		/// 0 entry.
		/// </summary>
		public List<int> TargetStatuses = new List<int>();	//対象となる異常リスト
		public float Ratio;					//与ダメ補正
	}

	public class KillParam
	{
		/// <summary>
		/// Value-mode setups store raw numbers in the *Value fields, while the two speed fields are
		/// always percent fractions.
		/// </summary>
		public float atkUpRate;
		public float atkUpValue;
		public float defUpRate;
		public float defUpValue;
		public float hitUpRate;
		public float hitUpValue;
		public float atkSpeedUpRate;
		public float moveSpeedUpRate;
		/// <summary>
		/// Taken from Nums[0] only when it is positive; otherwise it stays 0.
		/// </summary>
		public int buffLimitCount;
	}
	public class KillSpecialParam
	{
		public float damageCutRate;
		public float actionSkillDamageRate;
		public float actionSkillRate;
		public float healUpRate;
		public float spOffRate;
		public int buffLimitCount;
	}

	public class KillAndHpCondParam
	{
		/// <summary>
		/// Filled by SetKillBuffUpParam: hpCondition is Nums[0], buffUpCount Nums[4],
		/// buffLimitCount Nums[5], and every listed rate takes the same value from Nums[3].
		/// </summary>
		public int hpCondition;
		public int buffUpCount;
		public int buffLimitCount;
		public float atkUpRate;
		public float defUpRate;
		public float hitUpRate;
		public float atkSpeedUpRate;
		public float moveSpeedUpRate;
		public float actionSkillRate;
		public float normalDamageUpRate;
		public float criticalDamageUpRate;

		/// <summary>
		/// Both arrays are indexed by element value; the ElementDamageCut case of
		/// SetKillBuffUpParam writes the first six entries of the cut array.
		/// </summary>
		public float[] elementUpRate			= new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
		public float[] elementCutRate			= new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	}

	public class OnActionSkillParam
	{
		public float atkUpRate;
		public float atkUpValue;
		public float defUpRate;
		public float defUpValue;
		public float hitUpRate;
		public float hitUpValue;
		public float atkSpeedUpRate;
		public float moveSpeedUpRate;
		public int buffLimitCount;
	}
	public class OnActionSkillParam2
	{
		public float damageCutRate;
		public float actionSkillDamageRate;
		public float actionSkillRate;
		public float healUpRate;
		public float spOffRate;
		public int buffLimitCount;
		/// <summary>
		/// Only SetupHpConditionAndUseSkillParamUp fills these last four fields;
		/// SetOnActionSkillBuffUp2 leaves them at 0.
		/// </summary>
		public float atkNormDamage;
		public float sensorRadiusUp;
		public float reduceChargeTimeRate;
		public float criticalDamageUpRate;

		public float[] elementUpRate			= new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	}

	public class OnActionHpConditionAndUseSkillBuffParam
	{
		/// <summary>
		/// Built by SetupHpConditionAndUseSkillParamUp: param1 and param2 carry the start-up
		/// snapshot, addParam1 and addParam2 the full parameter set.
		/// </summary>
		public int hpConditionValue;
		public OnActionSkillParam param1 = new OnActionSkillParam();
		public OnActionSkillParam2 param2 = new OnActionSkillParam2();
		public OnActionSkillParam addParam1 = new OnActionSkillParam();
		public OnActionSkillParam2 addParam2 = new OnActionSkillParam2();
	}

	public class KillElementParam
	{
		/// <summary>
		/// Filled by SetupKillElementUp for elements 1 to 5 only, with one shared per-mille rate.
		/// </summary>
		public float[] ElementNormalUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
		public float[] ElementActionSkillUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
		public int buffLimitCount;
	}

	public class OnDamageParameterUp
	{
		public float atkUpRate;
		public float atkUpValue;
		public float defUpRate;
		public float defUpValue;
		public float hitUpRate;
		public float hitUpValue;
		public float atkSpeedUpRate;
		public float moveSpeedUpRate;
		public int buffLimitCount;
	}

	public class ChargeUpInfo
	{
		/// <summary>
		/// Stays -1 unless SetChargeUp copies Nums[0] here under ValueType 1.
		/// </summary>
		public int chargeMode		= -1;
		public float damageUpRate;
		public float sencerUpRate;
		public float actionSencerUpRate;

		public ChargeUpInfo() { }

		/// <summary>
		/// Copies field by field, so this instance stays separate from the source.
		/// </summary>
		public void Set(PassiveSkill.ChargeUpInfo info)
		{
			chargeMode = info.chargeMode;
			damageUpRate = info.damageUpRate;
			sencerUpRate = info.sencerUpRate;
			actionSencerUpRate = info.actionSencerUpRate;
		}
	}

	/// <summary>
	/// 溜め段階別属性ダメージアップ
	/// </summary>
	public class ChargeLevelDamageUpInfo
	{
		/// <summary>
		/// Slot value that SetChargeLevelDamageUp rewrites to 6 before casting the first slot to an
		/// ElementType.
		/// </summary>
		public const int			ALL_ELEMENT = 99;
		//属性
		private Refer.ElementType	m_element;
		//溜め段階(0:なし 1:始動 2:整合 3:限界)
		private List<int>			m_rate = new List<int>();
		public ChargeLevelDamageUpInfo() { }

		/// <summary>
		/// Keeps the given list itself rather than a copy; SetChargeLevelDamageUp passes the
		/// skill's Nums, so both names refer to one list.
		/// </summary>
		public void Set( Refer.ElementType _element , List<int> _rate )
		{
			m_element	= _element;
			m_rate		= _rate;
		}
		public Refer.ElementType	GetElement()
		{
			return m_element;
		}
		//溜め段階レート取得
		public float	GetChargeLevelRate( int _chargeMode , Refer.ElementType _attackElement )
		{
			//溜め段階値がオーバーしているか
			if( m_rate.Count > _chargeMode )
			{
				//属性タイプが一致しているか/全属性対象かつ無属性(通常)でないか
				if( m_element == _attackElement
					|| (m_element == Refer.ElementType.MAX && 0 != (int)_attackElement) )
				{
					// Rates are whole percents listed by charge level. Example: rates [0, 10, 20,
					// 30] and charge mode 2 give 0.2 when the attack element equals the stored
					// one, or when the stored element is ElementType.MAX and the attack element is
					// not 0; any other case gives 0.
					return m_rate[_chargeMode] * 0.01f;
				}
			}
			return 0.0f;
		}
		//溜め段階レート取得(属性を問わない)
		public float	GetChargeLevelRate( int _chargeMode )
		{
			// Same lookup without the element test; a negative or too large mode gives 0.
			return ( 0 <= _chargeMode && m_rate.Count > _chargeMode ) ? m_rate[_chargeMode] * 0.01f : 0.0f;
		}
	}

	/// <summary>
	/// 溜め中使用時ステータスアップ
	/// </summary>
	public class ChargeParamUpInfo
	{
		/// <summary>
		/// SetChargeParamUp sets this to 0; -1 remains for skills of other categories.
		/// </summary>
		public int chargeMode = -1;
		public List<int> targetParamIdList = new List<int>();
		public List<int> targetRateNumList = new List<int>();
		public ParamUpStatusRateCondition extraParameter = new ParamUpStatusRateCondition();

		public ChargeParamUpInfo() { }

		/// <summary>
		/// Takes the source's lists and extra parameter by reference, so both instances share them
		/// afterwards.
		/// </summary>
		public void Set(PassiveSkill.ChargeParamUpInfo info)
		{
			chargeMode = info.chargeMode;
			targetParamIdList = info.targetParamIdList;
			targetRateNumList = info.targetRateNumList;
			extraParameter = info.extraParameter;
		}
		public bool IsParamIndexContains(Refer.PassiveSkillParameterUpCategory type)
		{
			//ターゲットパラメーターなし
			if (0 >= targetParamIdList.Count)
			{
				return false;
			}

			return targetParamIdList.Contains((int)type);
		}

		public float GetParamUpRate(Refer.PassiveSkillParameterUpCategory type)
		{
			//ターゲットパラメーターなし
			if( false == IsParamIndexContains(type) )
			{
				return 0.0f;
			}
			//アップ値なし
			if (0 == targetRateNumList.Count)
			{
				return 0.0f;
			}

			// Ids and rates are parallel lists: the position of the category in targetParamIdList
			// picks the percent at the same position in targetRateNumList. Example: ids [AtkUp,
			// DefUp] with rates [15, 20] give 0.2 for DefUp, while an id whose position has no
			// rate gives 0.
			int index = targetParamIdList.IndexOf((int)type);
			if (index >= targetRateNumList.Count)
			{
				return 0.0f;
			}

			return targetRateNumList[index] * 0.01f;
		}
		public float	GetElementUpRate( int element )
		{
			//全属性
			if( 0 == element )
			{
				// Element 0 sums the rates of every category numbered from FireUp to LightUp,
				// treating them as one consecutive range of values.
				int sIndex	= (int)Refer.PassiveSkillParameterUpCategory.FireUp;
				int eIndex	= (int)Refer.PassiveSkillParameterUpCategory.LightUp;
				float rate	= 0.0f;
				for( int i = sIndex; i < eIndex + 1; i++ )
				{
					rate += GetParamUpRate((Refer.PassiveSkillParameterUpCategory)i);
				}
				return rate;
			}
			else
			{
				//属性値を上昇、均衡値から当該タイプ加算値を算出
				int idx = element + (int)Refer.PassiveSkillParameterUpCategory.FireUp - 1;
				return GetParamUpRate((Refer.PassiveSkillParameterUpCategory)idx);
			}
		}

		public enum DataIndex
		{
			NONE = 0,
			DATA_1,
			DATA_2,
			DATA_3,
			DATA_4,

			MAX,
		}
	}

	public class HpSpRatioUpParam
	{
		/// <summary>
		/// Filled by SetHpSpRatioUpParam: Nums[0] of 1 sets isSpRate, 2 sets isAddStatus, and
		/// Nums[1] of 1 sets isRunShort.
		/// </summary>
		public bool isSpRate;
		public bool isAddStatus;
		public bool isRunShort;
		public float rate;
		public int[] types;
		public int maxAddStatusNum;

		public HpSpRatioUpParam() { }
		public HpSpRatioUpParam(HpSpRatioUpParam param)
		{
			isSpRate = param.isSpRate;
			isAddStatus = param.isAddStatus;
			isRunShort = param.isRunShort;
			rate = param.rate;
			maxAddStatusNum = param.maxAddStatusNum;
			// Clones the type array so the copy's types can change without touching the source;
			// the source must have a types array.
			this.types = param.types.Clone() as int[];
		}
		
		public bool IsEnable()
		{
			// Any non-zero rate counts as enabled, negative ones included.
			return 0.0f != rate;
		}
	}

	/// <summary>
	/// 状態異常数によってパラメータアップバフ時間延長
	/// </summary>
	public class ParameterUpBuffNumBoostParam
	{
		/// <summary>
		/// Per-mille fractions written by SetupParameterUpBuffNumBoost from Nums[0..4].
		/// </summary>
		public float atkUpRate;
		public float defUpRate;
		public float hitUpRate;
		public float moveSppedUpRate;
		public float atkSpeedUpRate;
	}

	/// <summary>
	/// シールドレベルによってデバフ効果アップ 
	/// </summary>
	public class ShieldLevelBuffBoostParam
	{
		/// <summary>
		/// Percent fractions from Nums[0..3] written by SetupShieldLevelBuffBoost; sprUp is the raw
		/// Nums[4].
		/// </summary>
		public float damageCutUpRatio;
		public float actionSkillUpRatio;
		public float moveUpRatio;
		public float atkSpeedUpRaio;
		public int sprUp;
	}

	/// <summary>
	/// 特定の条件下でのチャージタイム減少
	/// </summary>
	public class CondReduceChargeTimeParam
	{
		/// <summary>
		/// Written by SetCondReduceChargeTimeParam: IsSp and IsOver are true when their slots equal
		/// 1, the threshold is a percent fraction and the reduction a per-mille fraction.
		/// </summary>
		public bool IsSp { get; set; }
		public bool IsOver { get; set; }
		public float thresholdRate;
		public float triggerThreshold;
		public float reduceChargeTimeRate;
	}

	/// <summary>
	/// 移動パラメータアップ
	/// </summary>
	public class ParameterUpBySpeedParam
	{
		/// <summary>
		/// Written by SetParameterUpBySpeed: the two conditions are percent fractions, maxCount is
		/// raw, and each stat rate is the shared percent from Nums[3].
		/// </summary>
		public float condMoveSpeedRate;
		public float condAtkSpeedRate;
		public int maxCount;

		public float actionSkillDamageRate;

		public float atkRate;
		public float defRate;
		public float hitRate;
	}

	/// <summary>
	/// (ヴァルキリー専用)ある一定距離以上離れている敵に攻撃したら、ダメージが変える
	/// </summary>
	public class DistanceAmplificationInfo
	{
		/// <summary>
		/// mode stays -1 until SetDistanceAmplification copies Nums[0]; both amplifications are
		/// per-mille and set only from positive slots.
		/// </summary>
		public int mode = -1;
		public float amplification;
		public float maxAmplification;

		public DistanceAmplificationInfo() { }

		public void Set(DistanceAmplificationInfo info)
		{
			mode = info.mode;
			amplification = info.amplification;
			maxAmplification = info.maxAmplification;
		}
	}

	/// <summary>
	/// ステータス情報
	/// </summary>
	public class ParameterUp {
		public float atkRate;
		public float defRate;
		public float hitRate;
		public float spdRate;
		public float atkSpdRate;
		/// <summary>
		/// Defaults to true; SetupParameterUpWithChange sets it from whether Nums[5] is zero or
		/// below.
		/// </summary>
		public bool  isChanger = true;
		/// <summary>
		/// Copies all six fields, so the target takes over the flag along with the rates.
		/// </summary>
		public void Set(ParameterUp info)
		{
			this.atkRate = info.atkRate;
			this.defRate = info.defRate;
			this.hitRate = info.hitRate;
			this.spdRate = info.spdRate;
			this.atkSpdRate = info.atkSpdRate;
			this.isChanger = info.isChanger;
		}
	}

	public class ParameterUpWithTarget : ParameterUp
	{
		/// <summary>
		/// Raw Nums[0], the job id that SetupParameterUpWithTargetJob pairs with the percent rates.
		/// </summary>
		public int targetId;
	}

	/// <summary>
	/// 攻撃力格差アップ
	/// </summary>
	public class ParamUpLvGap
	{
		/// <summary>
		/// SetParamUpLvGap fills limitRate and one of the two damage rates as per-mille fractions,
		/// choosing the damage rate by SubCategory.
		/// </summary>
		public float limitRate;			//攻撃を受けるキャラの攻撃力減少率制限
		public float lowDamageRate;		//攻撃してくるキャラの攻撃力が低い時
		public float hiDamageRate;		//攻撃してくるキャラの攻撃力が高い時

		public ParamUpLvGap() { }
		public ParamUpLvGap(ParamUpLvGap param)
		{
			this.limitRate = param.limitRate;
			this.lowDamageRate += param.lowDamageRate;
			this.hiDamageRate += param.hiDamageRate;
		}
	}

	/// <summary>
	///開始時バフ
	/// </summary>
	public class StartUpBuffParam
	{
		/// <summary>
		/// Stays -1 until SetupStartUpBuff assigns the fixed start-up effect id.
		/// </summary>
		public int effectId = -1;
		public PassiveSkillBuffParam.BuffParam buffParam = new PassiveSkillBuffParam.BuffParam();
	}

	/// <summary>
	///ヒット時バフ
	/// </summary>
	public class AttackHitBuffParam
	{
		/// <summary>
		/// SetupAttackHitBuff resets limitBuffCount to 0, takes intervalHitCount from Nums[5]
		/// unless it is -1, and builds limitBuffCountMax from AddInfo1; the array stays null when
		/// AddInfo1 is empty.
		/// </summary>
		public int	effectId			= 6239;	//独自の光エフェクトID
		public int	intervalHitCount	= 1;	//バフ付与するヒット数間隔
		public int	limitBuffCount;				//付与できる回数の現在値
		public int[] limitBuffCountMax;			//付与できる回数の最大値
		public PassiveSkillBuffParam.BuffParam buffParam= new PassiveSkillBuffParam.BuffParam();
	}

	/// <summary>
	///忍耐バフ
	/// </summary>
	public class PatienceBuffParam
	{
		public int effectId = -1;
		public PassiveSkillBuffParam.BuffParam buffParam= new PassiveSkillBuffParam.BuffParam();
	}

	/// <summary>
	///ガードフィールド
	/// </summary>
	public class GuardField
	{
		/// <summary>
		/// Defaults used until SetupGuadField overwrites rad and, when Nums[1] is positive,
		/// orderId.
		/// </summary>
		public float rad = 5.0f;
		public int orderId = 6;
		public int shieldEffectId = 4173;
		public int shieldFieldEffectId = 6936;

		/// <summary>
		/// Copies only rad and orderId; both effect ids keep this instance's values.
		/// </summary>
		public void Set(GuardField data)
		{
			rad = data.rad;
			orderId = data.orderId;
		}
	}

	/// <summary>
	/// 消費SP値に応じて攻撃倍率決定
	/// </summary>
	public class ActUpByNeedSp
	{
		/// <summary>
		/// SetupActUpByNeedSpParam stores rate as per-mille and rateMax as percent;
		/// isReferenceFinUsedSp turns true when Nums[2] is positive.
		/// </summary>
		public float rateMax;
		public float rate;
		public bool isReferenceFinUsedSp;
	}

	/// <summary>
	/// 消費SPに伴いスキル効果量アップ
	/// </summary>
	public class SkillDamageUpByUsedSp
	{
		public float damageUpRate;
		public float damageUpRateMax;
		public float elementDamageUpRate;
		public float elementDamageUpRateMax;

		/// <summary>
		/// スキルダメージUP率の取得
		/// </summary>
		/// <param name="_usedSp">消費SP</param>
		/// <returns>スキルダメージUP率</returns>
		public float GetSkillDamageUpRateByUsedSp(int _usedSp)
		{
			// Grows linearly with used SP and is capped at the maximum. Example: Nums[0] = 5 and
			// Nums[1] = 50 give rate 0.005 and cap 0.5, so 60 SP yields 0.3 and 150 SP yields 0.5
			// instead of 0.75.
			return (_usedSp * damageUpRate < damageUpRateMax) ? _usedSp * damageUpRate : damageUpRateMax;
		}
		/// <summary>
		/// スキル属性ダメージUP率の取得
		/// </summary>
		/// <param name="_usedSp">消費SP</param>
		/// <returns>スキル属性ダメージUP率</returns>
		public float GetSkillElementDamageUpRateByUsedSp(int _usedSp)
		{
			// Same capped product for the element bonus, from the per-mille Nums[2] and the
			// percent cap Nums[3].
			return (_usedSp * elementDamageUpRate < elementDamageUpRateMax) ? _usedSp * elementDamageUpRate : elementDamageUpRateMax;
		}
	}

	/// <summary>
	/// 万物掌握
	/// </summary>
	public class RaysPowerUp
	{
		/// <summary>
		/// fieldEffect stays -1 and the other fields stay 0 or false unless their slots are
		/// positive in SetupRaysPowerUp.
		/// </summary>
		public int fieldEffect = -1;
		public float fieldAddRad;
        public float raysChargeUp;
        public int raysAddCount;
		public bool isInvalidKnockBack;

		/// <summary>フィールドレベルアップが有効かどうか</summary>
		public bool IsFieldAdd()
		{
			// Needs both a positive radius bonus and a positive field effect id.
			return (0 < fieldAddRad && 0 < fieldEffect);
		}

		/// <summary>
		/// チャージ時間減少
		/// </summary>
		public float GetRaysChargeUp()
		{
			// Turns the reduction into a charge-time multiplier with a floor of 0.1. Example:
			// raysChargeUp 0.3 gives 0.7, and 0.95 would give 0.05 but returns 0.1.
			return Mathf.Max(0.1f , 1.0f - raysChargeUp);
		}
	}

	public class ForceTargetComponentParam
	{
		public float radius;
		public bool isValidForBoss;
		public int effectId;
		/// <summary>
		/// Defaults to true; SetupForceTargetComponent sets it true only when Nums[3] is 0.
		/// </summary>
		public bool playVoice = true;
		public float repeatSec;
	}

	/// <summary>
	/// SP獲得量減少
	/// </summary>
	public class SpGainDownParam
	{
		/// <summary>
		/// Filled in the OnSpGainPenalize case of SetupParameters: ValueType from the record, Value
		/// from Nums[0] and Min from Nums[1], then Enable is raised.
		/// </summary>
		public Refer.ValueType	ValueType;
		public int				Value;
		public int				Min;
		public bool				Enable;

		public int CutValue
		{
			get
			{
				// Only a Value-type penalty gives a flat cut; a disabled or rate-type one gives 0.
				if (!Enable || ValueType != Refer.ValueType.Value) { return 0; }
				return Value;
			}
		}

		public float CutRate
		{
			get
			{
				if (!Enable || ValueType != Refer.ValueType.Rate) { return 0f; }
				// Only a Rate-type penalty gives a fraction, as a percent: Value 25 gives 0.25.
				return Value / 100f;
			}
		}
	}

	/// <summary>
	/// 条件付きHP/SP回復
	/// </summary>
	public class HpSpRegenEx
	{
		public HpSpRegenExType	eType;
		public float			thresholdRate;
		public int				statusId;
		public float			value;
		public float			time;
		public bool				IsAbsValue;
		public int				effectId;

		public bool IsEnable(Player p)
		{
			// Both ratios are clamped to 0..1 before comparison, so a threshold above 1 never
			// passes an Upper test and a threshold of 1 passes only at full. Sp and MaxSp go
			// through int before the division.
			float hpRate = Mathf.Clamp01((float)p.Hp / (float)p.MaxHp);
			float spRate = Mathf.Clamp01((float)(int)p.Sp / (float)(int)p.MaxSp);
			switch (eType)
			{
			case HpSpRegenExType.HP_Upper:			return hpRate >= thresholdRate;
			case HpSpRegenExType.HP_Lower:			return hpRate <= thresholdRate;
			case HpSpRegenExType.SP_Upper:			return spRate >= thresholdRate;
			case HpSpRegenExType.SP_Lower:			return spRate <= thresholdRate;
			case HpSpRegenExType.PLAYER_STATUS:		return p.GetStatus((Refer.Status)statusId) != null;
			// Passes only while the player is not at full HP or SP and IsChangingChanger reports
			// true.
			case HpSpRegenExType.PLAYER_CHANGING:	return (hpRate < 1f || spRate < 1f) && p.IsChangingChanger();
			}
			return false;
		}

		/// <summary>
		/// AbsValue is meant for IsAbsValue entries; RateValue returns the fraction that
		/// SetHpSpRegenEx already scaled by 0.001.
		/// </summary>
		public int AbsValue		{ get { return Util.Ftoi(value); } }
		public float RateValue	{ get { return value; } }
	}

	/// <summary>
	/// 定期的なBG回復情報
	/// </summary>
	public class AutoAddBurstGaugeData
	{
		/// <summary>
		/// Filled by SetupAutoHealBurstGauge: the status ids come from AddInfo1, AddValue is raw
		/// Nums[0], AddCoolTime is Nums[1] × 0.01, and IsParamUpBenefit is true when Nums[2] equals
		/// 1.
		/// </summary>
		public List<int> TargetStatusID = new List<int>();
		public int AddValue				{ get; set; }
		public float AddCoolTime		{ get; set; }
		public bool IsParamUpBenefit	{ get; set; }
	}

	/// <summary>
	/// 開始時のSP設定
	/// </summary>
	public class StartUpSpParam
	{
		/// <summary>
		/// Written in the StartUpSp case of SetupParameters: value is raw Nums[0] and valueType is
		/// the record's ValueType.
		/// </summary>
		public XorInt value = 0;
		public XorInt valueType = 0;
	}

	/// <summary>
	/// 常駐バフ
	/// </summary>
	public class ResidentBuffParam
	{
		/// <summary>
		/// SetupResidentBuff leaves effectId at -1 and fills only the buff parameters.
		/// </summary>
		public int effectId = -1;
		public PassiveSkillBuffParam.BuffParam buffParam = new PassiveSkillBuffParam.BuffParam();
	}

	public class MentalUpsageParamChangeParam
	{
		public List<UserInfoModel.MentalUpsageJobData> jobData = new List<UserInfoModel.MentalUpsageJobData>(1);
	}

	// エフェクト一覧取得
	public List<int> GetEffectIds()
	{
		// Collects effect ids to prepare for this skill's category; categories not listed return
		// an empty list. It reads Nums and AddInfo1 directly, so its slot positions must stay in
		// step with the matching Setup method.
		List<int> effectIds = new List<int>();

		switch (Category)
		{
		case (int)Refer.PassiveSkillCategory.HpConditionParamUp:
			PassiveSkillParameterUpBase.AddHpConditionParamUpEffectIds(effectIds, Nums);
			break;
			
		case (int)Refer.PassiveSkillCategory.HpConditionAndUseSkillParamUp:
			PassiveSkillParameterUpBase.AddHpConditionParamUpEffectIds(effectIds, Nums);
		break;

		case (int)Refer.PassiveSkillCategory.AttackHitBuff:
			// Nums[0] is the buff's own effect id (SetupPassiveSkillBuffParam stores it as
			// buffParam.effectId); the start-up effect id is added as well, since
			// AttackHitBuffParam uses that value by default.
			if (0 < Nums [0]) {
				effectIds.Add (Nums [0]);
			}
			effectIds.Add ((int)EffectId.eStartUpBuff);
			break;

		case (int)Refer.PassiveSkillCategory.ThingsControl:
			// Nums[0] is the same slot SetupRaysPowerUp stores as fieldEffect.
			if (0 < Nums[0])
			{
				effectIds.Add(Nums[0]);
			}
			break;

		case (int)Refer.PassiveSkillCategory.SpOverflow:
			// Nums[0] is the same slot SetupSpOverflow stores as loopEffectId.
			if (0 < Nums[0])
			{
				effectIds.Add(Nums[0]);
			}
			break;
		//連撃ダメージアップ
		case (int)Refer.PassiveSkillCategory.NormalAtkChainDamageUp:
		case (int)Refer.PassiveSkillCategory.SkillChainDamageUp:
			// Adds five consecutive ids starting at Nums[0]; for example Nums[0] = 100 adds 100
			// through 104.
			if (0 < Nums[0])
			{
				effectIds.Add(Nums[0]);
				effectIds.Add(Nums[0] + 1);
				effectIds.Add(Nums[0] + 2);
				effectIds.Add(Nums[0] + 3);
				effectIds.Add(Nums[0] + 4);
			}
			break;
		//攻撃フィールド削除
		case (int)Refer.PassiveSkillCategory.DeleteFieldBulletOnActiveSkill:
			// Nums[0] is the id SetupParameters stores as DeleteFieldBulletEffectId; this case
			// adds it with no positivity check.
			effectIds.Add(Nums[0]);
			break;
        //忍耐力バフ
        case (int)Refer.PassiveSkillCategory.PatienceBuff:
        {
            if(0 < Nums[0])
            {
                effectIds.Add(Nums[0]);
            }
            // The patience buff's own effect id in Nums[0] when positive, plus the fixed patience
            // effect id.
            effectIds.Add((int)EffectId.ePatienceBuff);
            break;
        }
        //ガードフィールド
        case (int)Refer.PassiveSkillCategory.GuardField:
        {
            effectIds.Add((int)EffectId.eAllGuardBuff);
            break;
        }
        //挑発＆強制率アップ
        case (int)Refer.PassiveSkillCategory.ForceTarget:
        case (int)Refer.PassiveSkillCategory.CommandRequest:
        {
            // Nums[2] is the slot SetupForceTargetComponent stores as effectId.
            if (0 < Nums[2])
            {
                effectIds.Add(Nums[2]);
            }
            break;
        }
		//HP/SP回復（条件あり）
		case (int)Refer.PassiveSkillCategory.HpSpRegenEx:
		{
			// AddInfo1 is read as "hpEffect|spEffect", the same layout SetHpSpRegenEx uses; parts
			// that fail to parse stay 0, and only positive ids are added whatever the local names
			// say.
			if (string.IsNullOrEmpty(AddInfo1))
				break;
			int gain = 0;
			int time = 0;
			string[] args = AddInfo1.Split('|');
			if (1 <= args.Length)
				int.TryParse(args[0], out gain);
			if (2 <= args.Length)
				int.TryParse(args[1], out time);
			if (0 < gain)
				effectIds.Add (gain);
			if (0 < time)
				effectIds.Add (time);
			break;
		}
		//キル獲得（間隔指定）
		case (int)Refer.PassiveSkillCategory.KillGainIntervalCount:
			{
				// Nums[1] is the GainEffectId that SetupIntervalKillGain stores; only -1 is
				// skipped, so 0 is added like any other id.
				if (Nums [1] != -1)
					effectIds.Add (Nums [1]);
				break;
			}
        //パッシブバフ
        case (int)Refer.PassiveSkillCategory.StartUpBuff:
        case (int)Refer.PassiveSkillCategory.ResidentBuff:
        {
		    // The buff-type categories share PassiveSkillBuffParam's effect listing, which gets
		    // the slots and AddInfo1.
		    PassiveSkillBuffParam.GetEffectIds(Nums, effectIds, AddInfo1);
            break;
        }

		case (int)Refer.PassiveSkillCategory.HpConditionAndBurstDriveParamUp:
		{
			effectIds.AddRange(TimerUpParam.GetEffectIds(this));
			break;
		}

		case (int)Refer.PassiveSkillCategory.SkillDamageUpDashDistance :
		{
			effectIds.AddRange( SkillDamageUpDashTime.GetEffectIds(this) );
			break;
		}
		}
		return effectIds;
	}
	// モーションID取得
	public List<int> GetMotionIds()
	{
		// Only a SummonMonster skill reports a motion: its resurrection motion id when the slots
		// give a positive one.
		List<int>		motionIDList	= new List<int>();
		switch (Category)
		{
		case (int)Refer.PassiveSkillCategory.SummonMonster:
			{
				int		motionID	= SummonMonsterResurrectionAnimID;
				if( motionID>0 ){ motionIDList.Add( motionID ); }
				break;
			}
		}
		return motionIDList;
	}

    // SE取得
    public void GetSeNameList(UnitModel.Param param, List<string> o_seNameList)
    {
        // Voice name added only when Nums[3] is 0, the same test that sets
        // ForceTargetComponentParam.playVoice.
        switch (Category)
        {
        case (int)Refer.PassiveSkillCategory.ForceTarget:
        case (int)Refer.PassiveSkillCategory.CommandRequest:
                if (Nums[3] == 0)
                {
                    string seName = ForceTargetComponent.GetVoiceName(param.Card.cardId);
                    o_seNameList.Add(seName);
                }
                break;
		case (int)Refer.PassiveSkillCategory.HpConditionAndBurstDriveParamUp:
			o_seNameList.AddRange(TimerUpParam.GetSeNames(this));
			break;
        }
    }

	/// <summary>
	/// Order matters: the category buff array must hold objects before SetupParameters, because
	/// SetActionSkillCategoryBuff writes into its elements.
	/// </summary>
	private void SetupPassiveSkill()
	{
		InitActionSkillCategoryBuff ();
		SetupParameters ();
	}

	/// <summary>
	/// Each case handles one category. For the simple stat categories ValueType 1 selects the rate
	/// field through SetupRateUp and 0 the flat field through SetupValueUp; any other ValueType
	/// leaves both at zero, and a category missing from the switch sets nothing.
	/// </summary>
	private void SetupParameters()
	{
		switch (Category) {
		case (int)Refer.PassiveSkillCategory.HpUp:
			// Example: HpUp with ValueType 1 and Nums [12, 5, ...] stores hpUpRate = (12×10 + 5) ×
			// 0.001 = 0.125; with ValueType 0 hpUpValue becomes 12.
			if (1 == ValueType) SetupRateUp (ref hpUpRate);
			else if (0 == ValueType) SetupValueUp (ref hpUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.SpUp:
			if (1 == ValueType)  SetupRateUp (ref spUpRate);
			else if (0 == ValueType) SetupValueUp (ref spUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.AtkUp:
			if (1 == ValueType)  SetupRateUp (ref atkUpRate);
			else if (0 == ValueType) SetupValueUp (ref atkUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.DefUp:
			if (1 == ValueType)  SetupRateUp (ref defUpRate);
			else if (0 == ValueType) SetupValueUp (ref defUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.HitUp:
			if (1 == ValueType)  SetupRateUp (ref hitUpRate);
			else if (0 == ValueType) SetupValueUp (ref hitUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.StatusBlock:
			// The blocked statuses come from both SubCategory and Nums[1..5].
			SetupStatusBlock ();
			break;
		case (int)Refer.PassiveSkillCategory.DamageBlock:
			SetupElementBlock ();
			break;
		case (int)Refer.PassiveSkillCategory.DamageOff:
			SetupRateUp (ref damageOffRate);
			break;
		case (int)Refer.PassiveSkillCategory.HpAbsorption:
			SetupRateUp (ref hpAbsorptionRate);
			break;
        case (int)Refer.PassiveSkillCategory.HpAbsorptionWithChange:
            SetupRateUp(ref hpAbsorptionRateWithChange);
            break;
        case (int)Refer.PassiveSkillCategory.Counter:
			SetupRateUp (ref counterRate);
			break;
		case (int)Refer.PassiveSkillCategory.Regenaration:
			SetupHpRegen();
			break;
		case (int)Refer.PassiveSkillCategory.SpOff:
			SetupRateUp (ref spOffRate);
			break;
        case (int)Refer.PassiveSkillCategory.SpOffByChanging:
            SetupRateUp(ref changeSpOffRate);
            break;
        case (int)Refer.PassiveSkillCategory.SpLeak:
			SetupRateUp (ref spLeakRate);
			break;
		case (int)Refer.PassiveSkillCategory.Force:
			SetupConditionBuff ();
			break;
		case (int)Refer.PassiveSkillCategory.DescentForce:
			SetupMultiConditionBuff();
			break;
		case (int)Refer.PassiveSkillCategory.Patience:
			SetupPatience ();
			break;
		case (int)Refer.PassiveSkillCategory.AttackSkillBuff:
			SetupRateUp (ref actionSkillBuffRate);
			break;
		case (int)Refer.PassiveSkillCategory.PreventStatusAilments:
			IsPreventStatusAilments = true;
			break;
		case (int)Refer.PassiveSkillCategory.Guard:
			SetupRateUp (ref guardRate);
			HasGuard = true;
			break;
		case (int)Refer.PassiveSkillCategory.Fury:
			SetupRateUp (ref instantDeathRate);
			HasInstantDeath = true;
			break;
		case (int)Refer.PassiveSkillCategory.FireUp:
			// The element comes from the category itself; Nums[0] chooses normal attack, action
			// skill or both, and the amount is read from Nums[1].
			SetElementUpData ((int)Refer.ElementType.Fire);
			break;
		case (int)Refer.PassiveSkillCategory.WaterUp:
			SetElementUpData ((int)Refer.ElementType.Water);
			break;
		case (int)Refer.PassiveSkillCategory.ThunderUp:
			SetElementUpData ((int)Refer.ElementType.Thunder);
			break;
		case (int)Refer.PassiveSkillCategory.DarkUp:
			SetElementUpData ((int)Refer.ElementType.Dark);
			break;
		case (int)Refer.PassiveSkillCategory.LightUp:
			SetElementUpData ((int)Refer.ElementType.Light);
			break;
		case (int)Refer.PassiveSkillCategory.ElementUp:
			// Two element entries fit in one record: Nums[1] names the first element and its
			// amount is read from Nums[2]; Nums[3] names an optional second element (-1 skips it)
			// whose amount is at Nums[4]. Nums[0] still chooses normal attack, action skill or
			// both for both entries.
			SetElementUpData(Nums[1], 1);
			if(-1 != Nums[3])
			{
				SetElementUpData(Nums[3], 2);
			}
			break;
		case (int)Refer.PassiveSkillCategory.RaceKiller:
			SetupRaceKiller();
			break;
		case (int)Refer.PassiveSkillCategory.AttackSpeedUp:
			SetupRateUp (ref attackSpeedUp);
			break;
		case (int)Refer.PassiveSkillCategory.MoveSpeedUp:
			SetupRateUp (ref moveSpeedUp);
			break;
		case (int)Refer.PassiveSkillCategory.Aggro:
			SetupHateAdd();
			break;
		case (int)Refer.PassiveSkillCategory.BuffTimeUp:
			if (1 == ValueType) SetupRateUp (ref buffTimeUpRate);
			else if (0 == ValueType) SetupValueUp (ref buffTimeUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.HealUp:
			if (1 == ValueType) SetupRateUp (ref healUpRate);
			else if (0 == ValueType) SetupValueUp (ref healUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.ShieldUp:
			if (1 == ValueType) SetupRateUp (ref shieldUpRate);
			else if (0 == ValueType) SetupValueUp (ref shieldUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.Spoil:
			SetupSpoilParam ();
			break;
		case (int)Refer.PassiveSkillCategory.StatusAilmentUp:
			SetupStatusAilmentUp ();
            break;
		case (int)Refer.PassiveSkillCategory.StatusAilmentDown:
			SetupStatusAilmentDown ();
			break;
		case (int)Refer.PassiveSkillCategory.TribeGroupUp:
			SetupTribeGroupUp ();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithChara:
			SetupParameterUpWithChara ();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithChange:
			SetupParameterUpWithChange ();
			break;
		case (int)Refer.PassiveSkillCategory.BadStatusKiller:
			SetupBadStatusKiller();
			break;
		case (int)Refer.PassiveSkillCategory.MultiBadStatusKiller:
			SetupMultiBadStatusKiller();
			break;
		case (int)Refer.PassiveSkillCategory.Bait:
			if( 1 == ValueType ) SetupRateUp( ref sensorUpRate);
			else if( 0 == ValueType) SetupValueUp( ref sensorUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.KillGain:
			SetupKillGain();
			break;
		case (int)Refer.PassiveSkillCategory.Guilty:
			SetupKillGuilty();
			break;
		case (int)Refer.PassiveSkillCategory.LonelyKing:
			SetupLoneWolfUp();
			break;
		case (int)Refer.PassiveSkillCategory.KillBuff:
			SetupKillBuffUp();
			break;
		case (int)Refer.PassiveSkillCategory.KillDebuff:
			SetupKillBuffDown();
			break;
		case (int)Refer.PassiveSkillCategory.PenetrateDamage:
			SetupPenetrateParam();
			break;
		case (int)Refer.PassiveSkillCategory.ShieldSPRUp:
			SetupShieldSPRUp();
			break;
        case (int)Refer.PassiveSkillCategory.OnHpConditionSpOff:
            SetupCondSPOff();
            break;
		case (int)Refer.PassiveSkillCategory.OnJobGroupHitStatusUp:
			SetupJobGroupUp ();
            break;
		case (int)Refer.PassiveSkillCategory.SpecialActionSPRUp:
            SetupSpecialActionSPRUp ();
			break;
		case (int)Refer.PassiveSkillCategory.OnHitSpRecoveryCustom:
			SetupChangeSPRUp();
			break;
        case (int)Refer.PassiveSkillCategory.OnHpConditionSkillBuff:
            SetupCondActionSkillBuff();
            break;
        case (int)Refer.PassiveSkillCategory.BuffCaster:
            SetupBaffCaster();
            break;
        case (int)Refer.PassiveSkillCategory.OnHpConditionRegen:
            SetupCondRegen();
            break;
        case (int)Refer.PassiveSkillCategory.OnHitConditionSpRecovery:
            // Raw Nums[0] as a flat SP recovery amount; ValueType is not checked here.
            SetupValueUp(ref counterSpRecoverValue);
            break;
        case (int)Refer.PassiveSkillCategory.OnKillSpecialBuff:
            SetupKillSpecialBuffUp();
            break;
        case (int)Refer.PassiveSkillCategory.BuffBoostRate:
            SetupBuffBoostRate();
            break;
        case (int)Refer.PassiveSkillCategory.ActionSkillCategoryBuff:
            SetActionSkillCategoryBuff();
            break;
        case (int)Refer.PassiveSkillCategory.BackAttackDamageUp:
            if (1 == ValueType) SetupRateUp(ref backAttackDamageUpRate);
            else if (0 == ValueType) SetupValueUp(ref backAttackDamageUpValue);
            break;
        case (int)Refer.PassiveSkillCategory.HpSpRatioUp:
            SetHpSpRatioUpParam();
            break;
        case (int)Refer.PassiveSkillCategory.KillElementParamUp:
            SetupKillElementUp();
            break;
        case (int)Refer.PassiveSkillCategory.CriticalImmediatelyCharge:
            SetChargeUp();
            break;
        case (int)Refer.PassiveSkillCategory.ParameterDown:
            SetupParameterDown();
            break;
        case (int)Refer.PassiveSkillCategory.SpecialParamDown:
            SetupSpecialParamDown();
            break;
        case (int)Refer.PassiveSkillCategory.StatusSkillUp:
            SetupStatusSkillUp();
            break;
        case (int)Refer.PassiveSkillCategory.CounterAttackDamageUp:
            SetupCounterAttackUpParams();
            break;
        case (int)Refer.PassiveSkillCategory.AttackSprUp:
            SetupAttackSprUp();
            break;
        case (int)Refer.PassiveSkillCategory.SpecialActionBuff:
			SetupSpecialActionBuff ( Refer.SpecialActionType.Counter );
            break;
        case (int)Refer.PassiveSkillCategory.DamageOffWhileFlying:
            SetupRateUp(ref damageOffWhileFlyingRate);
            break;
        case (int)Refer.PassiveSkillCategory.CounterTimeUp:
            SetUpCounterTimeUp();
            break;
        case (int)Refer.PassiveSkillCategory.SpDistribute:
            SetUpSpDistribute();
            break;
        case (int)Refer.PassiveSkillCategory.ParameterUpBuffNumBoost:
            SetupParameterUpBuffNumBoost();
            break;
        case (int)Refer.PassiveSkillCategory.EffectPerCharacterType:
            SetupEffectPerCharacterType();
            break;
        case (int)Refer.PassiveSkillCategory.ReduceChargeTime:
            SetupReduceChargeTime();
            break;
        case (int)Refer.PassiveSkillCategory.JustGuardHpSpRecover:
            SetupJustGuardRecover();
            break;
		case (int)Refer.PassiveSkillCategory.ShieldLevelBuff:
            SetupShieldLevelBuffBoost();
            break;
        case (int)Refer.PassiveSkillCategory.KillGainIntervalCount:
            SetupIntervalKillGain();
            break;
        case (int)Refer.PassiveSkillCategory.ReduceComboBoostCharge:
            SetupReduceComboCharge();
            break;
        case (int)Refer.PassiveSkillCategory.OnHpConditionNormalAttackDamageUp:
            SetupCondNrmAtkDamageUpHp();
            break;
        case (int)Refer.PassiveSkillCategory.OnDamageBuff:
            SetupOnDamageBuff();
            break;
        case (int)Refer.PassiveSkillCategory.CondReduceChargeTimeParam:
            SetCondReduceChargeTimeParam();
            break;
        case (int)Refer.PassiveSkillCategory.CriticalDamageUp:
            SetCriticalDamageUp();
            break;
        case (int)Refer.PassiveSkillCategory.ReleaseChargeLevelForBow:
            SetReleaseChargeLevelForBow();
            break;
        case (int)Refer.PassiveSkillCategory.SpeedParamUp:
            SetParameterUpBySpeed();
            break;
        case (int)Refer.PassiveSkillCategory.OnActionSkillBuff:
            SetOnActionSkillBuffUp();
            break;
        case (int)Refer.PassiveSkillCategory.OnActionSkillBuff2:
            SetOnActionSkillBuffUp2();
            break;
        case (int)Refer.PassiveSkillCategory.HpConditionAndUseSkillParamUp:
            SetupHpConditionAndUseSkillParamUp(Nums, AddInfo1);
            break;
        case (int)Refer.PassiveSkillCategory.DistanceAmplification:
            SetDistanceAmplification();
            break;
        case (int)Refer.PassiveSkillCategory.SPBurstActionSkillUp:
            SetSPBurstActionSkillUp();
            break;
        case (int)Refer.PassiveSkillCategory.CriticalHitOccurrenceUp:
            SetCriticalHitOccurrenceUp();
            break;
        case (int)Refer.PassiveSkillCategory.DamageOffSpecific:
            // Adds to the property's start value of 0, as a percent fraction: Nums[0] = 30 gives
            // 0.3; zero or negative leaves it unset.
            if (0 < Nums[0])
            {
                SpecialDamageOffRate += Nums[0] * 0.01f;
            }
            break;
        case (int)Refer.PassiveSkillCategory.AttackHitHeal:
            SetAttackHitHeal();
            break;
        case (int)Refer.PassiveSkillCategory.AttackHitUp:
            SetAttackHitUpParam();
            break;
        case (int)Refer.PassiveSkillCategory.AttackHitUpCustom:
            // Nums[0] and Nums[1] are hit count and limit, and Nums[2..5] form two (category,
            // per-mille rate) pairs read by SetAttackHitUpRateParam.
            SetAttackHitUpParamExt(Nums[0], Nums[1],
                new int[] { Nums[2], Nums[3], Nums[4], Nums[5] },
                AttackHitParam.AttackHitUpParam.ParamUpType.AttackHit);
            break;
        case (int)Refer.PassiveSkillCategory.ParamUpLvGap:
            SetParamUpLvGap();
            break;
        case (int)Refer.PassiveSkillCategory.CheckStatusParamUp:
            SetupCheckStatusParamUp();
            break;
        case (int)Refer.PassiveSkillCategory.PollingSpecialActionBuff:
            SetupSpecialActionBuff ( Refer.SpecialActionType.JustAttack );
            break;
        case (int)Refer.PassiveSkillCategory.PollingMoveSpecialActionBuff:
            SetupSpecialActionBuff ( Refer.SpecialActionType.MovePursuit1 );
            break;
        case (int)Refer.PassiveSkillCategory.PollingSpecialActionEffect:
            SetupSpecialActionAreaEffect ( Refer.SpecialActionType.JustGuard );
            break;
		case (int)Refer.PassiveSkillCategory.StartUpBuff:
			SetupStartUpBuff();
			break;
		case (int)Refer.PassiveSkillCategory.PatienceBuff:
			SetupPatienceBuff();
			break;
		case (int)Refer.PassiveSkillCategory.DtBarrierAttack:
			SetupDtBarrierAttack();
			break;
        case (int)Refer.PassiveSkillCategory.StatusBlockCount :
            SetupStatusBlockCount();
            break;
		//ガードフィールド
		case (int)Refer.PassiveSkillCategory.GuardField :
			SetupGuadField();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithTargetJob :
			SetupParameterUpWithTargetJob();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithTargetChara :
			SetupParameterUpWithTargetChara ();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithTargetEventType :
			SetupParameterUpWithTargetEventType ();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithTargetTribeType :
			SetupParameterUpWithTargetTribeType ();
			break;
		case (int)Refer.PassiveSkillCategory.KillerBoostRate :
			SetupRateUp( ref killerBoostRate );
			break;
		case (int)Refer.PassiveSkillCategory.SpecialActionSpSkillRecoverAndElementAlign :
			SetupSpecialActionDamageSPRUp ();
			break;
		case (int)Refer.PassiveSkillCategory.ActUpByNeedSp :
			SetupActUpByNeedSpParam ();
			break;
		case (int)Refer.PassiveSkillCategory.SkillDamageUpByUsedSp :
			SetSkillDamageUpByUsedSp();
			break;
		case (int)Refer.PassiveSkillCategory.CondBuffEffectWithHpFinthJewel :
			SetupCondBuffHpPinthEnough();
			break;
		
		//万物掌握
		case (int)Refer.PassiveSkillCategory.ThingsControl :
			SetupRaysPowerUp();
			break;
		//挑発＆強制率アップ
		case (int)Refer.PassiveSkillCategory.ForceTarget:
		case (int)Refer.PassiveSkillCategory.CommandRequest:
			SetupForceTargetComponent();
			break;
		//条件付きパッシブパラメータアップ
		case (int)Refer.PassiveSkillCategory.TargetJobExistParamUp:
			SetupTargetJobExistParamUp();
			break;
		case (int)Refer.PassiveSkillCategory.BadStatusUp:
			SetupBadStatusTimeUp();
			break;
		case (int)Refer.PassiveSkillCategory.HpConditionParamUp:
			SetupHpConditionParamUp(Nums, AddInfo1);
			break;
		case (int)Refer.PassiveSkillCategory.SpOverflow:
			SetupSpOverflow();
			break;
		case (int)Refer.PassiveSkillCategory.BadStatusAddUp:
			SetupBadStatusAddUp();
			break;
		case (int)Refer.PassiveSkillCategory.NormalAtkChainDamageUp:
			SetNormalAtkChainDamageUp();
			break;
		case (int)Refer.PassiveSkillCategory.SpConditionParamUp:
			SetupSpConditionParamUp();
			break;
		case (int)Refer.PassiveSkillCategory.SkillChainDamageUp:
			SetSkillChainDamageUp();
			break;
		case (int)Refer.PassiveSkillCategory.ParamUpFixed:
			SetParamUpFixed();
			break;
		case (int)Refer.PassiveSkillCategory.AttackHitBuff:
			SetupAttackHitBuff();
			break;
		case (int)Refer.PassiveSkillCategory.ParameterUpWithElementAttribute:
			SetupParameterUpWithTargetElementType ();
			break;                                  
		case (int)Refer.PassiveSkillCategory.MultiBadStatusKillerElement:
			SetupMultiBadStatusKillerElement();
			break;
		case (int)Refer.PassiveSkillCategory.StatusEffectEnhancement:
			SetupStatusEffectEnhancement();
			break;
		case (int)Refer.PassiveSkillCategory.CriticalElementDamageUp:
			SetupCriticalElementDamageUp();
			break;
            
		case (int)Refer.PassiveSkillCategory.OnSpGainPenalize:
			// Stores the raw slots; CutValue and CutRate choose between flat and percent use from
			// ValueType.
			SpGainDown.ValueType	= (Refer.ValueType)ValueType;
			SpGainDown.Value		= Nums [0];
			SpGainDown.Min			= Nums [1];
			SpGainDown.Enable		= true;
			break;
		//解放機能
		case (int)Refer.PassiveSkillCategory.ReleaseGameAbility:
			// No fields to fill: IsUnlockAbility reads this category's slots when asked.
			break;
		//アクションスキル後にチャージレベル設定
		case (int)Refer.PassiveSkillCategory.ChargeLevelSetOnSkillActive:
			SetChargeParamUp();
			break;
        //召喚モンスターパッシブスキル
        case (int)Refer.PassiveSkillCategory.SummonMonster:
            // No fields to fill: the summon-monster properties read Nums each time they are used.
            break;
		//HP/SP回復（条件あり）
		case (int)Refer.PassiveSkillCategory.HpSpRegenEx:
			SetHpSpRegenEx ();
			break;
		//ステータス条件によってHit時にバフ付与
		case (int)Refer.PassiveSkillCategory.HpConditionAndHitDamageWithBuff:
			SetupHpConditionAndHitParamUp (AttackHitParam.AttackHitUpParam.ParamUpType.AttackHit);
			break;
		//気絶時間延長、攻撃被ダメ増加
		case (int)Refer.PassiveSkillCategory.StatusFaintUp:
			SetupFaintParamUp ();
			break;
		//武器種切替時ステータスアップ
		case (int)Refer.PassiveSkillCategory.ProperWeaponTypeCondition :
			// These condition holders parse the slots and AddInfo1 themselves and are created only
			// in their own case.
			weaponTypeConditionParamUp = new ParamUpWeaponTypeCondition ();
			weaponTypeConditionParamUp.SetupParameter (this.Nums, this.AddInfo1);
			break;
        case (int)Refer.PassiveSkillCategory.BurstDriveCondParameterUp:
			burstConditionParamUp = new ParamUpBurstCondition ();
			burstConditionParamUp.SetupParameter (this.Nums, this.AddInfo1);
            break;
		case (int)Refer.PassiveSkillCategory.ChargeLevelAttributeDamegeUp:
			SetChargeLevelDamageUp ();
			break;

		//ステータス条件によって回避時にバフ付与
		case (int)Refer.PassiveSkillCategory.HpConditionAndEvadeDamageWithBuff :
			SetupHpConditionAndHitParamUp (AttackHitParam.AttackHitUpParam.ParamUpType.PlayCounter);
			break;

		case (int)Refer.PassiveSkillCategory.HpConditionAndBurstDriveParamUp :
			SetupHpConditionAndTimerParamUp ();
			break;
		case (int)Refer.PassiveSkillCategory.RuneDriveCondParameterUp:
			runeDriveParamUp = new ParamUpRuneDrive ();
			runeDriveParamUp.SetupParameter (this.Nums, this.AddInfo1);
			break;
			
        case (int)Refer.PassiveSkillCategory.FeverCondParameterUp:
            feverConditionParamUp = new ParamUpFeverCondition();
            feverConditionParamUp.SetupParameter(this.Nums, this.AddInfo1);
            break;
        case (int)Refer.PassiveSkillCategory.HealBurstGaugeAllStatus:
            m_AutoAddBurstGauge = new AutoAddBurstGaugeData();
            this.SetupAutoHealBurstGauge();
            break;
        case (int)Refer.PassiveSkillCategory.SpellBurstEndParamUp:
            m_EndSpellBurstParamUp = new ParamUpSpellBurstEnd();
            m_EndSpellBurstParamUp.SetupParameter(this.Nums, this.AddInfo1);
            break;
		case (int)Refer.PassiveSkillCategory.InvincibleDash:
			this.HasInvincibleDash = true;
			break;
        case (int)Refer.PassiveSkillCategory.SkillDamageUpDashDistance:
            this.SetupSkillDamageUpDashDistance();
            break;
		case (int)Refer.PassiveSkillCategory.StartUpSp:
			// ValueType is kept alongside Nums[0] so the reader can tell a flat SP value from a
			// rate.
			this.m_startUpSpParam = new StartUpSpParam();
			this.m_startUpSpParam.value = Nums[0];
			this.m_startUpSpParam.valueType = ValueType;
			break;
		case (int)Refer.PassiveSkillCategory.SkillCoolTimeDownOrBuffTimeUp:
			// Rate mode fills the cool-time rate and the force-time rate from percent slots, while
			// value mode fills the raw cool-time value and the buff-time value.
			if (1 == ValueType) SetupBuffAndSkillCoolTimeRateParam(ref skillCoolTimeRate, ref buffForceTimeUpRate);
			else if (0 == ValueType) SetupBuffAndSkillCoolTimeValueParam (ref skillCoolTimeValue, ref buffTimeUpValue);
			break;
		case (int)Refer.PassiveSkillCategory.Resurrection :
			this.SetupResurrectionParam();
			break;
        case (int)Refer.PassiveSkillCategory.HpSpRecoveryLimit:
            this.SetupHpSpRecoveryLimitParam();
            break;
		case (int)Refer.PassiveSkillCategory.PollingSpecialActionRecoverEffect :
			SetupSpecialActionAreaEffect( Refer.SpecialActionType.Counter );
			break;
        case (int)Refer.PassiveSkillCategory.DeleteFieldBulletOnActiveSkill:
            // Raises the own flag and stores Nums[0]; the getter later replaces a non-positive id
            // with the default.
            HasDeleteFieldBullet = true;
            DeleteFieldBulletEffectId = Nums[0];  // パッシブでは指定可能
            break;
		case (int)Refer.PassiveSkillCategory.ResidentBuff:
			this.SetupResidentBuff ();
			break;
        case (int)Refer.PassiveSkillCategory.StartUpJustGuardNum:
            // Raw count from Nums[0].
            StartupJustGuardNum = Nums[0];
            break;
		case (int)Refer.PassiveSkillCategory.MentalUpsageParamChange:
			SetupMentalUpsageParamChange ();
			break;
        case (int)Refer.PassiveSkillCategory.HpConditionAndKillBuffUpFriends:
            SetupHpConditionAndKillBuffUp();
            break;
		}
	}

    /// <summary>
    /// 割合設定
    /// </summary>
    /// <param name="cooltime"></param>
    /// <param name="uptime"></param>
    private void SetupBuffAndSkillCoolTimeRateParam(ref float cooltime, ref float uptime)
    {
        // Both slots are whole percents: Nums[0] = 20 gives 0.2 and Nums[1] = 15 gives 0.15.
        cooltime = GetRateFromNum(this.Nums[0]);
        uptime = GetRateFromNum(this.Nums[1]);
    }

	/// <summary>
	/// 値設定
	/// </summary>
	/// <param name="cooltime"></param>
	/// <param name="uptime"></param>
	private void SetupBuffAndSkillCoolTimeValueParam(ref float cooltime, ref float uptime)
	{
		// Raw slot numbers, no scaling.
		cooltime = this.Nums[0];
		uptime = this.Nums[1];
	}

    /// <summary>
    /// Shared by every plain rate category; see GetRateFromNums for how the two slots combine.
    /// </summary>
    private void SetupRateUp(ref float rate)
	{
		rate = GetRateFromNums();
	}

	private void SetupValueUp(ref float value)
	{
		value = GetValueFromNums ();
	}

	private void SetupStatusBlock()
	{
		// Nums[0] is not read; each positive slot from Nums[1] on is one status-block code, and
		// codes the switch does not know are ignored.
		for(int i=1;i<Nums.Count;i++)
		{
			if(0 < Nums[i])
			{
				SetStatusBlock(Nums[i]);
			}
		}
		// SubCategory also names a status, so a record can block up to six statuses at once.
		SetStatusBlock(SubCategory);
	}

	private void SetStatusBlock(int no)
	{
		// Each recognised code raises exactly one flag; raising the same flag twice has no extra
		// effect.
		switch ((Refer.PassiveSkillStatusBlock)no) {
		case Refer.PassiveSkillStatusBlock.BurningInvalid:
			IsBurningInvalid = true;
			break;
		case Refer.PassiveSkillStatusBlock.SlowInvalid:
			IsSlowInvalid = true;
			break;
		case Refer.PassiveSkillStatusBlock.ShockInvalid:
			IsShockInvalid = true;
			break;
		case Refer.PassiveSkillStatusBlock.PoisonInvalid:
			IsPoisonInvalid = true;
			break;
		case Refer.PassiveSkillStatusBlock.DarkInvalid:
			IsDarkInvalid = true;
			break;
		case Refer.PassiveSkillStatusBlock.FreezeInvalid:
			IsFreezeInvalid = true;
			break;
		case Refer.PassiveSkillStatusBlock.StunInvalid:
			IsStunInvalid = true;
			break;
        case Refer.PassiveSkillStatusBlock.SpPoisonInvalid:
            IsSpPoisonInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.SkillBanInvalid:
			IsSkillBanInvalid = true;
			break;
        case Refer.PassiveSkillStatusBlock.ConversionInvalid:
            IsConversionInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.ConfusionInvalid:
            IsConfusionInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.ChocolateCoveredInvalid:
            IsChocolateCoveredInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.HpSpControlInvalid:
            IsHpSpControlInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.InfectInvalid:
            IsInfectInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.SleepInvalid:
            IsSleepInvalid = true;
            break;
        case Refer.PassiveSkillStatusBlock.StickinessInvalid:
            IsStickinessInvalid = true;
            break;
		}
	}

    /// <summary>
    /// Null until a StatusBlockCount skill runs, which creates it on first use.
    /// </summary>
    public InvalidCounter StatusBlockCountData;    
    private void SetupStatusBlockCount()
    {
        if(StatusBlockCountData == null)
        {
            StatusBlockCountData = new InvalidCounter();
        }
        // Nums[0] is the count added for every listed status, and repeats add again. Example: Nums
        // [2, c, c, 0, 0, 0], where c is the HP/SP-control code, adds 4 to hpSpControl.
        for(int i = 1; i<Nums.Count; i++)
        {
            if(0 < Nums[i])
            {
                SetStatusBlockCount(Nums[i], Nums[0]);
            }
        }
    }

    private void SetStatusBlockCount(int no, int count)
    {
        // Only the HP/SP-control status has a counter; other codes are skipped.
        switch((Refer.PassiveSkillStatusBlock) no)
        {
            case Refer.PassiveSkillStatusBlock.HpSpControlInvalid:
                {                    
                    StatusBlockCountData.hpSpControl += count;
                }
                break;           
        }
    }
    

	private void SetupElementBlock()
	{
		// The blocked element comes only from SubCategory; no slot is read.
		switch ((Refer.PassiveSkillElementBlock)SubCategory) {
		case Refer.PassiveSkillElementBlock.FireInvalid:
			IsFireInvalid = true;
			break;
		case Refer.PassiveSkillElementBlock.WaterInvalid:
			IsWaterInvalid = true;
			break;
		case Refer.PassiveSkillElementBlock.ThunderInvalid:
			IsThunderInvalid = true;
			break;
		}
	}

	private void SetupConditionBuff()
	{
		// Nums[0] is the HP percent threshold and Nums[1] one percent applied to attack, defense
		// and hit alike, with -1 meaning unset. Example: Pinch with Nums [30, 15, ...] gives
		// PinchHpRate 0.3 and 0.15 on all three stats; with Nums[1] = -1 the threshold is still
		// stored but HasHpPinch stays false.
		switch ((Refer.PassiveSkillCondition)SubCategory) {
		case Refer.PassiveSkillCondition.Pinch:
			if( -1 != Nums[0] )
			{
				PinchHpRate = Nums[0] / 100f;
				if( -1 != Nums[1] )
				{
					float rate = Nums[1] / 100f;
					PinchHpParamUp.atkRate = rate;
					PinchHpParamUp.defRate = rate;
					PinchHpParamUp.hitRate = rate;
					this.HasHpPinch = true;
				}
			}
			break;
		case Refer.PassiveSkillCondition.Enough:
			if( -1 != Nums[0] )
			{
				EnoughHpRate = Nums[0] / 100f;
				if( -1 != Nums[1] )
				{
					float rate = Nums[1] / 100f;
					EnoughHpParamUp.atkRate = rate;
					EnoughHpParamUp.defRate = rate;
					EnoughHpParamUp.hitRate = rate;
					this.HasHpEnough = true;
				}
			}
			break;
		}

	}

	private void SetupMultiConditionBuff()
	{
		// Unlike SetupConditionBuff, each stat has its own percent: Nums[1..5] are attack,
		// defense, hit, attack speed and move speed, and any one present raises the flag.
		switch ((Refer.PassiveSkillCondition)SubCategory) {
		case Refer.PassiveSkillCondition.Pinch:
			if( -1 != Nums[0] )
			{
				PinchHpRate = Nums[0] / 100f;
				if( -1 != Nums[1] )
				{
					PinchHpParamUp.atkRate = Nums[1] / 100f;
					this.HasHpPinch = true;
				}
				if( -1 != Nums[2] )
				{
					PinchHpParamUp.defRate = Nums[2] / 100f;
					this.HasHpPinch = true;
				}
				if( -1 != Nums[3] )
				{
					PinchHpParamUp.hitRate = Nums[3] / 100f;
					this.HasHpPinch = true;
				}
				if( -1 != Nums[4] )
				{
					PinchHpParamUp.atkSpdRate = Nums[4] / 100f;
					this.HasHpPinch = true;
				}
				if( -1 != Nums[5] )
				{
					PinchHpParamUp.spdRate = Nums[5] / 100f;
					this.HasHpPinch = true;
				}
			}
			break;

		case Refer.PassiveSkillCondition.Enough:
			if( -1 != Nums[0] )
			{
				EnoughHpRate = Nums[0] / 100f;
				if( -1 != Nums[1] )
				{
					EnoughHpParamUp.atkRate = Nums[1] / 100f;
					this.HasHpEnough = true;
				}
				if( -1 != Nums[2] )
				{
					EnoughHpParamUp.defRate = Nums[2] / 100f;
					this.HasHpEnough = true;
				}
				if( -1 != Nums[3] )
				{
					EnoughHpParamUp.hitRate = Nums[3] / 100f;
					this.HasHpEnough = true;
				}
				if( -1 != Nums[4] )
				{
					EnoughHpParamUp.atkSpdRate = Nums[4] / 100f;
					this.HasHpEnough = true;
				}
				if( -1 != Nums[5] )
				{
					EnoughHpParamUp.spdRate = Nums[5] / 100f;
					this.HasHpEnough = true;
				}
			}
			break;
		}
	}
	
	private void SetupStatusAilmentUp()
	{
		// The flag is raised even when every slot is zero or negative; positive slots are stored
		// as raw integers without scaling.
		HasStatusAilmentUp = true;
		if (0 < Nums [0])
		{
			StatusAilmentUpTarget = Nums [0];
		}
		if (0 < Nums [1]) {
			StatusAilmentUpAttack = Nums [1];
		}
		if (0 < Nums [2]) {
			StatusAilmentUpDef = Nums [2];
		}
		if (0 < Nums [3]) {
			StatusAilmentUpHit = Nums [3];
		}
		if (0 < Nums [4]) {
			StatusAilmentUpAtkSpeed = Nums [4];
		}
		if (0 < Nums [5]) {
			StatusAilmentUpMoveSpeed = Nums [5];
		}
	}

	private void SetupStatusAilmentDown()
	{
		HasStatusAilmentDown = true;
		// All four slots are copied as they are, including zero or -1 entries.
		StatusAilmentDownTarget = Nums [0];
		StatusAilmentDownAttack = Nums [1];
		StatusAilmentDownDef = Nums [2];
		StatusAilmentDownHit = Nums [3];
	}

	private void SetupStatusSkillUp ()
	{
		HasStatusAilmentUp = true;
		StatusAilmentUpTarget = Nums [0];
		if (1 == ValueType)
		{
			// Per-mille here, while SetupCheckStatusParamUp fills the same property with a
			// percent.
			StatusAilmentUpActionSkillRate = Nums [1] * 0.001f;
		}
	}

	private void SetupCheckStatusParamUp()
	{
		HasStatusAilmentUp = true;
		// The required status comes from SubCategory, and the slots hold (category, value) pairs.
		// Example: Nums [AtkUp code, 20, DamageOff code, 15, ...] gives attack 20 as a raw number
		// and a damage cut of 0.15.
		StatusAilmentUpTarget = SubCategory;

		// With six slots, pairs start at 0, 2 and 4; the bound numMax-1 keeps index+1 inside the
		// list.
		for( int index = 0, numMax = this.Nums.Count; index < numMax - 1; index += 2 )
		{
			Refer.CheckStatusParamUpCategory state = (Refer.CheckStatusParamUpCategory)this.Nums [index + 0];
			switch( state )
			{
			case Refer.CheckStatusParamUpCategory.AtkUp		: StatusAilmentUpAttack	= this.Nums[index+1]; break;
			case Refer.CheckStatusParamUpCategory.DefUp		: StatusAilmentUpDef	= this.Nums[index+1]; break;
			case Refer.CheckStatusParamUpCategory.HitUp		: StatusAilmentUpHit	= this.Nums[index+1]; break;

			case Refer.CheckStatusParamUpCategory.AttackSpeedUp		: StatusAilmentUpAtkSpeed	= this.Nums[index+1]; break;
			case Refer.CheckStatusParamUpCategory.MoveSpeedUp		: StatusAilmentUpMoveSpeed	= this.Nums[index+1]; break;

			case Refer.CheckStatusParamUpCategory.AttackSkillBuff	: StatusAilmentUpActionSkillRate = this.Nums[index+1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.DamageOff			: StatusAilmentUpDamageCutRate = this.Nums[index+1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.SensorRadiusUp	: StatusAilmentUpExtendSensor = this.Nums[index + 1]; break;
			// The three absorption rates are per-mille, not percent.
			case Refer.CheckStatusParamUpCategory.Absorption		: StatusAilmentAbsorptionRate = this.Nums[index + 1] * 0.001f; break;
			case Refer.CheckStatusParamUpCategory.AbsorptionAS		: StatusAilmentAbsorptionRateAS = this.Nums[index + 1] * 0.001f; break;
			case Refer.CheckStatusParamUpCategory.AbsorptionNormal	: StatusAilmentAbsorptionRateNormal = this.Nums[index + 1] * 0.001f; break;

			case Refer.CheckStatusParamUpCategory.ElementFire				: StatusAilmentUpElementUpRateArray [(int)Refer.ElementType.Fire] = this.Nums [index + 1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.ElementWater				: StatusAilmentUpElementUpRateArray [(int)Refer.ElementType.Water] = this.Nums [index + 1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.ElementThunder			: StatusAilmentUpElementUpRateArray [(int)Refer.ElementType.Thunder] = this.Nums [index + 1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.ElementDark				: StatusAilmentUpElementUpRateArray [(int)Refer.ElementType.Dark] = this.Nums [index + 1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.ElementLight				: StatusAilmentUpElementUpRateArray [(int)Refer.ElementType.Light] = this.Nums [index + 1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.AtkNormDamage				: StatusAilmentUpAtkNormDmgRate		= this.Nums[index+1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.CriticalDamageUp			: StatusAilmentUpCrtclDmgRate		= this.Nums[index+1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.ReduceChargeTime			: StatusAilmentUpChargTimeRate		= this.Nums[index+1] * 0.01f; break;
			case Refer.CheckStatusParamUpCategory.SpOff						: StatusAilmentUpSpCostOffRate		= this.Nums[index+1] * 0.01f; break;
			// The two block flags read no value slot.
			case Refer.CheckStatusParamUpCategory.BadStatusBlock			: StatusAilmentBadStatusBlock = true; break;
            case Refer.CheckStatusParamUpCategory.Regeneration              : StatusAilmentUpHpRegenRate        = this.Nums[index + 1] * 0.01f; break;
            case Refer.CheckStatusParamUpCategory.SpRegen                   : StatusAilmentUpSpRegenRate        = this.Nums[index + 1] * 0.01f; break;
            case Refer.CheckStatusParamUpCategory.DownStatusBlock           : StatusAilmentDownStatusBlock = true; break;
			case Refer.CheckStatusParamUpCategory.ElementDamageCut			:
			{
				// This case uses three slots: the element at index+1 and its percent at index+2.
				var elem = (Refer.ElementType)Nums [index + 1];
				StatusDamageElementDamageCutRateArray [(int)elem] = (float)Nums [index + 2] * 0.01f;
				break;
			}
			case Refer.CheckStatusParamUpCategory.ElementAllDamageCut :
				// One percent in index+1 is copied to every element entry.
				for( int typeIndex = 0, eMax = System.Enum.GetNames( typeof( Refer.ElementType ) ).Length; typeIndex < eMax ; typeIndex++ )
				{
					StatusDamageElementDamageCutRateArray[ typeIndex ] = (float)Nums [index + 1] * 0.01f;
				}
				break;
            }
		}
	}

	private void SetupPatience()
	{
		// -1 means no patience; otherwise Nums[0] is a whole percent.
		if( -1 != Nums [0] )
		{
			HasPatience = true;
			PatienceRate = Nums [0] / 100f;
		}
	}

	private void SetupHpRegen ()
	{
		// Value mode keeps Nums[0] as a flat amount and Rate mode turns it into a percent
		// fraction; other value types set nothing.
		switch ((Refer.ValueType)ValueType) {
		
		case Refer.ValueType.Value:
			HpRegenerationValue = Nums[0];
			break;
		case Refer.ValueType.Rate:
			HpRegenerationRate = Nums[0] / 100f;
			break;
		}
	}

	private void SetupHateAdd ()
	{
		switch ((Refer.ValueType)ValueType) {

		case Refer.ValueType.Value:
			HateAddValue = Nums[0];
			break;
		case Refer.ValueType.Rate:
			HateAddRate = Nums[0] / 100f;
			break;
		}
	}

	private void SetupSpoilParam ()
	{
		// Zeroes all four fields and then subtracts, so every result is negative. Example: Rate
		// with Nums [10, 5] gives hpUpRate -0.1 and spUpRate -0.05.
		HpUpRate = SpUpRate = 0f;
		HpUpValue = SpUpValue = 0f;
		switch ((Refer.ValueType)ValueType) {

		case Refer.ValueType.Value:
			HpUpValue -= Nums[0];
			SpUpValue -= Nums[1];
			break;
		case Refer.ValueType.Rate:
			HpUpRate -= Nums[0] / 100f;
			SpUpRate -= Nums[1] / 100f;
			break;
		}
	}

    private float GetRateFromNum(int val)
    {
        // val × 10 × 0.001 equals val percent: 25 gives 0.25.
        int rate_val = 0;
        rate_val = val * 10;
        return (float)rate_val * 0.001f;
    }

    private float GetRateFromNums()
	{
        int rate_val = 0;
        // Nums[0] counts hundredths and Nums[1] adds thousandths unless it is -1. Example: Nums
        // [15, 5] gives (150 + 5) × 0.001 = 0.155, and Nums [15, -1] gives 0.15.
        rate_val = Nums[0] * 10;

		if (-1 != Nums [1]) {
            rate_val += Nums[1];
		}

        return (float)rate_val * 0.001f;
	}

	private float GetValueFromNums ()
	{
		return Nums[0];
    }

    private float GetRateFromNumsForElement(int no)
    {
        // Entry 0 reads Nums[1]; entry n > 0 reads Nums[2n], so entry 1 uses Nums[2] and entry 2
        // uses Nums[4]. A missing slot gives 0.
        int subNo = 1;

        if (0 < no)
        {
            subNo = no * 2;
        }

        if (Nums.Count <= subNo)
        {
            return 0f;
        }

        // Stored in ten-thousandths: 1500 becomes 0.15.
        return (float)Nums[subNo] / 10000f;
    }

    private float GetFixedValueFromNumsForElement(int no)
    {
        // Same slot choice as the rate version, but returns the raw number.
        int subNo = 1;

        if (0 < no)
        {
            subNo = no * 2;
        }

        if (Nums.Count <= subNo)
        {
            return 0f;
        }

        return Nums[subNo];
    }

    private void SetElementUpData(int elementType, int no = 0)
	{
		// Nums[0] picks the target: 0 normal attacks, 1 action skills, 2 both through the shared
		// arrays; any other value writes nothing.
		int type = Nums [0];
		switch ( type ) {
		case 0:     // 通常攻撃
			SetElementNormalUpValue (elementType, no);
			break;
		case 1:// アクションスキル
			SetElementActionSkillUpValue(elementType, no);
			break;
		case 2:	// 両方
			SetElementUpValue(elementType, no);
			break;
		}
	}

	private void SetElementNormalUpValue(int elementType, int no = 0)
	{
		// ValueType 1 writes the rate array and 0 the fixed array; each call overwrites the one
		// entry for its element.
		if (1 == ValueType) {
			float val = GetRateFromNumsForElement(no);
			elementNormalUpRateArray[elementType] = val;
		} else if (0 == ValueType) {
			int val = Util.Ftoi(GetFixedValueFromNumsForElement(no));
			elementNormalUpFixedArray[elementType] = val;
		}
	}

	private void SetElementActionSkillUpValue(int elementType, int no = 0)
	{
		if (1 == ValueType) {
            float val = GetRateFromNumsForElement(no);
            elementActionSkillUpRateArray[elementType] = val;
        } else if (0 == ValueType) {
			int val = Util.Ftoi (GetFixedValueFromNumsForElement (no));
			elementActionSkillUpFixedArray [elementType] = val;
		}
	}

	private void SetElementUpValue(int elementType, int no)
	{
		if (1 == ValueType) {
            float val = GetRateFromNumsForElement(no);
            elementUpRateArray[elementType] = val;
		} else if (0 == ValueType) {
			int val = Util.Ftoi (GetFixedValueFromNumsForElement (no));
			elementUpFixedArray[elementType] = val;
		}
	}

    private void SetElementCriticalBaseDamageUp( int element , float damageup )
    {
        elementCriticalBaseDamageUp[element] = damageup;
    }

	private void SetupRaceKiller()
	{
		// Only a positive group id enables the killer effect.
		if(0 < Nums[0])
		{
			this.raceKillerGroupId = Nums[0];
			HasRaceKiller = true;
		}
	}

	private void SetupTribeGroupUp()
	{
		// All five bonuses are raw integers; Nums[0] names the tribe.
		if (6 <= Nums.Count)
		{
			HasTribeGroupUp = true;
			TribeGroupUpTribe = Nums [0];
			TribeGroupUpHp = Nums [1];
			TribeGroupUpSp = Nums [2];
			TribeGroupUpAtk = Nums [3];
			TribeGroupUpDef = Nums [4];
			TribeGroupUpHit = Nums [5];
		}
	}

	private void SetupLoneWolfUp()
	{
		// Reads Nums[1..5]; Nums[0] is not stored.
		if (6 <= Nums.Count)
		{
			HasLoneWolfUp = true;
			LoneWolfUpHp = Nums [1];
			LoneWolfUpSp = Nums [2];
			LoneWolfUpAtk = Nums [3];
			LoneWolfUpDef = Nums [4];
			LoneWolfUpHit = Nums [5];
		}
	}

	private void SetupParameterUpWithChara()
	{
		// Nums[0] and Nums[1] are character ids and Nums[2..5] raw bonuses, and
		// ParseParameterUpWithCharaID can add more ids from AddInfo1.
		if (6 <= Nums.Count)
		{
			HasParameterUpWithChara = true;

			ParameterUpWithCharaAtk	= Nums[2];
			ParameterUpWithCharaDef	= Nums[3];
			ParameterUpWithCharaHit	= Nums[4];
			ParameterUpWithCharaAtkSpd	= Nums[5];

			// ID読み込み
			ParseParameterUpWithCharaID();
		}
	}

	protected void ParseParameterUpWithCharaID()
	{
		// Both id slots are added even when they are 0 or -1.
		this.m_parameterUpWithCharaIDList.Add(Nums[0]);
		this.m_parameterUpWithCharaIDList.Add(Nums[1]);
		
		if(string.IsNullOrEmpty(this.AddInfo1)){ return; }
		
		string[] idArray = this.AddInfo1.Split('|');
		foreach(string idStr in idArray)
		{
			// Only entries starting with "cId:" count. Example: AddInfo1 "cId:101|x|cId: 205" adds
			// 101 and 205, because the space is trimmed before parsing; an entry that fails to
			// parse is skipped.
			if(idStr.IndexOf("cId:") == 0)
			{
				int additionalValueId = 0;
				string numstr = idStr.Replace("cId:",string.Empty);
				if(int.TryParse(numstr.Trim(),out additionalValueId))
				{
					this.m_parameterUpWithCharaIDList.Add(additionalValueId);
				}
			}
		}
	}

	public bool IsParameterUpWithCharaID(int cId)
	{
		// Linear search; duplicate ids in the list do no harm.
		return this.m_parameterUpWithCharaIDList.Contains(cId);
	}

	private void SetupParameterUpWithChange()
	{
		// With fewer than five slots parameterUpWithChange stays null, which
		// HasParameterUpWithChange reports as false.
		if (5 > Nums.Count)
		{
			return;
		}

		var target = new ParameterUp();
		// Per-mille rates: 150 gives 0.15.
		target.atkRate = Nums[0] * 0.001f;
		target.defRate = Nums[1] * 0.001f;
		target.hitRate = Nums[2] * 0.001f;
		target.spdRate = Nums[3] * 0.001f;
		target.atkSpdRate = Nums[4] * 0.001f;
		// A Nums[5] of zero or below marks the boost as belonging to the changer.
		target.isChanger = Nums[5] <= 0;

		parameterUpWithChange = target;
	}

	private void SetupParameterUpWithTargetJob()
	{
		// Percent rates here, unlike the per-mille ones of ParameterUpWithChange; Nums[0] is the
		// target job id.
		if (6 > Nums.Count)
		{
			return;
		}
		HasParameterUpWithTargetJob = true;
		var target = new ParameterUpWithTarget();
		target.targetId = Nums[0];
		target.atkRate = Nums[1] * 0.01f;
		target.defRate = Nums[2] * 0.01f;
		target.hitRate = Nums[3] * 0.01f;
		target.spdRate = Nums[4] * 0.01f;
		target.atkSpdRate = Nums[5] * 0.01f;
		parameterUpWithTargetJob = target;
	}

	private void SetupParameterUpWithTargetChara()
	{
		if (6 > Nums.Count)
		{
			return;
		}

		// The target-character, event, tribe and element variants hand all slots and AddInfo1 to
		// their own class, and their Has properties test only whether the object exists.
		var target = new PassiveSkillParameterUpTargetCharacter();
		target.SetupParameter( this.Nums, this.AddInfo1 );
		this.parameterUpWithTargetCharacter = target;
	}

	private void SetupParameterUpWithTargetEventType()
	{
		if (6 > Nums.Count)
		{
			return;
		}

		var target = new PassiveSkillParameterUpTargetEventType();
		target.SetupParameter( this.Nums, this.AddInfo1 );
		this.parameterUpWithTargetEventType = target;
	}

	private void SetupParameterUpWithTargetTribeType()
	{
		if (6 > Nums.Count)
		{
			return;
		}

		var target = new PassiveSkillParameterUpTargetTribeType();
		target.SetupParameter( this.Nums, this.AddInfo1 );
		this.parameterUpWithTargetTribeType = target;
	}

	private void SetupParameterUpWithTargetElementType()
	{
		if (6 > Nums.Count)
		{
			return;
		}

		var target = new PassiveSkillParameterUpTargetElementType();
		target.SetupParameter( this.Nums, this.AddInfo1 );
		this.parameterUpWithTargetElementType = target;
	}

	///<summary>苦手種族アップ</summary>
	private void SetupBadStatusKiller()
	{
		if (BadStatusKiller == null) return;
		BadStatusKiller.IsActive = true;
		// Nums[0] is the status code and Nums[1] a whole-percent damage bonus.
		BadStatusKiller.TargetStatus = Nums[0];
		BadStatusKiller.Ratio = Nums[1] / 100f;
	}
	///<summary>苦手種族マルチアップ</summary>
	private void SetupMultiBadStatusKiller()
	{
		if (MultiBadStatusKiller == null) return;
		MultiBadStatusKiller.IsActive = true;
		MultiBadStatusKiller.Ratio = Nums[0] / 100f;
		// Nums[0] is the whole-percent ratio; after the leading 0, status codes are read from
		// Nums[1] until the first negative slot. Example: [20, 3, 5, -1, 7, 0] gives ratio 0.2 and
		// the list [0, 3, 5]; the 7 after -1 is not read.
		MultiBadStatusKiller.TargetStatuses.Add(0);	//先頭は状態異常では無いため
		for (int i = 1; i < Nums.Count; i++)
		{
			if (0 > Nums[i])
			{
				break;
			}
			this.MultiBadStatusKiller.TargetStatuses.Add(Nums[i]);
		}
	}

	/// <summary>
	/// キル獲得
	/// </summary>
	private void SetupKillGain()
	{
		HasKillGain = true;
		// Interval 1 means a gain on every kill, and GainEffectId -1 means no effect, matching the
		// -1 test in GetEffectIds.
		IntervalKillGainCount = 1;
		GainEffectId = -1;
		switch ((Refer.ValueType)ValueType)
		{
		case Refer.ValueType.Value:
			if (0 < Nums[0]) { HPKillGainValue = Nums[0]; }
			if (0 < Nums[1]) { SPKillGainValue = Nums[1]; }
			break;
		case Refer.ValueType.Rate:
			if (0 < Nums[0]) { HPKillGainRate = Nums[0] / 100f; }
			if (0 < Nums[1]) { SPKillGainRate = Nums[1] / 100f; }
			break;
		}
	}

	/// <summary>
	/// キル時減少
	/// </summary>
	private void SetupKillGuilty()
	{
		// Same layout as SetupKillGain but stores negated amounts, so kills drain HP or SP; only
		// positive slots are used.
		HasKillGain = true;
		IntervalKillGainCount = 1;
		GainEffectId = -1;
		switch ((Refer.ValueType)ValueType)
		{
		case Refer.ValueType.Value:
			if (0 < Nums[0]) { HPKillGainValue = -Nums[0]; }
			if (0 < Nums[1]) { SPKillGainValue = -Nums[1]; }
			break;
		case Refer.ValueType.Rate:
			if (0 < Nums[0]) { HPKillGainRate = -Nums[0] / 100f; }
			if (0 < Nums[1]) { SPKillGainRate = -Nums[1] / 100f; }
			break;
		}
	}

	/// <summary>
	/// 指定キル数ごとの獲得
	/// </summary>
	private void SetupIntervalKillGain()
	{
		HasKillGain = true;
		// Nums[0] kills per gain and Nums[1] effect id; then Nums[2] HP percent, Nums[3] HP flat,
		// Nums[4] SP percent and Nums[5] SP flat, each used only when positive.
		IntervalKillGainCount = Nums[0];
		GainEffectId = Nums[1];
		if (0 < Nums[2]) { HPKillGainRate = Nums[2] / 100f; }
		if (0 < Nums[3]) { HPKillGainValue = Nums[3]; }
		if (0 < Nums[4]) { SPKillGainRate = Nums[4] / 100f; }
		if (0 < Nums[5]) { SPKillGainValue = Nums[5]; }
	}

	/// <summary>
	/// キル時バフ
	/// </summary>
	private void SetupKillBuffUp()
	{
		if (OnKillBuff == null) return;

		HasKillBuff = true;
		// Nums[0] is the stack limit; in Value mode attack, defense and hit are flat while both
		// speeds are still percent fractions.
		if (0 < Nums[0]) { OnKillBuff.buffLimitCount = Nums[0]; }
		switch ((Refer.ValueType)ValueType)
		{
		case Refer.ValueType.Value:
			if (0 < Nums[1]) { OnKillBuff.atkUpValue = Nums[1]; }
			if (0 < Nums[2]) { OnKillBuff.defUpValue = Nums[2]; }
			if (0 < Nums[3]) { OnKillBuff.hitUpValue = Nums[3]; }
			if (0 < Nums[4]) { OnKillBuff.atkSpeedUpRate = Nums[4] / 100f; }
			if (0 < Nums[5]) { OnKillBuff.moveSpeedUpRate = Nums[5] / 100f; }
			break;
		case Refer.ValueType.Rate:
			if (0 < Nums[1]) { OnKillBuff.atkUpRate = Nums[1] / 100f; }
			if (0 < Nums[2]) { OnKillBuff.defUpRate = Nums[2] / 100f; }
			if (0 < Nums[3]) { OnKillBuff.hitUpRate = Nums[3] / 100f; }
			if (0 < Nums[4]) { OnKillBuff.atkSpeedUpRate = Nums[4] / 100f; }
			if (0 < Nums[5]) { OnKillBuff.moveSpeedUpRate = Nums[5] / 100f; }
			break;
		}
	}

	/// <summary>
	/// キル時デバフ
	/// </summary>
	private void SetupKillBuffDown()
	{
		if (OnKillBuff == null) return;

		HasKillBuff = true;
		// Mirror of SetupKillBuffUp with every amount negated and the same flag, so code reading
		// OnKillBuff handles buff and debuff alike.
		if (0 < Nums[0]) { OnKillBuff.buffLimitCount = Nums[0]; }
		switch ((Refer.ValueType)ValueType)
		{
		case Refer.ValueType.Value:
			if (0 < Nums[1]) { OnKillBuff.atkUpValue = -Nums[1]; }
			if (0 < Nums[2]) { OnKillBuff.defUpValue = -Nums[2]; }
			if (0 < Nums[3]) { OnKillBuff.hitUpValue = -Nums[3]; }
			if (0 < Nums[4]) { OnKillBuff.atkSpeedUpRate = -Nums[4] / 100f; }
			if (0 < Nums[5]) { OnKillBuff.moveSpeedUpRate = -Nums[5] / 100f; }
			break;
		case Refer.ValueType.Rate:
			if (0 < Nums[1]) { OnKillBuff.atkUpRate = -Nums[1] / 100f; }
			if (0 < Nums[2]) { OnKillBuff.defUpRate = -Nums[2] / 100f; }
			if (0 < Nums[3]) { OnKillBuff.hitUpRate = -Nums[3] / 100f; }
			if (0 < Nums[4]) { OnKillBuff.atkSpeedUpRate = -Nums[4] / 100f; }
			if (0 < Nums[5]) { OnKillBuff.moveSpeedUpRate = -Nums[5] / 100f; }
			break;
		}
	}

	/// <summary>
	/// 属性無視
	/// </summary>
	private void SetupPenetrateParam()
	{
		// -1 or below leaves penetrateType unchanged; values other than 1 to 4 do the same.
		if (Nums[0] <= -1) return;

		switch (Nums[0])
		{
		case 1: penetrateType = PenetrateType.ALWAYS; break;
		case 2: penetrateType = PenetrateType.ONCRITICAL; break;
		case 3: penetrateType = PenetrateType.ALWAYS_IGNORE_REGIST; break;
		case 4: penetrateType = PenetrateType.ONCRITICAL_IGNORE_REGIST; break;
		}
	}

	private void SetupShieldSPRUp()
	{
		ShieldSPRUpValue = Nums[0];
	}

	/// <summary>
	/// HP条件でSP消費軽減
	/// </summary>
	private void SetupCondSPOff()
	{
		switch ((Refer.PassiveSkillCondition)SubCategory) {
		case Refer.PassiveSkillCondition.Pinch:
			// Nums[0] is the HP percent threshold and Nums[1] the SP cost cut in percent; -1 in
			// either slot marks it unset.
			if( -1 != Nums[0] )
			{
				PinchHpRate = Nums[0] / 100f;
				if( -1 != Nums[1] )
				{
					PinchHpParamUp.spOffRate = Nums[1] / 100f;
					HasHpPinch = true;
				}
			}
			break;
		case Refer.PassiveSkillCondition.Enough:
			if( -1 != Nums[0] )
			{
				EnoughHpRate = Nums[0] / 100f;
				if( -1 != Nums[1] )
				{
					EnoughHpParamUp.spOffRate = Nums[1] / 100f;
					HasHpEnough = true;
				}
			}
			break;
		}
	}

	private void SetupJobGroupUp()
	{
		if (6 <= Nums.Count)
		{
			HasJobGroupUp = true;
			JobGroupUpHp = Nums [1];
			JobGroupUpSp = Nums [2];
			JobGroupUpAtk = Nums [3];
			JobGroupUpDef = Nums [4];
			JobGroupUpHit = Nums [5];
		}
	}

	/// <summary>
	/// 特殊行動時のSP回復量アップ
	/// </summary>
	private void SetupSpecialActionSPRUp()
	{
		// Created on first use and shared with SetupSpecialActionDamageSPRUp.
		if (specialActionUp == null) { specialActionUp = new SpecialActionUp(); }
		specialActionUp.specialActionSPRUpValue = Nums[0];
		specialActionUp.targetJob = 0;
		for (int i = 1; i < 6; i++)
		{
			int type = Nums[i];
			if (type <= 0) { continue; }

			// Each positive slot from Nums[1] to Nums[5] adds action types: 10000 or more adds 1,
			// a value from 2 to 6 adds itself and every type up to 6 (4 adds 4, 5 and 6), and
			// anything else adds itself.
			if (10000 <= type)
			{
				specialActionUp.specialActionSPRUpTypes.Add(1);
			}
			else if (2 <= type && type <= 6)
			{
				for (int t = type; t <= 6; t++)
				{
					specialActionUp.specialActionSPRUpTypes.Add(t);
				}
			}
			else
			{
				specialActionUp.specialActionSPRUpTypes.Add(type);
			}
		}
	}

	private void SetupSpecialActionDamageSPRUp()
	{
		if (specialActionUp == null) { specialActionUp = new SpecialActionUp(); }
		// Fills the shared SpecialActionUp from the slots, AddInfo1 and SubCategory in the helper.
		PassiveSkillParameterUpBase.ParameterUp.SetupSpecialActionDamageSPRUp(specialActionUp, Nums, AddInfo1, SubCategory);
	}

	private void SetupChangeSPRUp()
	{
		ChangeSPRUpValue = Nums[0];
	}

	/// <summary>
	/// SP条件でアクションスキル強化
	/// </summary>
	private void SetupCondActionSkillBuff()
	{
		// Nums[0] is the SP percent threshold; the attack and action boosts in Nums[1] and Nums[2]
		// must both be present for the flag.
		switch ((Refer.PassiveSkillCondition)SubCategory) {
		case Refer.PassiveSkillCondition.Pinch:
			if( -1 != Nums[0] )
			{
				MultiPinchSpRate = Nums[0] / 100f;
				if( -1 != Nums[1] && -1 != Nums[2] )
				{
					MultiSpPinchAttackBoostRate = Nums[1] / 100f;
					MultiSpPinchActionBoostRate = Nums[2] / 100f;
					HasMultiSpPinch = true;
				}
			}
			break;
		case Refer.PassiveSkillCondition.Enough:
			if( -1 != Nums[0] )
			{
				MultiEnoughSpRate = Nums[0] / 100f;
				if( -1 != Nums[1] && -1 != Nums[2] )
				{
					MultiSpEnoughAttackBoostRate = Nums[1] / 100f;
					MultiSpEnoughActionBoostRate = Nums[2] / 100f;
					HasMultiSpEnough = true;
				}
			}
			break;
		}
	}

	/// <summary>
	/// HP条件で通常攻撃ダメージアップ
	/// </summary>
	private void SetupCondNrmAtkDamageUpHp()
	{
		// Nums[1] chooses the state (0 Pinch, 1 Enough), Nums[0] is the HP percent threshold, and
		// Nums[2] and Nums[3] are the normal-damage and action-skill percents, both required.
		switch (Nums[1]) {
		case 0:
			if( -1 != Nums[0] )
			{
				PinchHpRate = Nums[0] / 100f;
				if( -1 != Nums[2] && -1 != Nums[3] )
				{
					PinchHpParamUp.atkNormDamage = Nums[2] / 100f;
					PinchHpParamUp.addActSkillRate = Nums[3] / 100f;
					HasHpPinch = true;
				}
			}
			break;
		case 1:
			if( -1 != Nums[0] )
			{
				EnoughHpRate = Nums[0] / 100f;
				if( -1 != Nums[2] && -1 != Nums[3] )
				{
					EnoughHpParamUp.atkNormDamage = Nums[2] / 100f;
					EnoughHpParamUp.addActSkillRate = Nums[3] / 100f;
					HasHpEnough = true;
				}
			}
			break;
		}
	}

	/// <summary>
	/// HP条件でのバフ（ピンチ/十分）
	/// </summary>
	private void SetupCondBuffHpPinthEnough()
	{
		// Two independent halves: Nums[0..2] for Pinch and Nums[3..5] for Enough, each as
		// threshold percent, parameter type and value. A value of 0 sets no boost but still stores
		// the threshold.
		if( -1 != Nums[0] )
		{
			PinchHpRate = Nums[0] * 0.01f;
			if( -1 != Nums[1] && 0 != Nums[2] )
			{
				SetupPassiveSkillParameterUp(PinchHpParamUp, Nums[1], Nums[2]);
				HasHpPinch = true;
			}
		}
		if( -1 != Nums[3] )
		{
			EnoughHpRate = Nums[3] * 0.01f;
			if( -1 != Nums[4] && 0 != Nums[5] )
			{
				SetupPassiveSkillParameterUp(EnoughHpParamUp, Nums[4], Nums[5]);
				HasHpEnough = true;
			}
		}
	}

	private void SetupPassiveSkillParameterUp(PassiveSkillParameterUpBase.ParameterUp param, int type, int val)
	{
		// One type code can expand to several parameters, and each gets the same value.
		List<int> typeList = PassiveSkillParameterUpBase.GetParameterTypeList(type);
		for (int i = 0; i < Util.Size(typeList); i++)
		{
			param.SetParam(typeList[i], val);
		}
	}

	private void SetupBaffCaster()
	{
		EnableSpreadBuff = true;
	}

	/// <summary>
	/// 条件下HP、SP回復
	/// </summary>
	private void SetupCondRegen()
	{
		// SubCategory picks the condition, Nums[0] is a percent threshold, Nums[1] a value-type
		// code and Nums[2] the raw amount; interval and effect are set only from positive slots.
		ConditionRegenDescription = new PassiveSkillConditionRegen.Description();
		ConditionRegenDescription.conditionkType = (PassiveSkillConditionRegen.ConditionType)SubCategory;
		ConditionRegenDescription.conditionRate = Nums[0] / 100f;
		ConditionRegenDescription.valueType = (Refer.ValueType)Nums[1];
		ConditionRegenDescription.value = Nums[2];
		if (0 < Nums[3])
		{
			ConditionRegenDescription.interval = Nums[3];
		}
		if (0 < Nums[4])
		{
			ConditionRegenDescription.effect = (EffectManager.Effect)Nums[4];
		}
	}

	/// <summary>
	/// キル時特殊バフ
	/// </summary>
	private void SetupKillSpecialBuffUp()
	{
		if (OnKillSpecialBuff == null) return;
		// Needs a positive stack limit and ValueType 1; the SP cut in Nums[4] is stored negative,
		// so 10 becomes -0.1.
		if (Nums[0] <= 0 || 1 != ValueType) return;

		HasKillSpecialBuff = true;
		OnKillSpecialBuff.buffLimitCount = Nums[0];
		if (0 < Nums[1]) { OnKillSpecialBuff.damageCutRate = Nums[1] * 0.01f; }
		if (0 < Nums[2]) { OnKillSpecialBuff.healUpRate = Nums[2] * 0.01f; }
		if (0 < Nums[3]) { OnKillSpecialBuff.actionSkillDamageRate = Nums[3] * 0.01f; }
		if (0 < Nums[4]) { OnKillSpecialBuff.spOffRate = Nums[4] * -0.01f; }
		if (0 < Nums[5]) { OnKillSpecialBuff.actionSkillRate = Nums[5] * 0.01f; }
	}

	/// <summary>
	/// キル時属性アップ
	/// </summary>
	private void SetupKillElementUp()
	{
		if (OnKillElementParam == null) return;
		// Nums[1] is a per-mille rate, Nums[2] chooses normal (0), skill (1) or both (2), and
		// Nums[3..5] list elements, of which only 1 to 5 are used. Example: [3, 150, 2, 1, 3, -1]
		// sets 0.15 for elements 1 and 3 in both arrays.
		if (Nums[0] <= 0 || 1 != ValueType) return;

		HasKillElementParam = true;
		OnKillElementParam.buffLimitCount = Nums[0];
		float rate = Nums[1] * 0.001f;
		int target = Nums[2];
		for (int i = 3; i < 6; i++)
		{
			int element = Nums[i];
			if (element < 1 || 6 <= element) { continue; }

			if (target == 0 || target == 2)
			{
				OnKillElementParam.ElementNormalUpRateArray[element] = rate;
			}
			if (target == 1 || target == 2)
			{
				OnKillElementParam.ElementActionSkillUpRateArray[element] = rate;
			}
		}
	}

	private void SetupBuffBoostRate()
	{
		if (1 != ValueType) return;

		if (0 < Nums[0])
		{
			BuffBoostRate = Nums[0] / 100f;
		}
		// The second rate is read only when the list has a second slot.
		if (1 < Nums.Count && 0 < Nums[1])
		{
			OrchestraBuffBoostRate = Nums[1] / 100f;
		}
	}

	private void SetActionSkillCategoryBuff()
	{
		if (1 != ValueType) return;

		int category = Nums[0];
		int typeCount = System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
		// A category number outside the enum range is ignored instead of indexing past the array.
		if (0 <= category && category < typeCount)
		{
			actionSkillCategoryBuffArray[category].atkUpRate = Nums[1] * 0.01f;
			actionSkillCategoryBuffArray[category].elementAtkUpRate = Nums[2] * 0.01f;
		}
	}

	private void SetChargeUp()
	{
		if (1 != ValueType) return;

		// Raw mode in Nums[0]; the three rates are percent fractions.
		ChargeUp.chargeMode = Nums[0];
		ChargeUp.damageUpRate = Nums[1] * 0.01f;
		ChargeUp.sencerUpRate = Nums[2] * 0.01f;
		ChargeUp.actionSencerUpRate = Nums[3] * 0.01f;
	}

	/// <summary>
	/// 溜め段階別属性ダメージアップ
	/// </summary>
	private void SetChargeLevelDamageUp()
	{
		if (1 != ValueType) return;

		// rates refers to the skill's Nums itself, so the ALL_ELEMENT rewrite and the RemoveAt
		// change this record's Nums, which afterwards starts with the first charge-level rate.
		List<int> rates = Nums;
		if (rates[0] == ChargeLevelDamageUpInfo.ALL_ELEMENT)
		{
			rates[0] = 6;
		}
		Refer.ElementType element = (Refer.ElementType)rates[0];
		rates.RemoveAt(0);
		chargeLevelDamageUp.Set(element, rates);
	}

	/// <summary>
	/// 溜め中ステータスアップ
	/// </summary>
	private void SetChargeParamUp()
	{
		if (1 != ValueType) return;

		ChargeParamUp.chargeMode = 0;
		// chargeMode is fixed at 0 and Nums[0] expands to parameter ids; percent rates are
		// appended from Nums[1] up to Nums[Count-2], so six slots give Nums[1..4].
		ChargeParamUp.targetParamIdList = PassiveSkillParameterUpBase.GetParameterTypeList(Nums[0]);
		for (int i = 1; i < Nums.Count - 1; i++)
		{
			ChargeParamUp.targetRateNumList.Add(Nums[i]);
		}
	}

	private void SetHpSpRatioUpParam()
	{
		if (1 != ValueType || Nums.Count <= 3) return;

		OnHpSpRatioUp = new HpSpRatioUpParam();
		// Nums[0] picks the mode (1 SP, 2 add-status, anything else HP), Nums[1] = 1 sets
		// run-short, Nums[2] is a percent, and positive slots from Nums[3] on become the types.
		OnHpSpRatioUp.isSpRate = Nums[0] == 1;
		OnHpSpRatioUp.isAddStatus = Nums[0] == 2;
		OnHpSpRatioUp.isRunShort = Nums[1] == 1;
		OnHpSpRatioUp.rate = Nums[2] * 0.01f;

		List<int> types = new List<int>();
		for (int i = 3; i < Nums.Count; i++)
		{
			if (0 < Nums[i]) { types.Add(Nums[i]); }
		}
		OnHpSpRatioUp.types = types.ToArray();

		if (OnHpSpRatioUp.isAddStatus && !string.IsNullOrEmpty(AddInfo1))
		{
			// In add-status mode AddInfo1 must hold one integer; int.Parse throws on anything
			// else.
			OnHpSpRatioUp.maxAddStatusNum = int.Parse(AddInfo1);
		}
	}

	/// <summary>
	/// 条件付きHP/SP回復
	/// </summary>
	private void SetHpSpRegenEx()
	{
		// Effect ids come from AddInfo1 as "hp|sp"; missing or unparsable parts stay 0.
		int hpEffectId = 0;
		int spEffectId = 0;
		if (!string.IsNullOrEmpty(AddInfo1))
		{
			string[] args = AddInfo1.Split('|');
			if (1 <= args.Length) int.TryParse(args[0], out hpEffectId);
			if (2 <= args.Length) int.TryParse(args[1], out spEffectId);
		}

		for (int i = 0; i < 2; i++)
		{
			int offset = i * 3;
			if (Nums[offset] <= 0) { continue; }

			HpSpRegenEx regen = new HpSpRegenEx();
			// The first slot of each half packs three numbers. Example: 50102 gives type 2 (50102
			// % 100), an absolute-value flag of 1 (501 % 10) and 50 (50102 / 1000), which is used
			// both as statusId and as the threshold 0.5.
			regen.eType = (HpSpRegenExType)(Nums[offset] % 100);
			regen.IsAbsValue = 0 < Nums[offset] / 100 % 10;
			regen.statusId = Nums[offset] / 1000;
			regen.thresholdRate = regen.statusId * 0.01f;
			regen.value = Nums[offset + 1];
			if (!regen.IsAbsValue)
			{
				// Non-absolute amounts are per-mille, so 150 becomes 0.15; the time slot is in
				// hundredths, so 300 becomes 3.
				regen.value *= 0.001f;
			}
			regen.time = Nums[offset + 2] * 0.01f;

			// A half with a zero or negative amount or time is dropped and its field stays null.
			if (0f < regen.value && 0f < regen.time)
			{
				if (0 == i)
				{
					regen.effectId = hpEffectId;
					m_HpRegenEx = regen;
				}
				else
				{
					regen.effectId = spEffectId;
					m_SpRegenEx = regen;
				}
			}
		}
	}

	private void SetupParameterDown()
	{
		if (1 == ValueType)
		{
			// Stores negated per-mille rates or negated raw values from positive slots only.
			if (0 < Nums[0]) { hpUpRate = -Nums[0] * 0.001f; }
			if (0 < Nums[1]) { spUpRate = -Nums[1] * 0.001f; }
			if (0 < Nums[2]) { atkUpRate = -Nums[2] * 0.001f; }
			if (0 < Nums[3]) { defUpRate = -Nums[3] * 0.001f; }
			if (0 < Nums[4]) { hitUpRate = -Nums[4] * 0.001f; }
		}
		else if (0 == ValueType)
		{
			if (0 < Nums[0]) { hpUpValue = -Nums[0]; }
			if (0 < Nums[1]) { spUpValue = -Nums[1]; }
			if (0 < Nums[2]) { atkUpValue = -Nums[2]; }
			if (0 < Nums[3]) { defUpValue = -Nums[3]; }
			if (0 < Nums[4]) { hitUpValue = -Nums[4]; }
		}
	}

	private void SetupSpecialParamDown()
	{
		if (1 != ValueType) return;

		// Both speeds become negative per-mille values while spLeakRate stays positive.
		if (0 < Nums[0]) { moveSpeedUp = -Nums[0] * 0.001f; }
		if (0 < Nums[1]) { attackSpeedUp = -Nums[1] * 0.001f; }
		if (0 < Nums[2]) { spLeakRate = Nums[2] * 0.001f; }
	}

	private void SetupCounterAttackUpParams()
	{
		if (1 != ValueType) return;

		// Whole-percent rates set only from positive slots.
		if (0 < Nums[0]) { CounterAttackDamageUpRate = Nums[0] * 0.01f; }
		if (0 < Nums[1]) { CounterAttackElementUpRate = Nums[1] * 0.01f; }
	}

	private void SetupAttackSprUp()
	{
		if (0 != ValueType) return;

		// Raw values; only ValueType 0 is accepted.
		if (0 < Nums[0]) { attackSprUpValue = Nums[0]; }
		if (0 < Nums[1]) { attackSprMaxUpValue = Nums[1]; }
	}

	private void SetupSpecialActionBuff(Refer.SpecialActionType subType)
	{
		// Needs ValueType 0 and positive skill id, attack id and first order number; Nums[2..4]
		// become the order numbers and Nums[5] the priority.
		if (0 == ValueType && 0 < Nums[0] && 0 < Nums[1] && 0 < Nums[2] && 6 <= Nums.Count)
		{
			HasSpecialActionBuff = true;
			specialActionBuffParam.skillId = Nums[0];
			specialActionBuffParam.attackId = Nums[1];
			for (int i = 0; i < specialActionBuffParam.orderNos.Length; i++)
			{
				specialActionBuffParam.orderNos[i] = Nums[i + 2];
			}
			specialActionBuffParam.priority = Nums[5];
			specialActionBuffParam.subType = subType;
		}
	}

	private void SetupSpecialActionAreaEffect(Refer.SpecialActionType subType)
	{
		// Same checks and order slots as SetupSpecialActionBuff, but Nums[5] is the raw radius.
		if (0 == ValueType && 0 < Nums[0] && 0 < Nums[1] && 0 < Nums[2] && 6 <= Nums.Count)
		{
			HasSpecialActionAreaEffect = true;
			specialActionAreaEffectParam.skillId = Nums[0];
			specialActionAreaEffectParam.attackId = Nums[1];
			for (int i = 0; i < specialActionAreaEffectParam.orderNos.Length; i++)
			{
				specialActionAreaEffectParam.orderNos[i] = Nums[i + 2];
			}
			specialActionAreaEffectParam.radius = Nums[5];
			specialActionAreaEffectParam.subType = subType;
		}
	}

	private void SetUpCounterTimeUp()
	{
		if (1 != ValueType) return;

		// Rates in percent, actionId raw, each only from a positive slot.
		if (0 < Nums[0]) { counterTimeUp.justTouchTimeUpRate = Nums[0] * 0.01f; }
		if (0 < Nums[1]) { counterTimeUp.actionId = Nums[1]; }
		if (0 < Nums[2]) { counterTimeUp.justDodgeColliderSizeUpRate = Nums[2] * 0.01f; }
	}

	private void SetUpSpDistribute()
	{
		if (1 == ValueType && 0 < Nums[0])
		{
			// Whole percent, ValueType 1 only.
			SpDistributeRate = Nums[0] / 100f;
		}
	}

	private void SetupParameterUpBuffNumBoost()
	{
		if (1 != ValueType) return;

		HasParameterUpBuffNumBoost = true;
		// Per-mille rates from Nums[0..4], zero and negative slots included.
		parameterUpBuffNumBoostParam.atkUpRate = Nums[0] * 0.001f;
		parameterUpBuffNumBoostParam.defUpRate = Nums[1] * 0.001f;
		parameterUpBuffNumBoostParam.hitUpRate = Nums[2] * 0.001f;
		parameterUpBuffNumBoostParam.moveSppedUpRate = Nums[3] * 0.001f;
		parameterUpBuffNumBoostParam.atkSpeedUpRate = Nums[4] * 0.001f;
	}

	private void SetupEffectPerCharacterType()
	{
		if (1 != ValueType) return;

		HasEffectPerCharacterType = true;
		// Nums[0] is the character type and Nums[1..5] per-mille rates, copied whatever their
		// sign.
		EPCTType = Nums[0];
		EPCTSpCut = Nums[1] * 0.001f;
		EPCTActionSkillUp = Nums[2] * 0.001f;
		EPCTAttackSpeedUp = Nums[3] * 0.001f;
		EPCTMoveSpeedUp = Nums[4] * 0.001f;
		EPCTDamageCut = Nums[5] * 0.001f;
	}

	private void SetupReduceChargeTime()
	{
		if (1 != ValueType) return;

		HasReduceChargeTime = true;
		// Per-mille: 150 gives 0.15.
		reduceChargeTimeRate = Nums[0] * 0.001f;
	}

	private void SetupReduceComboCharge()
	{
		if (1 != ValueType) return;

		HasReduceComboCharge = true;
		// Raw count; ValueType 1 only.
		reduceComboChargeNum = Nums[0];
	}

	private void SetupJustGuardRecover()
	{
		if (1 != ValueType) return;

		// Nums[2] = 1 stores the percents as parry recovery, any other value as just-guard
		// recovery.
		if (1 == Nums[2])
		{
			ParryHpRecoverRate = Nums[0] / 100f;
			ParrySpRecoverRate = Nums[1] / 100f;
		}
		else
		{
			JustGuardHpRecoverRate = Nums[0] / 100f;
			JustGuardSpRecoverRate = Nums[1] / 100f;
		}
	}

	private void SetupShieldLevelBuffBoost()
	{
		if (1 != ValueType) return;

		HasShieldLevelBuffBoost = true;
		// Percent fractions from Nums[0..3] and a raw Nums[4].
		shieldLevelBuffBoostParam.damageCutUpRatio = Nums[0] / 100f;
		shieldLevelBuffBoostParam.actionSkillUpRatio = Nums[1] / 100f;
		shieldLevelBuffBoostParam.moveUpRatio = Nums[2] / 100f;
		shieldLevelBuffBoostParam.atkSpeedUpRaio = Nums[3] / 100f;
		shieldLevelBuffBoostParam.sprUp = Nums[4];
	}

	/// <summary>
	/// 被ダメージ時バフ
	/// </summary>
	private void SetupOnDamageBuff()
	{
		// The flag is raised even if every slot is zero or negative; the layout matches the kill
		// buff.
		HasOnDamageBuff = true;
		if (0 < Nums[0]) { OnDamageParam.buffLimitCount = Nums[0]; }
		switch ((Refer.ValueType)ValueType)
		{
		case Refer.ValueType.Value:
			if (0 < Nums[1]) { OnDamageParam.atkUpValue = Nums[1]; }
			if (0 < Nums[2]) { OnDamageParam.defUpValue = Nums[2]; }
			if (0 < Nums[3]) { OnDamageParam.hitUpValue = Nums[3]; }
			if (0 < Nums[4]) { OnDamageParam.atkSpeedUpRate = Nums[4] / 100f; }
			if (0 < Nums[5]) { OnDamageParam.moveSpeedUpRate = Nums[5] / 100f; }
			break;
		case Refer.ValueType.Rate:
			if (0 < Nums[1]) { OnDamageParam.atkUpRate = Nums[1] / 100f; }
			if (0 < Nums[2]) { OnDamageParam.defUpRate = Nums[2] / 100f; }
			if (0 < Nums[3]) { OnDamageParam.hitUpRate = Nums[3] / 100f; }
			if (0 < Nums[4]) { OnDamageParam.atkSpeedUpRate = Nums[4] / 100f; }
			if (0 < Nums[5]) { OnDamageParam.moveSpeedUpRate = Nums[5] / 100f; }
			break;
		}
	}

	private void SetCondReduceChargeTimeParam()
	{
		if (1 != ValueType) return;

		HasCondReduceChargeTimeParam = true;
		// IsSp and IsOver are true when their slots equal 1; Nums[2] is a percent threshold and
		// Nums[3] a per-mille reduction.
		OnCondReduceChargeTimeParam.IsSp = Nums[0] == 1;
		OnCondReduceChargeTimeParam.IsOver = Nums[1] == 1;
		OnCondReduceChargeTimeParam.thresholdRate = Nums[2] * 0.01f;
		OnCondReduceChargeTimeParam.reduceChargeTimeRate = Nums[3] * 0.001f;
	}

	private void SetCriticalDamageUp()
	{
		if (1 != ValueType) return;

		// Whole-percent rates from positive slots; Nums[0] is for normal attacks and Nums[1] for
		// action skills.
		if (0 < Nums[0]) { CriticalNormalDamageUpRate = Nums[0] * 0.01f; }
		if (0 < Nums[1]) { CriticalActionDamageUpRate = Nums[1] * 0.01f; }
	}

	private void SetReleaseChargeLevelForBow()
	{
		HasReleaseChargeLevelForBow = true;
	}

	/// <summary>
	/// 移動速度条件ステータスアップ
	/// </summary>
	private void SetParameterUpBySpeed()
	{
		int count = Nums.Count;
		// Needs ValueType 1 and at least four slots.
		if (1 != ValueType || count <= 3) return;

		HasSpeedParamterUpParam = true;
		OnSpeedParamterUpParam.condMoveSpeedRate = Nums[0] * 0.01f;
		OnSpeedParamterUpParam.condAtkSpeedRate = Nums[1] * 0.01f;
		OnSpeedParamterUpParam.maxCount = Nums[2];
		// One percent from Nums[3] goes to every stat category listed from Nums[4] on; categories
		// not in the switch are skipped.
		float rate = Nums[3] * 0.01f;
		for (int i = 4; i < count; i++)
		{
			switch ((Refer.PassiveSkillCategory)Nums[i])
			{
			case Refer.PassiveSkillCategory.AtkUp:
				OnSpeedParamterUpParam.atkRate = rate;
				break;
			case Refer.PassiveSkillCategory.DefUp:
				OnSpeedParamterUpParam.defRate = rate;
				break;
			case Refer.PassiveSkillCategory.HitUp:
				OnSpeedParamterUpParam.hitRate = rate;
				break;
			case Refer.PassiveSkillCategory.AttackSkillBuff:
				OnSpeedParamterUpParam.actionSkillDamageRate = rate;
				break;
			}
		}
	}

	/// <summary>
	/// アクションスキル使用時バフ
	/// </summary>
	private void SetOnActionSkillBuffUp()
	{
		if (OnActionSkillBuff == null) return;

		HasOnActionSkillBuff = true;
		// Same layout as SetupKillBuffUp: Nums[0] limit, flat attack, defense and hit in Value
		// mode, speeds always percent.
		if (0 < Nums[0]) { OnActionSkillBuff.buffLimitCount = Nums[0]; }
		switch ((Refer.ValueType)ValueType)
		{
		case Refer.ValueType.Value:
			if (0 < Nums[1]) { OnActionSkillBuff.atkUpValue = Nums[1]; }
			if (0 < Nums[2]) { OnActionSkillBuff.defUpValue = Nums[2]; }
			if (0 < Nums[3]) { OnActionSkillBuff.hitUpValue = Nums[3]; }
			if (0 < Nums[4]) { OnActionSkillBuff.atkSpeedUpRate = Nums[4] / 100f; }
			if (0 < Nums[5]) { OnActionSkillBuff.moveSpeedUpRate = Nums[5] / 100f; }
			break;
		case Refer.ValueType.Rate:
			if (0 < Nums[1]) { OnActionSkillBuff.atkUpRate = Nums[1] / 100f; }
			if (0 < Nums[2]) { OnActionSkillBuff.defUpRate = Nums[2] / 100f; }
			if (0 < Nums[3]) { OnActionSkillBuff.hitUpRate = Nums[3] / 100f; }
			if (0 < Nums[4]) { OnActionSkillBuff.atkSpeedUpRate = Nums[4] / 100f; }
			if (0 < Nums[5]) { OnActionSkillBuff.moveSpeedUpRate = Nums[5] / 100f; }
			break;
		}
	}

	/// <summary>
	/// アクションスキル使用時特殊バフ
	/// </summary>
	private void SetOnActionSkillBuffUp2()
	{
		if (OnActionSkillBuff2 == null) return;
		// Needs a positive stack limit and ValueType 1; the SP cut in Nums[4] is stored negative.
		if (Nums[0] <= 0 || 1 != ValueType) return;

		HasOnActionSkillBuff2 = true;
		OnActionSkillBuff2.buffLimitCount = Nums[0];
		if (0 < Nums[1]) { OnActionSkillBuff2.damageCutRate = Nums[1] * 0.01f; }
		if (0 < Nums[2]) { OnActionSkillBuff2.healUpRate = Nums[2] * 0.01f; }
		if (0 < Nums[3]) { OnActionSkillBuff2.actionSkillDamageRate = Nums[3] * 0.01f; }
		if (0 < Nums[4]) { OnActionSkillBuff2.spOffRate = Nums[4] * -0.01f; }
		if (0 < Nums[5]) { OnActionSkillBuff2.actionSkillRate = Nums[5] * 0.01f; }
	}

	/// <summary>
	/// HP条件、技使用時バフ
	/// </summary>
	private void SetupHpConditionAndUseSkillParamUp(List<int> setupParam, string addInfo1)
	{
		if (OnActionHpConditionAndUseSkillBuff == null) return;

		HasOnActionHpConditionAndUseSkillBuff = true;
		// The helper parses the slots and AddInfo1, and its start-up snapshot supplies param1 and
		// param2 while the full values supply addParam1 and addParam2.
		ParamUpStatusHpConditionAndUseSkill paramUp = new ParamUpStatusHpConditionAndUseSkill();
		paramUp.SetupParameter(setupParam, addInfo1);
		paramUp.SetParameterStartUpData(paramUp.firstParameter);
		hpConditionAndUseSkillParamUp = paramUp;

		OnActionHpConditionAndUseSkillBuffParam buff = OnActionHpConditionAndUseSkillBuff;
		var startUp = hpConditionAndUseSkillParamUp.ParameterStartUpData;
		// Nums[4] is the shared stack limit and Nums[0] the HP condition.
		int limitCount = setupParam[4];
		buff.hpConditionValue = setupParam[0];

		//開始時パラメータ
		buff.param1.buffLimitCount = limitCount;
		buff.param1.atkUpRate = startUp.atkRate;
		buff.param1.defUpRate = startUp.defRate;
		buff.param1.hitUpRate = startUp.hitRate;
		buff.param1.moveSpeedUpRate = startUp.spdRate;
		buff.param1.atkSpeedUpRate = startUp.atkSpdRate;

		buff.param2.buffLimitCount = limitCount;
		buff.param2.damageCutRate = startUp.dmgCutRate;
		// The SP cut is negated so it has the same sign convention as the other
		// OnActionSkillParam2 sources; actionSkillDamageRate is fixed at 0.
		buff.param2.spOffRate = -startUp.spOffRate;
		buff.param2.actionSkillDamageRate = 0f;
		buff.param2.actionSkillRate = startUp.addActSkillRate;
		// Copies only as many elements as both arrays hold.
		for (int i = 0; i < buff.param2.elementUpRate.Length && i < startUp.elementUpRate.Length; i++)
		{
			buff.param2.elementUpRate[i] = startUp.elementUpRate[i];
		}
		buff.param2.atkNormDamage = startUp.atkNormDamage;
		buff.param2.sensorRadiusUp = startUp.SensorRadiusUp;
		buff.param2.reduceChargeTimeRate = startUp.ReduceChargeTimeRate;
		buff.param2.criticalDamageUpRate = startUp.CriticalDamageUpRate;

		//追加パラメータ
		buff.addParam1.buffLimitCount = limitCount;
		buff.addParam1.atkUpRate = hpConditionAndUseSkillParamUp.AtkRate;
		buff.addParam1.defUpRate = hpConditionAndUseSkillParamUp.DefRate;
		buff.addParam1.hitUpRate = hpConditionAndUseSkillParamUp.HitRate;
		buff.addParam1.moveSpeedUpRate = hpConditionAndUseSkillParamUp.SpdRate;
		buff.addParam1.atkSpeedUpRate = hpConditionAndUseSkillParamUp.AtkSpdRate;

		buff.addParam2.buffLimitCount = limitCount;
		buff.addParam2.damageCutRate = hpConditionAndUseSkillParamUp.DmgCutRate;
		buff.addParam2.spOffRate = -hpConditionAndUseSkillParamUp.SpOffRate;
		buff.addParam2.actionSkillDamageRate = 0f;
		buff.addParam2.actionSkillRate = hpConditionAndUseSkillParamUp.AddActSkillRate;
		for (int i = 0; i < buff.addParam2.elementUpRate.Length && i < hpConditionAndUseSkillParamUp.ElementUpRate.Length; i++)
		{
			buff.addParam2.elementUpRate[i] = hpConditionAndUseSkillParamUp.ElementUpRate[i];
		}
		buff.addParam2.atkNormDamage = hpConditionAndUseSkillParamUp.AtkNormDamage;
		buff.addParam2.sensorRadiusUp = hpConditionAndUseSkillParamUp.SensorRadiusUp;
		buff.addParam2.reduceChargeTimeRate = hpConditionAndUseSkillParamUp.ReduceChargeTimeRate;
		buff.addParam2.criticalDamageUpRate = hpConditionAndUseSkillParamUp.CriticalDamageUpRate;
	}

	private void SetDistanceAmplification()
	{
		if (1 != ValueType) return;

		// Replaces any earlier object; Nums[0] is the mode and the two amplifications are
		// per-mille.
		distanceAmplificationInfo = new DistanceAmplificationInfo();
		distanceAmplificationInfo.mode = Nums[0];
		if (0 < Nums[1]) { distanceAmplificationInfo.amplification = Nums[1] * 0.001f; }
		if (0 < Nums[2]) { distanceAmplificationInfo.maxAmplification = Nums[2] * 0.001f; }
	}

	private void SetSPBurstActionSkillUp()
	{
		// Adds percent fractions to the two rates with no ValueType check.
		spLeakRate += Nums[0] * 0.01f;
		actionSkillBuffRate += Nums[1] * 0.01f;
	}

	private void SetCriticalHitOccurrenceUp()
	{
		if (1 != ValueType) return;

		// Whole percent, ValueType 1 only.
		CriticalOccurrenceUpRate = Nums[0] * 0.01f;
	}

	/// <summary>
	/// 攻撃ヒットHP/SP回復
	/// </summary>
	private void SetAttackHitHeal()
	{
		m_attackHeal = new AttackHitParam.AttackHitHeal();
		// The heal type comes from SubCategory, the heal value and hit limit are raw slots, and
		// the hit counter starts at 0.
		m_attackHeal.m_healType = (AttackHitParam.AttackHitHeal.HealType)SubCategory;
		m_attackHeal.m_healValue = Nums[0];
		m_attackHeal.m_hitCount = 0;
		m_attackHeal.m_hitCountMax = Nums[1];
	}

	/// <summary>
	/// 攻撃ヒットアップ
	/// </summary>
	private void SetAttackHitUpParam()
	{
		// Nums[0] hits and Nums[1] limit, followed by four per-mille rates for attack, action
		// skill, move speed and attack speed.
		m_attackHitUpParam.m_hitCountMax = Nums[0];
		m_attackHitUpParam.m_limitCountMax = Nums[1];
		m_attackHitUpParam.m_atkUpRate = Nums[2] * 0.001f;
		m_attackHitUpParam.m_actionSkillUpRate = Nums[3] * 0.001f;
		m_attackHitUpParam.m_moveSpeedUpRate = Nums[4] * 0.001f;
		m_attackHitUpParam.m_atkSpeedUpRate = Nums[5] * 0.001f;
	}

	private void SetAttackHitUpParamExt(int hitCountMax, int limitCountMax, int[] categoryRateList, AttackHitParam.AttackHitUpParam.ParamUpType paramUpType)
	{
		// Writes the shared m_attackHitUpParam, so the last category set up decides its contents.
		m_attackHitUpParam.m_paramUpType = paramUpType;
		m_attackHitUpParam.m_hitCountMax = hitCountMax;
		m_attackHitUpParam.m_limitCountMax = limitCountMax;
		SetAttackHitUpRateParam(m_attackHitUpParam, categoryRateList);
	}

	/// <summary>
	/// カテゴリとレートの組からアップ値を設定
	/// </summary>
	private static void SetAttackHitUpRateParam(AttackHitParam.AttackHitUpRateParam attackHitUpParam, int[] categoryRateList)
	{
		// Reads (category, per-mille rate) pairs and stops at the first pair with a non-positive
		// category or rate. Example: [AtkUp, 150, DefUp, 100, -1, -1] sets 0.15 and 0.1;
		// categories not listed are skipped. The array length has to be even.
		for (int i = 0; i < categoryRateList.Length; i += 2)
		{
			if (categoryRateList[i] <= 0 || categoryRateList[i + 1] <= 0) { break; }

			float rate = categoryRateList[i + 1] * 0.001f;
			switch ((Refer.PassiveSkillCategory)categoryRateList[i])
			{
			case Refer.PassiveSkillCategory.AtkUp:					attackHitUpParam.m_atkUpRate = rate; break;
			case Refer.PassiveSkillCategory.DefUp:					attackHitUpParam.m_defUpRate = rate; break;
			case Refer.PassiveSkillCategory.HitUp:					attackHitUpParam.m_hitUpRate = rate; break;
			case Refer.PassiveSkillCategory.MoveSpeedUp:			attackHitUpParam.m_moveSpeedUpRate = rate; break;
			case Refer.PassiveSkillCategory.AttackSpeedUp:			attackHitUpParam.m_atkSpeedUpRate = rate; break;
			case Refer.PassiveSkillCategory.CounterAttackDamageUp:	attackHitUpParam.m_attackDamageUpRate = rate; break;
			case Refer.PassiveSkillCategory.DamageOff:				attackHitUpParam.m_damageCutUpRate = rate; break;
			case Refer.PassiveSkillCategory.AttackSkillBuff:		attackHitUpParam.m_actionSkillUpRate = rate; break;
			}
		}
	}

	private void SetParamUpLvGap()
	{
		if(null == OnParamUpLvGap) { OnParamUpLvGap = new ParamUpLvGap(); }
		// limitRate is per-mille; SubCategory 0 fills lowDamageRate and any other value
		// hiDamageRate.
		OnParamUpLvGap.limitRate = Nums[0] * 0.001f;
		if(0 == SubCategory)
		{
			OnParamUpLvGap.lowDamageRate = Nums[1] * 0.001f;
		}
		else
		{
			OnParamUpLvGap.hiDamageRate = Nums[1] * 0.001f;
		}
	}

	/// <summary>
	/// 開始時バフ
	/// </summary>
	private void SetupStartUpBuff()
	{
		// Created on first use; the effect id is always the fixed start-up one.
		if(null == startUpBuffParam) { startUpBuffParam = new StartUpBuffParam(); }
		startUpBuffParam.effectId = (int)EffectId.eStartUpBuff;
		SetupPassiveSkillBuffParam(startUpBuffParam.buffParam);
	}
	/// <summary>
	/// ヒット時バフ
	/// </summary>
	private void SetupAttackHitBuff()
	{
		if(null == attackHitBuffParam) { attackHitBuffParam = new AttackHitBuffParam(); }
		SetupPassiveSkillBuffParam(attackHitBuffParam.buffParam);
		// The hit interval is read only when Nums has a sixth slot that is not -1.
		if(5 < Nums.Count && -1 != Nums[5]) { attackHitBuffParam.intervalHitCount = Nums[5]; }
		attackHitBuffParam.limitBuffCount = 0;
		if(!string.IsNullOrEmpty(AddInfo1))
		{
			string[] strList = AddInfo1.Split( '|' );
			attackHitBuffParam.limitBuffCountMax = new int[strList.Length];
			for(int i = 0; i < attackHitBuffParam.limitBuffCountMax.Length; ++i)
			{
				// AddInfo1 is split on '|'; an entry that fails to parse becomes 0. Example:
				// "3|5|x" gives [3, 5, 0].
				int.TryParse( strList[i], out attackHitBuffParam.limitBuffCountMax[i] );
			}
		}
	}
	/// <summary>
	/// 忍耐力バフ
	/// </summary>
	private void SetupPatienceBuff()
	{
		if(null == patienceBuffParam) { patienceBuffParam = new PatienceBuffParam(); }
		patienceBuffParam.effectId = (int)EffectId.ePatienceBuff;
		SetupPassiveSkillBuffParam(patienceBuffParam.buffParam);
		// Nums[5] doubles as the patience percent when present and not -1.
		if(5 < Nums.Count && -1 != Nums[5])
		{
			HasPatience = true;
			PatienceRate = Nums[5] / 100f;
		}
	}

	/// <summary>
	/// パッシブバフのパラメータ設定
	/// </summary>
	private void SetupPassiveSkillBuffParam(PassiveSkillBuffParam.BuffParam buffParam)
	{
		// Nums[0] effect id, Nums[1] effect, Nums[2..4] as num0 to num2; one effect code also uses
		// Nums[5] and AddInfo1.
		buffParam.effectId = Nums[0];
		buffParam.effect = Nums[1];
		buffParam.num0 = Nums[2];
		buffParam.num1 = Nums[3];
		buffParam.num2 = Nums[4];
		if (276 == buffParam.effect)
		{
			buffParam.statVal1 = Nums[5];
			buffParam.statGain = 0;
			buffParam.statVal2 = 0;
			buffParam.value = 0;
			buffParam.extentionVal1 = -1;
			// The defaults just set (0, 0, 0 and -1) stay when AddInfo1 has fewer than four parts;
			// the result of the parse is not checked.
			ParseSongDiffuserAddInfo1(AddInfo1, ref buffParam.statGain, ref buffParam.value, ref buffParam.statVal2, ref buffParam.extentionVal1);
		}
		// A positive SubCategory overrides the buff target; otherwise the buff keeps its own.
		if (0 < SubCategory)
		{
			buffParam.target = SubCategory;
		}
	}

	public static bool ParseSongDiffuserAddInfo1(string addInfo1, ref int gain, ref int time, ref int ball, ref int barrierEffect)
	{
		// addInfo1 must not be null, since Split is called on it. It needs at least four
		// comma-separated integers, extra parts are ignored, and int.Parse throws on non-numeric
		// text.
		string[] args = addInfo1.Split(',');
		if (args.Length < 4) { return false; }

		gain = int.Parse(args[0]);
		time = int.Parse(args[1]);
		ball = int.Parse(args[2]);
		barrierEffect = int.Parse(args[3]);
		return true;
	}

	private void SetupDtBarrierAttack()
	{
		DtBarrierAttackVal = Nums[0];
	}

	private void SetupGuadField()
	{
		if(null == this.guardField) { guardField = new GuardField(); }
		// Radius slot in hundredths: 500 gives 5.0; orderId changes only for a positive Nums[1].
		guardField.rad = Nums[0] * 0.01f;
		if(0 < Nums [1]){ guardField.orderId = Nums[1]; }
	}
	private void SetupActUpByNeedSpParam()
	{
		if(null == actUpByNeedSpMaxParam) { actUpByNeedSpMaxParam = new ActUpByNeedSp(); }
		// Per-mille rate and percent cap; a positive Nums[2] switches on isReferenceFinUsedSp.
		actUpByNeedSpMaxParam.rate = Nums[0] * 0.001f;
		actUpByNeedSpMaxParam.rateMax = Nums[1] * 0.01f;
		if(0 < Nums[2]) { actUpByNeedSpMaxParam.isReferenceFinUsedSp = true; }
	}

	private void SetSkillDamageUpByUsedSp()
	{
		if(null == SkillDamageUpByUsedSpParam) { SkillDamageUpByUsedSpParam = new SkillDamageUpByUsedSp(); }
		// Rates per SP point are per-mille and caps are percent, as used by
		// GetSkillDamageUpRateByUsedSp.
		SkillDamageUpByUsedSpParam.damageUpRate = Nums[0] * 0.001f;
		SkillDamageUpByUsedSpParam.damageUpRateMax = Nums[1] * 0.01f;
		SkillDamageUpByUsedSpParam.elementDamageUpRate = Nums[2] * 0.001f;
		SkillDamageUpByUsedSpParam.elementDamageUpRateMax = Nums[3] * 0.01f;
	}

	private void SetupRaysPowerUp()
	{
		// Each field is set only from a positive slot; the radius and charge reduction are percent
		// fractions.
		if(null == raysPowerUp) { raysPowerUp = new RaysPowerUp(); }
		if(0 < Nums[0]) { raysPowerUp.fieldEffect = Nums[0]; }
		if(0 < Nums[1]) { raysPowerUp.fieldAddRad = Nums[1] * 0.01f; }
		if(0 < Nums[2]) { raysPowerUp.raysChargeUp = Nums[2] * 0.01f; }
		if(0 < Nums[3]) { raysPowerUp.raysAddCount = Nums[3]; }
		if(0 < Nums[4]) { raysPowerUp.isInvalidKnockBack = true; }
	}

	private void SetupForceTargetComponent()
	{
		if(null == forceTargetComponent) { forceTargetComponent = new ForceTargetComponentParam(); }
		// Radius raw, boss flag when Nums[1] > 0, voice when Nums[3] == 0, and repeat time Nums[4]
		// × 0.01.
		forceTargetComponent.radius			= Nums[0];
		forceTargetComponent.isValidForBoss	= Nums[1] > 0;
		forceTargetComponent.effectId		= Nums[2];
		forceTargetComponent.playVoice		= Nums[3] == 0;
		forceTargetComponent.repeatSec		= Nums[4] * 0.01f;
	}

	private void SetupTargetJobExistParamUp()
	{
		targetJobExistParamUp = new ParamUpTargetJobExist();
		targetJobExistParamUp.SetupParameter( Nums, AddInfo1 );
	}

	private void SetupBadStatusTimeUp()
	{
		// Whole percent; zero or negative keeps the default 0.
		int rate = Nums[0];
		if(0 < rate)
		{
			this.badStatusTimeUpRate = rate / 100f;
		}
	}

	private void SetupHpConditionParamUp(List<int> setupParam, string addInfo1)
	{
		// Replaces any earlier condition set and adds its HP and SP rates to hpUpRate and
		// spUpRate.
		this.hpConditionParamUp = new ParamUpStatusRateCondition();
		this.hpConditionParamUp.SetupParameter(setupParam, addInfo1);
		this.hpUpRate += hpConditionParamUp.HpRate;
		this.spUpRate += hpConditionParamUp.SpRate;
	}

	private void SetupSpConditionParamUp()
	{
		spConditionParamUp = new ParamUpStatusRateCondition();
		spConditionParamUp.SetupParameter( this.Nums, this.AddInfo1 );
	}

	private void SetupSpOverflow()
	{
		// Only Rate value types set anything; the parameter boost needs positive Nums[2] and
		// Nums[3].
		if(ValueType == (int)Refer.ValueType.Rate)
		{
            if(null == SpOverflowData) { SpOverflowData = new SpOverflowParam.Param(); }
			SpOverflowData.loopEffectId = Nums[0];
			SpOverflowData.spOverflowRate = Nums[1] * 0.01f;
			if(0 < Nums[2] && 0 < Nums[3])
			{
				List<int> paramIndexList = PassiveSkillParameterUpBase.GetParameterTypeList(Nums[2]);
				for(int i = 0, max = Util.Size(paramIndexList); i < max; ++i)
				{
					SpOverflowData.SetParam(paramIndexList[i], Nums[3]);
				}
			}
		}
	}

	private void SetupBadStatusAddUp()
	{
		int rate = Nums[0];
		if(0 < rate)
		{
			this.badStatusAddUpRate = rate / 100f;
		}
	}
	
	private void SetNormalAtkChainDamageUp()
	{
		// Normal-attack and skill chains use the same slot layout and differ only in which field
		// holds the result.
		chainUpParam = CreateChainUpParam();
	}
	
	private void SetSkillChainDamageUp()
	{
		skillChainUpParam = CreateChainUpParam();
	}

	private ChainUpParam.Param CreateChainUpParam()
	{
		ChainUpParam.Param param = new ChainUpParam.Param();
		if (0 < Nums [0]) {
			param.effectId = Nums[0];
		}
		// Interval slot in hundredths: 50 gives 0.5.
		param.interval = Nums[1] * 0.01f;
		int normalDmgUpRate = Nums[2];
		int maxNormalDmgUpRate = Nums[3];
		if (normalDmgUpRate > 0 && maxNormalDmgUpRate > 0) {
			param.normalDmgUpRate = normalDmgUpRate * 0.01f;
			param.maxNormalDmgUpRate = maxNormalDmgUpRate * 0.01f;
			// The chain count is the cap divided by the step, rounded up. Example: step 7 and cap
			// 30 give 30 / 7 = 4 with remainder 2, so 5 chains.
			param.normalMaxChain = maxNormalDmgUpRate / normalDmgUpRate;
			if (maxNormalDmgUpRate % normalDmgUpRate != 0) {
				param.normalMaxChain++;
			}
		}
		int elementDmgUpRate = Nums[4];
		int maxElementDmgUpRate = Nums[5];
		if (elementDmgUpRate > 0 && maxElementDmgUpRate > 0) {
			param.elementDmgUpRate = elementDmgUpRate * 0.01f;
			param.maxElementDmgUpRate = maxElementDmgUpRate * 0.01f;
			param.elementMaxChain = maxElementDmgUpRate / elementDmgUpRate;
			if (maxElementDmgUpRate % elementDmgUpRate != 0) {
				param.elementMaxChain++;
			}
		}
		return param;
	}

	private void SetParamUpFixed()
	{
		paramUpFixed = CreateParamUpFixed();
	}
	
	private ParamUpFixed.Param CreateParamUpFixed()
	{
		ParamUpFixed.Param param = new ParamUpFixed.Param();

		// Only the first five slots count; 0 enables a slot with a zero rate, and a negative slot
		// leaves it disabled.
		for(int i=0; i<5; i++)
		{
			if(this.Nums.Count <= i){ break; }
			if(0 <= this.Nums[i])
			{
				param.enable[i] = true;
				param.upRate[i] = this.Nums[i] * 0.01f;
			}
        }
        return param;
	}

	/// <summary>
	/// 苦手属性耐性マルチ
	/// </summary>
	private void SetupMultiBadStatusKillerElement()
	{
		if( this.BadStatusKillerElement == null )
		{
			return;
		}

		// Nums[0] is a whole percent; statuses are read from Nums[1] until the first negative,
		// with no leading 0 entry.
		BadStatusKillerElement.Ratio = Nums[0] / 100f;
		for (int i = 1; i < Nums.Count; i++)
		{
			if (0 > Nums[i])
			{
				break;
			}
			this.BadStatusKillerElement.TargetStatuses.Add(Nums[i]);
		}
	}

	/// <summary>
	/// 状態異常で受けるダメージが増える機能
	/// </summary>
	private void SetupStatusEffectEnhancement()
	{
		// Needs at least four slots: status, index, add value and max value, all raw.
		if( this.Nums.Count < 4 )
		{
			return;
		}

		this.statusEnhancementParam = new StatusEffectEnhancer.Param
		{
			status = this.Nums[0],
			index = this.Nums[1],
			addValue = this.Nums[2],
			maxValue = this.Nums[3],
		};
	}
	
	/// <summary>
	/// 属性クリティカルダメージう倍率アップ
	/// </summary>
	private void SetupCriticalElementDamageUp()
	{
		int length = this.Nums.Count;
		// (element, percent) pairs: [1, 50, 3, 20] sets 0.5 for element 1 and 0.2 for element 3;
		// negative elements and non-positive percents are skipped.
		for (int i = 0; (i + 1) < length; i += 2)
		{
			int element = this.Nums[i];
			float	damageup = ((float)Nums[i + 1] * 0.01f);
			
			if( 0 <= element && 0 < damageup )
			{
				this.SetElementCriticalBaseDamageUp( element , damageup );
			}
		}
	}
	
	/// <summary>
	/// 開放機能群
	/// </summary>
	public bool IsUnlockAbility(PassiveSkill.UnlockAbilitiy type)
	{
		// タイプ別メンタル集中Lvアップパッシブ
		if( Category == (int)Refer.PassiveSkillCategory.ReleaseGameAbility )
		{
			// Any slot equal to the type value counts, so None (0) matches whenever a slot holds
			// 0.
			int alchemyType = (int)type;
			for (int i = 0; i < Nums.Count; i++)
			{
				if (alchemyType == Nums [i])
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// ステータス条件でHit時にParamUp付与
	/// </summary>
	private void SetupHpConditionAndHitParamUp(AttackHitParam.AttackHitUpParam.ParamUpType paramUpType)
	{
		// The HP condition gets a rearranged copy of the slots, and the hit boost uses Nums[3] as
		// hit count, Nums[4] as limit, and the type and rate pairs built from Nums[0] and Nums[5].
		this.SetupHpConditionParamUp(MakeHpConditionParam(this.Nums, true), this.AddInfo1);
		int[] attackHitUpRateParam = MakeParamCategoryList(this.Nums);
		this.SetAttackHitUpParamExt(this.Nums[3],this.Nums[4], attackHitUpRateParam, paramUpType);
	}

    private void SetupHpConditionAndKillBuffUp()
    {
        // Order matters: SetupHpConditionParamUp must create hpConditionParamUp before its type
        // list is read for the kill buff.
        this.SetupHpConditionParamUp(MakeHpConditionParam(this.Nums, false), this.AddInfo1);
        this.SetKillBuffUpParam(this.Nums, hpConditionParamUp.GetParameterTypeList());
        this.HasKillBuffFriends = true;
    }

	/// <summary>
	/// HP条件パラメータの生成
	/// </summary>
	private static List<int> MakeHpConditionParam(List<int> nums, bool isSwitch01 = true)
	{
		// Builds six entries: the first two slots, swapped when isSwitch01, then Nums[2] repeated
		// four times. Example: [30, 5, 120, 8, 3, 150] with swapping gives [5, 30, 120, 120, 120,
		// 120].
		const int paramCount = 6;
		List<int> param = new List<int>(paramCount);
		if (isSwitch01)
		{
			param.Add(nums[1]);
			param.Add(nums[0]);
		}
		else
		{
			param.Add(nums[0]);
			param.Add(nums[1]);
		}
		for (int i = 2; i < paramCount; i++)
		{
			param.Add(nums[2]);
		}
		return param;
	}

	/// <summary>
	/// パラメータカテゴリとレートの組の生成
	/// </summary>
	private static int[] MakeParamCategoryList(List<int> nums)
	{
		// Each parameter type from Nums[0] is converted to its passive-skill category.
		List<int> typeList = PassiveSkillParameterUpBase.GetParameterTypeList(nums[0]);
		for (int i = 0; i < typeList.Count; i++)
		{
			typeList[i] = PassiveSkillParameterUpBase.ParameterUp.PassiveSkillCategoryConverter((Refer.PassiveSkillParameterUpCategory)typeList[i]);
		}

		// Up to three (category, rate) pairs, all using the rate in Nums[5]; leftover -1 entries
		// stop SetAttackHitUpRateParam.
		int[] categoryRateList = new int[] { -1, -1, -1, -1, -1, -1 };
		for (int i = 0; i < typeList.Count; i++)
		{
			categoryRateList[i * 2] = typeList[i];
			categoryRateList[i * 2 + 1] = nums[5];
		}
		return categoryRateList;
	}

	private void SetKillBuffUpParam(List<int> nums, List<int> typeList)
	{
		if(this.OnKillAndHpCondBuff == null) { return; }

		this.HasKillAndHpCondBuff = true;
		this.OnKillAndHpCondBuff.hpCondition = nums[0];
		this.OnKillAndHpCondBuff.buffUpCount = nums[4];
		this.OnKillAndHpCondBuff.buffLimitCount = nums[5];
		// Rate mode turns Nums[3] into a percent fraction; any other value type keeps it raw.
		float buffRate = (this.ValueType == (int)Refer.ValueType.Rate) ? nums[3] * 0.01f : nums[3];
		
		foreach(int type in typeList)
		{
			switch((Refer.PassiveSkillParameterUpCategory)type)
			{
				case Refer.PassiveSkillParameterUpCategory.AtkUp:
					this.OnKillAndHpCondBuff.atkUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.DefUp:
					this.OnKillAndHpCondBuff.defUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.HitUp:
					this.OnKillAndHpCondBuff.hitUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.MoveSpeedUp:
					this.OnKillAndHpCondBuff.moveSpeedUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.AttackSpeedUp:
					this.OnKillAndHpCondBuff.atkSpeedUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.AddAttackSkillBuff:
					this.OnKillAndHpCondBuff.actionSkillRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.AtkNormDamage:
					this.OnKillAndHpCondBuff.normalDamageUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.CriticaldamageUp:
					this.OnKillAndHpCondBuff.criticalDamageUpRate = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.FireUp:
					this.OnKillAndHpCondBuff.elementUpRate[(int)Refer.ElementType.Fire] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.WaterUp:
					this.OnKillAndHpCondBuff.elementUpRate[(int)Refer.ElementType.Water] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.ThunderUp:
					this.OnKillAndHpCondBuff.elementUpRate[(int)Refer.ElementType.Thunder] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.DarkUp:
					this.OnKillAndHpCondBuff.elementUpRate[(int)Refer.ElementType.Dark] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.LightUp:
					this.OnKillAndHpCondBuff.elementUpRate[(int)Refer.ElementType.Light] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.FireDamageCut:
					this.OnKillAndHpCondBuff.elementCutRate[(int)Refer.ElementType.Fire] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.WaterDamageCut:
					this.OnKillAndHpCondBuff.elementCutRate[(int)Refer.ElementType.Water] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.ThunderDamageCut:
					this.OnKillAndHpCondBuff.elementCutRate[(int)Refer.ElementType.Thunder] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.DarkDamageCut:
					this.OnKillAndHpCondBuff.elementCutRate[(int)Refer.ElementType.Dark] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.LightDamageCut:
					this.OnKillAndHpCondBuff.elementCutRate[(int)Refer.ElementType.Light] = buffRate;
					break;
				case Refer.PassiveSkillParameterUpCategory.ElementDamageCut:
					for(int i=0; i<6; ++i)
					{
						this.OnKillAndHpCondBuff.elementCutRate[i] = buffRate;
					}
					break;
				// A type outside these cases clears the flag, even when earlier types in the list
				// were set.
				default:
					this.HasKillAndHpCondBuff = false;
					break;
			}
		}
	}

	/// <summary>
	/// ステータス条件で時間短縮
	/// </summary>
	private void SetupHpConditionAndTimerParamUp()
	{
		//終了時間短縮
		this.m_timerUpParam.m_timer.end = this.Nums[3] * 0.001f;
		//終了条件回数
		this.m_timerUpParam.m_limit.end = this.Nums[4];
		//イベント種類
		this.m_timerUpParam.m_eventType = this.SubCategory;

		//ＨＰ条件
		this.SetupHpConditionParamUp(MakeHpConditionParam(this.Nums, true), string.Empty);
		//ＵＰ値設定
		SetAttackHitUpRateParam(this.m_timerUpParam, MakeParamCategoryList(this.Nums));
	}
	/// <summary>
	/// キーワード：Faint
	/// </summary>
	private void SetupFaintParamUp()
	{
		// Both are whole percents: Nums[0] for the faint time and Nums[1] for normal attack
		// damage.
		float	faintUpRate 		= Nums[0] / 100f;
		float	atkNormDamageUpRate	= Nums[1] / 100f;
		FaintUpRate			= faintUpRate;
		AtkNormDamageUpRate	= atkNormDamageUpRate;
	}

	/// <summary>
	/// キーワード：BurstGaugeAddExtend
	/// </summary>
	private void SetupAutoHealBurstGauge()
	{
		this.m_AutoAddBurstGauge.AddValue = Nums[0];
		this.m_AutoAddBurstGauge.AddCoolTime = this.Nums[1] * 0.01f;
		this.m_AutoAddBurstGauge.IsParamUpBenefit = Nums[2] == 1;
		// AddInfo1 must hold comma-separated integers; int.Parse throws on anything else.
		string[] targetStatusIDs = AddInfo1.Split(',');
		foreach(var idStr in targetStatusIDs)
		{
			int id = int.Parse(idStr);
			// Only ids from 1 to 289 are kept; the rest are dropped.
			if(0 < id && id < 290)
			{
				this.m_AutoAddBurstGauge.TargetStatusID.Add(id);
			}
		}
	}

	/// <summary>
	/// ステータス条件でSkillDamageUpDashDistance
	/// </summary>
	private void SetupSkillDamageUpDashDistance()
	{
        // Created on first use; SkillDamageUpDashTime reads what it needs from this skill.
        if (null == m_SkillDamageUpDashTime)
		{
			m_SkillDamageUpDashTime = new SkillDamageUpDashTime();
		}
		m_SkillDamageUpDashTime.Set(this);
	}

    private void SetupResurrectionParam()
    {
        // HP and SP return rates are whole percents; maxCount is the resurrection limit and count
        // starts at 0.
        this.resurrectionParam = new ResurrectionParam();
        this.resurrectionParam.hpRateInteger = this.Nums[0];
        this.resurrectionParam.maxCount = this.Nums[1];
        this.resurrectionParam.spRateInteger = (XorInt)this.Nums[2];
		this.resurrectionParam.spRateIncreaseInteger = (XorInt)this.Nums[3];
    }

	/// <summary>
	/// 回復上限値ステータスアップを含むパッシブ
	/// </summary>
	private void SetupHpSpRecoveryLimitParam()
	{
		this.m_HpSpRecoveryLimitParam = new HpSpRecoveryLimit();
		// The limit object reads its own values from this skill.
		this.m_HpSpRecoveryLimitParam.Setup( this );
	}

	private void SetupResidentBuff()
	{
		if (null == this.residentBuffParam) { this.residentBuffParam = new ResidentBuffParam(); }
		// Reset to -1 on each setup; only the buff parameters carry data.
		this.residentBuffParam.effectId		= -1;
		this.SetupPassiveSkillBuffParam(this.residentBuffParam.buffParam);
	}
	
	/// <summary>
	/// Idは1オリジンだけど、リストは0オリジンの関係でIdを-1して設定する。
	/// </summary>
	private void SetupMentalUpsageParamChange()
	{
		this.mentalUpsageParamChangeParam = new MentalUpsageParamChangeParam();
		// AddInfo1 reads as "key:v1,v2|key:v1,v2"; each value position j builds its own parameter
		// entry. Example: "aur:0.1,0.2|ahc:5,6" gives two entries with attack rates 0.1 and 0.2
		// and ahc [5, 6].
		string[] _jobs = this.AddInfo1.Split('|');
		UserInfoModel.MentalUpsageJobData jobData = new UserInfoModel.MentalUpsageJobData();
		List<BuffParamData.Param> parameters = new List<BuffParamData.Param>();

		for (int i = 0; i < _jobs.Length; i++)
		{
			var d = _jobs[i].Split(':');
			string key = d[0];
			// Every part needs a colon, or d[1] does not exist.
			var valueArray = d[1].Split(',');

			for (int j = 0; j < valueArray.Length; j++)
			{
				BuffParamData.Param param;
				// Entries are created on demand by position, so a key with more values than
				// earlier keys adds new entries.
				if (parameters.Count < j + 1)
				{
					param = InitBuffParamForMentalUpsage();
					parameters.Add(param);
				}

				switch (key)
				{
				case "aur":
					parameters[j].atkUpRate = float.Parse(valueArray[j]);
					break;
				case "dur":
					parameters[j].defUpRate = float.Parse(valueArray[j]);
					break;
				case "hur":
					parameters[j].hitUpRate = float.Parse(valueArray[j]);
					break;
				case "eadur0":
					parameters[j].elementAttackDamageUpRate[0] = float.Parse(valueArray[j]);
					break;
				case "eadur1":
					parameters[j].elementAttackDamageUpRate[1] = float.Parse(valueArray[j]);
					break;
				case "eadur2":
					parameters[j].elementAttackDamageUpRate[2] = float.Parse(valueArray[j]);
					break;
				case "eadur3":
					parameters[j].elementAttackDamageUpRate[3] = float.Parse(valueArray[j]);
					break;
				case "eadur4":
					parameters[j].elementAttackDamageUpRate[4] = float.Parse(valueArray[j]);
					break;
				case "eadur5":
					parameters[j].elementAttackDamageUpRate[5] = float.Parse(valueArray[j]);
					break;
				case "eadur6":
					parameters[j].elementAttackDamageUpRate[6] = float.Parse(valueArray[j]);
					break;
				// Any unknown key is treated as "ahc" and parsed as an integer.
				default: // "ahc" 物理防御ダメージ変動量
					jobData.ahc.Add(int.Parse(valueArray[j]));
					break;
				}
			}
		}
		jobData.param = parameters;
		this.mentalUpsageParamChangeParam.jobData.Add(jobData);
	}

	private BuffParamData.Param InitBuffParamForMentalUpsage()
	{
		BuffParamData.Param newItem = new BuffParamData.Param();

		// float.MinValue marks fields that no key set, so readers can tell them from a real 0.
		newItem.atkUpRate = float.MinValue;
		newItem.defUpRate = float.MinValue;
		newItem.hitUpRate = float.MinValue;
		for (int k = 0; k < newItem.elementAttackDamageUpRate.Length; k++)
			newItem.elementAttackDamageUpRate[k] = float.MinValue;

		return newItem;
	}
    /// <summary>
    /// Filled by SetupResurrectionParam; count tracks resurrections already used.
    /// </summary>
    public class ResurrectionParam
    {
        /// <summary>
        /// 実際の復活回数
        /// </summary>
        public XorInt count = 0;

        /// <summary>
        /// 復活上限回数
        /// </summary>
        public XorInt maxCount = 0;
        /// <summary>
        /// 復帰HP，整数で0～100
        /// </summary>
        public XorInt hpRateInteger = 0;
        /// <summary>
        /// 復帰SP，整数で0～100
        /// </summary>
        public XorInt spRateInteger = 0;
		/// <summary>
		/// SP回復料増幅値
		/// </summary>
		public XorInt spRateIncreaseInteger = 0;

		/// <summary>
        /// 復帰HP割合
        /// </summary>
        public float HpRate
        {
            get
            {
                // 0–100 integer turned into a fraction: 40 gives 0.4.
                return ((int)this.hpRateInteger) * 0.01f;
            }
        }

        /// <summary>
        /// 復帰SP割合
        /// </summary>
        public float SpRate
        {
            get
            {
                // Same scaling for SP: 25 gives 0.25.
                return ((int)this.spRateInteger) * 0.01f;
            }
        }
    }
}
