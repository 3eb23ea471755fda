/*
 * Request body for moving weapons. SetupParam fills the warehouse ids and the int cast of each
 * weapon's UwId.
 */
using System.Collections.Generic;

public class WarehouseMoveWeaponSendParam {
	public int from;
	public int to;
	public List<int> uwIds = new List<int>();
	
	#region public
	
	public void SetupParam(int fromWarehouseId, int toWarehouseId, List<WeaponModel.Param> weapons) {
		from = fromWarehouseId;
		to = toWarehouseId;
		// Cleared first so a reused instance sends only this call's weapons.
		uwIds.Clear();
		for(int i = 0; i < weapons.Count; ++i) {
			uwIds.Add((int)weapons[i].UwId);
		}
	}

	#endregion
}
