/*
 * Runs a boss that cycles through three attack modes (sword, fist, vajra), each with its own
 * animations, weapon effects, weapon-attribute defence and summonable enemy cluster. Start builds
 * the modes as a ring (Sword to Fist to Vajra to Sword), picks the starting mode from the boss's
 * own clusterId and pushes the mode into AI parameters. Update counts down the change triggers
 * and, when one fires, rolls a target type and raises the AI's enable flag. ModeChange then enters
 * a change state whose OnPreModeChange and OnModeChange callbacks advance the ring one mode per
 * OnModeChange call. In vajra mode a counter barrier hurts nearby characters on a per-character
 * cooldown, and animation events drive catching and catch damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2007 : BossMonster
{
    /// <summary>
    /// Per-mode data holder. A subclass's Setup must call Set before SetWeaponBlock, because Set
    /// clears IsError and ErrorMsg while SetWeaponBlock sets and appends to them; the reverse order
    /// would wipe a reported error.
    /// </summary>
    public abstract class AttackMode
    {
        /// <summary>
        /// The order must match the attackModes array built in SetupAttackMode, since the boss's
        /// clusterId indexes that array directly and the int value is written to the AI's
        /// AttackModeType parameter. MAX equals the mode count (3) and is the upper bound of the
        /// clusterId range check.
        /// </summary>
        public enum Type : int
        {
            Sword = 0, 
            Fist, 
            Vajra, 
            MAX
        }

        public Type MyType { get; protected set; }
        /// <summary>
        /// OtherType1 and OtherType2 are always the two types other than MyType. OtherType1 is the
        /// one NextAttackMode reaches in one step, and OtherType2 takes two steps.
        /// </summary>
        public Type OtherType1 { get; protected set; }
        public Type OtherType2 { get; protected set; }
        /// <summary>
        /// OnModeChange always advances to this mode, whichever target type was rolled. Reaching a
        /// mode two places ahead therefore needs two OnModeChange calls.
        /// </summary>
        public AttackMode NextAttackMode { get; protected set; }
        /// <summary>
        /// Built by SetWeaponBlock and used by CreateDamageData in place of the boss's normal
        /// defence. It stays null when the block lookup fails.
        /// </summary>
        public StageObject.Defence TypeDefence { get; protected set; }
        /// <summary>
        /// The right and left effect instances currently playing for this mode. PlayWeaponEffect
        /// fills them and StopWeaponEffect stops them and sets them back to null.
        /// </summary>
        public EffectController WeaponEffectR { get; set; }
        public EffectController WeaponEffectL { get; set; }
        public Monster.Effect WeaponEffectId { get; protected set; }
        public string WeaponEffectTransformNameR { get; protected set; }
        public string WeaponEffectTransformNameL { get; protected set; }
        public string AnmNameIdle { get; protected set; }
        public string AnmNameWalk { get; protected set; }
        public string AnmNameDamage { get; protected set; }
        /// <summary>
        /// Passed to MonsterStateModeChange by ModeChange as the skill to run for the transition
        /// out of this mode.
        /// </summary>
        public int SkillIdNextModeChange { get; protected set; }
        /// <summary>
        /// Set by SetWeaponBlock when block data is missing. SetupAttackMode kills the boss if any
        /// mode has it set, and Update kills it every frame while the current mode has it set.
        /// </summary>
        public bool IsError { get; protected set; }
        public string ErrorMsg { get; protected set; }

        public abstract void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group, Monster.Effect weaponEffectId);
        public abstract int GetClusterId_Block();
        public abstract int GetClusterId_SpawnEnemy();

        /// <summary>
        /// Resets the error state and effect references, then stores the mode's identity,
        /// animations, next mode and change skill.
        /// </summary>
        protected void Set(Type typeId, string anmNameIdle, string anmNameWalk, string anmNameDamage, AttackMode nextBattleMode, int skillIdNextModeChange)
        {
            this.IsError = false;
            this.ErrorMsg = string.Empty;
            this.WeaponEffectR = null;
            this.WeaponEffectL = null;

            this.MyType = typeId;
            this.NextAttackMode = nextBattleMode;
            this.AnmNameIdle = anmNameIdle;
            this.AnmNameWalk = anmNameWalk;
            this.AnmNameDamage = anmNameDamage;
            this.SkillIdNextModeChange = skillIdNextModeChange;
        }

        /// <summary>
        /// Looks up the stage enemy entry with the boss's group, the given clusterId and appear ==
        /// 6, and takes only the five weapon-attribute block values from that entry's MonsterTable
        /// row. Every other defence value is copied from mainDefence. On failure it flags the error
        /// and leaves TypeDefence null.
        /// </summary>
        protected void SetWeaponBlock(StageObject.Defence mainDefence, InGameManager.Stage stageData, int group, int clusterId)
        {
            this.TypeDefence = null;
            // List.Find returns the first match, so only the first entry is used when several
            // match, and it returns null when none match.
            var enemyData = stageData.enemies.Find(o => o.data.group == group && o.data.clusterId == clusterId && o.data.appear == 6);
            if (enemyData == null)
            {
                this.IsError = true;
                this.ErrorMsg += string.Format("武器耐性のデータが設定されていません。clusterId{0}を設定してください。", clusterId);
                return;
            }

            var data = MonsterTable.Datas[(int)enemyData.param.monsterId];
            if (data == null)
            {
                this.IsError = true;
                this.ErrorMsg += string.Format("武器耐性が取得出来ませんでした。モンスターID {0} を確認してください。clusetId {1}", enemyData.param.monsterId, clusterId);
                return;
            }

            // A new Defence object keeps this mode's values separate from the boss's own.
            // DefenseValue is copied only once here, and UpdateParameter keeps it in step
            // afterwards.
            this.TypeDefence = new StageObject.Defence();
            this.TypeDefence.defencer = mainDefence.defencer;
            this.TypeDefence.IsInvalidCritical = true; ;
            this.TypeDefence.DefenseValue = mainDefence.DefenseValue;
            this.TypeDefence.WeaponAttributeBlock.SlashBlock = data.slashBlock;
            this.TypeDefence.WeaponAttributeBlock.BeatBlock = data.beatBlock;
            this.TypeDefence.WeaponAttributeBlock.StabBlock = data.stabBlock;
            this.TypeDefence.WeaponAttributeBlock.MagicBlock = data.magicBlock;
            this.TypeDefence.WeaponAttributeBlock.MonsterBlock = data.monsterBlock;

            // The elemental blocks, the invalid flags and the status and debuff blocks below are
            // copied at setup, so modes differ only in weapon-attribute blocks. Later changes to
            // these values on mainDefence are not carried over.
            this.TypeDefence.AttributeBlock.FireBlock = mainDefence.AttributeBlock.FireBlock;
            this.TypeDefence.AttributeBlock.WaterBlock = mainDefence.AttributeBlock.WaterBlock;
            this.TypeDefence.AttributeBlock.ThunderBlock = mainDefence.AttributeBlock.ThunderBlock;
            this.TypeDefence.AttributeBlock.DarkBlock = mainDefence.AttributeBlock.DarkBlock;
            this.TypeDefence.AttributeBlock.LightBlock = mainDefence.AttributeBlock.LightBlock;
            this.TypeDefence.ElementInvalid.IsFireInvalid = mainDefence.ElementInvalid.IsFireInvalid;
            this.TypeDefence.ElementInvalid.IsWaterInvalid = mainDefence.ElementInvalid.IsWaterInvalid;
            this.TypeDefence.ElementInvalid.IsThunderInvalid = mainDefence.ElementInvalid.IsThunderInvalid;

            this.TypeDefence.StatusAilmentsBlock.Copy(mainDefence.StatusAilmentsBlock);

            this.TypeDefence.StatusDebuffBlock.atkDown = mainDefence.StatusDebuffBlock.atkDown;
            this.TypeDefence.StatusDebuffBlock.defDown = mainDefence.StatusDebuffBlock.defDown;
            this.TypeDefence.StatusDebuffBlock.allElementDown = mainDefence.StatusDebuffBlock.allElementDown;
            this.TypeDefence.StatusDebuffBlock.sprDown = mainDefence.StatusDebuffBlock.sprDown;
            this.TypeDefence.StatusDebuffBlock.allStatusDown = mainDefence.StatusDebuffBlock.allStatusDown;
            this.TypeDefence.StatusDebuffBlock.paramDown = mainDefence.StatusDebuffBlock.paramDown;
            this.TypeDefence.StatusDebuffBlock.weakBlockDown = mainDefence.StatusDebuffBlock.weakBlockDown;
        }

        /// <summary>
        /// Called by PlayWeaponEffect with the effects it has just created, so that
        /// StopWeaponEffect can later find them.
        /// </summary>
        public void SetWeaponEffect(EffectController effectR, EffectController effectL)
        {
            this.WeaponEffectR = effectR;
            this.WeaponEffectL = effectL;
        }

        /// <summary>
        /// Stores the effect id and the two bone names that PlayWeaponEffect attaches the weapon
        /// effect to.
        /// </summary>
        protected void SetEffectTransformName(Monster.Effect effectId, string transformNameR, string transformNameL)
        {
            this.WeaponEffectId = effectId;
            this.WeaponEffectTransformNameR = transformNameR;
            this.WeaponEffectTransformNameL = transformNameL;
        }

        protected void SetOtherType(Type other1, Type other2)
        {
            this.OtherType1 = other1;
            this.OtherType2 = other2;
        }

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so it returns 0 to 99 and values 0 to
        /// 59 give a 60% chance of OtherType1. For example, from Sword the result is Fist (one
        /// step) 60% of the time and Vajra (two steps) 40% of the time.
        /// </summary>
        public Type GetNewAttackModeType()
        {
            if (UnityEngine.Random.Range(0, 100) < 60)
            {
                return OtherType1;
            }
            return this.OtherType2;
        }
    }

    /// <summary>
    /// Sword mode: weapon blocks come from cluster 10, summoned enemies from cluster 11, and the
    /// weapon effect is placed on the first pair of hand bones.
    /// </summary>
    public class BattleModeSword : AttackMode
    {
        public override void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group, Monster.Effect weaponEffectId)
        {
            this.Set(Type.Sword, "anm_12007010", "anm_12007011", "anm_12007012", nextBattleMode, skillIdNextModeChange);
            this.SetWeaponBlock(mainDefence, stageData, group, GetClusterId_Block());
            this.SetOtherType(Type.Fist, Type.Vajra);
            this.SetEffectTransformName(weaponEffectId, "Hand_R1_pos", "Hand_L1_pos");
        }

        public override int GetClusterId_Block()
        {
            return 10;
        }

        public override int GetClusterId_SpawnEnemy()
        {
            return 11;
        }
    }

    /// <summary>
    /// Fist mode: weapon blocks come from cluster 20 and summons from cluster 21. Its OtherType1 is
    /// Vajra, which is its NextAttackMode.
    /// </summary>
    public class BattleModeFist : AttackMode
    {
        public override void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group, Monster.Effect weaponEffectId)
        {
            this.Set(Type.Fist, "anm_12007030", "anm_12007031", "anm_12007032", nextBattleMode, skillIdNextModeChange);
            this.SetWeaponBlock(mainDefence, stageData, group, GetClusterId_Block());
            this.SetOtherType(Type.Vajra, Type.Sword);
            this.SetEffectTransformName(weaponEffectId, "Hand_R2_pos", "Hand_L2_pos");
        }

        public override int GetClusterId_Block()
        {
            return 20;
        }

        public override int GetClusterId_SpawnEnemy()
        {
            return 21;
        }
    }

    /// <summary>
    /// Vajra mode is the only mode that runs the counter barrier. Its weapon blocks come from
    /// cluster 30 and summons from cluster 31.
    /// </summary>
    public class BattleModeVajra : AttackMode
    {
        public override void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group, Monster.Effect weaponEffectId)
        {
            // The walk animation is null, so PlayMotionWalk and PlayMotionRun return without
            // changing the animation while in this mode.
            this.Set(Type.Vajra, "anm_12007050", null, "anm_12007052", nextBattleMode, skillIdNextModeChange);
            this.SetWeaponBlock(mainDefence, stageData, group, GetClusterId_Block());
            this.SetOtherType(Type.Sword, Type.Fist);
            this.SetEffectTransformName(weaponEffectId, "Hand_R3_pos", "Hand_L3_pos");
        }

        public override int GetClusterId_Block()
        {
            return 30;
        }

        public override int GetClusterId_SpawnEnemy()
        {
            return 31;
        }
    }

    /// <summary>
    /// Stays null until Update finds the AI runtime. Once it is set, Update's one-time AI hookup
    /// block is skipped.
    /// </summary>
    private AIRuntimeController aiRuntimeController = null;
    /// <summary>
    /// The current mode. It stays null when SetupAttackMode fails, and Update then kills the boss.
    /// </summary>
    private AttackMode attackMode = null;
    private AttackMode[] attackModes;
    /// <summary>
    /// The target type of a pending change. It equals attackMode.MyType when no change is pending.
    /// </summary>
    private AttackMode.Type changeAttackModeType;
    /// <summary>
    /// Set in OnPreModeChange and cleared by OnModeChange once the target is reached. While set, it
    /// pauses the change triggers, the counter barrier and the forced-change cooldown.
    /// </summary>
    private bool isModeChanging;

    private int attackModeLowHp;	// 攻撃モード変更HP自動設定のHp値
    /// <summary>
    /// Actions left before a change triggers. OnActionEnd decrements it.
    /// </summary>
    private int attackModeAttackCount;
    private float attackModeNonDamageTime;
    private float attackModeTime;
    /// <summary>
    /// Cooldown after a forced change. SetAttackModeForceChange refuses to act while it is above
    /// zero.
    /// </summary>
    private float attackModeForceChangeTime;
    /// <summary>
    /// Stored in the AI's AttackModeForceChange parameter. It reads false and ignores writes while
    /// that parameter is missing, so a forced change has no effect until the parameter is found.
    /// </summary>
    private bool AttackModeForceChange
    {
        get
        {
            return null != attackModeForceChangeParameter && attackModeForceChangeParameter.Value;
        }
        set
        {
            if (null != attackModeForceChangeParameter)
            {
                attackModeForceChangeParameter.Value = value;
            }
        }
    }

    private EffectController counterBarrierEffect = null;
    /// <summary>
    /// Seconds left before the barrier starts dealing damage after StartCounterBarrier.
    /// </summary>
    private float counterBarrierDelayTime;
    /// <summary>
    /// These parameters are fetched by name from the AI controller, and each can be null if the
    /// controller lacks it. Every use checks for null.
    /// </summary>
    private AISystem.IntParameter attackModeTypeParameter = null;
    private AISystem.BoolParameter changeAttackModeEnableParameter = null;
    private AISystem.BoolParameter attackModeForceChangeParameter = null;
    private AISystem.IntParameter actionCountParametert = null;

    /// <summary>
    /// Above zero only while a catch window is open. StartCatch sets it and EndCatch zeroes it, and
    /// Update catches characters only while it is positive.
    /// </summary>
    private float catcherRadius;

    /// <summary>
    /// The attack data used for barrier hits, taken from the first attack of enemy skill slot 11 in
    /// Start. It stays null if Start returns early.
    /// </summary>
    private AttackTable.Data counterBarrierAttackTable;
    /// <summary>
    /// Seconds until each character can be hit by the barrier again. It is null while the barrier
    /// is off, which stops barrier damage.
    /// </summary>
    private Dictionary<Character, float> counterBarrierAttackTimer;

    // 出現させる敵のデータを管理する
    Dictionary<int, List<InGameManager.Enemy>> popEnemyDataDictionary = new Dictionary<int, List<InGameManager.Enemy>>();

    private const float AttackModeLowHpRate = 0.3f;			// HP自動設定最低HP割合
    private const int AttackModeAttackCountMin = 8;			// 最低攻撃回数
    private const int AttackModeAttackCountMax = 12;		// 最大攻撃回数
    private const float AttackModeNonDamageTimeMax = 18f;	// 被ダメージなし時間
    private const float AttackModeTimeMin = 27f;			// 最低攻撃モード持続時間
    private const float AttackModeTimeMax = 40.5f;			// 最大攻撃モード持続時間
    private const float AttackModeForceChangeTimeMax = 30f;	// 強制攻撃モード変更経過待ち時間

    private const float CounterBarrierDelayTimeMax = 1f;	// カウンターバリア出現まで待機時間
    private const float CounterBarrierAttackTimerMax = 0.5f;// カウンターバリアダメージ待機時間

    /// <summary>
    /// Compares the model subtype with eModelType.Monkey (4) to choose between the two sets of
    /// weapon effect ids below.
    /// </summary>
    private bool IsMonkey
    {
        get { return ModelSubType == (int)eModelType.Monkey; }
    }

    private Monster.Effect WeaponEffectSord
    {
        get { return IsMonkey ? Monster.Effect.MonkeyAsuramanWeaponEffectSword : Monster.Effect.AsuramanWeaponEffectSword; }
    }

    private Monster.Effect WeaponEffectFist
    {
        get { return IsMonkey ? Monster.Effect.MonkeyAsuramanWeaponEffectFist : Monster.Effect.AsuramanWeaponEffectFist; }
    }

    private Monster.Effect WeaponEffectVajra
    {
        get { return IsMonkey ? Monster.Effect.MonkeyAsuramanWeaponEffectVajra : Monster.Effect.AsuramanWeaponEffectVajra; }
    }

    /// <summary>
    /// SetupAttackMode must run before SetupPopMonsterData, which loops over attackModes. If setup
    /// failed and attackMode is null, Start returns before loading the barrier attack and the AI
    /// parameters.
    /// </summary>
    override protected void Start()
    {
        base.Start();

        SetupAttackMode();
        SetupAttackModeChangeParams();

        SetupPopMonsterData();

        if (null == attackMode)
        {
            return;
        }

        // Enemy skill slot 11 supplies the counter barrier attack. Slots 0, 4 and 8 are used as
        // the mode-change skills in SetupAttackMode.
        var skillId = GetEnemySkillId(11);
        var skill = ActionSkillTable.Datas[skillId];
        var atkId = skill.attackIds[0];

        counterBarrierAttackTable = AttackTable.Datas[atkId];

        // The AI runtime may not exist yet at this point. Update repeats this lookup once, when
        // aiRuntimeController first becomes available.
        EnemyAIController enemyAi = controller as EnemyAIController;
        if(null!=enemyAi && null!=enemyAi.aiRuntimeController )
        {
            attackModeTypeParameter = enemyAi.aiRuntimeController.controller.GetParameter("AttackModeType") as AISystem.IntParameter;
            if (null != attackModeTypeParameter)
            {
                attackModeTypeParameter.Value = (int)(attackMode.MyType);
            }
            changeAttackModeEnableParameter = enemyAi.aiRuntimeController.controller.GetParameter("ChangeAttackModeTypeEnable") as AISystem.BoolParameter;
            if (null != changeAttackModeEnableParameter)
            {
                // At start the target equals the current type, so this writes false.
                changeAttackModeEnableParameter.Value = (changeAttackModeType != attackMode.MyType);
            }
            attackModeForceChangeParameter = enemyAi.aiRuntimeController.controller.GetParameter("AttackModeForceChange") as AISystem.BoolParameter;
            this.AttackModeForceChange = false;

            actionCountParametert = enemyAi.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
            if (null != actionCountParametert)
            {
                actionCountParametert.Value = 0;
            }
        }
    }

    /// <summary>
    /// Finds the stage whose enemy list contains this boss's data and builds the three modes as a
    /// ring. It then selects the starting mode by the boss's own clusterId: 0 for Sword, 1 for
    /// Fist, 2 for Vajra. Any mode error or an out-of-range clusterId calls Death instead.
    /// </summary>
    private void SetupAttackMode()
    {
        InGameManager.Stage stageData = null;
        // If no stage contains this enemy, stageData stays null and is passed to each Setup call
        // as null.
        foreach (var item in Singleton<InGameManager>.I.stages)
        {
            if (item.Value.enemies.Contains(this.stageEnemyData))
            {
                stageData = item.Value;
                break;
            }
        }

        var modeA = new BattleModeSword();
        var modeB = new BattleModeFist();
        var modeC = new BattleModeVajra();
        this.attackModes = new AttackMode[] { modeA, modeB, modeC };

        // Skill ids from slots 0, 4 and 8 become each mode's SkillIdNextModeChange, and each mode
        // gets its own weapon effect variant.
        modeA.Setup(modeB, GetEnemySkillId(0), this.defence, stageData, this.stageEnemyData.data.group, WeaponEffectSord);
        modeB.Setup(modeC, GetEnemySkillId(4), this.defence, stageData, this.stageEnemyData.data.group, WeaponEffectFist);
        modeC.Setup(modeA, GetEnemySkillId(8), this.defence, stageData, this.stageEnemyData.data.group, WeaponEffectVajra);

        var errorMsg = string.Empty;
        // Joins the error messages of the failed modes with newlines. Only whether the result is
        // empty decides what happens next.
        foreach (var item in attackModes)
        {
            if (item.IsError)
            {
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    errorMsg += "\n";
                }
                errorMsg += item.ErrorMsg;
            }
        }
        if (!string.IsNullOrEmpty(errorMsg))
        {
            Death();//dummy error delete monsterId : 2007
            return;
        }

        var clusterId = stageEnemyData.data.clusterId;
        // With MAX equal to 3, only clusterIds 0 to 2 pass this check.
        if (0 <= clusterId && clusterId < (int)AttackMode.Type.MAX)
        {
        }
        else
        {
            Death();//dummy error delete monsterId : 2007
            return;
        }

        attackMode = attackModes[clusterId];
        changeAttackModeType = attackMode.MyType;
        isModeChanging = false;
        // The weapon effect starts for the initial mode, and the barrier starts only if that mode
        // is Vajra.
        PlayWeaponEffect(attackMode);
        if (attackMode.MyType == AttackMode.Type.Vajra)
        {
            StartCounterBarrier();
        }
    }

    /// <summary>
    /// Resets every change trigger. It runs in Start and again each time a trigger fires in Update.
    /// </summary>
    private void SetupAttackModeChangeParams()
    {
        // The int overload excludes its upper bound, so the count is 8 to 11 actions.
        attackModeAttackCount = UnityEngine.Random.Range(AttackModeAttackCountMin, AttackModeAttackCountMax);
        // The threshold is relative to the current HP. For example, with MaxHp 10000 and Hp 8000
        // it is 8000 - 3000 = 5000, so the next change triggers once HP falls below 5000.
        attackModeLowHp = base.Hp - (int)(base.MaxHp * AttackModeLowHpRate);
        // The float overload includes both bounds, giving a duration of 27 to 40.5 seconds.
        attackModeTime = UnityEngine.Random.Range(AttackModeTimeMin, AttackModeTimeMax);
        attackModeNonDamageTime = AttackModeNonDamageTimeMax;
        // Clearing the forced flag here makes a forced change trigger once per request.
        this.AttackModeForceChange = false;
    }

    /// <summary>
    /// For each mode's spawn cluster, collects the current stage's enemy entries that share the
    /// boss's group, have appear == 6 and belong to that cluster. It uses currentStageId, whereas
    /// SetupAttackMode searches every stage.
    /// </summary>
    private void SetupPopMonsterData()
    {
        if (Singleton<InGameManager>.IsValid() == false)
        {
            return;
        }

        if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId) == false)
        {
            return;
        }

        InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
        if (stage == null)
        {
            return;
        }

        // Clearing first lets Add below succeed. The three spawn cluster ids are distinct, so each
        // key is added once.
        this.popEnemyDataDictionary.Clear();

        for (int i = 0; i < attackModes.Count(); i++)
        {
            var popClusterId = attackModes[i].GetClusterId_SpawnEnemy();
            var popDataList = stage.enemies.FindAll(o => o.data.group == this.stageEnemyData.data.group && o.data.appear == 6 && o.data.clusterId == popClusterId);
            this.popEnemyDataDictionary.Add(popClusterId, popDataList);

        }
    }

    /// <summary>
    /// The bone names are searched only while shadows is empty, so repeated calls do not add
    /// duplicate shadows.
    /// </summary>
    override protected void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            var shadowList = new string[]
            {
                "L_leg",
                "R_leg",
                "L_knee",
                "R_knee",
                "L_foot",
                "R_foot",
            };
            SearchShadows(shadowList, myTransform, ref shadows);
        }

        base.SetupShadow(0.85f, false, false);//この影率はﾀﾞﾝｼﾞｮﾝ素材の固有影とバランスをとるため、暫定的に決めたもの
    }

    /// <summary>
    /// The order each frame is: error check, one-time AI hookup, change triggers, counter barrier,
    /// forced-change cooldown, then catching.
    /// </summary>
    override protected void Update()
    {
        base.Update();

        if (null == attackMode || attackMode.IsError)
        {
            base.Death();//dummy error delete monsterId : 2007
            return;
        }

        // The first frame the AI runtime exists, this pushes the mode state into the AI
        // parameters. It then releases any caught characters, idles and turns hit detection on.
        if (null == aiRuntimeController)
        {
            EnemyAIController enemyAi = controller as EnemyAIController;
            if (null != enemyAi)
            {
                aiRuntimeController = enemyAi.aiRuntimeController;
                if (null != aiRuntimeController)
                {
                    attackModeTypeParameter = enemyAi.aiRuntimeController.controller.GetParameter("AttackModeType") as AISystem.IntParameter;
                    if (null != attackModeTypeParameter)
                    {
                        attackModeTypeParameter.Value = (int)(attackMode.MyType);
                    }
                    changeAttackModeEnableParameter = enemyAi.aiRuntimeController.controller.GetParameter("ChangeAttackModeTypeEnable") as AISystem.BoolParameter;
                    if (null != changeAttackModeEnableParameter)
                    {
                        changeAttackModeEnableParameter.Value = (changeAttackModeType != attackMode.MyType);
                    }
                    attackModeForceChangeParameter = enemyAi.aiRuntimeController.controller.GetParameter("AttackModeForceChange") as AISystem.BoolParameter;
                    this.AttackModeForceChange = false;

                    actionCountParametert = enemyAi.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
                    if (null != actionCountParametert)
                    {
                        actionCountParametert.Value = 0;
                    }

                    ReleaseAllCatchCharacter(false);
                    Idle();
                    SetHitMode(true);
                }
            }
        }

        // Triggers run only on the instance that owns the simulation, only with a target, and
        // never during a change. Each timer loses the frame's 3D delta time.
        if ((IsOriginal || IsStandalone) && null != TargetObject && false == isModeChanging)
        {
            float delta = Singleton<TimeManager>.I.DeltaTime3D;
            attackModeTime -= delta;
            attackModeNonDamageTime -= delta;
            // Any single condition fires a change: a forced request, the action count used up, HP
            // below the threshold, the mode time over, or 18 seconds without damage.
            if (AttackModeForceChange || 0 >= attackModeAttackCount || Hp < attackModeLowHp || 0 >= attackModeTime || 0 >= attackModeNonDamageTime)
            {
                // Rolled again every time a trigger fires, so a pending target can be replaced
                // before ModeChange runs. Both candidate types always differ from MyType, so the
                // enable flag below is set to true.
                changeAttackModeType = attackMode.GetNewAttackModeType();

                if (null != changeAttackModeEnableParameter)
                {
                    changeAttackModeEnableParameter.Value = (attackMode.MyType != changeAttackModeType);
                }
                SetupAttackModeChangeParams();
            }
        }

        // Barrier damage runs only in Vajra mode, outside a change, and once the attack data has
        // loaded.
        if (attackMode.MyType == AttackMode.Type.Vajra && false == isModeChanging && null != counterBarrierAttackTable)
        {
            if (0f < counterBarrierDelayTime)
            {
                counterBarrierDelayTime -= Singleton<TimeManager>.I.DeltaTime3D;
            }
            else if (null != counterBarrierAttackTimer)
            {
                // Hits characters whose gap to the barrier edge is under 0.3 units. For example,
                // with a barrier radius of 2, a character radius of 0.5 and a centre distance of
                // 2.7, the gap is 0.2 and the character is hit.
                var counterAttackRangeRate = 0.3f;
                var barrierRadius = GetRadius();
                var characeters = Singleton<CharacterManager>.I.SearchValidFriends();
                foreach (var item in characeters)
                {
                    // The checks below skip characters not simulated locally, enemies, characters
                    // that cannot be damaged, rolling characters, blasted, upper-hit or capsuled
                    // characters, warping characters, characters using an action skill, and
                    // returning or appearing players.
                    if (item.IsOriginal == false && item.IsStandalone == false)
                    {
                        continue;
                    }
                    if (item.IsEnemy())
                    {
                        continue;
                    }
                    if (item.IsNoDamage)
                    {
                        continue;
                    }
                    if (item.IsRolling())
                    {
                        continue;
                    }
                    var charaStateId = (Character.StateID)item.StateContext.CurrentState.GetID();
                    if (charaStateId == Character.StateID.DamageBlast || charaStateId == Character.StateID.DamageUpper || charaStateId == Character.StateID.InCapsule)
                    {
                        continue;
                    }

                    //ワープ中
                    if ((item.StateContext.CurrentState is CharacterStateWarp) || (item.StateContext.CurrentState is CharacterStateStandbyWarp))
                    {
                        continue;
                    }

                    CharacterStateAction actionState = item.StateContext.CurrentState as CharacterStateAction;
                    if( null != actionState )
                    {
                        if( IsActionSkill(actionState.SkillId))
                        {
                            continue;
                        }
                    }

                    //ロビーから戻してる、出現中
                    if (item is Player)
                    {
                        var player = item as Player;
                        if (player.IsReturning || player.IsAppearing)
                        {
                            continue;
                        }
                    }

                    var distance = (item.GetCenterPosition() - myTransform.position).magnitude;
                    if (distance - barrierRadius - item.GetRadius() < counterAttackRangeRate)
                    {
                        // A character's first contact is added with 0, so it is hit at once.
                        if (false == counterBarrierAttackTimer.ContainsKey(item))
                        {
                            counterBarrierAttackTimer.Add(item, 0f);
                        }
                        if (0f < counterBarrierAttackTimer[item])
                        {
                            continue;
                        }

                        // After a hit, the character's timer is set to 0.5 seconds, allowing at
                        // most one barrier hit per character per half second.
                        var ac = AttackCollision.CreateAttackBoxCollision(this, item.gameObject, counterBarrierAttackTable, 0, Vector3.zero, Vector3.zero, string.Empty, 1f);
                        item.BeHurt(base.gameObject, ac);
                        PlayEffect(Monster.Effect.AsuramanVajraCounterBarrierAttack, string.Empty, Vector3.zero);
                        counterBarrierAttackTimer[item] = CounterBarrierAttackTimerMax;
                    }
                }

                var deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
                // The keys are copied because setting dictionary values while enumerating its Keys
                // invalidates the enumerator.
                var keys = new List<Character>(counterBarrierAttackTimer.Keys);
                foreach (var item in keys)
                {
                    // Timers only count down while positive, and a value at or below zero means
                    // the character can be hit again. Entries stay until StopCounterBarrier drops
                    // the whole dictionary.
                    if (0f < counterBarrierAttackTimer[item])
                    {
                        counterBarrierAttackTimer[item] -= deltaTime;
                    }
                }
            }
        }

        // The forced-change cooldown runs only when no change or forced request is pending, and it
        // is clamped at zero.
        if (false == isModeChanging && false == AttackModeForceChange && 0f < attackModeForceChangeTime)
        {
            attackModeForceChangeTime -= Singleton<TimeManager>.I.DeltaTime3D;
            if (attackModeForceChangeTime < 0f)
            {
                attackModeForceChangeTime = 0f;
            }
        }

        // Catches each locally simulated friend that is not already being predated and lies within
        // catcherRadius of the midpoint between the boss root and the catch bone. Squared lengths
        // are compared, which avoids a square root.
        if (0f < catcherRadius && null != CatchTransform)
        {
            var catcherCenter = ((myTransform.position + CatchTransform.position) * 0.5f);
            var characeters = Singleton<CharacterManager>.I.SearchValidFriends();
            foreach (var item in characeters)
            {

                if (item.IsOriginal == false && item.IsStandalone == false)
                {
                    continue;
                }
                if (item.IsPredation())
                {
                    continue;
                }

                var vector = (item.GetCenterPosition() - catcherCenter);
                if (vector.sqrMagnitude < (catcherRadius * catcherRadius))
                {
                    CatchCharacter(item);
                }
            }
        }
        
    }

    /// <summary>
    /// Each finished action uses up one of the attack count and increments the AI's ActionCount,
    /// which OnModeChange resets to 0.
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        SetHitMode(true);

        attackModeAttackCount--;
        if (null != actionCountParametert)
        {
            actionCountParametert.Value += 1;
        }
    }

    /// <summary>
    /// Damage taken by the boss uses the current mode's defence, so weapon-attribute blocks change
    /// with the mode. When that defence is missing it falls back to the base calculation.
    /// </summary>
    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        if (null == attackMode || null == attackMode.TypeDefence)
        {
            return base.CreateDamageData(hitObj, ac, isBackAttack);
        }

        var damage = ac.CreateDamageData(attackMode.TypeDefence, isBackAttack);
        damage.HitObjName = hitObj.name;
        return damage;
    }

    protected override int EvaluateDamageData(DamageData damage)
    {
        // Any damage that is evaluated restarts the 18-second no-damage trigger.
        attackModeNonDamageTime = AttackModeNonDamageTimeMax;
        return base.EvaluateDamageData(damage);
    }

    /// <summary>
    /// Stops the barrier and the weapon effects of all three modes before the base death.
    /// </summary>
    public override void Death()
    {
        this.StopCounterBarrier();
        if (this.attackModes != null)
        {
            foreach (var item in this.attackModes)
            {
                this.StopWeaponEffect(item);
            }
        }

        base.Death();
    }

    /// <summary>
    /// Performs the same cleanup as Death. StopCounterBarrierEffect returns early once the effect
    /// is already cleared.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.StopCounterBarrier();
        if (this.attackModes != null)
        {
            foreach (var item in this.attackModes)
            {
                this.StopWeaponEffect(item);
            }
        }
    }

    /// <summary>
    /// 指定クラスタの敵を出現させる
    /// </summary>
    /// <param name="clusterId">出現させる敵のクラスタID</param>
    protected void PopEnemy(int clusterId)
    {
        // CO-OPで自分がオーナーでない場合はエネミー発生処理をしない
        bool isCoop = (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
        bool isRoomOwner = (isCoop && Singleton<CoopManager>.I.IsRoomOwner());
        if (isCoop && isRoomOwner == false)
        {
            return;
        }

        // 出現データが無い場合は処理しない
        if (this.popEnemyDataDictionary.ContainsKey(clusterId) == false)
        {
            return;
        }
        if (this.popEnemyDataDictionary[clusterId] == null || this.popEnemyDataDictionary[clusterId].Count <= 0)
        {
            return;
        }

        // 新規出現する敵を取得
        List<InGameManager.Enemy> popEnemyDataList = new List<InGameManager.Enemy>();
        // For each entry, the number spawned is min(val1 minus the living enemies in the group
        // with the same data id, val2). For example, val1 5, 3 alive and val2 4 gives min(2, 4) =
        // 2.
        for (int i = 0; i < this.popEnemyDataDictionary[clusterId].Count; i++)
        {
            var popEnemyData = this.popEnemyDataDictionary[clusterId][i];
            var commonCharaList = Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID).FindAll(o => o.stageEnemyData.data.id == popEnemyData.data.id);
            var popCount = Mathf.Min(popEnemyData.data.val1 - commonCharaList.Count, popEnemyData.data.val2);

            if (popCount <= 0)
            {
                continue;
            }

            for (int j = 0; j < popCount; j++)
            {
                popEnemyDataList.Add(popEnemyData);
            }
        }


        if (popEnemyDataList.Count <= 0)
        {
            return;
        }

        // 出現
        var popEnemyDictionary = new Dictionary<int, List<InGameManager.Enemy>>();
        for (int i = 0; i < popEnemyDataList.Count; i++)
        {
            // Each spawn gets its own copy of the stage entry, with isItemDroped set to true.
            var popEnemyData = new InGameManager.Enemy(popEnemyDataList[i]);
            popEnemyData.isItemDroped = true;

            // Entries are grouped by spawnId, so each SpawnEnemies call handles a single spawn id.
            if (!popEnemyDictionary.ContainsKey(popEnemyData.data.spawnId))
            {
                popEnemyDictionary.Add(popEnemyData.data.spawnId, new List<InGameManager.Enemy>());
            }
            popEnemyDictionary[popEnemyData.data.spawnId].Add(popEnemyData);
        }

        foreach (var popEnemy in popEnemyDictionary)
        {
            var enemyList = Singleton<StageManager>.I.SpawnEnemies(popEnemy, false, false);
            // A null result returns from the whole method, so spawn ids not yet handled in this
            // call are not spawned.
            if (enemyList == null)
            {
                return;
            }

            var pairWithIndex = enemyList.Select((v, i) => new { v, i });

            foreach (var pair in pairWithIndex)
            {
                var spawnObj = Singleton<StageManager>.I.GetStageObject(pair.v);
                var spawnChar = spawnObj as Character;
                if (null == spawnChar)
                {
                    continue;
                }

                if (null == TargetObject)
                {
                    continue;
                }
                // Every spawned character receives hate toward the boss's current target.
                spawnChar.AddHate(this.TargetObject, 0f, 1f);
            }
        }
    }

    /// <summary>
    /// Animation event arguments are the bone name and the radius. Catches from the previous window
    /// are released first. If the bone is not found, the method returns before setting the catch
    /// transform or the radius.
    /// </summary>
    private void StartCatch(object[] args)
    {
        var bone = (string)args[0];
        var radius = (float)args[1];

        // 前に掴んでいたキャラを離す
        ReleaseAllCatchCharacter(false);

        Transform transform = SearchTransform(bone);
        if (null == transform)
        {
            return;
        }

        SetCatchTransform(transform);
        // The radius grows with the enemy's scale. For example, a scale of 1.5 and a radius of 2
        // give 3.
        this.catcherRadius = (stageEnemyData.param.scale * radius);
    }

    /// <summary>
    /// Only stops new catches. Characters already caught stay caught until ReleaseChara.
    /// </summary>
    private void EndCatch()
    {
        this.catcherRadius = 0f;
    }

    /// <summary>
    /// Closes the catch window and then releases every caught character, passing true.
    /// </summary>
    private void ReleaseChara()
    {
        EndCatch();
        ReleaseAllCatchCharacter(true);
    }

    /// <summary>
    /// Animation event arguments are the damage amount, the bone name and the radius. The targets
    /// are every caught character plus locally simulated friends near the midpoint between the boss
    /// and the bone. If the bone is not found, no one is hurt.
    /// </summary>
    public void CatchDamage(object[] args)
    {
        var damageAmount = (int)args[0];
        var targetBone = (string)args[1];
        var checkRadius = (float)args[2];

        Transform transform = SearchTransform(targetBone);
        Vector3 checkCenter = (null != transform) ? (myTransform.position + transform.position) * 0.5f : myTransform.position;

        var targets = new List<Character>();
        if (null != transform)
        {
            var catchArray = GetCatchCharacters();
            var chars = Singleton<CharacterManager>.I.SearchValidFriends();
            foreach (var item in chars)
            {
                if (item.IsOriginal == false && item.IsStandalone == false)
                {
                    continue;
                }

                if (null != catchArray && catchArray.Contains(item))
                {
                    targets.Add(item);
                }
                else if ((item.GetCenterPosition() - checkCenter).sqrMagnitude < (checkRadius * checkRadius))
                {
                    targets.Add(item);
                }
            }
        }

        // The collision uses the current attack with the given damage amount, and each target is
        // hit at its weak point.
        var ac = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, currentAttack, damageAmount, Vector3.zero, Vector3.one, string.Empty, 0.1f);
        foreach (Character target in targets)
        {
            target.BeHurt(target.GetWeakPointTransform(this).gameObject, ac);
        }
    }

    protected override void OnCatchCharacter(Character target)
    {
        base.OnCatchCharacter(target);
        // A scale of zero hides the caught character's model while it is held.
        target.myTransform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Only the owning instance starts the change state, passing the target type and the current
    /// mode's change skill.
    /// </summary>
    public void ModeChange()
    {
        if (this.IsOriginal == false && this.IsStandalone == false)
        {
            return;
        }

        if (null == attackMode)
        {
            return;
        }

        var state = new MonsterStateModeChange(this);
        state.Setup((int)changeAttackModeType, attackMode.SkillIdNextModeChange, 0f);
        this.StateContext.SetState(state, true);
    }

    /// <summary>
    /// Other instances take the target type from the state's mode value, so OnModeChange compares
    /// against the same target as the owner. It then flags the change and stops the barrier.
    /// </summary>
    public override void OnPreModeChange(int mode)
    {
        if (null == attackMode)
        {
            return;
        }

        if (null == attackMode.NextAttackMode)
        {
            return;
        }

        if (this.IsOriginal == false && this.IsStandalone == false)
        {
            this.changeAttackModeType = (AttackMode.Type)mode;
        }

        isModeChanging = true;
        this.StopCounterBarrier();
    }

    /// <summary>
    /// Advances one mode along the ring and keeps isModeChanging set until the target is reached.
    /// For example, going from Fist to Sword passes through Vajra, and because Vajra is not the
    /// target there, the barrier only starts when Vajra is itself the target.
    /// </summary>
    public override void OnModeChange(int mode)
    {
        if (null == attackMode)
        {
            return;
        }

        if (null == attackMode.NextAttackMode)
        {
            return;
        }

        this.StopWeaponEffect(attackMode);
        attackMode = attackMode.NextAttackMode;

        isModeChanging = (attackMode.MyType != changeAttackModeType);
        if (null != changeAttackModeEnableParameter)
        {
            changeAttackModeEnableParameter.Value = isModeChanging;
        }

        PlayWeaponEffect(attackMode);
        if (attackMode.MyType == changeAttackModeType && attackMode.MyType == AttackMode.Type.Vajra)
        {
            StartCounterBarrier();
        }

        if (null != attackModeTypeParameter)
        {
            attackModeTypeParameter.Value = (int)(attackMode.MyType);
        }
        if (null != actionCountParametert)
        {
            actionCountParametert.Value = 0;
        }
    }

    /// <summary>
    /// Called when a hook shot hits. It idles the boss and raises the forced flag, which makes
    /// Update's trigger fire on the next frame with a target. It also starts a 30-second cooldown
    /// that only counts down after the flag is cleared.
    /// </summary>
    private void SetAttackModeForceChange()
    {
        if (this.IsOriginal == false && this.IsStandalone == false)
        {
            return;
        }

        if (null == attackMode)
        {
            return;
        }

        if (isModeChanging)
        {
            return;
        }

        if (0f < this.attackModeForceChangeTime)
        {
            return;
        }

        if (this.AttackModeForceChange)
        {
            return;
        }

        this.Idle();
        this.AttackModeForceChange = true;
        this.attackModeForceChangeTime = AttackModeForceChangeTimeMax;
    }

    /// <summary>
    /// Stops any effect this mode already has so effects do not pile up, then plays the mode's
    /// effect on both of its hand bones.
    /// </summary>
    private void PlayWeaponEffect(AttackMode am)
    {
        if (null == am)
        {
            return;
        }

        this.StopWeaponEffect(am);

        var weaponEffectTransformR = am.WeaponEffectTransformNameR;
        var weaponEffectR = PlayEffect(am.WeaponEffectId, weaponEffectTransformR, Vector3.zero);

        var weaponEffectTransformL = am.WeaponEffectTransformNameL;
        var weaponEffectL = PlayEffect(am.WeaponEffectId, weaponEffectTransformL, Vector3.zero);

        am.SetWeaponEffect(weaponEffectR, weaponEffectL);
    }

    private void StopWeaponEffect(AttackMode am)
    {
        if (null == am)
        {
            return;
        }

        StopEffect(am.WeaponEffectR);
        am.WeaponEffectR = null;

        StopEffect(am.WeaponEffectL);
        am.WeaponEffectL = null;
    }

    /// <summary>
    /// A new timer dictionary clears every character's barrier cooldown. The delay keeps the
    /// barrier harmless for its first second.
    /// </summary>
    private void StartCounterBarrier()
    {
        this.PlayCounterBarrierEffect();
        this.counterBarrierDelayTime = CounterBarrierDelayTimeMax;
        this.counterBarrierAttackTimer = new Dictionary<Character, float>();
    }

    private void StopCounterBarrier()
    {
        this.StopCounterBarrierEffect();
        this.counterBarrierAttackTimer = null;
    }

    /// <summary>
    /// Any existing barrier effect is destroyed before a new one is created on the boss's
    /// transform.
    /// </summary>
    private void PlayCounterBarrierEffect()
    {
        if (null != this.counterBarrierEffect)
        {
            this.StopCounterBarrierEffect();
        }

        this.counterBarrierEffect = Singleton<EffectManager>.I.Create(2940, myTransform);
        this.counterBarrierEffect.Parent = myTransform;
    }

    private void StopCounterBarrierEffect()
    {
        if (null == this.counterBarrierEffect)
        {
            return;
        }

        Singleton<EffectManager>.I.Destroy(this.counterBarrierEffect, true);
        this.counterBarrierEffect = null;
    }

    /// <summary>
    /// The idle animation comes from the current mode. Nothing plays when there is no mode or no
    /// animation name.
    /// </summary>
    override public void PlayMotionIdle()
    {
        if (null == attackMode)
        {
            return;
        }

        if (string.IsNullOrEmpty(attackMode.AnmNameIdle))
        {
            return;
        }

        currentAnimationName = attackMode.AnmNameIdle;
        Motion.CrossFade(animation, currentAnimationName);
    }

    override public void PlayMotionWalk()
    {
        if (null == attackMode)
        {
            return;
        }

        if (string.IsNullOrEmpty(attackMode.AnmNameWalk))
        {
            return;
        }

        currentAnimationName = attackMode.AnmNameWalk;
        Motion.CrossFade(animation, currentAnimationName);
    }

    /// <summary>
    /// Running reuses the walk animation, so in Vajra mode, which has no walk animation, the run
    /// animation is not changed.
    /// </summary>
    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    override public void PlayMotionDamage()
    {
        if (null == attackMode)
        {
            return;
        }

        if (string.IsNullOrEmpty(attackMode.AnmNameDamage))
        {
            return;
        }

        currentAnimationName = attackMode.AnmNameDamage;
        Motion.CrossFade(animation, currentAnimationName);
    }

    /// <summary>
    /// Plays the hit effect, then requests a forced mode change, subject to the checks in
    /// SetAttackModeForceChange.
    /// </summary>
    public override void OnHitFookShot()
    {
        PlayEffect(Monster.Effect.AsuramanFookShotHit, string.Empty, Vector3.zero);
        SetAttackModeForceChange();
    }

    override protected void UpdateParameter()
    {
        base.UpdateParameter();

        // The mode's defence copied DefenseValue only at setup, so it is synced here with the
        // boss's current value.
        if (null != attackMode && null != attackMode.TypeDefence)
        {
            attackMode.TypeDefence.DefenseValue = this.defence.DefenseValue;
        }
    }

    /// <summary>
    /// Value 4 is the model subtype that IsMonkey checks for.
    /// </summary>
    private enum eModelType
    {
        Monkey = 4,
    }
}
