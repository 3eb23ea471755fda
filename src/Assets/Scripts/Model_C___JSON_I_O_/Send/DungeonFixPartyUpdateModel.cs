/*
 * Request that sets a dungeon party of four. It sends each unit's ueId together with a rental
 * flag. Slots with no unit keep ueId "-1" and rental flag "0".
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonFixPartyUpdateModel : BaseModel
{
	public class PostParameter
	{
		public int lid;

		public int hard;

		public int dn;

		public int gt = -1;

		public string ueid0 = (-1).ToString();

		public string ueid1 = (-1).ToString();

		public string ueid2 = (-1).ToString();

		public string ueid3 = (-1).ToString();

		public string rentalFlag0 = 0.ToString();

		public string rentalFlag1 = 0.ToString();

		public string rentalFlag2 = 0.ToString();

		public string rentalFlag3 = 0.ToString();

		/// <summary>
		/// Fills slots 0 to 3 by list position from up to four units and ignores later ones. A null
		/// entry keeps that slot's defaults, and both the ueId and the rental flag of a slot always
		/// come from the same unit.
		/// </summary>
		public void SetUeids(List<UnitModel.Param> _units)
		{
			int count = _units.Count;
			if (count > 0 && _units[0] != null) {
				this.ueid0 = _units[0].ueId;
				this.rentalFlag0 = _units[0].isRental.ToString();
			}
			if (count > 1 && _units[1] != null) {
				this.ueid1 = _units[1].ueId;
				this.rentalFlag1 = _units[1].isRental.ToString();
			}
			if (count > 2 && _units[2] != null) {
				this.ueid2 = _units[2].ueId;
				this.rentalFlag2 = _units[2].isRental.ToString();
			}
			if (count > 3 && _units[3] != null) {
				this.ueid3 = _units[3].ueId;
				this.rentalFlag3 = _units[3].isRental.ToString();
			}
		}
	}

	private DungeonDeckListModel.Param result;

	public static readonly string URL = "ajax/dungeon/update-event-deck";
}
