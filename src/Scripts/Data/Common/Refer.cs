public class Refer
{
	public enum AbnormalState
	{
		None,
		Flame,
		Slow,
		Shock,
		Poison,
		Dark,
		Freeze,
		SpPoison,
		Sleep,
		Confusion,
		DevilFreeze,
		ChocolateCovered,
		HpSpControl,
		DispelSeal,
		Infect,
		Stickiness,
		Conversion,
		SkillBan,
		TimeScale,
		TimeStop,
		ActionCancel,
		SuperiorSleep,
		SuperiorFlame,
		DontMove,
		LockOn,
		Dominant,
		SuperiorFaint,
		SuperiorPoison,
		WeakAbnormalState = 999,
		DebuffAtkDown = 1000,
		DebuffDefDown,
		DebuffAllElementDown,
		DebuffSprDown,
		DebuffAllStatusDown,
		DebuffParamDown,
		DebuffHealEnhanceBlock,
		DebuffWeakBlockDown,
		WeakDebuffState = 9999
	}

	public enum ActionSkillCategory
	{
		NearAttack,
		FarAttack,
		Reinforcement,
		Heal,
		ThrowAttack,
		AlwaysHitAttack,
		OperationAttack,
		NonAlert,
		ChangeForm,
		NearAttack_FarAttack,
		AlwaysHitKnockDownAttack,
		AlwaysHitKnockDownAttackOnMode
	}

	public enum ActionSkillType
	{
		None,
		SpecialCutIn1,
		SpecialCutIn2,
		PrefabCutIn1,
		PrefabCutIn2
	}

	public enum ActionType
	{
		None,
		NormalAttack,
		SpecialAttack,
		ActionAttack,
		AdventureAttack,
		MonsterAttack = 100
	}

	public enum AdventureSkill
	{
		None,
		FookShot,
		AimToTarget = 7,
		Reaction = 9,
		Snipe = 14,
		SummonMonster = 17,
		AimToTargetAutoStart = 18
	}

	public enum AttackTarget
	{
		All,
		Myself,
		Friend,
		FriendWithoutMyself,
		AllWithoutMyself,
		Enemy,
		FriendAndReservesWithoutMyself,
		StageObject = 100,
		PlacementObject
	}

	public enum AvoidGimmickType
	{
		None,
		All,
		LavaMarsh,
		PoisonMarsh,
		WeakeningMarsh,
		Max
	}

	public enum BatonTouchConditionType
	{
		None,
		HpLower,
		BadStatus,
		DebuffStatus,
		BasicEnhanceStatusCount
	}

	public enum BlockType
	{
		None,
		Perfect,
		Flame,
		Water,
		Thunder,
		Dark,
		Light,
		Fat,
		Extreme,
		SquareRoot,
		IgnoreChangeBlockType
	}

	public enum BoostCategory
	{
		None,
		Type1_Exp,
		Type1_Money,
		Type1_Soul,
		Type2,
		Type3,
		Type1_Rune
	}

	public enum BuildingCategory
	{
		Resource,
		Laboratory,
		House,
		TrainingField,
		Decoration,
		Obstacle
	}

	public enum BuildingResourceType
	{
		None,
		Money,
		Soul
	}

	public enum BuildingSubCategory
	{
		None,
		Decoration = 400,
		Statue
	}

	public enum BulletType
	{
		Arrow,
		EriminateBluster,
		MysticSymphony,
		MiniDragonFire,
		DeathFrowerPoison,
		MagicBullet,
		ThroughBullet,
		InductionMagic,
		ShizukuResidual,
		SpiderWeb,
		VArrow,
		ThunderCannon,
		FireArrow,
		IceArrow,
		ThunderArrow,
		FireCannon,
		IceCannon,
		MeteorStrike,
		WindGodBreath,
		SlowArrow,
		StrongAttackArrow,
		SkillArrow,
		PoisonArrow,
		ShockArrow,
		SkeletonArrow,
		StrongAttackMagicBullet,
		BubbleBom,
		Buffer1,
		Buffer2,
		EnemyMagicBullet,
		EnemyBeam,
		EnemyBom1,
		EnemyBom2,
		EnemyBom3,
		MachineGun,
		Rocket,
		StarShot,
		StrikeJavelin,
		EnemyMagicBulletIce,
		EnemyMagicBulletThunder,
		StardustShot,
		Null,
		StardustShot2,
		HoveringSaw,
		PumpkinBomb,
		Tornado,
		TornadoW1,
		TornadoW2,
		TornadoRound,
		WillowispRound,
		Senbonzakura,
		Sangeadazakura,
		SoulCutter,
		BulletDrop,
		BulletSeparate,
		SparkingOrbit,
		Senbonzakura1,
		Senbonzakura2,
		ElectricBall,
		KumaTheBomb,
		BeamBullet,
		EriminateBluster_red,
		PoisonNeedle,
		Max
	}

	public enum CardType
	{
		None,
		Male,
		Famale,
		Rune,
		Soul
	}

	public enum ChangerSubType
	{
		None,
		Beast,
		Bird,
		Humanoid,
		Dragon,
		Humanoid_S
	}

	public enum CharacterType
	{
		Player,
		Low = 0,
		Middle,
		Boss,
		EnemyPlayer,
	}

	public enum CheckStatusParamUpCategory
	{
		AtkUp = 2,
		DefUp,
		HitUp,
		DamageOff = 7,
		Absorption = 8,
		Regeneration = 10,
		SpOff = 11,
		AttackSkillBuff = 14,
		SpRegen = 15,
		ElementFire = 20,
		ElementWater,
		ElementThunder,
		AttackSpeedUp = 24,
		ElementDark,
		ElementLight,
		MoveSpeedUp = 35,
		SensorRadiusUp,
		ReduceChargeTime = 75,
		CriticalDamageUp,
		AtkNormDamage = 10000,
		BadStatusBlock,
		AbsorptionAS,
		AbsorptionNormal,
		DownStatusBlock,
		ElementDamageCut,
		ElementAllDamageCut
	}

	public enum DefaultSettingAction
	{
		win,
		changeAppear,
		changeReturn,
		rolling,
		swing,
		emotion1,
		emotion2,
		emotion3,
		emotion4,
		emotion5,
		emotion6,
		normalAttack1,
		normalAttack2,
		normalAttack3,
		normalAttack4,
		normalAttack5,
		normalAttack6,
		normalAttack7,
		normalAttack8,
		normalAttack9,
		normalAttack10,
		normalAttack11,
		normalAttack12,
		normalAttack13,
		normalAttack14,
		normalAttack15,
		normalAttack16,
		normalAttack17,
		normalAttack18,
		normalAttack19,
		normalAttack20,
		specialAttack1,
		specialAttack2,
		specialAttack3,
		specialAttack4,
		specialAttack5,
		specialAttack6
	}

	public enum DefaultSettingMotion
	{
		damage,
		blast,
		death,
		stun,
		changeAppear,
		changeReturn,
		idle,
		walk,
		run,
		rolling,
		wake,
		chargeIdle,
		chargeWalk,
		winCamera,
		skillIdle,
		skillWalk,
		canonStart,
		canonLoop,
		canonEnd,
		spaIn,
		spaLoop,
		advHookShot,
		advHookShotPulled,
		advShooting,
		advThrow,
		advCarryIdle,
		advCarryWalk,
		advCarryRun,
		mountableBallistaIdle,
		mountableBallistaPull,
		mountableBallistaShoot,
		advCarryPlace,
		inn1,
		inn2,
		inn3,
		idleTown,
		walkTown,
		runTown,
		evolStart,
		evolLoop,
		secondEvolStart,
		secondEvolLoop,
		gachaCut2After,
		gachaStart,
		gachaLoop,
		gachaCamera,
		gachaRuneStart,
		gachaRuneLoop,
		gachaRuneCamera,
		gachaMultiRuneStart,
		gachaMultiRuneLoop,
		gachaMultiRuneCamera,
		exploreDeparture1,
		exploreDeparture2,
		exploreDeparture3,
		exploreDeparture4,
		exploreEnd1,
		exploreEnd2,
		exploreEnd3,
		inn0,
		mountableCarIdle,
		mountableCarRun,
		dash,
		mountableFloatRingIdle,
		mountableFloatRingRun,
		mountableObjectJump,
		advancedJobStart,
		advancedJobLoop,
		mountableBoatIdle,
		mountableBoatRun,
		mountableBoatJump,
		skillIdle2,
		skillWalk2,
		chargeIdle2,
		chargeWalk2,
		jumpStart,
		jumpLoop,
		jumpEnd,
		jetCannonLoop
	}

	public enum DefaultSettingOther
	{
		SkillChargeShotBulletId,
		SkillChargeShotBulletSpeed,
		GaugeSkillMaxVal,
		GaugeSkillTime,
		GaugeSkillCancelTime,
		GaugeSkillFinishBurstBulletId,
		RunningTime,
		StandComboSpeedRate,
		BackStepJudgeAngle,
		GaugeSkillTriggerType,
		StatusGainAddRate,
		StatusTimeAddRate,
		ChargeReduceTime,
		GaugeSkillType,
		IsEnableReduceCharge,
		ChargeDamageDead
	}

	public enum ElementType
	{
		None,
		Fire,
		Water,
		Thunder,
		Dark,
		Light,
		MAX
	}

	public enum EmotionType
	{
		Handwaving,
		Bowing,
		Banzai,
		HighFive,
		Dogeza,
		Distress
	}

	public enum EnemyStageParam
	{
		None,
		InvalidIntersperseHate,
		FirstImmobile,
		DeathNoEffect,
		DeathNoRemove,
		ChangeDefenceTarget,
		ActingSkillPlayerTarget
	}

	public enum EventType
	{
		None,
		TwoStar,
		ThreeStar,
		FourStar,
		Memorial,
		Quest,
		Max
	}

	public enum GuildTreeType
	{
		StatusUp = 1,
		QuestBonus
	}

	public enum HandicapType
	{
		None,
		HpGainDown,
		SpGainDown,
		ParameterDown,
		ReverseHeal,
		Max
	}

	public enum ItemType
	{
		None,
		Card,
		Gold,
		Soul,
		Other1,
		Crystal,
		Weapon,
		TownDecoration,
		Item,
		PassiveItem = 20,
		Sp = 100,
		Hp,
		SpecialTreasure = 200,
		EventPoint,
		RandomDropAccessory = 204
	}

	public enum LeaderSkillCategory
	{
		AttackUp,
		DefenceUp,
		HitUp,
		AgiUp,
		HealUp,
		SoulUp,
		GoldUp,
		BuildingEffectUp,
		ElementFireUp,
		ElementWaterUp,
		ElementThunderUp,
		SpHealUp,
		AttackSpeedUp,
		ElementDarkUp,
		ElementLightUp,
		AttackUpMoreTribe,
		HealUpMoreTribe,
		DefenceUpMoreTribe,
		HitUpMoreTribe,
		HpUpMoreTribe,
		SpUpMoreTribe,
		ElementUpMoreTribe,
		RankExpUp,
		SPOff,
		MoveSpeedUp,
		ActionSkillUp,
		BadStatusAddUp,
		CriticalDamageUp,
		BattlePointAndRankExpUp,
		BuffTimeUp,
		AllElementUp,
		ExpUpAndAttackUp,
		ActSkillCategoryUp,
		MoveSpeedUpAndAttackSpeedUp,
		BaseParamUp,
		TargetEventTypeParamUp,
		GoldSoulBpExpUp,
		HpUpTargetType,
		DebuffAddUp,
		TargetTypeDamageUp,
		PartyConditionUp,
		ChargeParamUp,
		TargetEventTypeParamUpExt,
		TargetEventTypeElementCut,
		BadStatusBlock,
		DamageUpAndDamageTakenDown
	}

	public enum LeaderSkillElementUpType
	{
		Normal,
		ActionSkill,
		All
	}

	public enum LeaderSkillTargetType
	{
		AllMember,
		Swordsman,
		Boxer,
		Axeman,
		Spearman,
		Archer,
		Sorcerer,
		DoubleSwordsman,
		Rider,
		Changer,
		Berserker,
		RuneSaber
	}

	public enum MonsterHpGaugeType
	{
		None,
		MonthlyBoss,
		EndPoint,
		EndPoint4,
		MultiGauge
	}

	public enum MonsterRaceType
	{
		None,
		Devil,
		Eidolon,
		MagicalCreature,
		Nature,
		Dragon,
		ArmorShell,
		Material,
		Musha = 50,
		Chaguma,
		Demon,
		Chimera,
		HotSpring,
		Suite,
		Knight,
		Metal,
		Bat,
		Tamer,
		Carstone,
		Flame = 101,
		Aqua,
		Thunder,
		Dark
	}

	public enum MonsterSpecialActionType
	{
		None,
		Fat
	}

	public enum MotionType
	{
		Attack = 1,
		Skill
	}

	public enum ParameterType
	{
		Atk = 1,
		Hit,
		Agi,
		Sp,
		Hp,
		Def
	}

	public enum PassiveSkillCategory
	{
		HpUp,
		SpUp,
		AtkUp,
		DefUp,
		HitUp,
		StatusBlock,
		AttributeBlock,
		DamageOff,
		Absorption,
		Counter,
		Regeneration,
		SpOff,
		ConditionBuff,
		Patience,
		AttackSkillBuff,
		SpRegen,
		ReserveEnhancing,
		Guard,
		InstantDeath,
		PreventStatusAilments,
		ElementFire,
		ElementWater,
		ElementThunder,
		RaceKiller,
		AttackSpeedUp,
		ElementDark,
		ElementLight,
		AddHateBoost,
		SpLeak,
		BuffTimeUp,
		HealUp,
		SpoilParam,
		StatusAilmentBuff,
		StatusAilmentBuffDown,
		TribeGroupUp,
		MoveSpeedUp,
		SensorRadiusUp,
		BadStatusKiller,
		KillGain,
		ShieldUp,
		MultiConditionBuff,
		KillGuilty,
		LoneWolf,
		KillBuffUp,
		KillBuffDown,
		Penetrate,
		BuffCaster,
		ShieldSPRUp,
		CondSPOff,
		JobGroupUp,
		ActionSPRUp,
		CounterSPRUp,
		CondActionSkillBuff,
		CondRegen,
		MultiBadStatusKiller,
		CounterSpRecover,
		KillSpecialBuffUp,
		BuffBoost,
		ActSkillCategoryBuffUp,
		KillElementUp,
		ChargeUp,
		HpSpRatioUp,
		BackAttackDamageUp,
		CounterAttackDamageUp,
		ParameterDown,
		SpecialParamDown,
		StatusSkillUp,
		AttackSPRUp,
		DamageOffWhileFlying,
		CounterBuff,
		ParameterUpWithChara,
		ParameterUpBuffNumBoost,
		CounterTimeUp,
		SpDistribute,
		EffectPerCharacterType,
		ReduceChargeTime,
		CriticalDamageUp,
		ElementMultiple,
		JustGuardRecover,
		IntervalKillGain,
		ShieldLevelBuffBoost,
		ReduceComboCharge,
		ParameterUpOnDamage,
		CondNrmAtkDamageUpHp,
		CondReduceChargeTime,
		SpecialAttackSPRUp,
		OnActionSkillBuffUp,
		OnActionSkillBuffUp2,
		ReleaseChargeLevelForBow,
		DistanceAmplification,
		SpeedParameterUp,
		ParameterUpWithChange,
		ChangeAbsorption,
		ChangeSPRUp,
		ChangeSPOff,
		PartyKillBuffUp,
		PartyIntervalKillGain,
		SpBurstActionSkillBuff,
		SpecialDamageOff,
		AttackHitRecover,
		CriticalHitOccurrenceUp,
		AttackHitUpParam,
		DamageUpLvGap,
		CheckStatusParamUp,
		AxePursuitBuff,
		DoubleSwordPursuitBuff,
		JustGuardSuccessBuff,
		StartUpBuff,
		OnFriendDeathBuffUp,
		OnFriendDeathBuffUpExt,
		AvoidGimmick,
		RankExpUp,
		GoldUp,
		SoulUp,
		RuneUp,
		BattlePointUp,
		FriendlyUp,
		DtBarrierAttack,
		StatusBlockCount,
		PatienceBuff,
		GuardField,
		AttackHitUpParamExt,
		ParameterUpWithTargeJob,
		ParameterUpWithTargetChara,
		AddEffectToSkill,
		ParameterUpWithTargetEventType,
		ParameterUpWithTargetTribeType,
		KillerBoost,
		SpecialActionDamageSPRUp,
		ParameterUpWithSpRate,
		RaysPowerUp,
		MultiCondStatusParamUp,
		ForceTargetShield,
		BadStatusTimeUp,
		TargetJobExistUp,
		HpConditionParamUp,
		SpOverflow,
		BadStatusAddUp,
		NormalAtkChainDmageUp,
		SpConditionParamUp,
		SkillChainDamageUp,
		AttackHitBuff,
		ElementConditionParamUp,
		ElementDamageUpToBadStatus,
		StatusEffectEnhancement,
		CriticalElementDamageUp,
		SpGainDown,
		UnlockAbilitiy,
		ChargeParamUp,
		SummonMonster,
		ForceTargetBerserkerStartAttack,
		HPSPRegenEx,
		HPConditionAndHitParamUp,
		FaintParamUp,
		WeapoTypeConditionParamUp,
		BurstParamUp,
		ChargeLevelDamageUp,
		HPConditionAndCounterParamUp,
		AlwaysHitAndStatusBlock,
		HPConditionAndTimerParamUp,
		ParamUpFixed,
		RuneDriveConditionParamUp,
		RuneDriveParamUp,
		InvincibleDash,
		SkillDamageUpDashTime,
		FeverParamUp,
		AutoAddBurstGaugeMentalConcentration,
		SpellBurstParamUp,
		Resurrection,
		StartUpSp,
		BuffAndSkillCoolTime,
		HpSpRecoveryLimit,
		CounterSlashBuff,
		DeleteFieldBullet,
		SkillDamageUpByUsedSp,
		BurstTimeExtend,
		ResidentBuff,
		HpConditionAndUseSkillParamUp,
		AdvancedLancerShieldLevel,
		MentalUpsageParamChange,
		HpConditionAndKillBuffUp
	}

	public enum PassiveSkillParameterUpCategory
	{
		AtkUp = 11,
		DefUp,
		HitUp,
		MoveSpeedUp,
		AttackSpeedUp,
		DamageOff,
		SpOff,
		AttackSkillBuff,
		AddAttackSkillBuff,
		AtkNormDamage,
		FireUp,
		WaterUp,
		ThunderUp,
		DarkUp,
		LightUp,
		SensorRadiusUp,
		ReduceChargeTime,
		CriticaldamageUp,
		BadStatusBlock,
		HpUp,
		SpUp,
		FireDamageCut,
		WaterDamageCut,
		ThunderDamageCut,
		DarkDamageCut,
		LightDamageCut,
		ElementDamageCut,
		ComboChargeReduce,
		AbsorptionRate,
		AbsorptionRateAS,
		AbsorptionRateNormal,
		AllBadStatusBlock,
		ComboChargeCutRate,
		CounterTimeExtend,
		AllDebuffStatusBlock,
		BurstGaugeGainUp,
		AtkNormalElementDamageUp,
		HpRegen,
		SpRegen,
		AtkAllElementDamageUp,
		AtkActionElementDamageUp,
		AllAttackCritical,
		HpOverflow,
		DeleteFieldBullet,
		SpecialActionDamageSPRUp,
		BurstTimeExtend
	}

	public enum PlayerOrMonster { Player, Monster, Object }

	public enum QuestAISystemStageEvent
	{
		None,
		DefenceCarryingForTimeLate,
		DefenceCarryingTargetToGoal
	}

	public enum QuestBonusType
	{
		Bp = 1,
		Soul,
		Money,
		Exp,
		Love
	}

	public enum QuestGameType
	{
		None,
		TimeAttack,
		ScoreAttack,
		TowerAttack,
		Racing,
		InfiniteDungeon,
		TowerTimeAttack,
		DefenceScoreAttack,
		TrialQuest,
		HitScoreAttack,
		Raid,
		Sneak,
		DestroyNumScoreAttack,
		MonthlyBoss,
		DestroyNumTimeAttack,
		MonthlySeriesBoss,
		OverkillHitScoreAttack,
		DangerousTimeAttack,
		EventTowerAttack,
		WeaponEnhance,
		DamageAttack
	}

	public enum QuickTimeEventType
	{
		None,
		FlickAll,
		FlickRight,
		FlickLeft,
		FlickUp,
		FlickDown,
		MultyTap,
		SelectionQuiz
	}

	public enum RuneColor
	{
		RedRune = 1,
		OrangeRune,
		YellowRune,
		PurpleRune,
		GreenRune,
		BlueRune
	}

	public enum ShootFollowType
	{
		None,
		Shooter,
		Target
	}

	public enum SkillConditionType
	{
		None,
		ChargeChange,
		Recast,
		BatonTouch,
		CounterSkill,
		StartUp,
		InvalidOnTouch,
		ChangeSkillHpUpper,
		ChangeSkillHpLower,
		ChangeSkillSpUpper,
		ChangeSkillSpLower,
		ChangeSkillSpLower_ChangedOrb,
		CharismaSkill,
		CoolTime,
		AutoSupport
	}

	public enum SpawnTrigger
	{
		None,
		EventTouch,
		TreasureOpen,
		EnemyGroupCrush,
		TimeElapsed,
		TimeElapsedRevival,
		SpawnFromEnemy,
		StageGimmick,
		StageGimmickMultiple,
		PuzzleSwitchBeta,
		PuzzleSwitchGamma,
		FlagSwitch,
		SpecificSwitch,
		EnemyGroupCrushAndTime,
		StageEnemyDestroyRevival
	}

	public enum SpecialActionType
	{
		None,
		Counter,
		ChargeAttack1,
		ChargeAttack2,
		ChargeAttack3,
		ChargeAttack4,
		ChargeAttack5,
		RollingAttack,
		JustAttack,
		JustGuard,
		Avoidance,
		InSkillChargeAttack,
		Guard,
		ComboCharge,
		MovePursuit1,
		MovePursuit2,
		MovePursuit3,
		CounterPursuit1,
		CounterPursuit2,
		AttackInCharge,
		Parry,
		ComboDerive,
		ComboDeriveFinish,
		ShieldField,
		MultiTargetting,
		ComboDeriveAll,
		AccumulationSkillLoop,
		AccumulationSkillFinish,
		MultiSkillTargetting,
		MovePursuit4,
		MovePursuit5,
		MovePursuit6,
		BackStep,
		SwordGuard,
		AdvLancerGuard,
		ShiftAttack1,
		ShiftAttack2,
		ShiftAttack3,
		ShiftAttack4,
		Max
	}

	public enum StageCategory
	{
		Plain,
		Ruin,
		Cave,
		Mountain,
		SteamPunl,
		Sea,
		Forest,
		Castle,
		Beach,
		Town,
		Japan,
		Yggdrasil,
		University,
		Cherry,
		BrownBearSchool,
		DeepSea,
		Desert,
		AreaEvent001,
		Volcano,
		UnusualSpace,
		NOR,
		Element,
		ShareHouse2,
		Atlantis,
		AreaEvent002,
		AreaEvent003,
		Max
	}

	public enum StageObjectScoreKey
	{
		None,
		Time,
		Score
	}

	public enum StageObjectTarget
	{
		Normal,
		Defence,
		Defeat
	}

	public enum Status
	{
		None,
		Poison,
		Sleep,
		Stun,
		SpeedUp,
		SpeedDown,
		Conversion,
		BeeInfest,
		Blast,
		Upper,
		Heal,
		DamageDown,
		DamageReflection,
		Invincible,
		Stealth,
		KnockBack,
		Burning,
		Darkness,
		Stickiness,
		Shock,
		Freeze,
		AtkUp,
		DefUp,
		Regen,
		DrainMyself,
		DrainFriend,
		HitUp,
		StatusRecovery,
		ElementDamageUp,
		AttackDrain,
		Smart,
		DamageCut,
		ShadowClone,
		Destruct,
		SkillBan,
		SpHeal,
		SpDamage,
		ElementUp,
		SpPoison,
		RaceKiller,
		AttackSpeedUp,
		AtkDown,
		DefDown,
		AttackSpeedDown,
		DebuffSpeedDown,
		SpoilParam,
		DamageBarrier,
		ForceTarget,
		RuleNoSkill,
		RuleNoRolling,
		RuleNoRun,
		HealUp,
		AtkUpTimes,
		RaceKillerAdd,
		RuleNoChange,
		DecoyBomb,
		PartyRegen,
		RaceOnly,
		Confusion,
		PartySPRegen,
		RevengeBarrier,
		KRSwordBeam,
		SkillAtkUpTimes,
		DivergenceDamage,
		OrchestraBuff,
		OrchestraAtkBuff,
		OrchestraDefBuff,
		OrchestraSpeedBuff,
		OrchestraAtkSpeedBuff,
		OrchestraDamageCutBuff,
		OrchestraRegen,
		ShadowCloneFunnel,
		Resurrection,
		Transform,
		ShadowCloneRound,
		SimpleRegen,
		SimpleSPRegen,
		StatusBarrier,
		MentalConcentration,
		TransAmSystem,
		ShadowCloneChase,
		CounterAttackBuff,
		Absorption,
		ChangeNormalAttack,
		GenericAbsorption,
		KRStatus1,
		KRStatus2,
		KRStatus3,
		DevilFreeze,
		ShadowCloneFunnelAuto,
		SimultaneousAtkDamage,
		ShadowCloneStand,
		MentalUpsage,
		ReduceChargeTimeBuff,
		DamageUpLvGap,
		SkillSpDownTimes,
		DrainSpMyself,
		DrainSpFriend,
		NogateAttackBarrier,
		ShieldLevelBuff,
		DamageBarrierOfDefence,
		Carrying,
		AbnormalAcumulationGrant,
		ChocolateCovered,
		RoundBullet,
		SummonsMonster,
		DebuffAtkDown,
		DebuffDefDown,
		HpSpControl,
		RuleUseSkill,
		RuleUseRolling,
		RuleUseRun,
		RuleUseChange,
		CriticalAttack,
		MultiBuff,
		ModeChange,
		RuleAnswerTrue,
		RuleAnswerFalse,
		AttackInsideField,
		DebuffAllElementDown,
		DrainCpMyself,
		KRStatus4,
		KRStatus5,
		KRStatus6,
		Destruct2,
		RaceRevengeBarrier,
		DamageBarrierHeal,
		TreasureHunting,
		SuperParamUp,
		PlaceEffectGasBlind,
		PlaceEffectGasDamage,
		NormalAttackDamageUp,
		DamageBarrierLongRange,
		ShadowCloneFunnelAutoDownClear,
		AccumulationDamageBarrier,
		Infect,
		StatusKiller,
		SprUpBuff,
		CriticalUpBuff,
		ShadowCloneFunnelRevise,
		ShowEnemyRegist,
		DistanceAmplificationFar,
		DistanceAmplificationNear,
		EnemyDropBullet,
		ShadowCloneAvatar,
		DoubleSwordPursuitSuccessBuff,
		ShadowCloneOrbStand,
		UseSpRateDamage,
		HpRateDamage,
		FlyBuff,
		DebuffSprDown,
		DangerousDamageBarrier,
		AttackDependOnMAXHP,
		CarryingStyleChange,
		OperateLimitAttack,
		WeaponWeakPointKiller,
		KillerBoost,
		AttackInsideRectField,
		ShadowCloneAutoStand,
		DebuffAllStatusDown,
		ShieldGuard,
		ShootBulletField,
		ShadowCloneLongAtkStand,
		StatusKillerAdd,
		DebuffParamDown,
		DebuffGrant,
		AtkUpDependOnHp,
		SpDamageBarrier,
		ChainDamage,
		ReinforcedInvalidAtk,
		BulletCloneFunnel,
		DefPlusAtk,
		MonsterRegen,
		DebuffHealEnhanceBlock,
		CountdownDeath,
		DefenceChangeDamageBarrier,
		EnemyBarrierBreakAttack,
		AttackRect,
		MultiStatusAffect,
		ShadowCloneFunnelCharge,
		AttackInChargeStand,
		ShootBulletLevelup,
		ChargeShootBullet,
		BarrierCountAtk,
		KRStatus7,
		KRStatus8,
		KRStatus9,
		ExtremeKnockDown,
		ElementBaseUp,
		DebuffWeakBlockDown,
		LevelupAttackRect,
		ShootInChargeStand,
		SkillBall,
		ForceChangeCharacter,
		SingleHit,
		TerrainEffect,
		ElementDamageCut,
		ShadowCloneFunnelDownClear,
		CriticalSingleHit,
		TimeScale,
		ForcedCancelAttack,
		AutoMode,
		ChangeSubWeaponType,
		TimeStop,
		SuperiorSleep,
		ShootVarietyBulletLevelup,
		SpecialStatusUp,
		PopEnemyAttack,
		AttackInAtkChargeStand,
		ShootInAtkChargeStand,
		MentalConcentrationLv2,
		Immortal,
		JobNumPlusAtk,
		CheckStatusDamageUp,
		ChargeAndAutoShootStand,
		ElementDamageUpToBadStatus,
		SuperiorBurning,
		DontMove,
		BerserkGaugeUpBuff,
		SpMax,
		ChargeAndGuardStand,
		UseReserverElement,
		MultiHookShotTarget,
		SoulBoost,
		ChainChaseStand,
		GiantKiller,
		HealOverFlow,
		AvoidByState,
		DeletePumpkinThroughBullet,
		HPOverflowBarrier,
		LockOn,
		SpUnreduced,
		DrainSpMyself2,
		DrainSpFriend2,
		SingleGiantKiller,
		ElementWeakPointKiller,
		ChargeAndAutoAttackAlma,
		StatusKillerRevised,
		Dominant,
		CounterAttack,
		CounterHeal,
		StandbyHeal,
		WeakDebuff,
		BurstGaugeHeal,
		SuperiorFaint,
		StatusBlock,
		ParamUpBuffChargeAttack,
		IgnoreAttack,
		SwordChargeAttackBuff,
		MirageStep,
		BurstComboCharge,
		ShadowCloneChargeChainChase,
		AdvLancerGuardField,
		FlameVeil,
		FlameDiffuser,
		RevengeAttack,
		ShootBulletUnionLevelup,
		VanishPlacementObject,
		TransBurst,
		IgnoreDownInvincible,
		StealStatus,
		BackAttackDamageUp,
		CopyStatus,
		CreateAreaAttack,
		BlockParam,
		CounterVeil,
		CounterDiffuser,
		DrainMyself2,
		DrainFriend2,
		WeaponModelChangeParamUp,
		HpDamageBarrier,
		StatusDownBarrier,
		MoveSpeedScale,
		PropagationAttack,
		RevengeDamageUp,
		BurstTimeExtend,
		SongDiffuser,
		DamageBarrierSkill,
		HitCountParamUp,
		AttractTarget,
		Heal_StageEnemyParam,
		SpDmgProportionalToHpDmg,
		BurstGaugeLimit,
		SameEnemyChainDamageUp,
		QuickRevive,
		BuffNumActUp,
		OrchestraLimitBreak,
		AttackInsideStepUpField,
		SuperiorPoison,
		ComboChargeAccelerator,
		Max
	}

	public enum StyleType
	{
		Normal,
		Change,
		Max
	}

	public enum TimeZone
	{
		Morning,
		Day,
		Evening,
		Night,
		Dark,
		Fushigi,
		Max
	}

	public enum TownBuildingAction
	{
		None,
		CommonAction,
		ShaderChange
	}

	public enum TownDirectionType
	{
		Type0,
		Type1,
		Type2,
		Type3
	}

	public enum TreeType
	{
		Param = 1,
		StatusBlock = 2,
		Combo = 3,
		Passive = 4,
		Action = 5,
		Leader = 6
	}

	public enum TribeType
	{
		Hero = 1,
		Attacker,
		Defense,
		Balance,
		Technical,
		Skill,
		Support,
		Max
	}

	public enum ValueType
	{
		Value,
		Rate,
		DeffenseIgnore,
		MaxHpRateFix,
		NowHpRateFix,
		Rate10,
		AbsoluteHpRate,
		AbsoluteHpRateOnce,
		Fix,
		NoDamageHit
	}

	public enum VoiceType
	{
		DefaultVoice,
		ChangerVoice,
		DiffVoice
	}

	public enum WeaponAttribute
	{
		None,
		Slash,
		Beat,
		Stab,
		Magic,
		MAX
	}

	public enum WeaponSkillCategory
	{
		Attribute,
		EffectAttack,
		EffectGuard,
		StatusUp,
		Chain,
		Critical,
		HpDrain,
		Counter,
		Patience,
		Pinch,
		HpEnough,
		SpSave
	}

	public enum WeaponType
	{
		None,
		Sword,
		Glove,
		Axe,
		Spear,
		Bow,
		Rod,
		DoubleSword,
		RiderLance,
		Orb,
		Berserker,
		RuneSaber,
		MAX
	}

	public enum Weather
	{
		Fine,
		Cloud,
		Rain,
		Snow,
		Magical,
		Evil,
		Max
	}
}
