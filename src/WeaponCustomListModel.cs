/*
 * Holds the weapon customisation list response: the weapons, the accessories and the costs needed
 * for customising. TypeIndex lists the numbers a cost's type can take. Each LockedCutomCost pairs
 * a cost list with a set of 1-based slot numbers, and GetLockPattern packs those numbers into a
 * bit mask so a lock combination can be matched.
 */
using System;
using System.Collections.Generic;

public class WeaponCustomListModel : BaseModel
{
	public static string URL = "ajax/deck/combineweaponlist";
	
	public WeaponCustomListModel.Param result = new WeaponCustomListModel.Param();
	
	public enum TypeIndex{
		Card          = 1,
		Gold          = 2,
		Eather        = 3,
		Mate          = 4,
		Crystal       = 5,
		Weapon        = 6,
		Building      = 7,
		Item          = 8,
		Soul          = 9,
		Accessory     = 10,
		ExBoard       = 11,
	}
	
	[Serializable]
	public class Param {
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
		/** 錬成に必要なアイテム */
		public List<WeaponCustomListModel.CustomCost> costs = new List<WeaponCustomListModel.CustomCost>();
		/// <summary>
		/// Not created up front, so it is null unless the response includes it.
		/// </summary>
		public LockedCutomCost[] lockedCosts;
		/// <summary>
		/// Defaults to 1 lockable slot when the response leaves it out.
		/// </summary>
		public int maxLockable = 1;
	}

	[Serializable]
	public class CustomCost {
		public int type;
		public string name = string.Empty;
		public int num;
		public int id;
	}

	public class LockedCutomCost {
		public List<WeaponCustomListModel.CustomCost> costs;
		public int[] lockNo = new int[0];
		
		public byte GetLockPattern() {
			byte pattern = 0;
			for(int i=0, size=lockNo.Length; i < size; ++i) {
				// Slot n sets bit n - 1; for example, lockNo {1, 3} gives bits 0 and 2, which is
				// 5. Only slots 1 to 8 fit in the byte, and an empty array gives 0.
				pattern |= (byte)(1 << (lockNo[i]-1));
			}
			return pattern;
		}
	}
}
