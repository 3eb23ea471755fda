/*
 * Accumulates the bonuses of several leader skills into tables keyed by class slot, tribe id and
 * element, and answers combat queries by summing the entries that apply to one unit. The
 * constructor sizes the tribe tables from the player's highest tribe id, so global player data
 * must exist first. Each Setup call adds one skill on top of earlier ones and nothing is ever
 * cleared, so all skills must be added before the getters are read. Getters map the weapon to a
 * class slot and add the All slot, tribe entries, element entries and up to six conditional
 * entries. The int-backed rates are scaled down on the way out.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Purely additive: calling a Setup method twice with the same skill doubles its table bonuses and
/// takes a second slot in each conditional array.
/// </summary>
public class InGameLeaderSkill
{
    /// <summary>
    /// Picks which card field a TargetTypeParam condition is compared against; eNone is the default
    /// for an unused secondary condition.
    /// </summary>
    public enum ETargetType
    {
        eNone,
        eElementType,
        eEventType,
    }

    /// <summary>
    /// Holds one conditional HP bonus with a primary condition and an optional secondary one. The
    /// secondary amount only adds on top of a matching primary, unless the primary id is 0, in
    /// which case the secondary condition stands alone.
    /// </summary>
    private class TargetTypeParam
    {
        /// <summary>
        /// Primary condition: which card field to compare, the id it must equal, and the amount
        /// added on a match.
        /// </summary>
        private ETargetType targetType;
        private int targetId;
        private int val;

        /// <summary>
        /// Secondary condition, checked only as described in GetValue; id -1 and amount 0 are the
        /// defaults when none is given.
        /// </summary>
        private ETargetType targetType2;
        private int targetId2;
        private int val2;
        /// <summary>
        /// The constructor always overwrites this initializer, since valType is its first argument.
        /// </summary>
        private Refer.ValueType valueType = Refer.ValueType.Rate;
        /// <summary>
        /// valType decides which getter can see this entry. A Rate entry answers only GetUpRate and
        /// a Value entry only GetUpValue, each returning 0 for the other kind; any other value type
        /// yields 0 from both.
        /// </summary>
        public TargetTypeParam(Refer.ValueType valType, ETargetType type, int id, int num, ETargetType type2 = ETargetType.eNone, int id2 = -1, int num2 = 0)
        {
            valueType = valType;
            targetType = type;
            targetId = id;
            val = num;

            targetType2 = type2;
            targetId2 = id2;
            val2 = num2;
        }

        /// <summary>
        /// Converts the matched integer sum to a fraction by dividing by 100, so a matched amount
        /// of 25 yields 0.25.
        /// </summary>
        public float GetUpRate(ETargetType type, int id, ETargetType type2 = ETargetType.eNone, int id2 = -1)
        {
            if (valueType != Refer.ValueType.Rate)
                return 0f;

            int ret = GetValue(type, id, type2, id2);
            return ret / 100f;
        }

        /// <summary>
        /// Returns the raw matched sum with no scaling, for flat HP additions.
        /// </summary>
        public int GetUpValue(ETargetType type, int id, ETargetType type2 = ETargetType.eNone, int id2 = -1)
        {
            if (valueType != Refer.ValueType.Value)
                return 0;
            return GetValue(type, id, type2, id2);
        }

        /// <summary>
        /// The caller passes the card's ids in the same order the entry was built with. Example
        /// with primary event 3 (amount 20) and secondary element 2 (amount 10): a card with event
        /// 3 and element 2 gets 30, event 3 with element 1 gets 20, and event 4 with element 2 gets
        /// 0. Built with primary id 0, the same card gets 10 from the element alone.
        /// </summary>
        private int GetValue(ETargetType type, int id, ETargetType type2 = ETargetType.eNone, int id2 = -1)
        {
            int ret = 0;
            if (targetId == 0)
            {
                // The targetId2 != 0 test means a secondary id of 0 never matches, even when the
                // card's id is also 0.
                if (targetType2 == type2 && targetId2 != 0 && targetId2 == id2)
                {
                    ret += val2;
                }
            }
            else
            {
                // With a non-zero primary id nothing counts unless the primary matches; the
                // secondary amount is only a bonus on top.
                if (targetType == type && targetId == id)
                {
                    ret += val;
                    if (targetType2 == type2 && targetId2 != 0 && targetId2 == id2)
                    {
                        ret += val2;
                    }
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// One instance per action skill category. The class-slot array is sized here by
    /// LeaderSkillTargetType, while the tribe array is allocated by the outer constructor because
    /// its size depends on player data.
    /// </summary>
    private class CategoryActionSkillUpData
    {
        public int[] TribeCategoryActionSkillUpRate;
        /// <summary>
        /// Indexed with skill.TargetType, not with the category, which instead picks the
        /// CategoryActionSkillUpData instance.
        /// </summary>
        public int[] CategoryActionSkillUpRate = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    }

    /// <summary>
    /// Caps how many entries each conditional array keeps. Setup calls beyond this many are dropped
    /// for those arrays, while the table-based bonuses still accumulate.
    /// </summary>
    private const int MAX_LDR_SKILL_NUM = 6;
    /// <summary>
    /// Class-indexed tables with one slot per LeaderSkillTargetType, read by the getters at the
    /// weapon's slot and at the All slot.
    /// </summary>
    private float[] HpUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] SpUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] DamageUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] DamageTakenDownRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] HitUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] AgiUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] HealUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] SpHealUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] SpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] SpeedUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];

    /// <summary>
    /// Tribe-indexed tables, allocated in the constructor with GetMaxTribeID + 1 slots so ids 0
    /// through that maximum are valid. Out-of-range ids are skipped both when writing and when
    /// reading.
    /// </summary>
    private float[] TribeHpUpRate;
    private float[] TribeSpUpRate;
    private float[] TribeDamageUpRate;
    private float[] TribeDamageTakenDownRate;
    private float[] TribeHitUpRate;
    private float[] TribeHealUpRate;
    private float[] TribeSpRate;
    private float[] TribeSpeedUpRate;
    private float[] TribeAttackSpeedUpRate;
    /// <summary>
    /// Indexed by element id over six slots, filled from a skill's TargetElementType and read with
    /// a card's elementType, so both ids must fall in 0 to 5.
    /// </summary>
    private float[] ElementDamageUpRate;
    private float[] ElementDamageTakenDownRate;
    private int targetTypeHpRateCount = 0;//目标类型Hp加成目标数量
    /// <summary>
    /// Only the first targetTypeHpRateCount slots are filled; later slots stay null.
    /// </summary>
    private TargetTypeParam[] targetTypeHpUpRateArr = new TargetTypeParam[MAX_LDR_SKILL_NUM];

    /// <summary>
    /// Integer rates in hundredths of a percent: GetElementUpRate, GetElementNormalUpRate and
    /// GetElementActionSkillUpRate divide their sums by 10000.
    /// </summary>
    private int[,] ElementUpRate = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length, Enum.GetNames(typeof(Refer.ElementType)).Length];
    /// <summary>
    /// Laid out as [element, tribe], the reverse of ElementUpRate's [class, element] layout; the
    /// element dimension has six slots.
    /// </summary>
    private int[,] TribeElementUpRate;

    /// <summary>
    /// Flat amounts, returned unscaled by the Fixed getters.
    /// </summary>
    private int[,] ElementUpFixed = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length, Enum.GetNames(typeof(Refer.ElementType)).Length];
    /// <summary>
    /// Applies to every element: GetElementUpRate adds it alongside the element-specific rate.
    /// </summary>
    private int[] AllElementUpRate = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private int[,] ElementNormalUpRate = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length, Enum.GetNames(typeof(Refer.ElementType)).Length];
    private int[,] ElementNormalUpFixed = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length, Enum.GetNames(typeof(Refer.ElementType)).Length];
    private int[,] ElementActionSkillUpRate = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length, Enum.GetNames(typeof(Refer.ElementType)).Length];
    private int[,] ElementActionSkillUpFixed = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length, Enum.GetNames(typeof(Refer.ElementType)).Length];
    private int[] TribeAllElementUpRate;

    private float[] AttackSpeedUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private int[] ActionSkillUpRate = new int[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    /// <summary>
    /// Array elements are null until the constructor's loop fills one instance per category.
    /// </summary>
    private CategoryActionSkillUpData[] CategoryActionSkillUpArray = new CategoryActionSkillUpData[Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];
    private int[] TribeActionSkillUpRate;
    private float[] BadStatusAddUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] TribeBadStatusAddUpRate;

    private float[] BuffTimeUpValue = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] TribeBuffTimeUpValue;

    private float[] AtkUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
    private float[] DefUpRate = new float[Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];

    private float[] TribeAtkUpRate;
    private float[] TribeDefUpRate;

    /// <summary>
    /// Created on the first skill that carries an EventTypeParamUpData. Null means no such skill
    /// was added, and GetTargetEventTypeParamUp then returns 0.
    /// </summary>
    private List<LeaderSkill.EventTypeParamUpData> EventTypeParamUpDatas = null;
    /// <summary>
    /// Raw party-condition sum for AllElementUp; GetAdditionalElementUpRate divides it by 100.
    /// </summary>
    private int AllElementUpAddRate;

    /// <summary>
    /// Plain totals of every added skill's value, independent of any unit.
    /// </summary>
    public float SoulUpRate
    {
        get;
        private set;
    }

    public float GoldUpRate
    {
        get;
        private set;
    }

    public float BuildingEffectUpRate
    {
        get;
        private set;
    }


    /// <summary>
    /// Stored in Setup order, with nulls included when a skill has no such data. Each count rises
    /// on every Setup call up to six, so a null entry still uses a slot and the getters skip it.
    /// </summary>
    LeaderSkill.TargetTypeDamageUp[] targetTypeDamageUpDatas = new LeaderSkill.TargetTypeDamageUp[MAX_LDR_SKILL_NUM];
    int targetTypeDamageUpCount = 0;

    LeaderSkill.TargetTypeChargeUp[] targetTypeChargeUpDatas = new LeaderSkill.TargetTypeChargeUp[MAX_LDR_SKILL_NUM];
    int targetTypeChargeUpCount = 0;

    LeaderSkill.TargetTypeElementDamageCut[] targetTypeElementDamageCut = new LeaderSkill.TargetTypeElementDamageCut[MAX_LDR_SKILL_NUM];
    int targetTypeElementDamageCutCount = 0;

    /// <summary>
    /// 阻止隊長角色狀態
    /// </summary>
    public List<int> blockTargetBadStatus;
    /// <summary>
    /// Reads the player status from Singleton&lt;GlobalDataManager&gt;, so it must run after that
    /// data exists. Example: with GetMaxTribeID of 9, every tribe table gets 10 slots.
    /// </summary>
    public InGameLeaderSkill()
    {
        SoulUpRate = 0f;
        GoldUpRate = 0f;

        // The + 1 lets the highest tribe id be used directly as an index.
        int tribeMaxSize = Singleton<GlobalDataManager>.I.m_Player.status.GetMaxTribeID + 1;
        this.TribeHpUpRate = new float[tribeMaxSize];
        this.TribeSpUpRate = new float[tribeMaxSize];
        this.TribeDamageUpRate = new float[tribeMaxSize];
        this.TribeDamageTakenDownRate = new float[tribeMaxSize];
        this.TribeHitUpRate = new float[tribeMaxSize];
        this.TribeHealUpRate = new float[tribeMaxSize];
        this.TribeSpRate = new float[tribeMaxSize];
        this.TribeSpeedUpRate = new float[tribeMaxSize];
        this.TribeAttackSpeedUpRate = new float[tribeMaxSize];
        this.TribeAtkUpRate = new float[tribeMaxSize];
        this.TribeDefUpRate = new float[tribeMaxSize];

        // These six element slots size TribeElementUpRate's first dimension and both element
        // damage tables.
        int tribeElementMaxSize = 6;
        this.TribeElementUpRate = new int[tribeElementMaxSize, tribeMaxSize];
        this.TribeAllElementUpRate = new int[tribeMaxSize];
        this.TribeActionSkillUpRate = new int[tribeMaxSize];
        this.TribeBadStatusAddUpRate = new float[tribeMaxSize];
        this.TribeBuffTimeUpValue = new float[tribeMaxSize];

        this.ElementDamageUpRate = new float[tribeElementMaxSize];
        this.ElementDamageTakenDownRate = new float[tribeElementMaxSize];

        // Each category's class-slot array is already sized by its own field initializer; only the
        // tribe array needs the player-derived size.
        int actionSkillCategoryMaxSize = Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
        for (int i = 0; i < actionSkillCategoryMaxSize; ++i)
        {
            CategoryActionSkillUpData tempData = new CategoryActionSkillUpData();
            tempData.TribeCategoryActionSkillUpRate = new int[tribeMaxSize];
            this.CategoryActionSkillUpArray[i] = tempData;
        }
    }

    /// <summary>
    /// Own-leader, friend-leader and party skills all go through the same accumulation, so call
    /// order does not change any sum. It only decides which skills occupy the six conditional
    /// slots.
    /// </summary>
    public void SetupMyLeaderSkill(LeaderSkill skill)
    {
        this.SetupLeaderSkill(skill);
    }

    public void SetupFriendLeaderSkill(LeaderSkill skill)
    {
        this.SetupLeaderSkill(skill);
    }

    public void SetupPartySkill(LeaderSkill skill)
    {
        this.SetupLeaderSkill(skill);
    }

    /// <summary>
    /// Adds every field of the skill into the tables at skill.TargetType, and also at
    /// skill.ElementType for the element grids. Both are used directly as indices, so they must fit
    /// the table sizes.
    /// </summary>
    private void SetupLeaderSkill(LeaderSkill skill)
    {
        this.HpUpRate[(int)skill.TargetType] += skill.HpUpRate;
        this.SpUpRate[(int)skill.TargetType] += skill.SpUpRate;
        this.DamageUpRate[(int)skill.TargetType] += skill.DamageUpRate;
        this.DamageTakenDownRate[(int)skill.TargetType] += skill.DamageTakenDownRate;
        this.HitUpRate[(int)skill.TargetType] += skill.HitUpRate;
        this.AgiUpRate[(int)skill.TargetType] += skill.AgiUpRate;
        this.HealUpRate[(int)skill.TargetType] += skill.HealUpRate;
        this.SpHealUpRate[(int)skill.TargetType] += skill.SpHealUpRate;
        this.SpRate[(int)skill.TargetType] += skill.SpRate;
        this.SpeedUpRate[(int)skill.TargetType] += skill.SpeedUpRate;
        this.AtkUpRate[(int)skill.TargetType] += skill.AtkUpRate;
        this.DefUpRate[(int)skill.TargetType] += skill.DefUpRate;

        // The element grids take the skill's ElementType as the second index, whereas the element
        // damage tables further down use TargetElementType.
        this.ElementUpRate[(int)skill.TargetType, (int)skill.ElementType] += skill.ElementUpRate;
        this.ElementUpFixed[(int)skill.TargetType, (int)skill.ElementType] += skill.ElementUpFixed;
        this.AllElementUpRate[(int)skill.TargetType] += skill.AllElementUpRate;
        this.ElementNormalUpRate[(int)skill.TargetType, (int)skill.ElementType] += skill.ElementNormalUpRate;
        this.ElementNormalUpFixed[(int)skill.TargetType, (int)skill.ElementType] += skill.ElementNormalUpFixed;
        this.ElementActionSkillUpRate[(int)skill.TargetType, (int)skill.ElementType] += skill.ElementActionSkillUpRate;
        this.ElementActionSkillUpFixed[(int)skill.TargetType, (int)skill.ElementType] += skill.ElementActionSkillUpFixed;
        this.AttackSpeedUpRate[(int)skill.TargetType] += skill.AttackSpeedUpRate;
        this.ActionSkillUpRate[(int)skill.TargetType] += skill.ActionSkillUpRate;

        //HP增加
        if (targetTypeHpRateCount < MAX_LDR_SKILL_NUM)
        {
			// An HP entry is made only when the skill names an event type or an element. The event
			// becomes the primary condition and the element the secondary, so an element-only
			// skill (event 0) takes the standalone-secondary path in GetValue.
			if (skill.TargetElementType >0 || skill.TargetEventType > 0)
			{
				TargetTypeParam tmpTargetTypeParam = new TargetTypeParam(skill.ValueType,
																			ETargetType.eEventType,
																			(int)skill.TargetEventType,
																			skill.HpUpEventVal,
																			ETargetType.eElementType,
																			(int)skill.TargetElementType,
																			skill.HpUpElementVal);
				// Stored in Setup order; once six entries exist, later HP-targeted skills are
				// ignored for this bonus.
				targetTypeHpUpRateArr[targetTypeHpRateCount] = tmpTargetTypeParam;
				targetTypeHpRateCount++;
			}
        }


        // ActionSkillのカテゴリ別データは型が異なるので、バラバラに持つ
        if (skill.TargetCategory < (int)Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length)
        {
            // The guard checks only the upper end of TargetCategory; a value at or past the
            // category count skips this update.
            this.CategoryActionSkillUpArray[skill.TargetCategory].CategoryActionSkillUpRate[(int)skill.TargetType] += skill.CategoryActionSkillUpRate;
        }

        // 状態異常起こるかどうかのやつです。0かマイナスの値なら起こらない。10000だと100%起こる。
        this.BadStatusAddUpRate[(int)skill.TargetType] += skill.BadStatusAddUpRate;

        //状態异常时间延长
        this.BuffTimeUpValue[(int)skill.TargetType] += skill.BuffTimeUpValue;

        #region 角色种族类加成

        //攻击速度加成
        foreach (int type in skill.AttackSpeedUpTribeTypes)
        {
            // Each listed tribe id receives the same rate; a duplicate id in the list adds it
            // twice.
            if ((0 <= type) && (type < this.TribeAttackSpeedUpRate.Length))
            {
                this.TribeAttackSpeedUpRate[type] += skill.AttackSpeedUpTribeRate;
            }
        }
        //生命值
        foreach (int type in skill.HpUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeHpUpRate.Length))
            {
                this.TribeHpUpRate[type] += skill.HpUpTribeRate;
            }
        }
        //怒气值
        foreach (int type in skill.SpUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeSpUpRate.Length))
            {
                this.TribeSpUpRate[type] += skill.SpUpTribeRate;
            }
        }
        //伤害加成
        foreach (int type in skill.DamageUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeDamageUpRate.Length))
            {
                this.TribeDamageUpRate[type] += skill.DamageUpTribeRate;
            }
        }
        //减伤
        foreach (int type in skill.DamageTakenDownTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeDamageTakenDownRate.Length))
            {
                this.TribeDamageTakenDownRate[type] += skill.DamageTakenDownTribeRate;
            }
        }
        //暴击
        foreach (int type in skill.HitUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeHitUpRate.Length))
            {
                this.TribeHitUpRate[type] += skill.HitUpTribeRate;
            }
        }
        //补血
        foreach (int type in skill.HealUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeHealUpRate.Length))
            {
                this.TribeHealUpRate[type] += skill.HealUpTribeRate;
            }
        }
        foreach (int type in skill.ElementUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeElementUpRate.GetLength(1)))
            {
                // The skill's ElementType chooses the row, so it must be below six; the range
                // check covers only the tribe index.
                this.TribeElementUpRate[(int)skill.ElementType, type] += skill.ElementUpTribeRate;
            }
        }
        foreach (int type in skill.AllElementUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeAllElementUpRate.Length))
            {
                this.TribeAllElementUpRate[type] += skill.AllElementUpTribeRate;
            }
        }
        //怒气值
        foreach (int type in skill.SpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeSpRate.Length))
            {
                this.TribeSpRate[type] += skill.SpTribeRate;
            }
        }
        // 速度
        foreach (int type in skill.SpeedUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeSpeedUpRate.Length))
            {
                this.TribeSpeedUpRate[type] += skill.SpeedUpTribeRate;
            }
        }

        // ActionSkillのカテゴリ別データは型が異なるので、バラバラに持つ
        foreach (int type in skill.ActionSkillUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeActionSkillUpRate.Length))
            {
                this.TribeActionSkillUpRate[type] += skill.ActionSkillUpTribeRate;
            }
        }
        // Same upper-bound guard as the class-slot update, applied again before touching that
        // category's tribe array.
        if (skill.TargetCategory < (int)Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length)
        {
            foreach (int type in skill.CategoryActionSkillUpTribeTypes)
            {
                if ((0 <= type) && (type < this.CategoryActionSkillUpArray[skill.TargetCategory].TribeCategoryActionSkillUpRate.Length))
                {
                    this.CategoryActionSkillUpArray[skill.TargetCategory].TribeCategoryActionSkillUpRate[type] += skill.CategoryActionSkillUpTribeRate;
                }
            }
        }

        foreach (int type in skill.BadStatusAddUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeBadStatusAddUpRate.Length))
            {
                this.TribeBadStatusAddUpRate[type] += skill.BadStatusAddUpTribeRate;
            }
        }

        //状态异常时间延长
        foreach (int type in skill.BuffTimeUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeBuffTimeUpValue.Length))
            {
                this.TribeBuffTimeUpValue[type] += skill.BuffTimeUpTribeValue;
            }
        }

        foreach (int type in skill.AtkUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeAtkUpRate.Length))
            {
                this.TribeAtkUpRate[type] += skill.AtkUpTribeRate;
            }
        }

        foreach (int type in skill.DefUpTribeTypes)
        {
            if ((0 <= type) && (type < this.TribeDefUpRate.Length))
            {
                this.TribeDefUpRate[type] += skill.DefUpTribeRate;
            }
        }

        #endregion

        #region 元素攻击

        //攻击
        if (0f < skill.ElementTypeDamageUpRate)
        {
            // Only positive rates are added, so zero or negative values leave the table untouched;
            // TargetElementType chooses the slot.
            this.ElementDamageUpRate[(int)skill.TargetElementType] += skill.ElementTypeDamageUpRate;
        }
        //属性减伤
        if (0f < skill.ElementTypeDamageTakenDownRate)
        {
            this.ElementDamageTakenDownRate[(int)skill.TargetElementType] += skill.ElementTypeDamageTakenDownRate;
        }

        #endregion

        this.SoulUpRate += skill.SoulUpRate;
        this.GoldUpRate += skill.GoldUpRate;
        this.BuildingEffectUpRate += skill.BuildingEffectUpRate;

        // A null result means the skill has no event-type bonus, and the list is then neither
        // created nor changed.
        if(skill.GetEventTypeParamUpData != null)
        {
            if(this.EventTypeParamUpDatas == null)
            {
                this.EventTypeParamUpDatas = new List<LeaderSkill.EventTypeParamUpData>();
            }

            // Equality is decided by EventTypeParamUpData.Equals. An equal entry already present
            // absorbs the new one through AddData, so the list holds one merged entry per distinct
            // key.
            LeaderSkill.EventTypeParamUpData findData = EventTypeParamUpDatas.Find(data => data.Equals(skill.GetEventTypeParamUpData));
            //if exsit ,will add data
            if (findData == null)
            {
                EventTypeParamUpDatas.Add(skill.GetEventTypeParamUpData);
            }
            else
            {
                findData.AddData(skill.GetEventTypeParamUpData);
            }
        }  
        

        // These three counters advance on every call regardless of content, unlike
        // targetTypeHpRateCount, which only advances for skills with an event or element target.
        if (targetTypeDamageUpCount < MAX_LDR_SKILL_NUM)
        {
            this.targetTypeDamageUpDatas[targetTypeDamageUpCount] = skill.targetTypeDamageUp;
            targetTypeDamageUpCount++;
        }
        if (targetTypeChargeUpCount < MAX_LDR_SKILL_NUM)
        {
            this.targetTypeChargeUpDatas[targetTypeChargeUpCount] = skill.targetTypeChargeUp;
            targetTypeChargeUpCount++;
        }
        if (targetTypeElementDamageCutCount < MAX_LDR_SKILL_NUM)
        {
            this.targetTypeElementDamageCut[targetTypeElementDamageCutCount] = skill.targetTypeElementDamageCut;
            targetTypeElementDamageCutCount++;
        }

        // Party-condition bonuses are applied last and reach only slot 0 of the class tables, or
        // AllElementUpAddRate.
        this.SetupPartyTargetLeaderSkill(skill);
        // blockTargetBadStatus stays null until a skill brings a block parameter. Ids from several
        // skills are appended without removing duplicates.
        if (skill.badStatusBlockParam != null)
        {
            if (blockTargetBadStatus == null)
                blockTargetBadStatus = new List<int>();
            blockTargetBadStatus.AddRange(skill.badStatusBlockParam.blockTargetStatus);
        }
    }

    /// <summary>
    /// Does nothing when the InGameManager singleton is absent or rejects the skill, so a Setup
    /// call made outside a battle skips these bonuses. The amount comes from
    /// GetPartyConditionUpValue, and lsType selects the table that receives it.
    /// </summary>
    private void SetupPartyTargetLeaderSkill(LeaderSkill skill)
    {
        if (!Singleton<InGameManager>.IsValid() || !(Singleton<InGameManager>.I.IsValidPartyTargetLeaderSkill(skill)))
            return;

        // Queried only after validity is confirmed, because the method has already returned
        // otherwise.
        int partyLsUpValue = Singleton<InGameManager>.I.GetPartyConditionUpValue(skill);

        switch ((Refer.LeaderSkillCategory)skill.partyTargetEffectUp.lsType)
        {
            case Refer.LeaderSkillCategory.HpUpMoreTribe:
                {
                    // Float rate tables take the value divided by 100, so 15 becomes 0.15.
                    this.HpUpRate[0] += ((float)partyLsUpValue / 100);
                    break;
                }

            case Refer.LeaderSkillCategory.SpUpMoreTribe:
                {
                    this.SpUpRate[0] += ((float)partyLsUpValue / 100);
                    break;
                }

            case Refer.LeaderSkillCategory.ActionSkillUp:
                {
                    // The int table takes the raw value, and GetActionSkillUpRate later divides
                    // the whole sum by 10000.
                    this.ActionSkillUpRate[0] += partyLsUpValue;
                    break;
                }

            case Refer.LeaderSkillCategory.AttackUp:
                {
                    this.AtkUpRate[0] += ((float)partyLsUpValue / 100);
                    break;
                }

            case Refer.LeaderSkillCategory.DefenceUp:
                {
                    this.DefUpRate[0] += ((float)partyLsUpValue / 100);
                    break;
                }

            case Refer.LeaderSkillCategory.HitUp:
                {
                    this.HitUpRate[0] += ((float)partyLsUpValue / 100);
                    break;
                }
            // Kept apart from the element tables and exposed only through
            // GetAdditionalElementUpRate; lsType values without a case add nothing.
            case Refer.LeaderSkillCategory.AllElementUp:
                this.AllElementUpAddRate += partyLsUpValue;
                break;
        }
    }

    /// <summary>
    /// Sums the weapon's class slot, the All slot, every stored conditional HP entry of Rate type,
    /// and each of the card's tribe entries. Example: Sword slot 0.1, All slot 0.05, a matching
    /// event entry of 20 and one tribe at 0.1 give 0.1 + 0.05 + 0.2 + 0.1 = 0.45.
    /// </summary>
    public float GetHpUpRate(Refer.WeaponType i_type, CardModel.Param i_card)
    {
        float ret = 0f;
        // Both the class slot and the All slot are always added, so a skill targeting All applies
        // to every weapon.
        ret = this.HpUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(i_type)];
        ret += this.HpUpRate[(int)Refer.LeaderSkillTargetType.All];

        // Only the filled part of the conditional array is walked.
        for (int ii = 0; ii < targetTypeHpRateCount; ii++)
        {
            if (targetTypeHpUpRateArr[ii] != null)
            {
                ret += targetTypeHpUpRateArr[ii].GetUpRate(ETargetType.eEventType, i_card.eventType, ETargetType.eElementType, i_card.elementType);
            }
        }

        // i_type に応じて、加算値がは変わる
        foreach (int ii in i_card.TribeTypes)
        {
            // Tribe ids outside the table are ignored; a card that lists the same tribe twice gets
            // its rate twice.
            if ((0 <= ii) && (ii < this.TribeHpUpRate.Length))
            {
                ret += this.TribeHpUpRate[ii];
            }
        }

        return ret;
    }

    /// <summary>
    /// Only the conditional entries contribute here, and only those of Value type; the class and
    /// tribe tables have no flat HP counterpart.
    /// </summary>
    public int GetHpUpValue(Refer.WeaponType i_type, CardModel.Param i_card)
    {
        int ret = 0;

        for (int ii = 0; ii < targetTypeHpRateCount; ii++)
        {
            if (targetTypeHpUpRateArr[ii] != null)
            {
                ret += targetTypeHpUpRateArr[ii].GetUpValue(ETargetType.eEventType, i_card.eventType, ETargetType.eElementType, i_card.elementType);
            }
        }

        return ret;
    }

    /// <summary>
    /// Class slot plus All slot plus each tribe entry; no conditional entries apply to SP.
    /// </summary>
    public float GetSpUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        float ret = 0f;
        ret = this.SpUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.SpUpRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeSpUpRate.Length))
            {
                ret += this.TribeSpUpRate[ii];
            }
        }
        return ret;
    }

    /// <summary>
    /// Reads the weapon, tribes and element from the Player itself. It also runs each stored damage
    /// entry's IsTargetType check, and entries whose check fails add nothing.
    /// </summary>
    public float GetDamageUpRate(Player attacker)
    {
        Refer.WeaponType type = attacker.EquipWeapon.type;
        List<int> tribeTypes = attacker.unit.Card.TribeTypes;

        float ret = 0f;
        ret = this.DamageUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.DamageUpRate[(int)Refer.LeaderSkillTargetType.All];
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeDamageUpRate.Length))
            {
                ret += this.TribeDamageUpRate[ii];
            }
        }

        int elementId = attacker.unit.Card.elementType;
        ret += this.ElementDamageUpRate[elementId];

        // Walks the stored slots, which may hold nulls from skills without this data.
        for (int ii = 0; ii < targetTypeDamageUpCount; ii++)
        {
            LeaderSkill.TargetTypeDamageUp typeDamageUp = targetTypeDamageUpDatas[ii];
            if (typeDamageUp == null)
                continue;

            bool isTargetType = typeDamageUp.IsTargetType(attacker);
            if (isTargetType)
            {
                ret += typeDamageUp.damageUpRate;
            }
        }

        return ret;
    }
    /// <summary>
    /// Adds the class, All and tribe entries, then the element damage-cut rate for the card's
    /// element.
    /// </summary>
    public float GetDamageTakenDownRate(Refer.WeaponType type, CardModel.Param card)
    {
        float ret = 0f;
        ret = this.DamageTakenDownRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.DamageTakenDownRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in card.TribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeDamageTakenDownRate.Length))
            {
                ret += this.TribeDamageTakenDownRate[ii];
            }
        }
        // The card's element picks a slot in the six-slot table filled from
        // ElementTypeDamageTakenDownRate.
        ret += this.ElementDamageTakenDownRate[card.elementType];
        return ret;
    }


    /// <summary>
    /// 暴擊率上升
    /// </summary>
    public float GetHitUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        // Same class, All and tribe sum as the other float getters; no conditional entries apply
        // to this stat.
        float ret = 0f;
        ret = this.HitUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.HitUpRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeHitUpRate.Length))
            {
                ret += this.TribeHitUpRate[ii];
            }
        }
        return ret;
    }
    /// <summary>
    /// Tribe entries are walked by index rather than with foreach; the sum is the same.
    /// </summary>
    public float GetAtkUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        float ret = 0f;
        ret = this.AtkUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.AtkUpRate[(int)Refer.LeaderSkillTargetType.All];

        for (int i = 0; i < tribeTypes.Count; ++i)
        {
            int ii = tribeTypes[i];
            if ((0 <= ii) && (ii < this.TribeAtkUpRate.Length))
            {
                ret += this.TribeAtkUpRate[ii];
            }
        }
        return ret;
    }

    public float GetDefUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        float ret = 0f;
        ret = this.DefUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.DefUpRate[(int)Refer.LeaderSkillTargetType.All];

        for(int i = 0; i < tribeTypes.Count; ++i)
        {
            int ii = tribeTypes[i];
            if ((0 <= ii) && (ii < this.TribeDefUpRate.Length))
            {
                ret += this.TribeDefUpRate[ii];
            }
        }
        return ret;
    }

    /// <summary>
    /// 减速时间
    /// </summary>
    public float GetAgiUpRate(Refer.WeaponType type)
    {
        // This stat has no tribe or conditional tables, so only the class and All slots count.
        float ret = 0f;
        ret = this.AgiUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.AgiUpRate[(int)Refer.LeaderSkillTargetType.All];
        return ret;
    }

    public float GetHealUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        float ret = 0f;
        ret = this.HealUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.HealUpRate[(int)Refer.LeaderSkillTargetType.All];
        // attackerType に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeHealUpRate.Length))
            {
                ret += this.TribeHealUpRate[ii];
            }
        }
        return ret;
    }

    public float GetSpHealUpRate(Refer.WeaponType type)
    {
        // Like the agility getter, only the class and All slots contribute.
        float ret = 0f;
        ret = this.SpHealUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.SpHealUpRate[(int)Refer.LeaderSkillTargetType.All];
        return ret;
    }

    public float GetSpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        // Class slot, All slot and tribe entries; party-condition bonuses never reach this table.
        float ret = 0f;
        ret = this.SpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.SpRate[(int)Refer.LeaderSkillTargetType.All];
        // attackerType に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeSpRate.Length))
            {
                ret += this.TribeSpRate[ii];
            }
        }
        return ret;
    }

    public float GetSpeedUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        float ret = 0f;
        ret = this.SpeedUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.SpeedUpRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeSpeedUpRate.Length))
            {
                ret += this.TribeSpeedUpRate[ii];
            }
        }
        return ret;
    }

    /// <summary>
    /// Adds four int sources: the class and All slots for this element, then the class and All
    /// all-element slots. For each tribe it adds both that tribe's element-specific entry and its
    /// all-element entry, then divides by 10000. Example: 1500 + 500 + 0 + 0, plus one tribe with
    /// 1000 and 0, gives 3000, returned as 0.3.
    /// </summary>
    public float GetElementUpRate(Refer.WeaponType type, int elementType, List<int> tribeTypes)
    {
        int upRate = 0;
        upRate = this.ElementUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type), elementType];
        upRate += this.ElementUpRate[(int)Refer.LeaderSkillTargetType.All, elementType];
        upRate += this.AllElementUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        upRate += this.AllElementUpRate[(int)Refer.LeaderSkillTargetType.All];
        // attackerType に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeElementUpRate.GetLength(1)))
            {
                upRate += this.TribeElementUpRate[elementType, ii];
            }
            if ((0 <= ii) && (ii < this.TribeAllElementUpRate.Length))
            {
                upRate += this.TribeAllElementUpRate[ii];
            }
        }

        return (float)upRate / 10000;
    }

    /// <summary>
    /// 元素傷害上升率
    /// </summary>
    public float GetAddElementUpRate(Player attacker)
    {
        // Only the target-type damage entries contribute, using their elementDamageUpRate rather
        // than the damageUpRate read by GetDamageUpRate.
        float ret = 0f;
        for (int ii = 0; ii < targetTypeDamageUpCount; ii++)
        {
            LeaderSkill.TargetTypeDamageUp typeDamageUp = targetTypeDamageUpDatas[ii];
            if (typeDamageUp == null)
                continue;

            bool isTargetType = typeDamageUp.IsTargetType(attacker);
            if (isTargetType)
            {
                ret += typeDamageUp.elementDamageUpRate;
            }
        }
       
        return ret;
    }

    public int GetElementUpFixed(Refer.WeaponType type, int elementType)
    {
        // Flat amounts are returned as summed ints without scaling.
        int ret = 0;
        ret = this.ElementUpFixed[(int)GetLeaderSKillTargetTypeByWeaponType(type), elementType];
        ret += this.ElementUpFixed[(int)Refer.LeaderSkillTargetType.All, elementType];
        return ret;
    }

    public float GetElementNormalUpRate(Refer.WeaponType type, int elementType)
    {
        // Example: class slot 300 plus All slot 200 gives 500, returned as 0.05.
        int upRate = 0;
        upRate = this.ElementNormalUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type), elementType];
        upRate += this.ElementNormalUpRate[(int)Refer.LeaderSkillTargetType.All, elementType];
        return (float)upRate / 10000.0f;
    }
    public float GetAdditionalElementUpRate()
    {
        // Example: a stored 15 returns 0.15.
        return (float)this.AllElementUpAddRate / 100;
    }

    public int GetElementNormalUpFixed(Refer.WeaponType type, int elementType)
    {
        int upValue = 0;
        upValue = this.ElementNormalUpFixed[(int)GetLeaderSKillTargetTypeByWeaponType(type), elementType];
        upValue += this.ElementNormalUpFixed[(int)Refer.LeaderSkillTargetType.All, elementType];
        return upValue;
    }

    public float GetElementActionSkillUpRate(Refer.WeaponType type, int elementType)
    {
        // Same scaling as GetElementNormalUpRate, but over the action-skill element grid.
        int upRate = 0;
        upRate = this.ElementActionSkillUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type), elementType];
        upRate += this.ElementActionSkillUpRate[(int)Refer.LeaderSkillTargetType.All, elementType];
        return (float)upRate / 10000.0f;
    }

    public int GetElementActionSkillUpFixed(Refer.WeaponType type, int elementType)
    {
        int upValue = 0;
        upValue = this.ElementActionSkillUpFixed[(int)GetLeaderSKillTargetTypeByWeaponType(type), elementType];
        upValue += this.ElementActionSkillUpFixed[(int)Refer.LeaderSkillTargetType.All, elementType];
        return upValue;
    }

    public float GetAttackSpeedUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        // Class slot, All slot and the tribe attack-speed entries, returned unscaled.
        float ret = 0f;
        ret = this.AttackSpeedUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.AttackSpeedUpRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeAttackSpeedUpRate.Length))
            {
                ret += this.TribeAttackSpeedUpRate[ii];
            }
        }
        return ret;
    }

    public float GetActionSkillUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        // The int sum is scaled by 1/10000, so 2500 returns 0.25; party ActionSkillUp values enter
        // this sum unscaled.
        int upRate = 0;
        upRate = this.ActionSkillUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        upRate += this.ActionSkillUpRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeActionSkillUpRate.Length))
            {
                upRate += this.TribeActionSkillUpRate[ii];
            }
        }

        return (float)upRate / 10000;
    }

    public float GetCategoryActionSkillUpRate(Refer.WeaponType type, List<int> tribeTypes, int category)
    {
        // A category outside the array returns 0 instead of indexing it. Otherwise the class, All
        // and tribe slots of that category are summed and scaled by 0.0001, the same as dividing
        // by 10000.
        int max = Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;

        if (category < 0 || category >= max)
            return 0.0f;

        int upRate = 0;
        upRate = this.CategoryActionSkillUpArray[category].CategoryActionSkillUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        upRate += this.CategoryActionSkillUpArray[category].CategoryActionSkillUpRate[(int)Refer.LeaderSkillTargetType.All];
        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.CategoryActionSkillUpArray[category].TribeCategoryActionSkillUpRate.Length))
            {
                upRate += this.CategoryActionSkillUpArray[category].TribeCategoryActionSkillUpRate[ii];
            }
        }

        return (float)upRate * 0.0001f;
    }

    public float GetBadStatusAddUpRate(Refer.WeaponType type, List<int> tribeTypes)
    {
        // Returned unscaled, in the same units the skill data supplies.
        float ret = 0f;
        ret = this.BadStatusAddUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.BadStatusAddUpRate[(int)Refer.LeaderSkillTargetType.All];

        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeBadStatusAddUpRate.Length))
            {
                ret += this.TribeBadStatusAddUpRate[ii];
            }
        }
        return ret;
    }

    public float GetBuffTimeUpValue(Refer.WeaponType type, List<int> tribeTypes)
    {
        // Class slot, All slot and tribe entries, returned as the summed value without scaling.
        float ret = 0f;
        ret = this.BuffTimeUpValue[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
        ret += this.BuffTimeUpValue[(int)Refer.LeaderSkillTargetType.All];

        // type に応じて、加算値がは変わる
        foreach (int ii in tribeTypes)
        {
            if ((0 <= ii) && (ii < this.TribeBuffTimeUpValue.Length))
            {
                ret += this.TribeBuffTimeUpValue[ii];
            }
        }
        return ret;
    }

    /// <summary>
    /// 取得目標事件類型的參數上升
    /// </summary>
    /// <param name="category">判断上升的類型</param>
    /// <param name="weaponType">队长的武器类型</param>
    /// <param name="tribeTypes">队长种族数组</param>
    /// <param name="eventType">比较的类型</param>
    /// <param name="elementType">属性类型</param>
    public float GetTargetEventTypeParamUp(Refer.LeaderSkillCategory category, Refer.WeaponType weaponType, List<int> tribeTypes, int eventType, int elementType =0)
    {
        // For each of the unit's tribes, every stored entry is checked with Equals(class slot,
        // tribe, eventType), and a match adds the field named by category. An entry matching two
        // of the unit's tribes is added twice. An empty tribe list returns 0, and categories
        // without a case add nothing. For AllElementUp, elementType indexes the entry's
        // elementDamageUpRate array.
        if (this.EventTypeParamUpDatas == null)
        {
         return 0f;
        }
      
        float ret = 0f;
        int leaderWeaponType = (int)GetLeaderSKillTargetTypeByWeaponType(weaponType);
        int tribeLength = tribeTypes.Count;
        int eventListLength = EventTypeParamUpDatas.Count;
        for(int i =0;i < tribeLength;i++)
        {
            for (int j = 0; j < eventListLength; j++)
            {
                LeaderSkill.EventTypeParamUpData paramData = this.EventTypeParamUpDatas[j];
                if (!paramData.Equals(leaderWeaponType, tribeTypes[i], eventType))
                    continue;
                switch (category)
                {
                    case Refer.LeaderSkillCategory.AttackUp:
                        ret += paramData.damageUpRate;
                        break;
                    case Refer.LeaderSkillCategory.DefenceUp:
                        ret += paramData.damageCutRate;
                        break;
                    case Refer.LeaderSkillCategory.MoveSpeedUp:
                        ret += paramData.movSpeedUpRate;
                        break;
                    case Refer.LeaderSkillCategory.AttackSpeedUp:
                        ret += paramData.atkSpeedUpRate;
                        break;
                    case Refer.LeaderSkillCategory.AllElementUp:
                        ret += paramData.elementDamageUpRate[elementType];
                        break;
                }
            }
        }
        return ret;
    }

    public float GetReduceChargeTimeRate(Player attacker)
    {
        float ret = 0f;

        // Sums speedUpRate over the stored charge entries whose IsTargetType accepts the attacker;
        // null slots are skipped.
        for (int ii = 0; ii < targetTypeChargeUpCount; ii++)
        {
            LeaderSkill.TargetTypeChargeUp typeChargeUp = targetTypeChargeUpDatas[ii];
            if (typeChargeUp == null)
                continue;

            bool isTargetType = typeChargeUp.IsTargetType(attacker);
            if (isTargetType)
            {
                ret += typeChargeUp.speedUpRate;
            }
        }

        return ret;
    }

    public float GetChargeDamageUpRate(Player attacker)
    {
        float ret = 0f;

        // Same entries and test as GetReduceChargeTimeRate, but sums damageUpRate instead.
        for (int ii = 0; ii < targetTypeChargeUpCount; ii++)
        {
            LeaderSkill.TargetTypeChargeUp typeChargeUp = targetTypeChargeUpDatas[ii];
            if (typeChargeUp == null)
                continue;

            bool isTargetType = typeChargeUp.IsTargetType(attacker);
            if (isTargetType)
            {
                ret += typeChargeUp.damageUpRate;
            }
        }
        return ret;
    }


    /// <summary>
    /// キャラクターから取得できてしまう武器種をドライバで使っているLeaderSkillKind(人類専用)に変換する
    /// </summary>
    /// <param name="weaponType"></param>
    private Refer.LeaderSkillTargetType GetLeaderSKillTargetTypeByWeaponType(Refer.WeaponType weaponType)
    {
        // Every getter routes the weapon through here to pick its class slot. A weapon type
        // without a case falls to Swordsman and so shares the sword class's bonuses.
        switch (weaponType)
        {
            case Refer.WeaponType.Sword:
                {
                    return Refer.LeaderSkillTargetType.Swordsman;
                }

            case Refer.WeaponType.Glove:
                {
                    return Refer.LeaderSkillTargetType.Boxer;
                }

            case Refer.WeaponType.Axe:
                {
                    return Refer.LeaderSkillTargetType.Axeman;
                }

            case Refer.WeaponType.Spear:
                {
                    return Refer.LeaderSkillTargetType.Spearman;
                }

            case Refer.WeaponType.Bow:
                {
                    return Refer.LeaderSkillTargetType.Archer;
                }

            case Refer.WeaponType.Rod:
                {
                    return Refer.LeaderSkillTargetType.Sorcerer;
                }

            case Refer.WeaponType.DoubleSword:
                {
                    return Refer.LeaderSkillTargetType.DoubleSwordsman;
                }

            case Refer.WeaponType.RiderLance:
                {
                    return Refer.LeaderSkillTargetType.Rider;
                }

            case Refer.WeaponType.Orb:
                {
                    return Refer.LeaderSkillTargetType.Changer;
                }
            case Refer.WeaponType.Berserker://狂戰
                {
                    return Refer.LeaderSkillTargetType.Berserker;
                }
            case Refer.WeaponType.RuneSaber://符文白
                {
                    return Refer.LeaderSkillTargetType.RuneSaber;
                }
            default:
                {
                    return Refer.LeaderSkillTargetType.Swordsman;
                }
        }
    }

    public float GetElementDamageCutRate(Player defencer, Refer.ElementType element)
    {
        float ret = 0f;
        // An entry counts only when IsTargetType accepts the defender and IsTargetElement also
        // accepts the incoming element.
        for (int ii = 0; ii < targetTypeElementDamageCutCount; ii++)
        {
            LeaderSkill.TargetTypeElementDamageCut typeCut = targetTypeElementDamageCut[ii];
            if (typeCut == null)
                continue;

            bool isTargetType = typeCut.IsTargetType(defencer);
            bool isTargetElement = typeCut.IsTargetElement(element);
            if (isTargetType)
            {
                if (isTargetElement)
                {
                    ret += typeCut.elementDamageCutRate;
                }
            }
        }
        return ret;
    }
}
