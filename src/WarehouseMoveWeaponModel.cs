/*
 * Response holder for moving weapons between warehouses. It returns both warehouses' updated
 * lists, which stay null unless the response fills them.
 */
using System.Collections.Generic;
using System;

public class WarehouseMoveWeaponModel : BaseModel
{
	public static string URL = "ajax/weapon-warehouse/move-weapon";
	
	public WarehouseMoveWeaponModel.Param result = new WarehouseMoveWeaponModel.Param();
	
	[Serializable]
	public class WeaponList {
		public List<WeaponModel.Param> weaponList = new List<WeaponModel.Param>();
	}
	
	[Serializable]
	public class Param {
		public WeaponList fromWarehouse;
		public WeaponList toWarehouse;
	}
}
