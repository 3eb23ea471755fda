/*
 * Response holder for moving accessories between warehouses. It returns the updated lists of both
 * warehouses. fromWarehouse and toWarehouse are not created up front, so they stay null unless the
 * response fills them.
 */
using System.Collections.Generic;
using System;

public class WarehouseMoveAccessoryModel : BaseModel
{
	public static string URL = "ajax/weapon-warehouse/move-accessory";
	
	public WarehouseMoveAccessoryModel.Param result = new WarehouseMoveAccessoryModel.Param();
	
	[Serializable]
	public class AccessoryList {
		public List<AccessoryModel.Param> accessoryList = new List<AccessoryModel.Param>();
	}
	
	[Serializable]
	public class Param {
		public AccessoryList fromWarehouse;
		public AccessoryList toWarehouse;
	}
}
