/*
 * Holds accessory data sent by the server and turns it into passive skills and asset paths. Each
 * accessory carries up to three skill slots as numbered fields, plus optional dedicated entries
 * keyed by card id. AddPassiveSkill is the single filter every slot goes through: it keeps only
 * passive-type skills with a matching target and a job level the character has reached.
 * GetAccessoriesPassiveSkillList gathers both kinds of skill for a set of equipped accessories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// アクセサリー情報
public class AccessoryModel : BaseModel
{
	/// <summary>
	/// For each non-null accessory, adds its slots that target All and then, if it has an entry for
	/// card cId, that entry's skills; a null list gives an empty result.
	/// </summary>
	public static List<PassiveSkill> GetAccessoriesPassiveSkillList(int cId, List<AccessoryModel.Param> accessories, int advancedJobLevel)
	{
		var list = new List<PassiveSkill>();
		if (accessories == null) return list;
		foreach (var acs in accessories)
		{
			if (acs == null) continue;
			list.AddRange(acs.GetPassiveSkillList(PassiveSkill.TargetType.All, advancedJobLevel));
			var dedicated = acs.IsDedicatedAccessory(cId);
			if (dedicated != null) list.AddRange(dedicated.GetPassiveSkillList(advancedJobLevel));
		}
		return list;
	}

	public static string GetImagePath(int id)
	{
		// The id is zero-padded to eight digits: id 123 gives acs_00000123.png.
		return string.Format("Accessory/Textures/acs_{0:D8}.png", id);
	}

	public static string GetThumbnailImagePath(int id)
	{
		return string.Format("Accessory/ThumbnailTextures/acs_{0:D8}.png", id);
	}

	// 装着アクセサリーの組み合わせが同じか
	public static bool IsSame(List<AccessoryModel.Param> a, List<AccessoryModel.Param> b)
	{
		// Order is ignored and a null list counts as empty, so two nulls match. Otherwise the
		// sizes must agree and every uaId in a must appear in b; for example, [X,Y] and [Y,X] are
		// the same.
		int na = a == null ? 0 : a.Count;
		int nb = b == null ? 0 : b.Count;
		if (na != nb) return false;
		for (int i = 0; i < na; i++)
		{
			if (!b.Exists(x => x.uaId == a[i].uaId)) return false;
		}
		return true;
	}

	[Serializable]
	public class Param
	{
		public int accessoryId;
		public int aId;
		public int combineCost;
		public bool favorite;
		public int giveExp;
		public string name;
		public string nameBeforeReceiving;
		public int nameId;
		public int nameIdRarity;
		public int randomDropGroupId;
		public int rar;
		public int sAdvancedJobLevel1;
		public int sAdvancedJobLevel2;
		public int sAdvancedJobLevel3;
		public string sDesc1;
		public string sDesc2;
		public string sDesc3;
		public int sDType1;
		public int sDType2;
		public int sDType3;
		public int sId1;
		public int sId2;
		public int sId3;
		public int sMainGroup1;
		public int sMainGroup2;
		public int sMainGroup3;
		public int sMoney;
		public string sName1;
		public string sName2;
		public string sName3;
		public List<int> sSubGroups1 = new List<int>();
		public List<int> sSubGroups2 = new List<int>();
		public List<int> sSubGroups3 = new List<int>();
		public int sType1;
		public int sType2;
		public int sType3;
		public string uaId;

		public bool bHasDedicatedAccessorySkill(int skillId)
		{
			// Zero or negative ids never match; otherwise returns true when any dedicated entry
			// has the id in one of its three slots.
			return skillId > 0 && dedicatedAccessories != null && dedicatedAccessories.Exists(d => d.sId1 == skillId || d.sId2 == skillId || d.sId3 == skillId);
		}

		public string GetImagePath() { return AccessoryModel.GetImagePath(accessoryId); }

		public List<PassiveSkill> GetPassiveSkillList(PassiveSkill.TargetType skillTarget, int advancedJobLevel = 0)
		{
			var list = new List<PassiveSkill>();
			// Slots are added in order 1 to 3, each through the same filter.
			AddPassiveSkill(list, skillTarget, advancedJobLevel, sId1, sMainGroup1, sName1, sDesc1, sType1, sNums1, sDType1, sTarget1, sAdvancedJobLevel1);
			AddPassiveSkill(list, skillTarget, advancedJobLevel, sId2, sMainGroup2, sName2, sDesc2, sType2, sNums2, sDType2, sTarget2, sAdvancedJobLevel2);
			AddPassiveSkill(list, skillTarget, advancedJobLevel, sId3, sMainGroup3, sName3, sDesc3, sType3, sNums3, sDType3, sTarget3, sAdvancedJobLevel3);
			return list;
		}

		public static void AddPassiveSkill(List<PassiveSkill> list, PassiveSkill.TargetType skillTarget, int advancedJobLevel, int id, int group, string name, string desc, int type, List<int> nums, int dType, int target, int skillLevel)
		{
			// Skips empty slots (id 0 or below) and skills whose type is not the passive skill
			// type.
			if (id <= 0 || type != (int)WeaponModel.SkillType.PassiveSkill) return;
			// The target must equal the requested one exactly, and the slot's job level must not
			// exceed advancedJobLevel: a slot needing level 2 is dropped at level 1, while level 0
			// slots pass at 0.
			if (target != (int)skillTarget || skillLevel > advancedJobLevel) return;
			// A null nums list becomes an empty one, so each skill always gets a list.
			list.Add(new PassiveSkill(new PassiveSkill.Param(id, group, 0, name, desc, type, nums ?? new List<int>(), string.Empty, dType, target, skillLevel)));
		}

		public string GetRarityStarSpriteName(bool isLargeSize = false)
		{
			// Pads rar to two digits: rar 3 gives icn_raritystar_03, or icn_raritystar_m_03 for
			// the large size.
			return isLargeSize ? string.Format("icn_raritystar_m_{0:00}", rar) : string.Format("icn_raritystar_{0:00}", rar);
		}

		public string GetStoneImagePath() { return string.Format("Accessory/Textures/stone_{0:D8}.png", nameId); }
		public string GetStoneThumbnailImagePath() { return string.Format("Accessory/ThumbnailTextures/stone_{0:D8}.png", nameId); }
		public string GetThumbnailImagePath() { return AccessoryModel.GetThumbnailImagePath(accessoryId); }

		// 指定カード専用のスキル情報（専用でなければ null）
		public AccessoryModel.DedicatedAccessory IsDedicatedAccessory(int cId)
		{
			if (dedicatedAccessories == null) return null;
			// Returns the first entry for that card, or null.
			return dedicatedAccessories.Find(d => d.cId == cId);
		}

		// 同じ効果グループのスキルを持つか
		public bool IsPositiveCategoryOverlapped(AccessoryModel.Param other)
		{
			// Comparing with null, or with itself (same uaId), is never an overlap.
			if (other == null || other.uaId == uaId) return false;
			int[] mine = { sMainGroup1, sMainGroup2, sMainGroup3 };
			int[] others = { other.sMainGroup1, other.sMainGroup2, other.sMainGroup3 };
			foreach (int g in mine)
			{
				// Only positive groups on this side count, so empty slots (0) never match; groups
				// {5,0,0} and {0,5,7} overlap through 5.
				if (g > 0 && Array.IndexOf(others, g) >= 0) return true;
			}
			return false;
		}

		public List<int> sNums1 = new List<int>();
		public List<int> sNums2 = new List<int>();
		public List<int> sNums3 = new List<int>();
		public int sTarget1;
		public int sTarget2;
		public int sTarget3;
		public List<AccessoryModel.DedicatedAccessory> dedicatedAccessories = new List<AccessoryModel.DedicatedAccessory>();
		/// <summary>
		/// Parses the string id; an empty or non-numeric uaId gives 0.
		/// </summary>
		public ulong UaId { get { ulong v; ulong.TryParse(uaId, out v); return v; } }
		public int rarity { get { return rar; } set { rar = value; } }
	}

	public class DedicatedAccessory
	{
		public string sDesc1;
		public string sDesc2;
		public string sDesc3;
		public int sDType1;
		public int sDType2;
		public int sDType3;
		public int sId1;
		public int sId2;
		public int sId3;
		public string sName1;
		public string sName2;
		public string sName3;
		public int sType1;
		public int sType2;
		public int sType3;

		public int cId;
		public List<int> sNums1 = new List<int>();
		public List<int> sNums2 = new List<int>();
		public List<int> sNums3 = new List<int>();

		public List<PassiveSkill> GetPassiveSkillList(int advancedJobLevel)
		{
			var list = new List<PassiveSkill>();
			// Dedicated slots are fixed to target All, group 0 and job level 0, so they pass the
			// filter whenever advancedJobLevel is 0 or more and the type is passive.
			AccessoryModel.Param.AddPassiveSkill(list, PassiveSkill.TargetType.All, advancedJobLevel, sId1, 0, sName1, sDesc1, sType1, sNums1, sDType1, (int)PassiveSkill.TargetType.All, 0);
			AccessoryModel.Param.AddPassiveSkill(list, PassiveSkill.TargetType.All, advancedJobLevel, sId2, 0, sName2, sDesc2, sType2, sNums2, sDType2, (int)PassiveSkill.TargetType.All, 0);
			AccessoryModel.Param.AddPassiveSkill(list, PassiveSkill.TargetType.All, advancedJobLevel, sId3, 0, sName3, sDesc3, sType3, sNums3, sDType3, (int)PassiveSkill.TargetType.All, 0);
			return list;
		}
	}
}
