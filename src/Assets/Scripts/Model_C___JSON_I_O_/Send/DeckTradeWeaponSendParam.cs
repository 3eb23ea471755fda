/*
 * Request for a weapon trade: the target weapon id plus up to ten material weapons. Every slot
 * starts as the string "-1", which the request sends for an unused slot.
 */
using System.Collections.Generic;

public class DeckTradeWeaponSendParam
{
	public string wId = (-1).ToString();
	public string uwid0 = (-1).ToString();
	public string uwid1 = (-1).ToString();
	public string uwid2 = (-1).ToString();
	public string uwid3 = (-1).ToString();
	public string uwid4 = (-1).ToString();
	public string uwid5 = (-1).ToString();
	public string uwid6 = (-1).ToString();
	public string uwid7 = (-1).ToString();
	public string uwid8 = (-1).ToString();
	public string uwid9 = (-1).ToString();

	/// <summary>
	/// Fills the material slots in list order and ignores weapons past the tenth. For example,
	/// three weapons set uwid0 to uwid2 and leave uwid3 to uwid9 as they were, which is "-1" on a
	/// new object. A null list throws on Count.
	/// </summary>
	public void SetMaterialUwIds(List<WeaponModel.Param> weapons)
	{
		int count = weapons.Count;
		if (count > 0) {
			uwid0 = weapons[0].uwId;
		}
		if (count > 1) {
			uwid1 = weapons[1].uwId;
		}
		if (count > 2) {
			uwid2 = weapons[2].uwId;
		}
		if (count > 3) {
			uwid3 = weapons[3].uwId;
		}
		if (count > 4) {
			uwid4 = weapons[4].uwId;
		}
		if (count > 5) {
			uwid5 = weapons[5].uwId;
		}
		if (count > 6) {
			uwid6 = weapons[6].uwId;
		}
		if (count > 7) {
			uwid7 = weapons[7].uwId;
		}
		if (count > 8) {
			uwid8 = weapons[8].uwId;
		}
		if (count > 9) {
			uwid9 = weapons[9].uwId;
		}
	}
}
