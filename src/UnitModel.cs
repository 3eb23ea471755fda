/*
 * Builds a player unit's stats, passive skills and asset lists from its card, weapon, accessories
 * and ex board. The static helpers walk a list of units to collect effect ids and sound-effect
 * names, and rebuild each unit's passive skills along the way. Param holds the unit's id strings
 * plus cached card, weapon and skill totals. SetupPassiveSkill gathers skills from many sources
 * and fills the skill caches, and the stat properties then combine card base values, weapon
 * values, ex board totals, town bonus rates and those caches. The motion getters prefer weapon
 * extend data over card extend data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitModel : BaseModel
{
	/// <summary>
	/// Collects every effect id the given units can need: passive skill effects, default-data run
	/// and charge effects, extend-data effects, weapon-type gauge effects and the weapon's own ids.
	/// Null entries are skipped. The result is not deduplicated, so two units with the same weapon
	/// type add the same gauge ids twice.
	/// </summary>
	public static List<int> GetEffectIds(List<UnitModel.Param> units)
	{
		List<int> effectIds = new List<int>();
		foreach (UnitModel.Param unit in units)
		{
			if (unit == null)
			{
				continue;
			}
			// A unit without a card skips all card-based ids but still reaches the weapon check
			// below, so its weapon's effect ids are still collected.
			if (unit.Card != null)
			{
				// Rebuilds the unit's passive skill lists and cached skill totals as a side effect
				// of gathering ids. It must run before GetPassiveSkilEffectIds, which reads the
				// lists built here. The unit's skill caches are changed for every caller of this
				// method, not only the returned list.
				unit.SetupPassiveSkill(false);
				effectIds.AddRange(unit.GetPassiveSkilEffectIds());
				if (unit.Card.defaultData != null)
				{
					// Default data index 0 is always read. The weapon sub-type entry is read as
					// well only when the sub-type is nonzero, so a sub-type of 0 is never added
					// twice.
					effectIds.AddRange(UnitModel.GetEffectIdsInDefaultData(unit.Card.GetDefaultData(0)));
					if (unit.Card.WeaponSubType != 0)
					{
						effectIds.AddRange(UnitModel.GetEffectIdsInDefaultData(unit.Card.GetDefaultData(unit.Card.WeaponSubType)));
					}
				}
				// GetExtendData returns the weapon's extend data when the weapon has one and
				// otherwise the card's. Only one of the two sources contributes here.
				CardModel.Param.ExtendData extendData = unit.GetExtendData();
				if (extendData != null)
				{
					// Only positive run effect ids are added; zero or negative values mean there
					// is nothing to add.
					if (0 < extendData.runEffect)
					{
						effectIds.Add(extendData.runEffect);
					}
					// Each charge effect entry is copied as is, with no check that the id is
					// positive, unlike the run effect above.
					if (0 < extendData.chargeData.chargeEffects.Count)
					{
						for (int i = 0; i < extendData.chargeData.chargeEffects.Count; i++)
						{
							effectIds.Add(extendData.chargeData.chargeEffects[i]);
						}
					}
				}
				// Berserker always adds the three gauge and charge ids, and Rod adds the same
				// three plus its own charge id, four in total. Every other weapon type adds the
				// three ids only when the card is a style job.
				switch (unit.Card.WeaponType)
				{
				case Refer.WeaponType.Berserker:
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionGaugeEffectId);
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionGaugePlayerEffectId);
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId);
					break;
				case Refer.WeaponType.Rod:
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionGaugeEffectId);
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionGaugePlayerEffectId);
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId);
					effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionChargeEffectIdForRod);
					break;
				default:
					if (unit.Card.IsStyleJob)
					{
						effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionGaugeEffectId);
						effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionGaugePlayerEffectId);
						effectIds.Add(QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId);
					}
					break;
				}
			}
			if (unit.Weapon != null)
			{
				effectIds.AddRange(unit.Weapon.GetEffectIds());
			}
		}
		// Ids appear in unit order, and within a unit in the order of the steps above.
		return effectIds;
	}

	/// <summary>
	/// Returns an empty list for null default data, so callers can pass the result of
	/// GetDefaultData straight to AddRange. A run effect is taken only when positive, while charge
	/// effects are copied in full once both chargeData and its list are non-null.
	/// </summary>
	private static List<int> GetEffectIdsInDefaultData(CardModel.Param.DefaultData defaultData)
	{
		List<int> effectIds = new List<int>();
		if (defaultData != null)
		{
			if (0 < defaultData.runEffect)
			{
				effectIds.Add(defaultData.runEffect);
			}
			if (defaultData.chargeData != null && defaultData.chargeData.chargeEffects != null)
			{
				for (int i = 0; i < defaultData.chargeData.chargeEffects.Count; i++)
				{
					effectIds.Add(defaultData.chargeData.chargeEffects[i]);
				}
			}
		}
		return effectIds;
	}

	/// <summary>
	/// Appends sound-effect names for each unit to the caller's list without clearing it, so
	/// repeated calls accumulate entries and duplicates. It reads the passive skill lists each unit
	/// already has and does not rebuild them, so SetupPassiveSkill (or GetEffectIds) should have
	/// run first for the passive part to be filled.
	/// </summary>
	public static void GetSeNameList(List<UnitModel.Param> units, List<string> o_seNameList)
	{
		foreach (UnitModel.Param unit in units)
		{
			if (unit == null)
			{
				continue;
			}
			// This runs before the card check, so a unit without a card still contributes its
			// passive skill sounds if its lists were set up earlier.
			unit.GetPassiveSkilSeNameList(o_seNameList);
			if (unit.Card == null)
			{
				continue;
			}
			// Sub-type 0 is always collected. The card's own sub-type is added only when the card
			// reports it as valid, which can add the same paths twice when the sub-type is 0 but
			// valid.
			unit.GetSePath(o_seNameList, 0);
			if (!unit.Card.IsInvalidWeaponSubType)
			{
				unit.GetSePath(o_seNameList, unit.Card.WeaponSubType);
			}
			// Berserker always adds the charge SE. Glove style jobs add the charge SE and the
			// style job SE, while other gloves add the level 1 and level 2 SE names. Spear style
			// jobs add the charge SE and the max accumulation SE. Any other type adds the charge
			// SE only for style jobs.
			switch (unit.Card.WeaponType)
			{
			case Refer.WeaponType.Berserker:
				o_seNameList.Add(QuestGenerateModel.ActionSkill.SpecialSkillChargeSE);
				break;
			case Refer.WeaponType.Glove:
				if (unit.Card.IsStyleJob)
				{
					o_seNameList.Add(QuestGenerateModel.ActionSkill.SpecialSkillChargeSE);
					o_seNameList.Add(CharacterStatusMentalUpsage.GetStyleJobSeName());
				}
				else
				{
					o_seNameList.AddRange(new List<string>
					{
						CharacterStatusMentalUpsage.GetLevelSeName(1),
						CharacterStatusMentalUpsage.GetLevelSeName(2)
					});
				}
				break;
			case Refer.WeaponType.Spear:
				if (unit.Card.IsStyleJob)
				{
					o_seNameList.Add(QuestGenerateModel.ActionSkill.SpecialSkillChargeSE);
					o_seNameList.Add(UI_InGameRejectBurstPhase.MAX_ACCUMULATION_SE);
				}
				break;
			default:
				if (unit.Card.IsStyleJob)
				{
					o_seNameList.Add(QuestGenerateModel.ActionSkill.SpecialSkillChargeSE);
				}
				break;
			}
			// The weapon's own sound list is appended last, taken from whichever weapon the Weapon
			// property returns for the current mode.
			if (unit.Weapon != null)
			{
				o_seNameList.AddRange(unit.Weapon.GetSeList());
			}
		}
	}

	/// <summary>
	/// Per-unit state: server id strings, cached card, weapon, accessory and ex board models, and
	/// the skill totals derived from passive skills. Most stat properties dereference Card (and
	/// many also Weapon) without null checks, so these must be assigned before reading stats.
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Town bonus values per stat. The hp..agi fields are read as percents by the TownAdd*Rate
		/// properties, which divide by 100. A value of 5 therefore scales the stat by 1.05.
		/// </summary>
		[Serializable]
		public class TownParamInfo
		{
			public float hp;

			public float sp;

			public float atk;

			public float def;

			public float hit;

			public float agi;

			/// <summary>
			/// One slot per element type, indexed by the card's element type; TownParam writes only
			/// the slot at that index.
			/// </summary>
			public float[] elmAtkRate = new float[6];
		}

		/// <summary>
		/// The same shape is used both for fractional rates (SkillParam and SkillParamWithoutAcs,
		/// where 0.1 means +10%) and for flat amounts (SkillParamExt and SkillParamExtWithoutAcs).
		/// Which meaning applies depends on which field holds the instance.
		/// </summary>
		[Serializable]
		public class SkillParamInfo
		{
			public float hp;

			public float sp;

			public float atk;

			public float def;

			public float hit;

			public float agi;

			/// <summary>
			/// Summed share of SP cost removed by passive skills; SetupParameterFromPassiveSkill
			/// caps it at 1 but sets no lower bound.
			/// </summary>
			public float SpCostReductionRate;
		}

		public bool isNpc;

		public bool isFourStar;

		public bool isNew;

		public bool isDisable;

		/// <summary>
		/// Stored as an int; IsRentalCard treats any nonzero value as true.
		/// </summary>
		public int isRental;

		/// <summary>
		/// Backing field for Card. It is public, so code can set it directly without going through
		/// the property.
		/// </summary>
		public CardModel.Param m_CachedCard;

		/// <summary>
		/// Weapon used outside crusade mode; the Weapon property chooses between this and the
		/// crusade slot.
		/// </summary>
		public WeaponModel.Param m_CachedWeapon;

		/// <summary>
		/// Weapon used in crusade mode; it is kept separate so switching modes does not overwrite
		/// the normal loadout.
		/// </summary>
		public WeaponModel.Param m_CachedCrusadeWeapon;

		/// <summary>
		/// Created on demand by the ExBoard getter, so reading stats never sees a null board.
		/// </summary>
		public UnitExBoardModel m_CachedExBoard;

		/// <summary>
		/// Summed by ExtraParam; null means no extra bonuses.
		/// </summary>
		public QuestGenerateModel.PlayerExtraAddParam[] UserExtraParams;

		/// <summary>
		/// When non-null, TownParam and SetupPassiveSkill use these bonuses instead of the current
		/// player's addParameter, so a unit can carry another user's town bonuses.
		/// </summary>
		public UserStatusModel.AddParameter UserTownParam;

		/// <summary>
		/// Rebuilt on every TownParam read, so the stored value is only as current as the most
		/// recent read.
		/// </summary>
		public UnitModel.Param.TownParamInfo m_CachedTownParam;

		/// <summary>
		/// The ids are kept as decimal strings with "0" as the empty value; the ulong properties
		/// below parse and format them.
		/// </summary>
		public string ueId = 0.ToString();

		public string ucId = 0.ToString();

		public string uwId = 0.ToString();

		/// <summary>
		/// Weapon id used outside crusade mode; UwId reads and writes this field when the crusade
		/// flag is off.
		/// </summary>
		public string uwId2 = 0.ToString();

		/// <summary>
		/// Weapon id used in crusade mode; UwId reads and writes this field when the crusade flag
		/// is on.
		/// </summary>
		public string ucwId = 0.ToString();

		/// <summary>
		/// Five accessory slots, where "0" marks an empty slot. SetUaIds fills them and
		/// CreateUaidArray compacts them.
		/// </summary>
		public string uaId = "0";

		public string uaId2 = "0";

		public string uaId3 = "0";

		public string uaId4 = "0";

		public string uaId5 = "0";

		/// <summary>
		/// Scratch list reused by CreateUaidArray so that building the id array does not allocate a
		/// new list each time; the returned array is a fresh copy.
		/// </summary>
		private List<string> m_tmpUaIdList = new List<string>(5);

		/// <summary>
		/// An order of -1 means no position has been assigned; the order property reads and writes
		/// it.
		/// </summary>
		public int odrNo = -1;

		private List<AccessoryModel.Param> m_cachedAccessories = new List<AccessoryModel.Param>();

		/// <summary>
		/// The four skill caches are overwritten in place by SetupParameterFromPassiveSkill. Their
		/// setters replace the instances, after which later setups write into the new objects.
		/// </summary>
		public UnitModel.Param.SkillParamInfo m_CachedSkillParam = new UnitModel.Param.SkillParamInfo();

		public UnitModel.Param.SkillParamInfo m_CachedSkillParamExt = new UnitModel.Param.SkillParamInfo();

		public UnitModel.Param.SkillParamInfo m_CachedSkillParamWithoutAcs = new UnitModel.Param.SkillParamInfo();

		public UnitModel.Param.SkillParamInfo m_CachedSkillParamExtWithoutAcs = new UnitModel.Param.SkillParamInfo();

		/// <summary>
		/// Starts at 100; ResetStamina restores this value and SetStaminaFromDungeonData replaces
		/// it.
		/// </summary>
		private int m_stamina = 100;

		/// <summary>
		/// Copies up to five ids into the slots in order and fills the remaining slots with "0". A
		/// null or short array clears the later slots, and entries past the fifth are ignored. For
		/// example, ["a","b"] gives uaId "a", uaId2 "b" and "0" in the other three slots.
		/// </summary>
		public void SetUaIds(string[] uaIds)
		{
			int count = (uaIds != null) ? uaIds.Length : 0;
			this.uaId = (count < 1) ? "0" : uaIds[0];
			this.uaId2 = (count < 2) ? "0" : uaIds[1];
			this.uaId3 = (count < 3) ? "0" : uaIds[2];
			this.uaId4 = (count < 4) ? "0" : uaIds[3];
			this.uaId5 = (count < 5) ? "0" : uaIds[4];
		}

		/// <summary>
		/// Returns only the non-empty slots, in slot order, with the gaps removed. For example,
		/// slots "a", "0", "c", "0", "0" give ["a","c"]. The shared buffer is cleared first so
		/// earlier calls leave nothing behind.
		/// </summary>
		public string[] CreateUaidArray()
		{
			this.m_tmpUaIdList.Clear();
			if (this.uaId != "0")
			{
				this.m_tmpUaIdList.Add(this.uaId);
			}
			if (this.uaId2 != "0")
			{
				this.m_tmpUaIdList.Add(this.uaId2);
			}
			if (this.uaId3 != "0")
			{
				this.m_tmpUaIdList.Add(this.uaId3);
			}
			if (this.uaId4 != "0")
			{
				this.m_tmpUaIdList.Add(this.uaId4);
			}
			if (this.uaId5 != "0")
			{
				this.m_tmpUaIdList.Add(this.uaId5);
			}
			return this.m_tmpUaIdList.ToArray();
		}

		public bool IsRentalCard
		{
			get
			{
				return this.isRental != 0;
			}
		}

		/// <summary>
		/// Reads parse the stored string with ulong.Parse, so the field must hold a non-negative
		/// decimal number or the read throws.
		/// </summary>
		public ulong UeId
		{
			get
			{
				return ulong.Parse(this.ueId);
			}
			set
			{
				this.ueId = value.ToString();
			}
		}

		public ulong UcId
		{
			get
			{
				return ulong.Parse(this.ucId);
			}
			set
			{
				this.ucId = value.ToString();
			}
		}

		/// <summary>
		/// On the first read after uwId is filled, its value is moved into ucwId or uwId2 according
		/// to the current crusade flag, and uwId is then cleared to empty. Later reads skip that
		/// move and parse only the mode-specific field, which must hold a decimal number.
		/// </summary>
		public ulong UwId
		{
			get
			{
				if (this.uwId != string.Empty)
				{
					if (Singleton<GlobalDataManager>.I.isCrusade)
					{
						this.ucwId = this.uwId;
					}
					else
					{
						this.uwId2 = this.uwId;
					}
					this.uwId = string.Empty;
				}
				// The crusade flag chooses the field: ucwId when set, otherwise uwId2. A unit can
				// therefore report different weapon ids in the two modes.
				return (!Singleton<GlobalDataManager>.I.isCrusade) ? ulong.Parse(this.uwId2) : ulong.Parse(this.ucwId);
			}
			// Writes go only to the field for the current mode; the other mode's id stays as it
			// was.
			set
			{
				if (Singleton<GlobalDataManager>.I.isCrusade)
				{
					this.ucwId = value.ToString();
				}
				else
				{
					this.uwId2 = value.ToString();
				}
			}
		}

		public int order
		{
			get
			{
				return this.odrNo;
			}
			set
			{
				this.odrNo = value;
			}
		}

		public CardModel.Param Card
		{
			get
			{
				return this.m_CachedCard;
			}
			set
			{
				this.m_CachedCard = value;
			}
		}

		/// <summary>
		/// The crusade weapon is returned when either the global crusade flag or a live in-game
		/// manager's crusade flag is set. Otherwise the normal weapon is returned, and either slot
		/// may be null.
		/// </summary>
		public WeaponModel.Param Weapon
		{
			get
			{
				if (Singleton<GlobalDataManager>.I.isCrusade || (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade))
				{
					return this.m_CachedCrusadeWeapon;
				}
				return this.m_CachedWeapon;
			}
			set
			{
				// A null weapon, or one whose wId is -1, is replaced by the default weapon for the
				// card's weapon type. When Card is null no default can be chosen and the value is
				// stored unchanged, null included.
				WeaponModel.Param param = value;
				if (param == null)
				{
					if (this.Card != null)
					{
						param = WeaponModel.GetDefaultWeapon(this.Card.WeaponType);
					}
				}
				else if (param.wId == -1 && this.Card != null)
				{
					param = WeaponModel.GetDefaultWeapon(this.Card.WeaponType);
				}
				// Unlike the getter, the setter checks only the global crusade flag, so in-game
				// crusade state alone does not route a write to the crusade slot.
				if (Singleton<GlobalDataManager>.I.isCrusade)
				{
					this.m_CachedCrusadeWeapon = param;
				}
				else
				{
					this.m_CachedWeapon = param;
				}
			}
		}

		/// <summary>
		/// The getter never returns null. Setting null clears the current list in place, while
		/// setting a list stores that list object itself, so later changes by the caller show up
		/// here.
		/// </summary>
		public List<AccessoryModel.Param> Accessories
		{
			get
			{
				return this.m_cachedAccessories;
			}
			set
			{
				if (value == null)
				{
					this.m_cachedAccessories.Clear();
				}
				else
				{
					this.m_cachedAccessories = value;
				}
			}
		}

		/// <summary>
		/// Rebuilds the accessory cache from the current slot ids by finding each one in stocks.
		/// Ids with no match are skipped, so the cache can be shorter than the number of filled
		/// slots. It clears the existing list object, which matters if a caller still holds a
		/// reference to it from the Accessories getter.
		/// </summary>
		public void RefreshAccessoriesCache(List<AccessoryModel.Param> stocks)
		{
			this.m_cachedAccessories.Clear();
			string[] uaIds = this.CreateUaidArray();
			int count = Util.Size(uaIds);
			for (int i = 0; i < count; i++)
			{
				if (uaIds[i] == "0")
				{
					continue;
				}
				string targetUaId = uaIds[i];
				// List.Find returns the first accessory with a matching uaId, so duplicate stock
				// entries after the first are never used.
				AccessoryModel.Param param = stocks.Find((AccessoryModel.Param x) => x.uaId == targetUaId);
				if (param != null)
				{
					this.m_cachedAccessories.Add(param);
				}
			}
		}

		/// <summary>
		/// Reports whether any cached accessory has a real id; an empty cache or one holding only
		/// "0" ids gives false.
		/// </summary>
		public bool HasAccessoriesCache()
		{
			for (int i = 0, count = this.m_cachedAccessories.Count; i < count; i++)
			{
				if (this.m_cachedAccessories[i].uaId != "0")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Lazily creates an empty board, so stat formulas that add ex board totals always have an
		/// object to read.
		/// </summary>
		public UnitExBoardModel ExBoard
		{
			get
			{
				if (this.m_CachedExBoard == null)
				{
					this.m_CachedExBoard = new UnitExBoardModel();
				}
				return this.m_CachedExBoard;
			}
			set
			{
				this.m_CachedExBoard = value;
			}
		}

		/// <summary>
		/// The card's cost alone, or that cost plus the ex board's total cost once the player has
		/// opened the ex board. Card must be set.
		/// </summary>
		public int Cost
		{
			get
			{
				int result = 0;
				if (Singleton<GlobalDataManager>.I.m_Player.info.IsOpenExBoard)
				{
					result = this.Card.cost + this.ExBoard.GetTotalCost;
				}
				else
				{
					result = this.Card.cost;
				}
				return result;
			}
		}

		/// <summary>
		/// Sums hp, sp, atk, def and hit bonuses across all extra entries into a new object on each
		/// read. Agi and element rates stay at zero, and a null array gives all zeros.
		/// </summary>
		public UnitModel.Param.TownParamInfo ExtraParam
		{
			get
			{
				UnitModel.Param.TownParamInfo townParamInfo = new UnitModel.Param.TownParamInfo();
				if (this.UserExtraParams == null)
				{
					return townParamInfo;
				}
				for (int i = 0; i < this.UserExtraParams.Length; i++)
				{
					QuestGenerateModel.PlayerExtraAddParam playerExtraAddParam = this.UserExtraParams[i];
					townParamInfo.hp += playerExtraAddParam.hpUp;
					townParamInfo.sp += playerExtraAddParam.spUp;
					townParamInfo.atk += playerExtraAddParam.atkUp;
					townParamInfo.def += playerExtraAddParam.defUp;
					townParamInfo.hit += playerExtraAddParam.hitUp;
				}
				return townParamInfo;
			}
		}

		/// <summary>
		/// Recomputes the town bonus from scratch on every read, and the TownAdd*Rate properties
		/// read it, so each of those reads does this work again. The steps are: pick the bonus
		/// source, return zeros under the no-town handicap, fill weapon-type bonuses, then add the
		/// per-card, tribe and element extras.
		/// </summary>
		public UnitModel.Param.TownParamInfo TownParam
		{
			get
			{
				// An explicit UserTownParam wins; otherwise the logged-in player's bonuses are
				// used.
				UserStatusModel.AddParameter addParameter = (this.UserTownParam != null) ? this.UserTownParam : Singleton<GlobalDataManager>.I.m_Player.addParameter;
				this.m_CachedTownParam = new UnitModel.Param.TownParamInfo();
				// Under the no-town handicap the freshly zeroed object is returned, so every town
				// rate becomes 0 and the stats fall back to their unscaled bases.
				if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.generate.handicap.IsNoTown)
				{
					return this.m_CachedTownParam;
				}
				// These two specific card ids take their weapon group's bonuses plus the matching
				// extra bonus fields, and they skip the weapon-type switch below.
				if (this.Card.cardId == 10200920)
				{
					this.m_CachedTownParam.hp = (float)addParameter.gloveHpUp + (float)addParameter.funassyiHpUp;
					this.m_CachedTownParam.sp = (float)addParameter.gloveSpUp + (float)addParameter.funassyiSpUp;
					this.m_CachedTownParam.atk = (float)addParameter.gloveAtkUp + (float)addParameter.funassyiAtkUp;
					this.m_CachedTownParam.def = (float)addParameter.gloveDefUp + (float)addParameter.funassyiDefUp;
					this.m_CachedTownParam.hit = (float)addParameter.gloveHitUp + (float)addParameter.funassyiHitUp;
					this.m_CachedTownParam.agi = (float)addParameter.gloveAgiUp + (float)addParameter.funassyiAgiUp;
				}
				else if (this.Card.cardId == 10100930)
				{
					this.m_CachedTownParam.hp = (float)addParameter.swordHpUp + (float)addParameter.funassyiHpUp;
					this.m_CachedTownParam.sp = (float)addParameter.swordSpUp + (float)addParameter.funassyiSpUp;
					this.m_CachedTownParam.atk = (float)addParameter.swordAtkUp + (float)addParameter.funassyiAtkUp;
					this.m_CachedTownParam.def = (float)addParameter.swordDefUp + (float)addParameter.funassyiDefUp;
					this.m_CachedTownParam.hit = (float)addParameter.swordHitUp + (float)addParameter.funassyiHitUp;
					this.m_CachedTownParam.agi = (float)addParameter.swordAgiUp + (float)addParameter.funassyiAgiUp;
				}
				else
				{
					// Each weapon type copies its own six bonus fields. A weapon type without a
					// case here keeps all six at zero.
					switch (this.Card.WeaponType)
					{
					case Refer.WeaponType.Sword:
						this.m_CachedTownParam.hp = (float)addParameter.swordHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.swordSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.swordAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.swordDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.swordHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.swordAgiUp;
						break;
					case Refer.WeaponType.Glove:
						this.m_CachedTownParam.hp = (float)addParameter.gloveHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.gloveSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.gloveAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.gloveDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.gloveHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.gloveAgiUp;
						break;
					case Refer.WeaponType.Axe:
						this.m_CachedTownParam.hp = (float)addParameter.axeHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.axeSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.axeAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.axeDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.axeHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.axeAgiUp;
						break;
					case Refer.WeaponType.Spear:
						this.m_CachedTownParam.hp = (float)addParameter.spearHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.spearSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.spearAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.spearDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.spearHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.spearAgiUp;
						break;
					case Refer.WeaponType.Bow:
						this.m_CachedTownParam.hp = (float)addParameter.bowHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.bowSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.bowAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.bowDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.bowHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.bowAgiUp;
						break;
					case Refer.WeaponType.Rod:
						this.m_CachedTownParam.hp = (float)addParameter.rodHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.rodSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.rodAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.rodDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.rodHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.rodAgiUp;
						break;
					case Refer.WeaponType.DoubleSword:
						this.m_CachedTownParam.hp = (float)addParameter.wswordHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.wswordSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.wswordAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.wswordDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.wswordHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.wswordAgiUp;
						break;
					case Refer.WeaponType.RiderLance:
						this.m_CachedTownParam.hp = (float)addParameter.riderHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.riderSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.riderAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.riderDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.riderHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.riderAgiUp;
						break;
					case Refer.WeaponType.Orb:
						this.m_CachedTownParam.hp = (float)addParameter.changerHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.changerSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.changerAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.changerDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.changerHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.changerAgiUp;
						break;
					case Refer.WeaponType.Berserker:
						this.m_CachedTownParam.hp = (float)addParameter.berserkerHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.berserkerSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.berserkerAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.berserkerDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.berserkerHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.berserkerAgiUp;
						break;
					case Refer.WeaponType.RuneSaber:
						this.m_CachedTownParam.hp = (float)addParameter.runesaberHpUp;
						this.m_CachedTownParam.sp = (float)addParameter.runesaberSpUp;
						this.m_CachedTownParam.atk = (float)addParameter.runesaberAtkUp;
						this.m_CachedTownParam.def = (float)addParameter.runesaberDefUp;
						this.m_CachedTownParam.hit = (float)addParameter.runesaberHitUp;
						this.m_CachedTownParam.agi = (float)addParameter.runesaberAgiUp;
						break;
					}
				}
				// Only the first per-card entry with this card id is added; any further entries
				// for the same id are ignored.
				UserStatusModel.AddParamCard addParamCard = addParameter.addExt.Find((UserStatusModel.AddParamCard x) => x.cardId == this.Card.cardId);
				if (addParamCard != null)
				{
					this.m_CachedTownParam.hp += addParamCard.hpUp;
					this.m_CachedTownParam.sp += addParamCard.spUp;
					this.m_CachedTownParam.atk += addParamCard.atkUp;
					this.m_CachedTownParam.def += addParamCard.defUp;
					this.m_CachedTownParam.hit += addParamCard.hitUp;
					this.m_CachedTownParam.agi += addParamCard.agiUp;
				}
				// Every tribe entry that the card matches adds its bonuses, so a card in two
				// boosted tribes gets both sets.
				int count = addParameter.addTribe.Count;
				for (int i = 0; i < count; i++)
				{
					if (this.Card.IsTribe(addParameter.addTribe[i].tribeType))
					{
						this.m_CachedTownParam.hp += addParameter.addTribe[i].hpUp;
						this.m_CachedTownParam.sp += addParameter.addTribe[i].spUp;
						this.m_CachedTownParam.atk += addParameter.addTribe[i].atkUp;
						this.m_CachedTownParam.def += addParameter.addTribe[i].defUp;
						this.m_CachedTownParam.hit += addParameter.addTribe[i].hitUp;
						this.m_CachedTownParam.agi += addParameter.addTribe[i].agiUp;
					}
				}
				// A card with no element (type 0 or less) sets the loop bound to 0 and skips the
				// loop. Otherwise only the slot equal to the card's element type gains that
				// element's bonus; for example, element type 3 adds addElement[3].elemAtkUp to
				// elmAtkRate[3]. A type at or beyond the addElement count adds nothing.
				count = ((this.Card.elementType <= 0) ? 0 : addParameter.addElement.Count);
				for (int j = 1; j < count; j++)
				{
					if (this.Card.elementType == j)
					{
						this.m_CachedTownParam.elmAtkRate[j] += addParameter.addElement[j].elemAtkUp;
					}
				}
				return this.m_CachedTownParam;
			}
			// The stored value lasts only until the next read, because the getter always builds a
			// new object.
			set
			{
				this.m_CachedTownParam = value;
			}
		}

		/// <summary>
		/// Fractional rate totals from passive skills; the SkillAdd*Rate properties read the fields
		/// of this object.
		/// </summary>
		public UnitModel.Param.SkillParamInfo SkillParam
		{
			get
			{
				return this.m_CachedSkillParam;
			}
			set
			{
				this.m_CachedSkillParam = value;
			}
		}

		public UnitModel.Param.SkillParamInfo SkillParamExt
		{
			get
			{
				return this.m_CachedSkillParamExt;
			}
			set
			{
				this.m_CachedSkillParamExt = value;
			}
		}

		public UnitModel.Param.SkillParamInfo SkillParamWithoutAcs
		{
			get
			{
				return this.m_CachedSkillParamWithoutAcs;
			}
			set
			{
				this.m_CachedSkillParamWithoutAcs = value;
			}
		}

		public UnitModel.Param.SkillParamInfo SkillParamExtWithoutAcs
		{
			get
			{
				return this.m_CachedSkillParamExtWithoutAcs;
			}
			set
			{
				this.m_CachedSkillParamExtWithoutAcs = value;
			}
		}

		/// <summary>
		/// These three lists are null until SetupPassiveSkill first runs. After that, accessory and
		/// ex board skills appear both in their own list and in m_passiveSkills.
		/// </summary>
		public List<PassiveSkill> m_passiveSkills { get; private set; }

		public List<PassiveSkill> m_accessoryPassiveSkills { get; private set; }

		public List<PassiveSkill> m_exboardPassiveSkills { get; private set; }

		public int Level
		{
			get
			{
				return this.Card.level;
			}
		}

		public string Name
		{
			get
			{
				return this.Card.name;
			}
		}

		public string FullName
		{
			get
			{
				return this.Card.FullName;
			}
		}

		/// <summary>
		/// The base value (card hp plus added hp plus ex board hp) is scaled by the town rate. For
		/// example, a base of 1000 with a town hp of 5 gives 1000 * 1.05 = 1050. Guild and skill
		/// bonuses are not included here.
		/// </summary>
		public int HP
		{
			get
			{
				return Util.DtoI(((int)this.Card.hp + (int)this.Card.addHp + this.ExBoard.GetTotalHp) * (1.0 + (double)this.TownAddHPRate));
			}
		}

		public int SP
		{
			get
			{
				return Util.DtoI(((int)this.Card.sp + (int)this.Card.addSp + this.ExBoard.GetTotalSp) * (1.0 + (double)this.TownAddSPRate));
			}
		}

		/// <summary>
		/// For advanced-job cards the town attack rate is left out here, and SkilledAtk adds the
		/// town attack gain afterward instead. That keeps the town gain outside the skill
		/// multiplier.
		/// </summary>
		public int Atk
		{
			get
			{
				int baseAtk = this.GetBaseAtk();
				if (this.Card.IsAdvancedJob)
				{
					return baseAtk;
				}
				return Util.DtoI((double)baseAtk * (1.0 + (double)this.TownAddAtkRate));
			}
		}

		public int Def
		{
			get
			{
				// Def and Hit add the weapon's value to the base before scaling. Agi below uses
				// card and weapon only and adds no ex board total.
				return Util.DtoI(((int)this.Card.def + (int)this.Card.addDef + this.Weapon.defense + this.ExBoard.GetTotalDef) * (1.0 + (double)this.TownAddDefRate));
			}
		}

		public int Hit
		{
			get
			{
				return Util.DtoI(((int)this.Card.hit + (int)this.Card.addHit + this.Weapon.hit + this.ExBoard.GetTotalHit) * (1.0 + (double)this.TownAddHitRate));
			}
		}

		public int Agi
		{
			get
			{
				return Util.DtoI(((int)this.Card.agi + (int)this.Card.addAgi + this.Weapon.agi) * (1.0 + (double)this.TownAddAgiRate));
			}
		}

		/// <summary>
		/// Unscaled attack: card attack, added attack, weapon attack and ex board attack. The Atk,
		/// TownAddAtk, PreTownAddAtk and ExceedAtk properties all start from this sum.
		/// </summary>
		public int GetBaseAtk()
		{
			return (int)this.Card.atk + (int)this.Card.addAtk + this.Weapon.attack + this.ExBoard.GetTotalAtk;
		}

		/// <summary>
		/// The skill rate and flat value are applied to the town-scaled HP, with a floor of 1. For
		/// example, HP 1050 with rate 0.1 and value 20 gives 1050 + 125 = 1175. SP below follows
		/// the same rule, and the other skilled stats floor at 0 instead.
		/// </summary>
		public int SkilledHP
		{
			get
			{
				return Mathf.Max(1, this.HP + Util.DtoI((double)this.HP * (double)this.SkillAddHPRate + (double)this.SkillAddHPValue));
			}
		}

		public int SkilledSP
		{
			get
			{
				return Mathf.Max(1, this.SP + Util.DtoI((double)this.SP * (double)this.SkillAddSPRate + (double)this.SkillAddSPValue));
			}
		}

		/// <summary>
		/// For advanced jobs, Atk holds the unscaled base, so the skill step uses that base and the
		/// town gain is added after it. For example, base 1000, skill rate 0.2 and town rate 0.1
		/// give 1200 + 100 = 1300, where other jobs get 1100 * 1.2 = 1320.
		/// </summary>
		public int SkilledAtk
		{
			get
			{
				int skilledAtk = Util.DtoI((double)this.Atk * (1.0 + (double)this.SkillAddAtkRate) + (double)this.SkillAddAtkValue);
				if (this.Card != null && this.Card.IsAdvancedJob)
				{
					skilledAtk += this.TownAddAtk;
				}
				return Mathf.Max(0, skilledAtk);
			}
		}

		public int SkilledDef
		{
			get
			{
				return Mathf.Max(0, Util.DtoI((double)this.Def * (1.0 + (double)this.SkillAddDefRate) + (double)this.SkillAddDefValue));
			}
		}

		public int SkilledHit
		{
			get
			{
				return Mathf.Max(0, Util.DtoI((double)this.Hit * (1.0 + (double)this.SkillAddHitRate) + (double)this.SkillAddHitValue));
			}
		}

		public int SkilledAgi
		{
			get
			{
				return Mathf.Max(0, Util.DtoI((double)this.Agi * (1.0 + (double)this.SkillAddAgiRate) + (double)this.SkillAddAgiValue));
			}
		}

		/// <summary>
		/// The same formulas use skill totals from which accessory skills are removed. They have no
		/// floor, so a large negative skill total can give a negative value.
		/// GetAccessoriesAddParameter subtracts these from its candidate totals to get per-stat
		/// differences.
		/// </summary>
		public int SkilledHPWithoutAcs
		{
			get
			{
				return this.HP + Util.DtoI((double)this.HP * (double)this.SkillAddHPWithoutAcsRate + (double)this.SkillAddHPWithoutAcsValue);
			}
		}

		public int SkilledSPWithoutAcs
		{
			get
			{
				return this.SP + Util.DtoI((double)this.SP * (double)this.SkillAddSPWithoutAcsRate + (double)this.SkillAddSPWithoutAcsValue);
			}
		}

		public int SkilledAtkWithoutAcs
		{
			get
			{
				// For advanced jobs the town rate is added into the same multiplier as the skill
				// rate, and not applied first, because Atk leaves it out for those cards.
				if (this.Card.IsAdvancedJob)
				{
					return Util.DtoI((double)this.Atk * (1.0 + (double)this.TownAddAtkRate + (double)this.SkillAddAtkWithoutAcsRate) + (double)this.SkillAddAtkWithoutAcsValue);
				}
				return Util.DtoI((double)this.Atk * (1.0 + (double)this.SkillAddAtkWithoutAcsRate) + (double)this.SkillAddAtkWithoutAcsValue);
			}
		}

		public int SkilledDefWithoutAcs
		{
			get
			{
				return Util.DtoI((double)this.Def * (1.0 + (double)this.SkillAddDefWithoutAcsRate) + (double)this.SkillAddDefWithoutAcsValue);
			}
		}

		public int SkilledHitWithoutAcs
		{
			get
			{
				return Util.DtoI((double)this.Hit * (1.0 + (double)this.SkillAddHitWithoutAcsRate) + (double)this.SkillAddHitWithoutAcsValue);
			}
		}

		public int SkilledAgiWithoutAcs
		{
			get
			{
				return Util.DtoI((double)this.Agi * (1.0 + (double)this.SkillAddAgiWithoutAcsRate) + (double)this.SkillAddAgiWithoutAcsValue);
			}
		}

		/// <summary>
		/// Same as SkilledHP but with the extra amount added to the base before town scaling. For
		/// example, base 1000 with exceed 100 and a town rate of 0.05 gives 1155 before skill
		/// bonuses.
		/// </summary>
		public int ExceedHP(int exceed)
		{
			int hp = Util.DtoI(((int)this.Card.hp + (int)this.Card.addHp + exceed + this.ExBoard.GetTotalHp) * (1.0 + (double)this.TownAddHPRate));
			return Mathf.Max(1, hp + Util.DtoI((double)hp * (double)this.SkillAddHPRate + (double)this.SkillAddHPValue));
		}

		public int ExceedSP(int exceed)
		{
			int sp = Util.DtoI(((int)this.Card.sp + (int)this.Card.addSp + exceed + this.ExBoard.GetTotalSp) * (1.0 + (double)this.TownAddSPRate));
			return Mathf.Max(1, sp + Util.DtoI((double)sp * (double)this.SkillAddSPRate + (double)this.SkillAddSPValue));
		}

		/// <summary>
		/// The extra amount is added to the unscaled attack first. Advanced jobs then take the
		/// skill scaling of that sum and add the town gain on top, computed as town-scaled sum
		/// minus sum (base 1100 with town rate 0.1 gives 1210 - 1100 = 110). Other jobs apply the
		/// town scaling and then the skill scaling.
		/// </summary>
		public int ExceedAtk(int exceed)
		{
			int baseAtk = this.GetBaseAtk() + exceed;
			if (this.Card.IsAdvancedJob)
			{
				int atk = Util.DtoI((double)baseAtk * (1.0 + (double)this.SkillAddAtkRate) + (double)this.SkillAddAtkValue);
				int townAddAtk = Util.Ftoi((float)(Util.DtoI((double)baseAtk * (1.0 + (double)this.TownAddAtkRate)) - baseAtk));
				atk += townAddAtk;
				return Mathf.Max(0, atk);
			}
			return Mathf.Max(0, Util.DtoI((double)Util.DtoI((double)baseAtk * (1.0 + (double)this.TownAddAtkRate)) * (1.0 + (double)this.SkillAddAtkRate) + (double)this.SkillAddAtkValue));
		}

		public int ExceedDef(int exceed)
		{
			// Def, Hit and Agi follow the non-advanced attack order: town scaling first, then the
			// skill rate and flat value, with a floor of 0.
			return Mathf.Max(0, Util.DtoI((double)Util.DtoI(((int)this.Card.def + (int)this.Card.addDef + this.Weapon.defense + exceed + this.ExBoard.GetTotalDef) * (1.0 + (double)this.TownAddDefRate)) * (1.0 + (double)this.SkillAddDefRate) + (double)this.SkillAddDefValue));
		}

		public int ExceedHit(int exceed)
		{
			return Mathf.Max(0, Util.DtoI((double)Util.DtoI(((int)this.Card.hit + (int)this.Card.addHit + this.Weapon.hit + exceed + this.ExBoard.GetTotalHit) * (1.0 + (double)this.TownAddHitRate)) * (1.0 + (double)this.SkillAddHitRate) + (double)this.SkillAddHitValue));
		}

		public int ExceedAgi(int exceed)
		{
			return Mathf.Max(0, Util.DtoI((double)Util.DtoI(((int)this.Card.agi + (int)this.Card.addAgi + this.Weapon.agi + exceed) * (1.0 + (double)this.TownAddAgiRate)) * (1.0 + (double)this.SkillAddAgiRate) + (double)this.SkillAddAgiValue));
		}

		/// <summary>
		/// The town bonus as an absolute amount: the town-scaled value minus the unscaled base. For
		/// example, 1050 - 1000 = 50. Each TownAdd property pairs with the PreTownAdd property
		/// below it.
		/// </summary>
		public int TownAddHP
		{
			get
			{
				return Util.Ftoi((float)this.PreTownAddHP - ((int)this.Card.hp + (int)this.Card.addHp + this.ExBoard.GetTotalHp));
			}
		}

		/// <summary>
		/// The town-scaled value; it uses the same formula as HP.
		/// </summary>
		public int PreTownAddHP
		{
			get
			{
				return Util.DtoI(((int)this.Card.hp + (int)this.Card.addHp + this.ExBoard.GetTotalHp) * (1.0 + (double)this.TownAddHPRate));
			}
		}

		public int TownAddSP
		{
			get
			{
				return Util.Ftoi((float)this.PreTownAddSP - ((int)this.Card.sp + (int)this.Card.addSp + this.ExBoard.GetTotalSp));
			}
		}

		public int PreTownAddSP
		{
			get
			{
				return Util.DtoI(((int)this.Card.sp + (int)this.Card.addSp + this.ExBoard.GetTotalSp) * (1.0 + (double)this.TownAddSPRate));
			}
		}

		/// <summary>
		/// SkilledAtk adds this gain for advanced jobs, whose Atk value leaves the town rate out.
		/// </summary>
		public int TownAddAtk
		{
			get
			{
				return Util.Ftoi((float)this.PreTownAddAtk - (float)this.GetBaseAtk());
			}
		}

		public int PreTownAddAtk
		{
			get
			{
				return Util.DtoI((double)this.GetBaseAtk() * (1.0 + (double)this.TownAddAtkRate));
			}
		}

		public int TownAddDef
		{
			get
			{
				return Util.Ftoi((float)this.PreTownAddDef - ((int)this.Card.def + (int)this.Card.addDef + this.Weapon.defense + this.ExBoard.GetTotalDef));
			}
		}

		public int PreTownAddDef
		{
			get
			{
				return Util.DtoI(((int)this.Card.def + (int)this.Card.addDef + this.Weapon.defense + this.ExBoard.GetTotalDef) * (1.0 + (double)this.TownAddDefRate));
			}
		}

		public int TownAddHit
		{
			get
			{
				return Util.Ftoi((float)this.PreTownAddHit - ((int)this.Card.hit + (int)this.Card.addHit + this.Weapon.hit + this.ExBoard.GetTotalHit));
			}
		}

		public int PreTownAddHit
		{
			get
			{
				return Util.DtoI(((int)this.Card.hit + (int)this.Card.addHit + this.Weapon.hit + this.ExBoard.GetTotalHit) * (1.0 + (double)this.TownAddHitRate));
			}
		}

		public int TownAddAgi
		{
			get
			{
				return Util.Ftoi((float)this.PreTownAddAgi - ((int)this.Card.agi + (int)this.Card.addAgi + this.Weapon.agi));
			}
		}

		public int PreTownAddAgi
		{
			get
			{
				return Util.DtoI(((int)this.Card.agi + (int)this.Card.addAgi + this.Weapon.agi) * (1.0 + (double)this.TownAddAgiRate));
			}
		}

		/// <summary>
		/// Town percents become fractions here (5 becomes 0.05). Each read rebuilds TownParam, so a
		/// stat formula that reads several rates repeats that work.
		/// </summary>
		public float TownAddHPRate
		{
			get
			{
				return this.TownParam.hp / 100f;
			}
		}

		public float TownAddSPRate
		{
			get
			{
				return this.TownParam.sp / 100f;
			}
		}

		public float TownAddAtkRate
		{
			get
			{
				return this.TownParam.atk / 100f;
			}
		}

		public float TownAddDefRate
		{
			get
			{
				return this.TownParam.def / 100f;
			}
		}

		public float TownAddHitRate
		{
			get
			{
				return this.TownParam.hit / 100f;
			}
		}

		public float TownAddAgiRate
		{
			get
			{
				return this.TownParam.agi / 100f;
			}
		}

		/// <summary>
		/// Town and guild rates are summed and applied to the unscaled base. For example, a base of
		/// 1000 with town 5 and guild 3 gives 1000 * 0.08 = 80. The stat totals above use only the
		/// town rate; the guild rate shows up only in these Option and Guild values.
		/// </summary>
		public int OptionAddHP
		{
			get
			{
				return Util.Ftoi(((int)this.Card.hp + (int)this.Card.addHp + this.ExBoard.GetTotalHp) * (this.TownAddHPRate + this.GuildAddHPRate));
			}
		}

		public int OptionAddSP
		{
			get
			{
				return Util.Ftoi(((int)this.Card.sp + (int)this.Card.addSp + this.ExBoard.GetTotalSp) * (this.TownAddSPRate + this.GuildAddSPRate));
			}
		}

		public int OptionAddAtk
		{
			get
			{
				return Util.Ftoi(((int)this.Card.atk + (int)this.Card.addAtk + this.Weapon.attack + this.ExBoard.GetTotalAtk) * (this.TownAddAtkRate + this.GuildAddAtkRate));
			}
		}

		public int OptionAddDef
		{
			get
			{
				return Util.Ftoi(((int)this.Card.def + (int)this.Card.addDef + this.Weapon.defense + this.ExBoard.GetTotalDef) * (this.TownAddDefRate + this.GuildAddDefRate));
			}
		}

		public int OptionAddHit
		{
			get
			{
				return Util.Ftoi(((int)this.Card.hit + (int)this.Card.addHit + this.Weapon.hit + this.ExBoard.GetTotalHit) * (this.TownAddHitRate + this.GuildAddHitRate));
			}
		}

		public int OptionAddAgi
		{
			get
			{
				return Util.Ftoi(((int)this.Card.agi + (int)this.Card.addAgi + this.Weapon.agi) * (this.TownAddAgiRate + this.GuildAddAgiRate));
			}
		}

		/// <summary>
		/// The guild rate alone applied to the unscaled base, so OptionAdd minus GuildAdd
		/// approximates the town part.
		/// </summary>
		public int GuildAddHP
		{
			get
			{
				return Util.Ftoi(((int)this.Card.hp + (int)this.Card.addHp + this.ExBoard.GetTotalHp) * this.GuildAddHPRate);
			}
		}

		public int GuildAddSP
		{
			get
			{
				return Util.Ftoi(((int)this.Card.sp + (int)this.Card.addSp + this.ExBoard.GetTotalSp) * this.GuildAddSPRate);
			}
		}

		public int GuildAddAtk
		{
			get
			{
				return Util.Ftoi(((int)this.Card.atk + (int)this.Card.addAtk + this.Weapon.attack + this.ExBoard.GetTotalAtk) * this.GuildAddAtkRate);
			}
		}

		public int GuildAddDef
		{
			get
			{
				return Util.Ftoi(((int)this.Card.def + (int)this.Card.addDef + this.Weapon.defense + this.ExBoard.GetTotalDef) * this.GuildAddDefRate);
			}
		}

		public int GuildAddHit
		{
			get
			{
				return Util.Ftoi(((int)this.Card.hit + (int)this.Card.addHit + this.Weapon.hit + this.ExBoard.GetTotalHit) * this.GuildAddHitRate);
			}
		}

		public int GuildAddAgi
		{
			get
			{
				return Util.Ftoi(((int)this.Card.agi + (int)this.Card.addAgi + this.Weapon.agi) * this.GuildAddAgiRate);
			}
		}

		/// <summary>
		/// Guild percents come from the player's guild bonuses and are divided by 100 like the town
		/// values.
		/// </summary>
		public float GuildAddHPRate
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.hp / 100f;
			}
		}

		public float GuildAddSPRate
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.sp / 100f;
			}
		}

		public float GuildAddAtkRate
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.atk / 100f;
			}
		}

		public float GuildAddDefRate
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.def / 100f;
			}
		}

		public float GuildAddHitRate
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.hit / 100f;
			}
		}

		public float GuildAddAgiRate
		{
			get
			{
				return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.agi / 100f;
			}
		}

		/// <summary>
		/// Returns the element array of a freshly rebuilt TownParam, so callers get a new array on
		/// each call.
		/// </summary>
		public float[] GetTownAddElmAtkRate()
		{
			return this.TownParam.elmAtkRate;
		}

		/// <summary>
		/// HP and SP gains here use only the skill rate, not the flat skill value.
		/// </summary>
		public int SkillAddHP
		{
			get
			{
				return Util.DtoI(this.HP * this.SkillAddHPRate);
			}
		}

		public int SkillAddSP
		{
			get
			{
				return Util.DtoI(this.SP * this.SkillAddSPRate);
			}
		}

		/// <summary>
		/// The skill gain for attack, including both the rate and the flat value: the skilled
		/// figure minus Atk. For example, Atk 1000 with rate 0.1 and value 5 gives 1105 - 1000 =
		/// 105. It has no floor, unlike SkilledAtk.
		/// </summary>
		public int SkillAddAtk
		{
			get
			{
				return this.PreSkillAddAtk - this.Atk;
			}
		}

		private int PreSkillAddAtk
		{
			get
			{
				return Util.DtoI((double)this.Atk * (1.0 + (double)this.SkillAddAtkRate) + (double)this.SkillAddAtkValue);
			}
		}

		public int SkillAddDef
		{
			get
			{
				return this.PreSkillAddDef - this.Def;
			}
		}

		private int PreSkillAddDef
		{
			get
			{
				return Util.DtoI((double)this.Def * (1.0 + (double)this.SkillAddDefRate) + (double)this.SkillAddDefValue);
			}
		}

		public int SkillAddHit
		{
			get
			{
				return this.PreSkillAddHit - this.Hit;
			}
		}

		private int PreSkillAddHit
		{
			get
			{
				return Util.DtoI((double)this.Hit * (1.0 + (double)this.SkillAddHitRate) + (double)this.SkillAddHitValue);
			}
		}

		public int SkillAddAgi
		{
			get
			{
				return this.PreSkillAddAgi - this.Agi;
			}
		}

		private int PreSkillAddAgi
		{
			get
			{
				return Util.DtoI((double)this.Agi * (1.0 + (double)this.SkillAddAgiRate) + (double)this.SkillAddAgiValue);
			}
		}

		/// <summary>
		/// Rate properties read the summed fractional rates from SkillParam; the Value properties
		/// below read the flat amounts from SkillParamExt.
		/// </summary>
		public float SkillAddHPRate
		{
			get
			{
				return this.SkillParam.hp;
			}
		}

		public float SkillAddSPRate
		{
			get
			{
				return this.SkillParam.sp;
			}
		}

		public float SkillAddAtkRate
		{
			get
			{
				return this.SkillParam.atk;
			}
		}

		public float SkillAddDefRate
		{
			get
			{
				return this.SkillParam.def;
			}
		}

		public float SkillAddHitRate
		{
			get
			{
				return this.SkillParam.hit;
			}
		}

		public float SkillAddAgiRate
		{
			get
			{
				return this.SkillParam.agi;
			}
		}

		public float SkillAddHPValue
		{
			get
			{
				return this.SkillParamExt.hp;
			}
		}

		public float SkillAddSPValue
		{
			get
			{
				return this.SkillParamExt.sp;
			}
		}

		public float SkillAddAtkValue
		{
			get
			{
				return this.SkillParamExt.atk;
			}
		}

		public float SkillAddDefValue
		{
			get
			{
				return this.SkillParamExt.def;
			}
		}

		public float SkillAddHitValue
		{
			get
			{
				return this.SkillParamExt.hit;
			}
		}

		public float SkillAddAgiValue
		{
			get
			{
				return this.SkillParamExt.agi;
			}
		}

		/// <summary>
		/// These read the accessory-free copies made at the end of SetupParameterFromPassiveSkill.
		/// </summary>
		public float SkillAddHPWithoutAcsRate
		{
			get
			{
				return this.SkillParamWithoutAcs.hp;
			}
		}

		public float SkillAddSPWithoutAcsRate
		{
			get
			{
				return this.SkillParamWithoutAcs.sp;
			}
		}

		public float SkillAddAtkWithoutAcsRate
		{
			get
			{
				return this.SkillParamWithoutAcs.atk;
			}
		}

		public float SkillAddDefWithoutAcsRate
		{
			get
			{
				return this.SkillParamWithoutAcs.def;
			}
		}

		public float SkillAddHitWithoutAcsRate
		{
			get
			{
				return this.SkillParamWithoutAcs.hit;
			}
		}

		public float SkillAddAgiWithoutAcsRate
		{
			get
			{
				return this.SkillParamWithoutAcs.agi;
			}
		}

		public float SkillAddHPWithoutAcsValue
		{
			get
			{
				return this.SkillParamExtWithoutAcs.hp;
			}
		}

		public float SkillAddSPWithoutAcsValue
		{
			get
			{
				return this.SkillParamExtWithoutAcs.sp;
			}
		}

		public float SkillAddAtkWithoutAcsValue
		{
			get
			{
				return this.SkillParamExtWithoutAcs.atk;
			}
		}

		public float SkillAddDefWithoutAcsValue
		{
			get
			{
				return this.SkillParamExtWithoutAcs.def;
			}
		}

		public float SkillAddHitWithoutAcsValue
		{
			get
			{
				return this.SkillParamExtWithoutAcs.hit;
			}
		}

		public float SkillAddAgiWithoutAcsValue
		{
			get
			{
				return this.SkillParamExtWithoutAcs.agi;
			}
		}

		public float SkillSpCostReductionRate
		{
			get
			{
				return this.SkillParam.SpCostReductionRate;
			}
		}

		/// <summary>
		/// True when passive skills give a net reduction; SP leak skills can cancel it out or push
		/// it below zero.
		/// </summary>
		public bool SkillIsSpCostResuction
		{
			get
			{
				return this.SkillSpCostReductionRate > 0f;
			}
		}

		/// <summary>
		/// Checks the five rates that TotalParam adds up; agi and flat skill values are not
		/// considered.
		/// </summary>
		public bool isSkilledTotalParam
		{
			get
			{
				return this.SkillAddHPRate > 0f || this.SkillAddSPRate > 0f || this.SkillAddAtkRate > 0f || this.SkillAddDefRate > 0f || this.SkillAddHitRate > 0f;
			}
		}

		/// <summary>
		/// Sum of HP, SP, Atk, Def and Hit, with agi left out; SkilledTotalParam below uses the
		/// same five stats with skill bonuses applied.
		/// </summary>
		public int TotalParam
		{
			get
			{
				return this.HP + this.SP + this.Atk + this.Def + this.Hit;
			}
		}

		public int SkilledTotalParam
		{
			get
			{
				return this.SkilledHP + this.SkilledSP + this.SkilledAtk + this.SkilledDef + this.SkilledHit;
			}
		}

		public int Stamina
		{
			get
			{
				return this.m_stamina;
			}
		}

		public void ResetStamina()
		{
			this.m_stamina = 100;
		}

		/// <summary>
		/// A null source leaves the current stamina unchanged; otherwise the value is looked up by
		/// this unit's card id string.
		/// </summary>
		public void SetStaminaFromDungeonData(InfiniteTopModel.Param data)
		{
			if (data == null)
			{
				return;
			}
			this.m_stamina = data.GetStamina(this.ucId);
		}

		/// <summary>
		/// Needs a card, a weapon for the current mode, and a positive card id. Code that reads
		/// stats through Card and Weapon dereferences both without checks.
		/// </summary>
		public bool IsValid()
		{
			return this.Card != null && this.Weapon != null && this.Card.cId > 0;
		}

		/// <summary>
		/// Rebuilds m_passiveSkills from, in order: card skills, extra card skills, weapon skill
		/// slots, combine slots, accessories, ex board, town skills, in-game quest skills, per-user
		/// extras, the quest passive item and coop resonance. It then recomputes the skill caches
		/// from the result. Card, Weapon and Weapon.Combine must be non-null when isGhost is false.
		/// </summary>
		public void SetupPassiveSkill(bool isGhost = false, bool isExSkillActiveCheck = true)
		{
			this.m_passiveSkills = new List<PassiveSkill>();
			this.m_accessoryPassiveSkills = new List<PassiveSkill>();
			this.m_exboardPassiveSkills = new List<PassiveSkill>();
			// Ghost units end with three empty lists, and SetupParameterFromPassiveSkill is not
			// called, so the cached skill totals keep whatever values they had before.
			if (isGhost)
			{
				return;
			}
			PassiveSkill passiveSkill = null;
			// The card's advanced-job level gates every source below: a skill is added only when
			// its required level is at most this value.
			int level = this.Card.advancedJobInfo.level;
			// An id of -1 marks an unused card skill slot; the same check applies to slots 2 and 3
			// and the card's cps slot.
			if ((int)this.Card.ps1Id != -1 && (int)this.Card.ps1AdvancedJobLevel <= level)
			{
				passiveSkill = new PassiveSkill((int)this.Card.ps1Id, (int)this.Card.ps1Category, (int)this.Card.ps1Subcategory, this.Card.ps1Name, this.Card.ps1Desc, (int)this.Card.ps1Type, (int)this.Card.ps1Num1, (int)this.Card.ps1Num2, (int)this.Card.ps1Num3, (int)this.Card.ps1Num4, (int)this.Card.ps1Num5, (int)this.Card.ps1Num6, this.Card.ps1AddInfo1, (int)this.Card.ps1DType, (int)this.Card.ps1Target, (int)this.Card.ps1AdvancedJobLevel);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if ((int)this.Card.ps2Id != -1 && (int)this.Card.ps2AdvancedJobLevel <= level)
			{
				passiveSkill = new PassiveSkill((int)this.Card.ps2Id, (int)this.Card.ps2Category, (int)this.Card.ps2Subcategory, this.Card.ps2Name, this.Card.ps2Desc, (int)this.Card.ps2Type, (int)this.Card.ps2Num1, (int)this.Card.ps2Num2, (int)this.Card.ps2Num3, (int)this.Card.ps2Num4, (int)this.Card.ps2Num5, (int)this.Card.ps2Num6, this.Card.ps2AddInfo1, (int)this.Card.ps2DType, (int)this.Card.ps2Target, (int)this.Card.ps2AdvancedJobLevel);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if ((int)this.Card.ps3Id != -1 && (int)this.Card.ps3AdvancedJobLevel <= level)
			{
				passiveSkill = new PassiveSkill((int)this.Card.ps3Id, (int)this.Card.ps3Category, (int)this.Card.ps3Subcategory, this.Card.ps3Name, this.Card.ps3Desc, (int)this.Card.ps3Type, (int)this.Card.ps3Num1, (int)this.Card.ps3Num2, (int)this.Card.ps3Num3, (int)this.Card.ps3Num4, (int)this.Card.ps3Num5, (int)this.Card.ps3Num6, this.Card.ps3AddInfo1, (int)this.Card.ps3DType, (int)this.Card.ps3Target, (int)this.Card.ps3AdvancedJobLevel);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if ((int)this.Card.cpsId != -1 && (int)this.Card.cpsAdvancedJobLevel <= level)
			{
				passiveSkill = new PassiveSkill((int)this.Card.cpsId, (int)this.Card.cpsCategory, (int)this.Card.cpsSubcategory, this.Card.cpsName, this.Card.cpsDesc, (int)this.Card.cpsType, (int)this.Card.cpsNum1, (int)this.Card.cpsNum2, (int)this.Card.cpsNum3, (int)this.Card.cpsNum4, (int)this.Card.cpsNum5, (int)this.Card.cpsNum6, this.Card.cpsAddInfo1, (int)this.Card.cpsDType, (int)this.Card.cpsTarget, (int)this.Card.cpsAdvancedJobLevel);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if (this.Card.exPassiveSkills != null)
			{
				for (int i = 0; i < this.Card.exPassiveSkills.Length; i++)
				{
					PassiveSkill.Param param = this.Card.exPassiveSkills[i];
					if (param != null)
					{
						// When isExSkillActiveCheck is false the level gate is skipped, so every
						// extra skill with a real id is added whatever the job level.
						if ((int)param.id != -1 && (!isExSkillActiveCheck || (int)param.advancedJobLevel <= level))
						{
							this.m_passiveSkills.Add(new PassiveSkill(param));
						}
					}
				}
			}
			// Only weapon skill slots whose type is 2 are treated as passive; other types are left
			// out of this list.
			if (this.Weapon.wsType1 == 2 && this.Weapon.wsAdvancedJobLevel1 <= level)
			{
				passiveSkill = new PassiveSkill(this.Weapon.wsId1, this.Weapon.wsCategory1, this.Weapon.wsSubcategory1, this.Weapon.wsName1, this.Weapon.wsDesc1, (int)this.Weapon.wsPType1, (int)this.Weapon.wsNum11, (int)this.Weapon.wsNum21, (int)this.Weapon.wsNum31, (int)this.Weapon.wsNum41, (int)this.Weapon.wsNum51, (int)this.Weapon.wsNum61, this.Weapon.wsAddInfo11, this.Weapon.wsDType1, this.Weapon.wsTarget1, this.Weapon.wsAdvancedJobLevel1);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if (this.Weapon.wsType2 == 2 && this.Weapon.wsAdvancedJobLevel2 <= level)
			{
				passiveSkill = new PassiveSkill(this.Weapon.wsId2, this.Weapon.wsCategory2, this.Weapon.wsSubcategory2, this.Weapon.wsName2, this.Weapon.wsDesc2, (int)this.Weapon.wsPType2, (int)this.Weapon.wsNum12, (int)this.Weapon.wsNum22, (int)this.Weapon.wsNum32, (int)this.Weapon.wsNum42, (int)this.Weapon.wsNum52, (int)this.Weapon.wsNum62, this.Weapon.wsAddInfo12, this.Weapon.wsDType2, this.Weapon.wsTarget2, this.Weapon.wsAdvancedJobLevel2);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if (this.Weapon.wsType3 == 2 && this.Weapon.wsAdvancedJobLevel3 <= level)
			{
				passiveSkill = new PassiveSkill((int)this.Weapon.wsId3, this.Weapon.wsCategory3, this.Weapon.wsSubcategory3, this.Weapon.wsName3, this.Weapon.wsDesc3, (int)this.Weapon.wsPType3, (int)this.Weapon.wsNum13, (int)this.Weapon.wsNum23, (int)this.Weapon.wsNum33, (int)this.Weapon.wsNum43, (int)this.Weapon.wsNum53, (int)this.Weapon.wsNum63, this.Weapon.wsAddInfo13, this.Weapon.wsDType3, this.Weapon.wsTarget3, this.Weapon.wsAdvancedJobLevel3);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if (this.Weapon.wsType4 == 2 && this.Weapon.wsAdvancedJobLevel4 <= level)
			{
				passiveSkill = new PassiveSkill((int)this.Weapon.wsId4, this.Weapon.wsCategory4, this.Weapon.wsSubcategory4, this.Weapon.wsName4, this.Weapon.wsDesc4, (int)this.Weapon.wsPType4, (int)this.Weapon.wsNum14, (int)this.Weapon.wsNum24, (int)this.Weapon.wsNum34, (int)this.Weapon.wsNum44, (int)this.Weapon.wsNum54, (int)this.Weapon.wsNum64, this.Weapon.wsAddInfo14, this.Weapon.wsDType4, this.Weapon.wsTarget4, this.Weapon.wsAdvancedJobLevel4);
				this.m_passiveSkills.Add(passiveSkill);
			}
			// Combine slots count only when the slot is open, its type is 2 and the level gate
			// passes.
			WeaponModel.Combine combine = this.Weapon.Combine;
			if (combine.IsOpenSlot1 && combine.csType1 == 2 && combine.csAdvancedJobLevel1 <= level)
			{
				passiveSkill = new PassiveSkill(combine.csId1, combine.csCategory1, combine.csSubcategory1, combine.csName1, combine.csDesc1, (int)combine.csPType1, (int)combine.csNum11, (int)combine.csNum21, (int)combine.csNum31, (int)combine.csNum41, (int)combine.csNum51, (int)combine.csNum61, combine.csAddInfo11, combine.csDType1, combine.csTarget1, combine.csAdvancedJobLevel1);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if (combine.IsOpenSlot2 && combine.csType2 == 2 && combine.csAdvancedJobLevel2 <= level)
			{
				passiveSkill = new PassiveSkill(combine.csId2, combine.csCategory2, combine.csSubcategory2, combine.csName2, combine.csDesc2, (int)combine.csPType2, (int)combine.csNum12, (int)combine.csNum22, (int)combine.csNum32, (int)combine.csNum42, (int)combine.csNum52, (int)combine.csNum62, combine.csAddInfo12, combine.csDType2, combine.csTarget2, combine.csAdvancedJobLevel2);
				this.m_passiveSkills.Add(passiveSkill);
			}
			if (combine.IsOpenSlot3 && combine.csType3 == 2 && combine.csAdvancedJobLevel3 <= level)
			{
				passiveSkill = new PassiveSkill(combine.csId3, combine.csCategory3, combine.csSubcategory3, combine.csName3, combine.csDesc3, (int)combine.csPType3, (int)combine.csNum13, (int)combine.csNum23, (int)combine.csNum33, (int)combine.csNum43, (int)combine.csNum53, (int)combine.csNum63, combine.csAddInfo13, combine.csDType3, combine.csTarget3, combine.csAdvancedJobLevel3);
				this.m_passiveSkills.Add(passiveSkill);
			}
			// Accessory skills are stored in their own list and also appended to the main list.
			// SetupParameterFromPassiveSkill depends on that overlap to subtract them again for
			// the accessory-free totals.
			this.m_accessoryPassiveSkills = AccessoryModel.GetAccessoriesPassiveSkillList(this.m_CachedCard.cId, this.Accessories, level);
			for (int j = 0; j < this.m_accessoryPassiveSkills.Count; j++)
			{
				this.m_passiveSkills.Add(this.m_accessoryPassiveSkills[j]);
			}
			// Ex board skills are likewise kept separately and appended to the main list.
			this.m_exboardPassiveSkills = UnitExBoardModel.GetExBoardPassiveSkillList(this.ExBoard, level);
			for (int k = 0; k < this.m_exboardPassiveSkills.Count; k++)
			{
				this.m_passiveSkills.Add(this.m_exboardPassiveSkills[k]);
			}
			// Town skills come from the same source TownParam uses and are skipped entirely under
			// the no-town handicap.
			UserStatusModel.AddParameter addParameter = (this.UserTownParam != null) ? this.UserTownParam : Singleton<GlobalDataManager>.I.m_Player.addParameter;
			bool isNoTown = Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.generate.handicap.IsNoTown;
			List<UserStatusModel.AddPassiveSkill> townPassiveSkills = (!isNoTown) ? addParameter.addPS : null;
			if (townPassiveSkills != null)
			{
				for (int l = 0; l < townPassiveSkills.Count; l++)
				{
					UserStatusModel.AddPassiveSkill addPassiveSkill = townPassiveSkills[l];
					if (addPassiveSkill != null)
					{
						if ((int)addPassiveSkill.psAdvancedJobLevel <= level)
						{
							bool isTarget = false;
							// An allFlag of 0 means the skill is targeted. Only the first
							// non-empty filter is checked, in the order card ids, tribe types, job
							// types. A skill listing both card ids and tribes therefore matches
							// only by card id, and one with every filter empty matches no unit.
							if (addPassiveSkill.allFlag == 0)
							{
								if (addPassiveSkill.cardIds != null && addPassiveSkill.cardIds.Count > 0)
								{
									for (int m = 0; m < addPassiveSkill.cardIds.Count; m++)
									{
										int cId = addPassiveSkill.cardIds[m];
										if (cId == this.Card.cId)
										{
											isTarget = true;
											break;
										}
									}
								}
								else if (addPassiveSkill.tribeTypes != null && addPassiveSkill.tribeTypes.Count > 0)
								{
									for (int n = 0; n < addPassiveSkill.tribeTypes.Count; n++)
									{
										int tribeType = addPassiveSkill.tribeTypes[n];
										if (tribeType == this.Card.tribeType1 || tribeType == this.Card.tribeType2)
										{
											isTarget = true;
											break;
										}
									}
								}
								else if (addPassiveSkill.jobTypes != null && addPassiveSkill.jobTypes.Count > 0)
								{
									for (int jobIndex = 0; jobIndex < addPassiveSkill.jobTypes.Count; jobIndex++)
									{
										int jobType = addPassiveSkill.jobTypes[jobIndex];
										// The job filter compares against the card's weapon type
										// as an int.
										if (jobType == (int)this.Card.WeaponType)
										{
											isTarget = true;
											break;
										}
									}
								}
							}
							else
							{
								isTarget = true;
							}
							if (isTarget)
							{
								passiveSkill = new PassiveSkill(addPassiveSkill);
								this.m_passiveSkills.Add(passiveSkill);
							}
						}
					}
				}
			}
			// Quest-level skills exist only while an in-game manager is live; outside a quest
			// these three sources add nothing.
			if (Singleton<InGameManager>.IsValid())
			{
				if (Singleton<InGameManager>.I.generate.addPS != null)
				{
					List<UserStatusModel.AddPassiveSkill> addPS = Singleton<InGameManager>.I.generate.addPS;
					int psIndex = 0;
					while (psIndex < addPS.Count)
					{
						UserStatusModel.AddPassiveSkill addPassiveSkill2 = addPS[psIndex];
						if (level >= (int)addPS[psIndex].psAdvancedJobLevel)
						{
							passiveSkill = new PassiveSkill(addPassiveSkill2);
							this.m_passiveSkills.Add(passiveSkill);
						}
						psIndex++;
					}
				}
				List<UserStatusModel.AddUserPassiveSkill> playerExtraAddPassiveSkills = Singleton<InGameManager>.I.generate.playerExtraAddPassiveSkills;
				if (playerExtraAddPassiveSkills != null)
				{
					foreach (UserStatusModel.AddUserPassiveSkill userPassiveSkill in playerExtraAddPassiveSkills)
					{
						// A user id of 0 applies the entry to every unit; otherwise it must equal
						// the card's owner id.
						if (userPassiveSkill.userId == 0 || userPassiveSkill.userId == this.Card.uId)
						{
							foreach (UserStatusModel.AddPassiveSkill extraPassiveSkill in userPassiveSkill.passiveSkillList)
							{
								// A null required level counts as no restriction, so such extra
								// skills are always added.
								if (extraPassiveSkill.psAdvancedJobLevel == null || (int)extraPassiveSkill.psAdvancedJobLevel <= level)
								{
									this.m_passiveSkills.Add(new PassiveSkill(extraPassiveSkill));
								}
							}
						}
					}
				}
				QuestGenerateModel.QuestPassiveItemSkillInfo questPassiveItemSkillInfo = Singleton<InGameManager>.I.generate.questPassiveItemSkillInfo;
				if (questPassiveItemSkillInfo != null)
				{
					this.m_passiveSkills.Add(new PassiveSkill(questPassiveItemSkillInfo.skillInfo));
				}
			}
			// Coop resonance skills are looked up by card id and still pass through the level
			// gate.
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.HasCoopResonance())
			{
				List<UserStatusModel.AddPassiveSkill> coopResonancePassiveSkillList = Singleton<CoopManager>.I.GetCoopResonancePassiveSkillList(this.Card.cId);
				if (coopResonancePassiveSkillList != null && coopResonancePassiveSkillList.Count > 0)
				{
					for (int resonanceIndex = 0; resonanceIndex < coopResonancePassiveSkillList.Count; resonanceIndex++)
					{
						UserStatusModel.AddPassiveSkill addPassiveSkill3 = coopResonancePassiveSkillList[resonanceIndex];
						if (level >= (int)addPassiveSkill3.psAdvancedJobLevel)
						{
							passiveSkill = new PassiveSkill(coopResonancePassiveSkillList[resonanceIndex]);
							this.m_passiveSkills.Add(passiveSkill);
						}
					}
				}
			}
			// This must come last so the skill totals reflect every source added above.
			this.SetupParameterFromPassiveSkill();
		}

		/// <summary>
		/// Scales an SP cost by one minus the reduction rate and truncates toward zero. For
		/// example, 100 SP with a 0.25 reduction costs 75. A rate of 1 makes the cost 0, and a net
		/// leak rate of -0.2 raises it to 120.
		/// </summary>
		public int GetSPCostWithPassiveSkill(int sp)
		{
			float costRate = 1f - this.SkillSpCostReductionRate;
			float reducedSp = (float)sp * costRate;
			return (int)reducedSp;
		}

		/// <summary>
		/// Turns a skill's SP requirement into an amount. Type 0 is a fixed amount, type 1 a
		/// percent of max SP, and type 2 a percent of current SP. Percent types have a floor of 1,
		/// and any other type gives 0.
		/// </summary>
		public int GetNeedSp(int needSp, int spType, int maxSp, int nowSp)
		{
			int result = 0;
			if (spType == 0)
			{
				result = needSp;
				if (this.Card != null && this.Card.IsAdvancedJob)
				{
					// Advanced jobs scale the fixed cost by the player's SP rate percent using
					// integer division. For example, 50 SP with a rate of 80 gives 4000 / 100 =
					// 40.
					result = result * Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfo.spRate / 100;
				}
			}
			else if (spType == 1)
			{
				// For example, max SP 300 with need 10 gives 300 * 10 * 0.01 = 30. A result that
				// would round down to 0 is raised to 1.
				result = Util.Ftoi((float)maxSp * (float)needSp * 0.01f);
				result = Mathf.Max(result, 1);
			}
			else if (spType == 2)
			{
				result = Util.Ftoi((float)nowSp * (float)needSp * 0.01f);
				result = Mathf.Max(result, 1);
			}
			return result;
		}

		/// <summary>
		/// Zeroes the rate and flat totals, then sums every passive skill into them, and finally
		/// derives the accessory-free copies by subtracting the accessory skills. Agi fields are
		/// not part of this summation.
		/// </summary>
		private void SetupParameterFromPassiveSkill()
		{
			this.m_CachedSkillParam.hp = 0f;
			this.m_CachedSkillParam.sp = 0f;
			this.m_CachedSkillParam.atk = 0f;
			this.m_CachedSkillParam.def = 0f;
			this.m_CachedSkillParam.hit = 0f;
			this.m_CachedSkillParam.SpCostReductionRate = 0f;
			this.m_CachedSkillParamExt.hp = 0f;
			this.m_CachedSkillParamExt.sp = 0f;
			this.m_CachedSkillParamExt.atk = 0f;
			this.m_CachedSkillParamExt.def = 0f;
			this.m_CachedSkillParamExt.hit = 0f;
			// When SetupPassiveSkill has never run, the totals stay zeroed but the accessory-free
			// copies are left untouched.
			if (this.m_passiveSkills == null)
			{
				return;
			}
			using (List<PassiveSkill>.Enumerator passiveSkillEnumerator = this.m_passiveSkills.GetEnumerator())
			{
				while (passiveSkillEnumerator.MoveNext())
				{
					PassiveSkill passiveSkill = passiveSkillEnumerator.Current;
					this.m_CachedSkillParam.hp += passiveSkill.HpUpRate;
					this.m_CachedSkillParam.sp += passiveSkill.SpUpRate;
					this.m_CachedSkillParam.atk += passiveSkill.AtkUpRate;
					this.m_CachedSkillParam.def += passiveSkill.DefUpRate;
					this.m_CachedSkillParam.hit += passiveSkill.HitUpRate;
					// Reductions add and leaks subtract, so the net rate can go negative and raise
					// SP costs in GetSPCostWithPassiveSkill.
					this.m_CachedSkillParam.SpCostReductionRate += passiveSkill.SpOffRate;
					this.m_CachedSkillParam.SpCostReductionRate -= passiveSkill.SpLeakRate;
					this.m_CachedSkillParamExt.hp += passiveSkill.HpUpValue;
					this.m_CachedSkillParamExt.sp += passiveSkill.SpUpValue;
					this.m_CachedSkillParamExt.atk += passiveSkill.AtkUpValue;
					this.m_CachedSkillParamExt.def += passiveSkill.DefUpValue;
					this.m_CachedSkillParamExt.hit += passiveSkill.HitUpValue;
				}
			}
			// Only the upper end is clamped, so the reduction can never exceed the full cost.
			if (this.m_CachedSkillParam.SpCostReductionRate > 1f)
			{
				this.m_CachedSkillParam.SpCostReductionRate = 1f;
			}
			// The accessory-free totals start as copies of the full totals, after the SP cap, and
			// then have each accessory skill's share removed. This works only because accessory
			// skills were also appended to m_passiveSkills.
			this.m_CachedSkillParamWithoutAcs.hp = this.m_CachedSkillParam.hp;
			this.m_CachedSkillParamWithoutAcs.sp = this.m_CachedSkillParam.sp;
			this.m_CachedSkillParamWithoutAcs.atk = this.m_CachedSkillParam.atk;
			this.m_CachedSkillParamWithoutAcs.def = this.m_CachedSkillParam.def;
			this.m_CachedSkillParamWithoutAcs.hit = this.m_CachedSkillParam.hit;
			this.m_CachedSkillParamExtWithoutAcs.hp = this.m_CachedSkillParamExt.hp;
			this.m_CachedSkillParamExtWithoutAcs.sp = this.m_CachedSkillParamExt.sp;
			this.m_CachedSkillParamExtWithoutAcs.atk = this.m_CachedSkillParamExt.atk;
			this.m_CachedSkillParamExtWithoutAcs.def = this.m_CachedSkillParamExt.def;
			this.m_CachedSkillParamExtWithoutAcs.hit = this.m_CachedSkillParamExt.hit;
			// m_accessoryPassiveSkills is set by SetupPassiveSkill before this runs, so it is not
			// null on this path.
			using (List<PassiveSkill>.Enumerator accessoryEnumerator = this.m_accessoryPassiveSkills.GetEnumerator())
			{
				while (accessoryEnumerator.MoveNext())
				{
					PassiveSkill accessorySkill = accessoryEnumerator.Current;
					this.m_CachedSkillParamWithoutAcs.hp -= accessorySkill.HpUpRate;
					this.m_CachedSkillParamWithoutAcs.sp -= accessorySkill.SpUpRate;
					this.m_CachedSkillParamWithoutAcs.atk -= accessorySkill.AtkUpRate;
					this.m_CachedSkillParamWithoutAcs.def -= accessorySkill.DefUpRate;
					this.m_CachedSkillParamWithoutAcs.hit -= accessorySkill.HitUpRate;
					this.m_CachedSkillParamExtWithoutAcs.hp -= accessorySkill.HpUpValue;
					this.m_CachedSkillParamExtWithoutAcs.sp -= accessorySkill.SpUpValue;
					this.m_CachedSkillParamExtWithoutAcs.atk -= accessorySkill.AtkUpValue;
					this.m_CachedSkillParamExtWithoutAcs.def -= accessorySkill.DefUpValue;
					this.m_CachedSkillParamExtWithoutAcs.hit -= accessorySkill.HitUpValue;
				}
			}
		}

		/// <summary>
		/// Previews what a candidate accessory set would add to each stat. It starts from the
		/// accessory-free skill totals, adds the candidate accessories' skills, computes the
		/// resulting stats and subtracts the current accessory-free stats. For example, HP 1000
		/// with an accessory-free rate of 0.1 and a candidate rate of 0.05 gives 1150 - 1100 = 50.
		/// The CardModel.Param returned is only a holder for these differences.
		/// </summary>
		public CardModel.Param GetAccessoriesAddParameter(List<AccessoryModel.Param> accessories, int advancedJobLevel)
		{
			CardModel.Param param = new CardModel.Param();
			UnitModel.Param.SkillParamInfo skillUpRate = new UnitModel.Param.SkillParamInfo();
			UnitModel.Param.SkillParamInfo skillUpValue = new UnitModel.Param.SkillParamInfo();
			param.hp = 0;
			param.sp = 0;
			param.atk = 0;
			param.def = 0;
			param.hit = 0;
			// No candidates gives all-zero differences without touching the skill caches.
			if (Util.Empty(accessories))
			{
				return param;
			}
			skillUpRate.hp = this.SkillAddHPWithoutAcsRate;
			skillUpRate.sp = this.SkillAddSPWithoutAcsRate;
			skillUpRate.atk = this.SkillAddAtkWithoutAcsRate;
			skillUpRate.def = this.SkillAddDefWithoutAcsRate;
			skillUpRate.hit = this.SkillAddHitWithoutAcsRate;
			skillUpValue.hp = this.SkillAddHPWithoutAcsValue;
			skillUpValue.sp = this.SkillAddSPWithoutAcsValue;
			skillUpValue.atk = this.SkillAddAtkWithoutAcsValue;
			skillUpValue.def = this.SkillAddDefWithoutAcsValue;
			skillUpValue.hit = this.SkillAddHitWithoutAcsValue;
			// The skills are built for the candidate list passed in, not for the equipped
			// accessories, using the given advanced-job level.
			List<PassiveSkill> accessoriesPassiveSkillList = AccessoryModel.GetAccessoriesPassiveSkillList(this.m_CachedCard.cId, accessories, advancedJobLevel);
			using (List<PassiveSkill>.Enumerator accessoryEnumerator = accessoriesPassiveSkillList.GetEnumerator())
			{
				while (accessoryEnumerator.MoveNext())
				{
					PassiveSkill accessorySkill = accessoryEnumerator.Current;
					skillUpRate.hp += accessorySkill.HpUpRate;
					skillUpRate.sp += accessorySkill.SpUpRate;
					skillUpRate.atk += accessorySkill.AtkUpRate;
					skillUpRate.def += accessorySkill.DefUpRate;
					skillUpRate.hit += accessorySkill.HitUpRate;
					skillUpValue.hp += accessorySkill.HpUpValue;
					skillUpValue.sp += accessorySkill.SpUpValue;
					skillUpValue.atk += accessorySkill.AtkUpValue;
					skillUpValue.def += accessorySkill.DefUpValue;
					skillUpValue.hit += accessorySkill.HitUpValue;
				}
			}
			param.hp = this.HP + Util.DtoI((double)this.HP * (double)skillUpRate.hp + (double)skillUpValue.hp);
			param.sp = this.SP + Util.DtoI((double)this.SP * (double)skillUpRate.sp + (double)skillUpValue.sp);
			// The advanced-job attack includes the town rate in the multiplier, matching
			// SkilledAtkWithoutAcs, so the subtraction below compares like with like.
			if (this.Card.IsAdvancedJob)
			{
				param.atk = Util.DtoI((double)this.Atk * (1.0 + (double)this.TownAddAtkRate + (double)skillUpRate.atk) + (double)skillUpValue.atk);
			}
			else
			{
				param.atk = Util.DtoI((double)this.Atk * (1.0 + (double)skillUpRate.atk) + (double)skillUpValue.atk);
			}
			param.def = Util.DtoI((double)this.Def * (1.0 + (double)skillUpRate.def) + (double)skillUpValue.def);
			param.hit = Util.DtoI((double)this.Hit * (1.0 + (double)skillUpRate.hit) + (double)skillUpValue.hit);
			param.agi = Util.DtoI((double)this.Agi * (1.0 + (double)skillUpRate.agi) + (double)skillUpValue.agi);
			// Each field ends as the candidate total minus the current accessory-free total, so a
			// negative value means the candidate set is weaker.
			param.hp -= this.SkilledHPWithoutAcs;
			param.sp -= this.SkilledSPWithoutAcs;
			param.atk -= this.SkilledAtkWithoutAcs;
			param.def -= this.SkilledDefWithoutAcs;
			param.hit -= this.SkilledHitWithoutAcs;
			param.agi -= this.SkilledAgiWithoutAcs;
			return param;
		}

		/// <summary>
		/// Accessory skills sit in both lists, so their effect ids are added once from each list
		/// and appear twice in the result. Null lists simply contribute nothing.
		/// </summary>
		public List<int> GetPassiveSkilEffectIds()
		{
			List<int> effectIds = new List<int>();
			if (this.m_passiveSkills != null)
			{
				using (List<PassiveSkill>.Enumerator passiveSkillEnumerator = this.m_passiveSkills.GetEnumerator())
				{
					while (passiveSkillEnumerator.MoveNext())
					{
						PassiveSkill passiveSkill = passiveSkillEnumerator.Current;
						effectIds.AddRange(passiveSkill.GetEffectIds());
					}
				}
			}
			if (this.m_accessoryPassiveSkills != null)
			{
				using (List<PassiveSkill>.Enumerator accessoryEnumerator = this.m_accessoryPassiveSkills.GetEnumerator())
				{
					while (accessoryEnumerator.MoveNext())
					{
						PassiveSkill accessorySkill = accessoryEnumerator.Current;
						effectIds.AddRange(accessorySkill.GetEffectIds());
					}
				}
			}
			return effectIds;
		}

		/// <summary>
		/// Gathers motion ids from both skill lists and turns each positive id into an asset name.
		/// For example, id 1234 becomes "anm_00001234". With bPath it returns player animation
		/// paths instead. Non-positive ids are dropped.
		/// </summary>
		public List<string> GetPassiveSkillMotion(bool bPath)
		{
			List<int> motionIds = new List<int>();
			if (this.m_passiveSkills != null)
			{
				using (List<PassiveSkill>.Enumerator passiveSkillEnumerator = this.m_passiveSkills.GetEnumerator())
				{
					while (passiveSkillEnumerator.MoveNext())
					{
						PassiveSkill passiveSkill = passiveSkillEnumerator.Current;
						motionIds.AddRange(passiveSkill.GetMotionIds());
					}
				}
			}
			if (this.m_accessoryPassiveSkills != null)
			{
				using (List<PassiveSkill>.Enumerator accessoryEnumerator = this.m_accessoryPassiveSkills.GetEnumerator())
				{
					while (accessoryEnumerator.MoveNext())
					{
						PassiveSkill accessorySkill = accessoryEnumerator.Current;
						motionIds.AddRange(accessorySkill.GetMotionIds());
					}
				}
			}
			List<string> motionNames = new List<string>(motionIds.Count);
			using (List<int>.Enumerator motionIdEnumerator = motionIds.GetEnumerator())
			{
				while (motionIdEnumerator.MoveNext())
				{
					int motionId = motionIdEnumerator.Current;
					if (motionId > 0)
					{
						if (bPath)
						{
							motionNames.Add(CharacterManager.GetPlayerAnimationPath("anm_" + motionId.ToString("D8")));
						}
						else
						{
							motionNames.Add("anm_" + motionId.ToString("D8"));
						}
					}
				}
			}
			return motionNames;
		}

		/// <summary>
		/// Lets each skill append its SE names into the caller's list, passing this unit in.
		/// Accessory skills are visited from both lists.
		/// </summary>
		public void GetPassiveSkilSeNameList(List<string> o_seNameList)
		{
			if (this.m_passiveSkills != null)
			{
				using (List<PassiveSkill>.Enumerator passiveSkillEnumerator = this.m_passiveSkills.GetEnumerator())
				{
					while (passiveSkillEnumerator.MoveNext())
					{
						PassiveSkill passiveSkill = passiveSkillEnumerator.Current;
						passiveSkill.GetSeNameList(this, o_seNameList);
					}
				}
			}
			if (this.m_accessoryPassiveSkills != null)
			{
				using (List<PassiveSkill>.Enumerator accessoryEnumerator = this.m_accessoryPassiveSkills.GetEnumerator())
				{
					while (accessoryEnumerator.MoveNext())
					{
						PassiveSkill accessorySkill = accessoryEnumerator.Current;
						accessorySkill.GetSeNameList(this, o_seNameList);
					}
				}
			}
		}

		/// <summary>
		/// Without a cached card, looks up the player's stock cards by ucId and returns the first
		/// match's flag; no match gives false.
		/// </summary>
		public bool isPresentUnit()
		{
			bool result = false;
			if (this.Card == null)
			{
				List<CardModel.Param> stockCards = Singleton<GlobalDataManager>.I.m_Player.stockCards;
				for (int i = 0; i < stockCards.Count; i++)
				{
					CardModel.Param param = stockCards[i];
					if (param.ucId == this.ucId)
					{
						result = param.IsPresent;
						break;
					}
				}
			}
			else
			{
				result = this.Card.IsPresent;
			}
			return result;
		}

		public bool IsValidRuneDrive()
		{
			return this.Card != null && this.Card.runeDriveParams != null;
		}

		/// <summary>
		/// A positive weapon style id takes precedence; otherwise the card's style id is returned,
		/// and Card must then be non-null.
		/// </summary>
		public int GetStyleId()
		{
			if (this.Weapon != null && 0 < this.Weapon.styleId)
			{
				return this.Weapon.styleId;
			}
			return this.Card.styleId;
		}

		/// <summary>
		/// Weapon extend data wins when present; otherwise the card's is returned, which may be
		/// null.
		/// </summary>
		public CardModel.Param.ExtendData GetExtendData()
		{
			if (this.Weapon != null && this.Weapon.extendData != null)
			{
				return this.Weapon.extendData;
			}
			return this.Card.extendData;
		}

		/// <summary>
		/// Makes this unit a display copy of another unit's job change: a fresh card and weapon
		/// built from the other unit's models. A null source leaves this unit as it was.
		/// </summary>
		public void GenerateJobChangingInfo(UnitModel.Param param)
		{
			if (param == null)
			{
				return;
			}
			this.Card = new CardModel.Param();
			this.Card.ChangeJobForViewChara(param.Card);
			WeaponModel.Param param2 = new WeaponModel.Param();
			param2.ChangeJobForViewWeapon(param.Weapon);
			// Card is assigned first so that, if the Weapon setter has to substitute a default
			// weapon, it can read the new card's weapon type.
			this.Weapon = param2;
		}

		public void ChangeJobForViewChara(CardModel.ChangeCardInfo param)
		{
			if (this.Card != null)
			{
				this.Card.ChangeJobForViewChara(param);
			}
		}

		public void ChangeJobForViewChara(CardModel.Param param)
		{
			if (this.Card != null)
			{
				this.Card.ChangeJobForViewChara(param);
			}
		}

		public void ChangeJobForViewWeapon(WeaponModel.Param param)
		{
			if (this.Weapon != null)
			{
				this.Weapon.ChangeJobForViewWeapon(param);
			}
		}

		/// <summary>
		/// Each action or motion lookup below picks the weapon's extend data when it defines the
		/// requested entry, else the card's when it defines it, else null. The card method then
		/// receives that choice and resolves the final name, so a weapon can override a single
		/// motion while the card supplies the rest.
		/// </summary>
		public string GetChangeAppearActionName(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && 0 < this.Weapon.extendData.action.changeAppear)
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && 0 < this.Card.extendData.action.changeAppear)
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetChangeAppearActionName(extData, weaponSubType, scene);
		}

		public string GetChangeReturnActionName(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && 0 < this.Weapon.extendData.action.changeReturn)
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && 0 < this.Card.extendData.action.changeReturn)
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetChangeReturnActionName(extData, weaponSubType, scene);
		}

		public string GetWinActionName(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && 0 < this.Weapon.extendData.action.win)
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && 0 < this.Card.extendData.action.win)
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetWinActionName(extData, weaponSubType, scene);
		}

		public string GetSwingActionName(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && 0 < this.Weapon.extendData.action.swing)
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && 0 < this.Card.extendData.action.swing)
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetSwingActionName(extData, weaponSubType, scene);
		}

		/// <summary>
		/// Emotion slot no is chosen only if it is within the emotions list of that extend data;
		/// the card method gets null when neither covers the index.
		/// </summary>
		public string GetEmotionActionName(int no, int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && no < this.Weapon.extendData.action.emotions.Count)
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && no < this.Card.extendData.action.emotions.Count)
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetEmotionActionName(extData, no, weaponSubType, scene);
		}

		public string GetIdleMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.idle))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.idle))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetIdleMotion(extData, weaponSubType, scene);
		}

		public string GetWalkMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.walk))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.walk))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetWalkMotion(extData, weaponSubType, scene);
		}

		public string GetRunMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.run))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.run))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetRunMotion(extData, weaponSubType, scene);
		}

		public string GetDashMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.dash))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.dash))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetDashMotion(extData, weaponSubType, scene);
		}

		public string GetDamageMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.damage))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.damage))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetDamageMotion(extData, weaponSubType, scene);
		}

		public string GetBlastMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.blast))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.blast))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetBlastMotion(extData, weaponSubType, scene);
		}

		public string GetDeathMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.death))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.death))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetDeathMotion(extData, weaponSubType, scene);
		}

		public string GetStuneMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.stun))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.stun))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetStuneMotion(extData, weaponSubType, scene);
		}

		public string GetWinCameraMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.winCamera))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.winCamera))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetWinCameraMotion(extData, weaponSubType, scene);
		}

		public string GetRollingMotion(int weaponSubType, CardModel.Param.JobStyleScene scene, int actionId = 0)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.rolling))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.rolling))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetRollingMotion(extData, weaponSubType, scene, actionId);
		}

		public string GetSkillChargeMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.skillIdle))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.skillIdle))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetSkillChargeMotion(extData, weaponSubType, scene);
		}

		public string GetSkillChargeWalkMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.skillWalk))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.skillWalk))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetSkillChargeWalkMotion(extData, weaponSubType, scene);
		}

		/// <summary>
		/// These second-stage charge motions have no extend-data override and are resolved by the
		/// card alone.
		/// </summary>
		public string GetSkillCharge2Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			return this.Card.GetSkillCharge2Motion(weaponSubType, scene);
		}

		public string GetSkillChargeWalk2Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			return this.Card.GetSkillChargeWalk2Motion(weaponSubType, scene);
		}

		public string GetChargeIdle2Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			return this.Card.GetChargeIdle2Motion(weaponSubType, scene);
		}

		public string GetChargeWalk2Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			return this.Card.GetChargeWalk2Motion(weaponSubType, scene);
		}

		public string GetWakeMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.wake))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.wake))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetWakeMotion(extData, weaponSubType, scene);
		}

		public string GetInnIdle0Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.inn0))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.inn0))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetInnIdle0Motion(extData, weaponSubType, scene);
		}

		public string GetInnIdle1Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.inn1))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.inn1))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetInnIdle1Motion(extData, weaponSubType, scene);
		}

		public string GetInnIdle2Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.inn2))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.inn2))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetInnIdle2Motion(extData, weaponSubType, scene);
		}

		public string GetInnIdle3Motion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.inn3))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.inn3))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetInnIdle3Motion(extData, weaponSubType, scene);
		}

		public string GetChangeAppearMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.changeAppear))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.changeAppear))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetChangeAppearMotion(extData, weaponSubType, scene);
		}

		public string GetChangeReturnMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.changeReturn))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.changeReturn))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetChangeReturnMotion(extData, weaponSubType, scene);
		}

		/// <summary>
		/// The rank must index an existing, non-empty explore-end entry for the weapon or card to
		/// be chosen.
		/// </summary>
		public string GetPathExploreMotion(int rank, int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && this.Weapon.extendData.motion.exploreEnd.Count > rank && !string.IsNullOrEmpty(this.Weapon.extendData.motion.exploreEnd[rank]))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && this.Card.extendData.motion.exploreEnd.Count > rank && !string.IsNullOrEmpty(this.Card.extendData.motion.exploreEnd[rank]))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetPathExploreMotion(extData, rank, weaponSubType, scene);
		}

		public string GetChargeIdleMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.chargeIdle))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.chargeIdle))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetChargeIdleMotion(extData, weaponSubType, scene);
		}

		public string GetChargeWalkMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.chargeWalk))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.chargeWalk))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetChargeWalkMotion(extData, weaponSubType, scene);
		}

		public string GetParryWaitingMotion(int weaponSubType, CardModel.Param.JobStyleScene scene, bool isCheckCharge2 = false)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.parryWaiting))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.parryWaiting))
			{
				extData = this.Card.extendData;
			}
			// Parry and combo-derive lookups return an empty string when neither source defines
			// the motion, instead of asking the card for a fallback.
			if (extData == null)
			{
				return string.Empty;
			}
			return this.Card.GetParryWaitingMotion(extData, weaponSubType, scene, isCheckCharge2);
		}

		public string GetComboDeriveIdleMotion(CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.comboDeriveIdle))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.comboDeriveIdle))
			{
				extData = this.Card.extendData;
			}
			if (extData == null)
			{
				return string.Empty;
			}
			return this.Card.GetComboDeriveIdleMotion(extData, scene);
		}

		public string GetComboDeriveWalkMotion(CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.comboDeriveWalk))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.comboDeriveWalk))
			{
				extData = this.Card.extendData;
			}
			if (extData == null)
			{
				return string.Empty;
			}
			return this.Card.GetComboDeriveWalkMotion(extData, scene);
		}

		public string GetCanonStartMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.canonStart))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.canonStart))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetCanonStartMotion(extData, weaponSubType, scene);
		}

		public string GetJumpStartMotion(int weaponSubType, CardModel.Param.JobStyleScene scene)
		{
			CardModel.Param.ExtendData extData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.motion.jumpStart))
			{
				extData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.motion.jumpStart))
			{
				extData = this.Card.extendData;
			}
			return this.Card.GetJumpStartMotion(extData, weaponSubType, scene);
		}

		public List<string> GetSpecialAttackMotion(int combo, int mt, int wt, CardModel.Param.JobStyleScene scene, int changeNo = 0)
		{
			CardModel.Param.ExtendData extData = null;
			// Extend data is consulted only for changeNo 0; for any other value the card method
			// gets null.
			if (changeNo == 0)
			{
				if (this.Weapon != null && this.Weapon.extendData != null && this.Weapon.extendData.motion.specialAttack.Count > combo && !string.IsNullOrEmpty(this.Weapon.extendData.motion.specialAttack[combo]))
				{
					extData = this.Weapon.extendData;
				}
				else if (this.Card.extendData != null && this.Card.extendData.motion.specialAttack.Count > combo && !string.IsNullOrEmpty(this.Card.extendData.motion.specialAttack[combo]))
				{
					extData = this.Card.extendData;
				}
			}
			return this.Card.GetSpecialAttackMotion(extData, combo, mt, wt, scene, changeNo);
		}

		private string GetMotionPath(string motionName)
		{
			return CardModel.Param.GetMotionPath(motionName);
		}

		private void AddActionMotionPath(string actionId, List<string> list)
		{
			this.Card.AddActionMotionPath(actionId, list);
		}

		/// <summary>
		/// Asset paths for the area scene: idle, walk and run always, plus dash only when its path
		/// is not empty.
		/// </summary>
		public List<string> GetMotionPathArea()
		{
			List<string> list = new List<string>
			{
				this.GetMotionPath(this.GetIdleMotion(0, CardModel.Param.JobStyleScene.Area)),
				this.GetMotionPath(this.GetWalkMotion(0, CardModel.Param.JobStyleScene.Area)),
				this.GetMotionPath(this.GetRunMotion(0, CardModel.Param.JobStyleScene.Area))
			};
			string dashMotionPath = this.GetMotionPath(this.GetDashMotion(0, CardModel.Param.JobStyleScene.Area));
			if (!string.IsNullOrEmpty(dashMotionPath))
			{
				list.Add(dashMotionPath);
			}
			return list;
		}

		/// <summary>
		/// Town scene paths use the card's own town motions, then its town emotions, then six voice
		/// assets for this card id.
		/// </summary>
		public List<string> GetMotionPathTownAreaWalk()
		{
			List<string> list = new List<string>
			{
				this.GetMotionPath(this.Card.GetTownIdleMotion(0, CardModel.Param.JobStyleScene.Town)),
				this.GetMotionPath(this.Card.GetTownWalkMotion(0, CardModel.Param.JobStyleScene.Town)),
				this.GetMotionPath(this.Card.GetTownRunMotion(0, CardModel.Param.JobStyleScene.Town))
			};
			list.AddRange(this.Card.GetMotionTownEmotionPaths(CardModel.Param.JobStyleScene.Town, 0));
			list.Add(SoundManager.GetAssetVoicePath(this.Card.cardId, SoundManager.VoiceType.Greet1));
			list.Add(SoundManager.GetAssetVoicePath(this.Card.cardId, SoundManager.VoiceType.Greet2));
			list.Add(SoundManager.GetAssetVoicePath(this.Card.cardId, SoundManager.VoiceType.Greet3));
			list.Add(SoundManager.GetAssetVoicePath(this.Card.cardId, SoundManager.VoiceType.Greet4));
			list.Add(SoundManager.GetAssetVoicePath(this.Card.cardId, SoundManager.VoiceType.Greet5));
			list.Add(SoundManager.GetAssetVoicePath(this.Card.cardId, SoundManager.VoiceType.Happy));
			return list;
		}

		/// <summary>
		/// Inn scene paths: the basic moves, dash when present, the four inn idles, then the swing
		/// action's motions and its action SEs.
		/// </summary>
		public List<string> GetMotionPathInn()
		{
			List<string> list = new List<string>();
			list.Add(this.GetMotionPath(this.GetIdleMotion(0, CardModel.Param.JobStyleScene.Inn)));
			list.Add(this.GetMotionPath(this.GetWalkMotion(0, CardModel.Param.JobStyleScene.Inn)));
			list.Add(this.GetMotionPath(this.GetRunMotion(0, CardModel.Param.JobStyleScene.Inn)));
			string dashMotionPath = this.GetMotionPath(this.GetDashMotion(0, CardModel.Param.JobStyleScene.Inn));
			if (!string.IsNullOrEmpty(dashMotionPath))
			{
				list.Add(dashMotionPath);
			}
			list.Add(this.GetMotionPath(this.GetInnIdle0Motion(0, CardModel.Param.JobStyleScene.Inn)));
			list.Add(this.GetMotionPath(this.GetInnIdle1Motion(0, CardModel.Param.JobStyleScene.Inn)));
			list.Add(this.GetMotionPath(this.GetInnIdle2Motion(0, CardModel.Param.JobStyleScene.Inn)));
			list.Add(this.GetMotionPath(this.GetInnIdle3Motion(0, CardModel.Param.JobStyleScene.Inn)));
			string swingActionName = this.GetSwingActionName(0, CardModel.Param.JobStyleScene.Inn);
			this.AddActionMotionPath(swingActionName, list);
			Singleton<SoundManager>.I.GetActionSe(swingActionName, list);
			return list;
		}

		/// <summary>
		/// isChange picks the decide scene instead of area select. Both the base sub-type and the
		/// card's sub-type are listed, and emotions 0 and 2 to 5 are included while emotion 1 is
		/// left out.
		/// </summary>
		public List<string> GetMotionPathCharaChange(bool isChange)
		{
			CardModel.Param.JobStyleScene scene = (!isChange) ? CardModel.Param.JobStyleScene.ChangeCharaAreaSelect : CardModel.Param.JobStyleScene.ChangeCharaDecide;
			List<string> list = new List<string>();
			list.Add(this.GetMotionPath(this.GetIdleMotion(0, scene)));
			list.Add(this.GetMotionPath(this.GetIdleMotion(this.Card.WeaponSubType, scene)));
			list.Add(this.GetMotionPath(this.GetInnIdle3Motion(0, CardModel.Param.JobStyleScene.Inn)));
			list.Add(this.GetMotionPath(this.Card.GetTownIdleMotion(0, CardModel.Param.JobStyleScene.Town)));
			list.Add(this.GetMotionPath(this.GetRunMotion(0, scene)));
			this.AddActionMotionPath(this.GetEmotionActionName(0, 0, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(2, 0, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(3, 0, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(4, 0, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(5, 0, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(0, this.Card.WeaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(2, this.Card.WeaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(3, this.Card.WeaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(4, this.Card.WeaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(5, this.Card.WeaponSubType, scene), list);
			return list;
		}

		/// <summary>
		/// Lists the card's own equip idle path, then the equip idle path from each given weapon
		/// that has extend data, all resolved through the card's idle-motion method.
		/// </summary>
		public List<string> GetMotionPathEquip(List<WeaponModel.Param> weapons)
		{
			List<string> list = new List<string>();
			CardModel.Param.JobStyleScene scene = CardModel.Param.JobStyleScene.Equip;
			list.Add(this.GetMotionPath(this.Card.GetIdleMotion(this.Card.extendData, 0, scene)));
			List<string> weaponMotions = this.GetWeaponMotions(weapons, scene, 0, new Func<CardModel.Param.ExtendData, int, CardModel.Param.JobStyleScene, string>(this.Card.GetIdleMotion));
			for (int i = 0; i < weaponMotions.Count; i++)
			{
				string motionName = weaponMotions[i];
				list.Add(this.GetMotionPath(motionName));
			}
			return list;
		}

		/// <summary>
		/// Applies getMotion to each weapon's extend data; weapons without extend data are skipped,
		/// and a null list gives an empty result.
		/// </summary>
		public List<string> GetWeaponMotions(List<WeaponModel.Param> weapons, CardModel.Param.JobStyleScene scene, int weaponSubType, Func<CardModel.Param.ExtendData, int, CardModel.Param.JobStyleScene, string> getMotion)
		{
			List<string> list = new List<string>();
			if (weapons == null)
			{
				return list;
			}
			for (int i = 0; i < weapons.Count; i++)
			{
				WeaponModel.Param param = weapons[i];
				if (param.extendData != null)
				{
					list.Add(getMotion(param.extendData, weaponSubType, scene));
				}
			}
			return list;
		}

		public List<string> GetMotionPathsTeamEdit()
		{
			List<string> list = new List<string>();
			list.Add(this.GetMotionPath(this.GetIdleMotion(0, CardModel.Param.JobStyleScene.TeamEdit)));
			list.Add(this.GetMotionPath(this.GetWalkMotion(0, CardModel.Param.JobStyleScene.TeamEdit)));
			list.Add(this.GetMotionPath(this.GetRunMotion(0, CardModel.Param.JobStyleScene.TeamEdit)));
			string dashMotionPath = this.GetMotionPath(this.GetDashMotion(0, CardModel.Param.JobStyleScene.TeamEdit));
			if (!string.IsNullOrEmpty(dashMotionPath))
			{
				list.Add(dashMotionPath);
			}
			return list;
		}

		public List<string> GetMotionPathsSoulBoard()
		{
			return new List<string>
			{
				this.GetMotionPath(this.GetIdleMotion(0, CardModel.Param.JobStyleScene.SoulBoard))
			};
		}

		public string GetMotionPathExplore(int rankType)
		{
			return this.GetMotionPath(this.GetPathExploreMotion(rankType, 0, CardModel.Param.JobStyleScene.None));
		}

		/// <summary>
		/// Appends win action SEs, the run SE, weapon SEs and card SEs. When there is no win action
		/// name or no character manager, it returns before any of these are added.
		/// </summary>
		public void GetSePath(List<string> o_sePathList, int weaponSubType = 0)
		{
			string winActionName = this.GetWinActionName(weaponSubType, CardModel.Param.JobStyleScene.InGame);
			if (string.IsNullOrEmpty(winActionName) || !Singleton<CharacterManager>.IsValid())
			{
				return;
			}
			ActionObjectTable actionObjectTable = Singleton<CharacterManager>.I.LoadAction(winActionName) as ActionObjectTable;
			if (actionObjectTable != null)
			{
				actionObjectTable.GetSeNameList(o_sePathList);
			}
			string runSE = this.GetRunSE();
			if (runSE != string.Empty)
			{
				o_sePathList.Add(runSE);
			}
			if (this.Weapon != null)
			{
				o_sePathList.AddRange(this.Weapon.GetSeList());
			}
			this.Card.GetSePath(o_sePathList, weaponSubType);
		}

		/// <summary>
		/// Weapon run SE first, then the card's; an empty string means neither defines one.
		/// </summary>
		private string GetRunSE()
		{
			CardModel.Param.ExtendData extendData = null;
			if (this.Weapon != null && this.Weapon.extendData != null && !string.IsNullOrEmpty(this.Weapon.extendData.runSE))
			{
				extendData = this.Weapon.extendData;
			}
			else if (this.Card.extendData != null && !string.IsNullOrEmpty(this.Card.extendData.runSE))
			{
				extendData = this.Card.extendData;
			}
			if (extendData != null)
			{
				return extendData.runSE;
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds every in-game asset path for the given sub-type, then has the card and the
		/// passive skills add theirs. Empty entries are removed at the end, so lookups that return
		/// empty strings need no check. An in-game manager must be live, since it is read without a
		/// validity check.
		/// </summary>
		public List<string> GetMotionPathInGame(int weaponSubType = 0)
		{
			int styleId = this.GetStyleId();
			List<string> list = new List<string>();
			list.Add(this.GetMotionPath(this.GetDamageMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetBlastMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetDeathMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetStuneMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetChangeAppearMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetChangeReturnMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetIdleMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetWalkMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetRunMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetWakeMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			// The dash motion is looked up with the card's own sub-type, not the weaponSubType
			// parameter.
			string dashMotion = this.GetDashMotion(this.Card.WeaponSubType, CardModel.Param.JobStyleScene.InGame);
			if (!string.IsNullOrEmpty(dashMotion))
			{
				list.Add(this.GetMotionPath(dashMotion));
			}
			this.AddActionMotionPath(this.GetWinActionName(weaponSubType, CardModel.Param.JobStyleScene.InGame), list);
			list.Add(this.Card.GetCameraPath(this.GetWinCameraMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetRollingMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame, 0)));
			list.Add(this.GetMotionPath(this.GetSkillChargeMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetSkillChargeWalkMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetSkillCharge2Motion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetSkillChargeWalk2Motion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			list.Add(this.GetMotionPath(this.GetParryWaitingMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame, false)));
			string comboDeriveIdleMotion = this.GetComboDeriveIdleMotion(CardModel.Param.JobStyleScene.InGame);
			if (!string.IsNullOrEmpty(comboDeriveIdleMotion))
			{
				list.Add(this.GetMotionPath(comboDeriveIdleMotion));
			}
			string comboDeriveWalkMotion = this.GetComboDeriveWalkMotion(CardModel.Param.JobStyleScene.InGame);
			if (!string.IsNullOrEmpty(comboDeriveWalkMotion))
			{
				list.Add(this.GetMotionPath(comboDeriveWalkMotion));
			}
			// Charge idle and walk paths, including the second-stage ones, are added only for
			// sub-type 0 when its default data has a positive special attack time at index 1.
			if (weaponSubType == 0 && 0f < this.Card.GetDefaultDataSpecialAttackTime(1, weaponSubType))
			{
				list.Add(this.GetMotionPath(this.GetChargeIdleMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
				list.Add(this.GetMotionPath(this.GetChargeWalkMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
				list.Add(this.GetMotionPath(this.GetChargeIdle2Motion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
				list.Add(this.GetMotionPath(this.GetChargeWalk2Motion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			}
			// Cannon and jump start motions are added only when the current stage contains cannon
			// warps, jet cannons or jump warps.
			if (Singleton<InGameManager>.I.existCannonWarp || Singleton<InGameManager>.I.existJetCannon)
			{
				list.Add(this.GetMotionPath(this.GetCanonStartMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			}
			if (Singleton<InGameManager>.I.existJumpWarp)
			{
				list.Add(this.GetMotionPath(this.GetJumpStartMotion(weaponSubType, CardModel.Param.JobStyleScene.InGame)));
			}
			// Card and passive-skill paths are appended to the same list before the empty-string
			// cleanup.
			this.Card.GetMotionPathInGame(list, styleId, weaponSubType);
			list.AddRange(this.GetPassiveSkillMotion(true));
			list.RemoveAll((string p) => string.IsNullOrEmpty(p));
			return list;
		}

		/// <summary>
		/// Emotion action motions for slots 0 to 5 in the given scene and sub-type.
		/// </summary>
		public List<string> GetMotionEmotionPaths(CardModel.Param.JobStyleScene scene, int weaponSubType = 0)
		{
			List<string> list = new List<string>();
			this.AddActionMotionPath(this.GetEmotionActionName(0, weaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(1, weaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(2, weaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(3, weaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(4, weaponSubType, scene), list);
			this.AddActionMotionPath(this.GetEmotionActionName(5, weaponSubType, scene), list);
			return list;
		}

		/// <summary>
		/// The portal lobby uses the portal idle plus portal emotions, while the portal room reuses
		/// area motions and area emotions.
		/// </summary>
		public List<string> GetMotionPathsPortalLobby()
		{
			List<string> list = new List<string>
			{
				this.GetMotionPath(this.GetIdleMotion(0, CardModel.Param.JobStyleScene.Portal))
			};
			list.AddRange(this.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.Portal, 0));
			return list;
		}

		public List<string> GetMotionPathsPortalRoom()
		{
			List<string> list = new List<string>
			{
				this.GetMotionPath(this.GetIdleMotion(0, CardModel.Param.JobStyleScene.Area)),
				this.GetMotionPath(this.GetWalkMotion(0, CardModel.Param.JobStyleScene.Area)),
				this.GetMotionPath(this.GetRunMotion(0, CardModel.Param.JobStyleScene.Area))
			};
			list.AddRange(this.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.Area, 0));
			return list;
		}
	}

	public UnitModel.Param result;
}
