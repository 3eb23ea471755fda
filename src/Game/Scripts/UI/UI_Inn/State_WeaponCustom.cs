/*
 * Holds the weapon custom state's fields and builds a per-weapon custom context. A weapon with a
 * nonzero lock pattern uses the locked cost table matching that pattern, and otherwise the default
 * costs. The context also flags whether the lock limit has been reached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 宿屋シーンUIクラス
/// </summary>
public partial class UI_Inn : UIController
{
	/// <summary>
	/// 武器カスタムオープン
	/// </summary>
	public partial class State_WeaponCustom : State_Base
	{
		UI_WeaponCustomMenu m_WeaponCustomMenu;
		
		WeaponModel.Param m_CustomWeapon;

		List<WeaponCustomListModel.CustomCost> m_Costs = new List<WeaponCustomListModel.CustomCost>();
		WeaponCustomListModel.LockedCutomCost[] m_LockedCosts;
		int m_MaxLockable = 1;

		List<WeaponCustomListModel.CustomCost> FindCost(WeaponModel.Param weapon)
		{
			var pattern = weapon.Combine.GetLockPattern ();
			// Falls back to m_Costs when there are no locked tables, when the pattern is 0, or
			// when no table matches the pattern.
			if (m_LockedCosts == null || m_LockedCosts.Length == 0 || pattern == 0)
			{
				return m_Costs;
			}
			var found = m_LockedCosts.FirstOrDefault (c => c.GetLockPattern () == pattern);
			if (found != null) {
				return found.costs;
			}
			return m_Costs;
		}

		WeaponCustomContext CreateWeaponCustomContext(WeaponModel.Param weapon)
		{
			// With m_MaxLockable at its default of 1, a weapon with one locked slot already has
			// reachedMaxLockable true.
			var lockedCount = weapon.Combine.GetLockedCount ();
			return new WeaponCustomContext ()
			{
				weapon = weapon,
				costs = FindCost(weapon),
				reachedMaxLockable = lockedCount >= m_MaxLockable
			};
		}

		static readonly string READ_FLG_CUSTOM_FIRST = "weapon_custom_first";
		static readonly string READ_FLG_CUSTOM_EXT_FIRST = "weapon_custom_ext_first";

		UI_SimpleTalk m_SimpleTalk;

		/// <summary>
		/// 武器カスタム候補
		/// </summary>
		List<WeaponModel.Param> m_WeaponCustomCandidates;

		/// <summary>
		/// 武器カスタム詳細
		/// </summary>
		UI_WeaponCustomDetail m_WeaponCustomDetail;

		/// <summary>
		/// 武器カスタム素材詳細
		/// </summary>
		UI_WeaponCustomMaterialDetail m_WeaponCustomMaterialDetail;
	}
}
