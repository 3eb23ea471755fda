using System;
using System.Collections.Generic;
using UnityEngine;

// リーダースキル
public class LeaderSkill
{
	public int ActionSkillUpRate;  //?heur
	public int ActionSkillUpTribeRate;
	public List<int> ActionSkillUpTribeTypes = new List<int>();
	public int AgiUpRate;  //?heur
	public int AllElementUpRate;  //?heur
	public int AllElementUpTribeRate;
	public List<int> AllElementUpTribeTypes = new List<int>();
	public int AtkUpRate;  //?heur
	public float AtkUpTribeRate;
	public List<int> AtkUpTribeTypes = new List<int>();
	public int AttackSpeedUpRate;  //?heur
	public float AttackSpeedUpTribeRate;
	public List<int> AttackSpeedUpTribeTypes = new List<int>();
	public int BadStatusAddUpRate;  //?heur
	public float BadStatusAddUpTribeRate;
	public List<int> BadStatusAddUpTribeTypes = new List<int>();
	public BadStatusBlockParam badStatusBlockParam;  //?newclass
	public List<int> BuffTimeUpTribeTypes = new List<int>();
	public float BuffTimeUpTribeValue;
	public int BuffTimeUpValue;  //?heur
	public float BuildingEffectUpRate;
	public int CategoryActionSkillUpRate;  //?heur
	public int CategoryActionSkillUpTribeRate;  //?heur
	public List<int> CategoryActionSkillUpTribeTypes = new List<int>();
	public int DamageTakenDownRate;  //?heur
	public float DamageTakenDownTribeRate;
	public List<int> DamageTakenDownTribeTypes = new List<int>();
	public int DamageUpRate;  //?heur
	public float DamageUpTribeRate;
	public List<int> DamageUpTribeTypes = new List<int>();
	public int DefUpRate;  //?heur
	public float DefUpTribeRate;
	public List<int> DefUpTribeTypes = new List<int>();
	public int ElementActionSkillUpFixed;  //?default
	public int ElementActionSkillUpRate;  //?heur
	public int ElementNormalUpFixed;  //?default
	public int ElementNormalUpRate;  //?heur
	public int ElementType;
	public float ElementTypeDamageTakenDownRate;
	public float ElementTypeDamageUpRate;
	public int ElementUpFixed;  //?default
	public int ElementUpRate;  //?heur
	public int ElementUpTribeRate;  //?heur
	public List<int> ElementUpTribeTypes = new List<int>();
	public LeaderSkill.EventTypeParamUpData GetEventTypeParamUpData;
	public float GoldUpRate;
	public int HealUpRate;  //?heur
	public float HealUpTribeRate;
	public List<int> HealUpTribeTypes = new List<int>();
	public int HitUpRate;  //?heur
	public float HitUpTribeRate;
	public List<int> HitUpTribeTypes = new List<int>();
	public int HpUpElementVal;
	public int HpUpEventVal;
	public int HpUpRate;  //?heur
	public float HpUpTribeRate;
	public List<int> HpUpTribeTypes = new List<int>();
	public PartyTargetEffectUp partyTargetEffectUp;  //?newclass
	public float SoulUpRate;
	public int SpeedUpRate;  //?heur
	public float SpeedUpTribeRate;
	public List<int> SpeedUpTribeTypes = new List<int>();
	public int SpHealUpRate;  //?heur
	public int SpRate;  //?heur
	public float SpTribeRate;
	public List<int> SpTribeTypes = new List<int>();
	public int SpUpRate;  //?heur
	public float SpUpTribeRate;
	public List<int> SpUpTribeTypes = new List<int>();
	public int TargetCategory;
	public int TargetElementType;
	public int TargetEventType;
	public int TargetType;
	public LeaderSkill.TargetTypeChargeUp targetTypeChargeUp;
	public LeaderSkill.TargetTypeDamageUp targetTypeDamageUp;
	public LeaderSkill.TargetTypeElementDamageCut targetTypeElementDamageCut;
	public Refer.ValueType ValueType;
	// TODO method Create -> LeaderSkill
	public enum TargetTypeCategory
	{
		None,
		All,
		WeaponType,
		TribeType,
		ElementType,
		EventType,
	}

	public class TargetTypeDamageUp
	{
		public float damageUpRate;
		public float elementDamageUpRate;
		// TODO method IsTargetType -> bool
	}

	public class TargetTypeChargeUp
	{
		public float damageUpRate;
		public float speedUpRate;
		// TODO method IsTargetType -> bool
	}

	public class TargetTypeElementDamageCut
	{
		public float elementDamageCutRate;
		// TODO method IsTargetElement -> bool
		// TODO method IsTargetType -> bool
	}

	public class EventTypeParamUpData
	{
		public float atkSpeedUpRate;
		public float damageCutRate;
		public float damageUpRate;
		public List<ElementDamageUpRate> elementDamageUpRate = new List<ElementDamageUpRate>();  //?newlistclass
		public float movSpeedUpRate;
		// TODO method AddData -> None

		public class ElementDamageUpRate
		{
		}
	}

	public class BadStatusBlockParam
	{
		public List<int> blockTargetStatus = new List<int>();
	}

	public class PartyTargetEffectUp
	{
		public int border;
		public Refer.LeaderSkillCategory lsType;
		public int targetType;
		public LeaderSkill.TargetTypeCategory type;
		public int value;
	}
}
