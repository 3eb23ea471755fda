/*
 * Data passed in to start the equipment-set screen: master data, unit, UI parent and menu
 * visibility.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class InitializeParameter
	{
		public MasterDataModel masterData;

		public UnitModel.Param unit;

		public Transform uiParent;

		public bool isFooterVisible;

		public bool isHeaderVisible;

		public GameObject resourcesOwner;
	}
}
