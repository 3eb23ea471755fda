/*
 * Request body for moving accessories. SetupParam copies the two warehouse ids and each
 * accessory's UaId, cast to int, into uaIds in list order.
 */
using System.Collections.Generic;

public class WarehouseMoveAccessorySendParam {
	public int from;
	public int to;
	public List<int> uaIds = new List<int>();
	
	#region public
	
	public void SetupParam(int fromWarehouseId, int toWarehouseId, List<AccessoryModel.Param> accessories) {
		from = fromWarehouseId;
		to = toWarehouseId;
		// Clearing first lets one instance be reused without keeping ids from an earlier call.
		uaIds.Clear();
		for(int i = 0; i < accessories.Count; ++i) {
			uaIds.Add((int)accessories[i].UaId);
		}
	}

	#endregion
}
