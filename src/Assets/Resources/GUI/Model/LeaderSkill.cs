/*
 * Turns a leader or party skill record from a card, a helper monster or a quest party skill into
 * effect values. Each public Create overload forwards its ten fields to the private Create, which
 * copies them and then calls Setup once. Most getters work from the stored category and numbers on
 * each read. They return a fraction (percent / 100), a raw number or zero depending on whether the
 * category matches, and the weapon-target getters are separated from the tribe getters by whether
 * m_TType is set. Setup always creates partyTargetEffectUp and builds at most one of the other
 * detail objects; the rest stay null. Three nested target classes check players through the shared
 * IsTarget rule.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// リーダースキル（カード・ヘルパーモンスターの ls* パラメータから効果量を求める）
/// lsType: Refer.LeaderSkillCategory, lsWType: 対象の武器種(Refer.LeaderSkillTargetType, -1 で全員),
/// lsTType: 対象の種族(-1 で種族指定なし), lsNum1..4: 効果量（率は % 単位）
/// </summary>
public class LeaderSkill
{
	/// <summary>
	/// Cast from m_Num1 in Setup for PartyConditionUp skills; for every other skill
	/// PartyTargetEffectUp.type keeps its None default.
	/// </summary>
	public enum TargetTypeCategory
	{
		None,
		All,
		WeaponType,
		TribeType,
		ElementType,
		EventType,
	}

	/// <summary>
	/// Cast straight from the raw type number with no range check, so an unknown number fails every
	/// Is test.
	/// </summary>
	private Refer.LeaderSkillCategory m_Category;
	/// <summary>
	/// The -1 default, like any negative value, is turned into LeaderSkillTargetType.AllMember by
	/// TargetType.
	/// </summary>
	private int m_WType = -1;
	/// <summary>
	/// Tribe filter; any value of 0 or more makes IsTribe true, which zeroes the weapon-target
	/// getters and fills the tribe type lists.
	/// </summary>
	private int m_TType = -1;
	private int m_ElementType;
	private int m_EventType;
	/// <summary>
	/// Selector whose meaning depends on the category: element up type for element skills, action
	/// skill category for ActSkillCategoryUp, inner category for PartyConditionUp.
	/// </summary>
	private int m_Effect = -1;
	/// <summary>
	/// The four numbers are effect amounts, usually percents; which one feeds a getter depends on
	/// the category, for example ExpUpAndAttackUp reads attack from m_Num2.
	/// </summary>
	private int m_Num1;
	private int m_Num2;
	private int m_Num3;
	private int m_Num4;

	public static LeaderSkill Create(CardModel.Param card)
	{
		return Create(card.lsType, card.lsWType, card.lsTType, card.lsElementType, card.lsEventType, card.lsEffect, card.lsNum1, card.lsNum2, card.lsNum3, card.lsNum4);
	}

	public static LeaderSkill Create(HelperMonsterInfo.LeaderSkill ls)
	{
		return Create(ls.lsType, ls.lsWType, ls.lsTType, ls.lsElementType, ls.lsEventType, ls.lsEffect, ls.lsNum1, ls.lsNum2, ls.lsNum3, ls.lsNum4);
	}

	public static LeaderSkill Create(QuestGenerateModel.PartySkillInfo pts)
	{
		return Create(pts.ptsType, pts.ptsWType, pts.ptsTType, pts.ptsElementType, pts.ptsEventType, pts.ptsEffect, pts.ptsNum1, pts.ptsNum2, pts.ptsNum3, pts.ptsNum4);
	}

	/// <summary>
	/// Every public overload ends here, so any new source of skill data only needs to map its
	/// fields onto these ten arguments.
	/// </summary>
	private static LeaderSkill Create(int type, int wType, int tType, int elementType, int eventType, int effect, int num1, int num2, int num3, int num4)
	{
		var skill = new LeaderSkill();
		skill.m_Category = (Refer.LeaderSkillCategory)type;
		skill.m_WType = wType;
		skill.m_TType = tType;
		skill.m_ElementType = elementType;
		skill.m_EventType = eventType;
		skill.m_Effect = effect;
		skill.m_Num1 = num1;
		skill.m_Num2 = num2;
		skill.m_Num3 = num3;
		skill.m_Num4 = num4;
		// Runs last because Setup reads TargetType, m_TType, m_ElementType, m_Effect and all four
		// numbers set above.
		skill.Setup();
		return skill;
	}

	// 対象（武器種）
	public int TargetType { get { return m_WType < 0 ? (int)Refer.LeaderSkillTargetType.AllMember : m_WType; } }
	public int ElementType { get { return m_ElementType; } }
	/// <summary>
	/// Returns the same stored value as ElementType.
	/// </summary>
	public int TargetElementType { get { return m_ElementType; } }
	public int TargetEventType { get { return m_EventType; } }
	// ActionSkill カテゴリ（ActSkillCategoryUp の対象）
	public int TargetCategory { get { return m_Category == Refer.LeaderSkillCategory.ActSkillCategoryUp ? Math.Max(0, m_Effect) : int.MaxValue; } }
	/// <summary>
	/// Decided from m_Num2 alone for every category: 5 gives Value, 0 or less gives Rate.
	/// </summary>
	public Refer.ValueType ValueType { get { return m_Num2 > 0 ? Refer.ValueType.Value : Refer.ValueType.Rate; } }

	/// <summary>
	/// 0 is a valid tribe; only negative values, such as the -1 default, mean no tribe.
	/// </summary>
	private bool IsTribe { get { return m_TType >= 0; } }
	private bool Is(Refer.LeaderSkillCategory c) { return m_Category == c; }
	/// <summary>
	/// Turns a percent into a fraction when on: 25 gives 0.25; when off the result is 0 whatever
	/// num is.
	/// </summary>
	private float Rate(bool on, int num) { return on ? num / 100f : 0f; }
	/// <summary>
	/// Same gate as Rate, but the percent is kept as an int: 25 stays 25.
	/// </summary>
	private int Percent(bool on, int num) { return on ? num : 0; }
	/// <summary>
	/// Builds a new list on each call, holding the single tribe only when on and a tribe is set,
	/// otherwise empty.
	/// </summary>
	private List<int> Tribes(bool on) { return (on && IsTribe) ? new List<int> { m_TType } : new List<int>(); }

	private bool IsAtk { get { return Is(Refer.LeaderSkillCategory.AttackUp) || Is(Refer.LeaderSkillCategory.AttackUpMoreTribe) || Is(Refer.LeaderSkillCategory.ExpUpAndAttackUp); } }
	private bool IsDef { get { return Is(Refer.LeaderSkillCategory.DefenceUp) || Is(Refer.LeaderSkillCategory.DefenceUpMoreTribe); } }
	private bool IsHit { get { return Is(Refer.LeaderSkillCategory.HitUp) || Is(Refer.LeaderSkillCategory.HitUpMoreTribe); } }
	private bool IsHeal { get { return Is(Refer.LeaderSkillCategory.HealUp) || Is(Refer.LeaderSkillCategory.HealUpMoreTribe); } }
	/// <summary>
	/// BaseParamUp is in both IsHp and IsSp, so one skill raises HP from m_Num1 and SP from m_Num2.
	/// </summary>
	private bool IsHp { get { return Is(Refer.LeaderSkillCategory.HpUpMoreTribe) || Is(Refer.LeaderSkillCategory.BaseParamUp); } }
	private bool IsSp { get { return Is(Refer.LeaderSkillCategory.SpUpMoreTribe) || Is(Refer.LeaderSkillCategory.BaseParamUp); } }
	/// <summary>
	/// Covers the five single-element categories and ElementUpMoreTribe; AllElementUp has getters
	/// of its own.
	/// </summary>
	private bool IsElement
	{
		get
		{
			return Is(Refer.LeaderSkillCategory.ElementFireUp) || Is(Refer.LeaderSkillCategory.ElementWaterUp) || Is(Refer.LeaderSkillCategory.ElementThunderUp)
				|| Is(Refer.LeaderSkillCategory.ElementDarkUp) || Is(Refer.LeaderSkillCategory.ElementLightUp) || Is(Refer.LeaderSkillCategory.ElementUpMoreTribe);
		}
	}
	private bool IsAttackSpeed { get { return Is(Refer.LeaderSkillCategory.AttackSpeedUp) || Is(Refer.LeaderSkillCategory.MoveSpeedUpAndAttackSpeedUp); } }
	/// <summary>
	/// MoveSpeedUpAndAttackSpeedUp is in both speed groups: move speed reads m_Num1 and attack
	/// speed reads m_Num2.
	/// </summary>
	private bool IsMoveSpeed { get { return Is(Refer.LeaderSkillCategory.MoveSpeedUp) || Is(Refer.LeaderSkillCategory.MoveSpeedUpAndAttackSpeedUp); } }
	private bool IsDamage { get { return Is(Refer.LeaderSkillCategory.DamageUpAndDamageTakenDown); } }
	// 属性の上げ方（lsEffect: Refer.LeaderSkillElementUpType）
	private Refer.LeaderSkillElementUpType ElementUpType { get { return m_Effect < 0 ? Refer.LeaderSkillElementUpType.All : (Refer.LeaderSkillElementUpType)m_Effect; } }

	// ---- 武器種（対象）別の効果
	public float HpUpRate { get { return Rate(IsHp && !IsTribe, m_Num1); } }
	/// <summary>
	/// Under BaseParamUp, num1 = 10 and num2 = 20 give HpUpRate 0.1 and SpUpRate 0.2.
	/// </summary>
	public float SpUpRate { get { return Rate(IsSp && !IsTribe, Is(Refer.LeaderSkillCategory.BaseParamUp) ? m_Num2 : m_Num1); } }
	/// <summary>
	/// ExpUpAndAttackUp keeps its attack percent in m_Num2; the other attack categories use m_Num1.
	/// </summary>
	public float AtkUpRate { get { return Rate(IsAtk && !IsTribe, Is(Refer.LeaderSkillCategory.ExpUpAndAttackUp) ? m_Num2 : m_Num1); } }
	public float DefUpRate { get { return Rate(IsDef && !IsTribe, m_Num1); } }
	public float HitUpRate { get { return Rate(IsHit && !IsTribe, m_Num1); } }
	/// <summary>
	/// Unlike its neighbours this does not test IsTribe, so it gives the rate whether or not a
	/// tribe is set; SpHealUpRate is the same.
	/// </summary>
	public float AgiUpRate { get { return Rate(Is(Refer.LeaderSkillCategory.AgiUp), m_Num1); } }
	public float HealUpRate { get { return Rate(IsHeal && !IsTribe, m_Num1); } }
	public float SpHealUpRate { get { return Rate(Is(Refer.LeaderSkillCategory.SpHealUp), m_Num1); } }
	public float SpRate { get { return Rate(Is(Refer.LeaderSkillCategory.SPOff) && !IsTribe, m_Num1); } }
	public float SpeedUpRate { get { return Rate(IsMoveSpeed && !IsTribe, m_Num1); } }
	public float AttackSpeedUpRate { get { return Rate(IsAttackSpeed && !IsTribe, Is(Refer.LeaderSkillCategory.MoveSpeedUpAndAttackSpeedUp) ? m_Num2 : m_Num1); } }
	public float DamageUpRate { get { return Rate(IsDamage && !IsTribe, m_Num1); } }
	public float DamageTakenDownRate { get { return Rate(IsDamage && !IsTribe, m_Num2); } }
	/// <summary>
	/// Returns the raw number as a float without dividing by 100: 30 gives 30f; BuffTimeUpValue
	/// works the same way.
	/// </summary>
	public float BadStatusAddUpRate { get { return Is(Refer.LeaderSkillCategory.BadStatusAddUp) && !IsTribe ? m_Num1 : 0f; } }
	public float BuffTimeUpValue { get { return Is(Refer.LeaderSkillCategory.BuffTimeUp) && !IsTribe ? m_Num1 : 0f; } }
	/// <summary>
	/// The int getters built on Percent return the raw percent, so 15 stays 15.
	/// </summary>
	public int ActionSkillUpRate { get { return Percent(Is(Refer.LeaderSkillCategory.ActionSkillUp) && !IsTribe, m_Num1); } }
	public int CategoryActionSkillUpRate { get { return Percent(Is(Refer.LeaderSkillCategory.ActSkillCategoryUp) && !IsTribe, m_Num1); } }
	public int AllElementUpRate { get { return Percent(Is(Refer.LeaderSkillCategory.AllElementUp) && !IsTribe, m_Num1); } }

	// 属性値（率は num1、固定値は num2）
	public int ElementUpRate { get { return Percent(IsElement && !IsTribe && ElementUpType == Refer.LeaderSkillElementUpType.All, m_Num1); } }
	/// <summary>
	/// The Fixed getters also go through Percent, so m_Num2 comes back unchanged as a fixed amount.
	/// </summary>
	public int ElementUpFixed { get { return Percent(IsElement && !IsTribe && ElementUpType == Refer.LeaderSkillElementUpType.All, m_Num2); } }
	/// <summary>
	/// ElementUpType is All for a negative m_Effect and otherwise m_Effect itself, so at most one
	/// of the All, Normal and ActionSkill pairs is non-zero.
	/// </summary>
	public int ElementNormalUpRate { get { return Percent(IsElement && !IsTribe && ElementUpType == Refer.LeaderSkillElementUpType.Normal, m_Num1); } }
	public int ElementNormalUpFixed { get { return Percent(IsElement && !IsTribe && ElementUpType == Refer.LeaderSkillElementUpType.Normal, m_Num2); } }
	public int ElementActionSkillUpRate { get { return Percent(IsElement && !IsTribe && ElementUpType == Refer.LeaderSkillElementUpType.ActionSkill, m_Num1); } }
	public int ElementActionSkillUpFixed { get { return Percent(IsElement && !IsTribe && ElementUpType == Refer.LeaderSkillElementUpType.ActionSkill, m_Num2); } }

	// ---- 種族別の効果
	public List<int> HpUpTribeTypes { get { return Tribes(IsHp); } }
	/// <summary>
	/// The tribe rates do not test IsTribe and report the rate even without a tribe; in that case
	/// the paired Types list is empty.
	/// </summary>
	public float HpUpTribeRate { get { return Rate(IsHp, m_Num1); } }
	public List<int> SpUpTribeTypes { get { return Tribes(IsSp); } }
	public float SpUpTribeRate { get { return Rate(IsSp, Is(Refer.LeaderSkillCategory.BaseParamUp) ? m_Num2 : m_Num1); } }
	public List<int> AtkUpTribeTypes { get { return Tribes(IsAtk); } }
	public float AtkUpTribeRate { get { return Rate(IsAtk, Is(Refer.LeaderSkillCategory.ExpUpAndAttackUp) ? m_Num2 : m_Num1); } }
	public List<int> DefUpTribeTypes { get { return Tribes(IsDef); } }
	public float DefUpTribeRate { get { return Rate(IsDef, m_Num1); } }
	public List<int> HitUpTribeTypes { get { return Tribes(IsHit); } }
	public float HitUpTribeRate { get { return Rate(IsHit, m_Num1); } }
	public List<int> HealUpTribeTypes { get { return Tribes(IsHeal); } }
	public float HealUpTribeRate { get { return Rate(IsHeal, m_Num1); } }
	public List<int> SpTribeTypes { get { return Tribes(Is(Refer.LeaderSkillCategory.SPOff)); } }
	/// <summary>
	/// Rate(true, ...) ignores the category, so this returns m_Num1 / 100 for every skill; only
	/// SpTribeTypes is limited to SPOff.
	/// </summary>
	public float SpTribeRate { get { return Rate(true, m_Num1); } }
	public List<int> SpeedUpTribeTypes { get { return Tribes(IsMoveSpeed); } }
	/// <summary>
	/// Also returned for every category; check SpeedUpTribeTypes to know whether it applies.
	/// </summary>
	public float SpeedUpTribeRate { get { return Rate(true, m_Num1); } }
	public List<int> AttackSpeedUpTribeTypes { get { return Tribes(IsAttackSpeed); } }
	/// <summary>
	/// For every category; MoveSpeedUpAndAttackSpeedUp switches the source to m_Num2.
	/// </summary>
	public float AttackSpeedUpTribeRate { get { return Rate(true, Is(Refer.LeaderSkillCategory.MoveSpeedUpAndAttackSpeedUp) ? m_Num2 : m_Num1); } }
	public List<int> DamageUpTribeTypes { get { return Tribes(IsDamage); } }
	/// <summary>
	/// For every category; its pair DamageTakenDownTribeRate reads m_Num2 instead.
	/// </summary>
	public float DamageUpTribeRate { get { return Rate(true, m_Num1); } }
	public List<int> DamageTakenDownTribeTypes { get { return Tribes(IsDamage); } }
	public float DamageTakenDownTribeRate { get { return Rate(true, m_Num2); } }
	public List<int> ElementUpTribeTypes { get { return Tribes(IsElement); } }
	/// <summary>
	/// Raw m_Num1 for any category; the int tribe rates below follow the same pattern.
	/// </summary>
	public int ElementUpTribeRate { get { return m_Num1; } }
	public List<int> AllElementUpTribeTypes { get { return Tribes(Is(Refer.LeaderSkillCategory.AllElementUp)); } }
	public int AllElementUpTribeRate { get { return m_Num1; } }
	public List<int> ActionSkillUpTribeTypes { get { return Tribes(Is(Refer.LeaderSkillCategory.ActionSkillUp)); } }
	public int ActionSkillUpTribeRate { get { return m_Num1; } }
	public List<int> CategoryActionSkillUpTribeTypes { get { return Tribes(Is(Refer.LeaderSkillCategory.ActSkillCategoryUp)); } }
	public int CategoryActionSkillUpTribeRate { get { return m_Num1; } }
	public List<int> BadStatusAddUpTribeTypes { get { return Tribes(Is(Refer.LeaderSkillCategory.BadStatusAddUp)); } }
	/// <summary>
	/// Raw m_Num1 as a float, not divided by 100.
	/// </summary>
	public float BadStatusAddUpTribeRate { get { return m_Num1; } }
	public List<int> BuffTimeUpTribeTypes { get { return Tribes(Is(Refer.LeaderSkillCategory.BuffTimeUp)); } }
	public float BuffTimeUpTribeValue { get { return m_Num1; } }

	// ---- 対象属性・イベント別
	public float ElementTypeDamageUpRate { get { return Rate(Is(Refer.LeaderSkillCategory.TargetEventTypeParamUpExt) && m_ElementType > 0, m_Num3); } }
	/// <summary>
	/// Applies to every element; the element is not checked here but later in
	/// TargetTypeElementDamageCut.IsTargetElement.
	/// </summary>
	public float ElementTypeDamageTakenDownRate { get { return Rate(Is(Refer.LeaderSkillCategory.TargetEventTypeElementCut), m_Num1); } }
	/// <summary>
	/// HpUpTargetType keeps the element value in m_Num1 and the event value in m_Num2, both raw.
	/// </summary>
	public int HpUpElementVal { get { return Is(Refer.LeaderSkillCategory.HpUpTargetType) ? m_Num1 : 0; } }
	public int HpUpEventVal { get { return Is(Refer.LeaderSkillCategory.HpUpTargetType) ? m_Num2 : 0; } }

	// ---- パーティ外の効果
	public float SoulUpRate { get { return Rate(Is(Refer.LeaderSkillCategory.SoulUp) || Is(Refer.LeaderSkillCategory.GoldSoulBpExpUp), Is(Refer.LeaderSkillCategory.GoldSoulBpExpUp) ? m_Num2 : m_Num1); } }
	/// <summary>
	/// GoldSoulBpExpUp gives gold from m_Num1, while SoulUpRate reads its soul rate from m_Num2.
	/// </summary>
	public float GoldUpRate { get { return Rate(Is(Refer.LeaderSkillCategory.GoldUp) || Is(Refer.LeaderSkillCategory.GoldSoulBpExpUp), m_Num1); } }
	public float BuildingEffectUpRate { get { return Rate(Is(Refer.LeaderSkillCategory.BuildingEffectUp), m_Num1); } }

	// ---- 個別データ（該当しないスキルでは null）
	public EventTypeParamUpData GetEventTypeParamUpData { get; private set; }
	/// <summary>
	/// These detail objects stay null unless Setup built one for the matching category, so check
	/// before use.
	/// </summary>
	public TargetTypeDamageUp targetTypeDamageUp { get; private set; }
	public TargetTypeChargeUp targetTypeChargeUp { get; private set; }
	public TargetTypeElementDamageCut targetTypeElementDamageCut { get; private set; }
	public BadStatusBlockParam badStatusBlockParam { get; private set; }
	/// <summary>
	/// Never null after Create, because Setup always builds it; outside PartyConditionUp its type
	/// stays None.
	/// </summary>
	public PartyTargetEffectUp partyTargetEffectUp { get; private set; }

	private void Setup()
	{
		// Built before the switch so every skill has one, even when no case matches.
		partyTargetEffectUp = new PartyTargetEffectUp();
		switch (m_Category)
		{
		case Refer.LeaderSkillCategory.TargetEventTypeParamUp:
		case Refer.LeaderSkillCategory.TargetEventTypeParamUpExt:
			// Both event categories share this layout; TargetType has already turned a negative
			// weapon type into AllMember.
			GetEventTypeParamUpData = new EventTypeParamUpData(TargetType, m_TType, m_EventType);
			GetEventTypeParamUpData.damageUpRate = m_Num1 / 100f;
			GetEventTypeParamUpData.damageCutRate = m_Num2 / 100f;
			GetEventTypeParamUpData.movSpeedUpRate = m_Num3 / 100f;
			GetEventTypeParamUpData.atkSpeedUpRate = m_Num4 / 100f;
			// Guards the element index: -1 or a number past the enum leaves every element entry at
			// 0. m_Num3 feeds both movSpeedUpRate and this element rate.
			if (m_ElementType >= 0 && m_ElementType < GetEventTypeParamUpData.elementDamageUpRate.Length)
			{
				GetEventTypeParamUpData.elementDamageUpRate[m_ElementType] = m_Num3 / 100f;
			}
			break;
		case Refer.LeaderSkillCategory.TargetTypeDamageUp:
			// num1 becomes the damage fraction and num2 the element damage fraction: 20 and 10
			// give 0.2 and 0.1.
			targetTypeDamageUp = new TargetTypeDamageUp(TargetType, m_TType, m_Num1 / 100f, m_Num2 / 100f);
			break;
		case Refer.LeaderSkillCategory.ChargeParamUp:
			targetTypeChargeUp = new TargetTypeChargeUp(TargetType, m_TType, m_Num1 / 100f, m_Num2 / 100f);
			break;
		case Refer.LeaderSkillCategory.TargetEventTypeElementCut:
			// An elementType of 0 later matches any element in IsTargetElement.
			targetTypeElementDamageCut = new TargetTypeElementDamageCut(TargetType, m_TType, m_ElementType, m_Num1 / 100f);
			break;
		case Refer.LeaderSkillCategory.BadStatusBlock:
			badStatusBlockParam = new BadStatusBlockParam();
			// Each number is taken as a status ID; zero or negative numbers are skipped and
			// duplicates are kept.
			foreach (int s in new int[] { m_Num1, m_Num2, m_Num3, m_Num4 })
			{
				if (s > 0) badStatusBlockParam.blockTargetStatus.Add(s);
			}
			break;
		case Refer.LeaderSkillCategory.PartyConditionUp:
			// パーティに条件を満たすメンバーが border 人以上いれば、1人ごとに value 上がる
			partyTargetEffectUp.lsType = (Refer.LeaderSkillCategory)m_Effect;
			// m_Num1 selects the category the border counts, m_Num2 its target value, m_Num3 the
			// border and m_Num4 the per-member value; none of them is range-checked.
			partyTargetEffectUp.type = (TargetTypeCategory)m_Num1;
			partyTargetEffectUp.targetType = m_Num2;
			partyTargetEffectUp.border = m_Num3;
			partyTargetEffectUp.value = m_Num4;
			break;
		}
	}

	// 武器種（Refer.WeaponType と同じ番号）・種族による対象判定
	private static bool IsTarget(int targetType, int tribeType, Player player)
	{
		// Any missing link among player, unit and card means the player is not a target.
		if (player == null || player.unit == null || player.unit.Card == null) return false;
		var card = player.unit.Card;
		// AllMember skips the weapon check; otherwise the card's weapon type number must equal
		// targetType.
		if (targetType != (int)Refer.LeaderSkillTargetType.AllMember && (int)card.WeaponType != targetType) return false;
		// A negative tribe skips the tribe check.
		if (tribeType >= 0 && !card.IsTribe(tribeType)) return false;
		return true;
	}

	/// <summary>
	/// Keyed by targetType, tribeType and eventType; the Equals overloads compare only those three,
	/// and AddData merges rates.
	/// </summary>
	public class EventTypeParamUpData
	{
		public int targetType;
		public int tribeType;
		public int eventType;
		public float damageUpRate;
		public float damageCutRate;
		public float movSpeedUpRate;
		public float atkSpeedUpRate;
		/// <summary>
		/// One slot for each name in Refer.ElementType, indexed by element number.
		/// </summary>
		public float[] elementDamageUpRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

		public EventTypeParamUpData(int targetType, int tribeType, int eventType)
		{
			this.targetType = targetType;
			this.tribeType = tribeType;
			this.eventType = eventType;
		}

		/// <summary>
		/// An overload, not an override of object.Equals; a null other gives false.
		/// </summary>
		public bool Equals(EventTypeParamUpData other)
		{
			return other != null && Equals(other.targetType, other.tribeType, other.eventType);
		}

		public bool Equals(int targetType, int tribeType, int eventType)
		{
			return this.targetType == targetType && this.tribeType == tribeType && this.eventType == eventType;
		}

		// 同じ対象の効果を合算する
		public void AddData(EventTypeParamUpData other)
		{
			// Adds field by field without comparing keys; a null other throws.
			damageUpRate += other.damageUpRate;
			damageCutRate += other.damageCutRate;
			movSpeedUpRate += other.movSpeedUpRate;
			atkSpeedUpRate += other.atkSpeedUpRate;
			// Stops at the shorter array, so extra slots on either side are left as they are.
			for (int i = 0; i < elementDamageUpRate.Length && i < other.elementDamageUpRate.Length; i++)
			{
				elementDamageUpRate[i] += other.elementDamageUpRate[i];
			}
		}
	}

	/// <summary>
	/// Rates arrive from Setup already divided by 100.
	/// </summary>
	public class TargetTypeDamageUp
	{
		public int targetType;
		public int tribeType;
		public float damageUpRate;
		public float elementDamageUpRate;

		public TargetTypeDamageUp(int targetType, int tribeType, float damageUpRate, float elementDamageUpRate)
		{
			this.targetType = targetType;
			this.tribeType = tribeType;
			this.damageUpRate = damageUpRate;
			this.elementDamageUpRate = elementDamageUpRate;
		}

		/// <summary>
		/// Uses the same IsTarget rule as the charge and element cut classes.
		/// </summary>
		public bool IsTargetType(Player player) { return IsTarget(targetType, tribeType, player); }
	}

	public class TargetTypeChargeUp
	{
		public int targetType;
		public int tribeType;
		public float speedUpRate;
		public float damageUpRate;

		public TargetTypeChargeUp(int targetType, int tribeType, float speedUpRate, float damageUpRate)
		{
			this.targetType = targetType;
			this.tribeType = tribeType;
			this.speedUpRate = speedUpRate;
			this.damageUpRate = damageUpRate;
		}

		public bool IsTargetType(Player player) { return IsTarget(targetType, tribeType, player); }
	}

	public class TargetTypeElementDamageCut
	{
		public int targetType;
		public int tribeType;
		public int elementType;
		public float elementDamageCutRate;

		public TargetTypeElementDamageCut(int targetType, int tribeType, int elementType, float elementDamageCutRate)
		{
			this.targetType = targetType;
			this.tribeType = tribeType;
			this.elementType = elementType;
			this.elementDamageCutRate = elementDamageCutRate;
		}

		public bool IsTargetType(Player player) { return IsTarget(targetType, tribeType, player); }
		/// <summary>
		/// Element 0 matches any element; otherwise the element number must equal elementType.
		/// </summary>
		public bool IsTargetElement(Refer.ElementType element) { return elementType == 0 || (int)element == elementType; }
	}

	public class BadStatusBlockParam
	{
		/// <summary>
		/// Status IDs taken from the positive ls numbers, in num1 to num4 order.
		/// </summary>
		public List<int> blockTargetStatus = new List<int>();
	}

	public class PartyTargetEffectUp
	{
		public Refer.LeaderSkillCategory lsType;
		/// <summary>
		/// Stays None unless Setup filled it for PartyConditionUp.
		/// </summary>
		public TargetTypeCategory type = TargetTypeCategory.None;
		public int targetType;
		public int border;
		public int value;
	}
}
