/*
 * Weapon sell request with a warehouse id and ten fixed uwid slots, each starting at "-1".
 */
using System.Collections.Generic;

// カード編成 武器売却実行 API送信用パラメータ
public class DeckSellWeaponSendParam
{
	/// <summary>
	/// Overwritten by every SetMaterialUwIds call, defaulting to 0.
	/// </summary>
	public int warehouseId = 0;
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
	/// Copies the uwId of up to the first ten weapons into uwid0–uwid9 in order. With two weapons,
	/// only uwid0 and uwid1 change. Weapons past the tenth are ignored, and unused slots keep their
	/// earlier value. weapons must not be null.
	/// </summary>
	public void SetMaterialUwIds(List<WeaponModel.Param> weapons, int warehouseId = 0)
	{
		this.warehouseId = warehouseId;
		int length = weapons.Count;
		if (0 < length)
		{
			uwid0 = weapons[0].uwId;
		}
		if (1 < length)
		{
			uwid1 = weapons[1].uwId;
		}
		if (2 < length)
		{
			uwid2 = weapons[2].uwId;
		}
		if (3 < length)
		{
			uwid3 = weapons[3].uwId;
		}
		if (4 < length)
		{
			uwid4 = weapons[4].uwId;
		}
		if (5 < length)
		{
			uwid5 = weapons[5].uwId;
		}
		if (6 < length)
		{
			uwid6 = weapons[6].uwId;
		}
		if (7 < length)
		{
			uwid7 = weapons[7].uwId;
		}
		if (8 < length)
		{
			uwid8 = weapons[8].uwId;
		}
		if (9 < length)
		{
			uwid9 = weapons[9].uwId;
		}
	}

}
