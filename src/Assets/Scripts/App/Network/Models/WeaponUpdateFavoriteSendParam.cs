/*
 * Builds the body for the bulk favorite update from a storage number and the ids of the weapons
 * whose favorite flag is set.
 */
using System.Collections.Generic;

// 武器のお気に入り一括変更
public class WeaponUpdateFavoriteSendParam
{
	public int storageNo;
	public List<string> userWeaponIds = new List<string>();	// お気に入りの武器

	public void SetupParam(int storageNo, List<WeaponModel.Param> weapons)
	{
		this.storageNo = storageNo;
		// Cleared first, so a reused instance never keeps old ids; a null list sends none.
		userWeaponIds.Clear();
		if (weapons == null) return;
		foreach (WeaponModel.Param weapon in weapons)
		{
			if (weapon != null && weapon.favorite) userWeaponIds.Add(weapon.uwId);
		}
	}
}
