/*
 * Response holder for listing one warehouse's contents. The weapon and accessory lists are created
 * up front, so they are empty rather than null when the response omits them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WarehouseListModel : BaseModel
{
	public static string URL = "ajax/weapon-warehouse/list";

	public WarehouseListModel.Param result = new WarehouseListModel.Param();

	[Serializable]
	public class Param {
		public List<WeaponModel.Param> weaponList = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> accessoryList = new List<AccessoryModel.Param>();
	}
}
