/*
 * Card trade request holding the target card id plus ten unit-card slots and ten item slots, every
 * slot defaulting to "-1". SetupMaterialIds fills the slots from unit and item lists.
 */
using System.Collections.Generic;

// カード編成 カードトレード実行 API送信用パラメータ
public class DeckTradeCardSendParam
{
	/// <summary>
	/// Card id of the trade target, "-1" until it is set.
	/// </summary>
	public string cId = (-1).ToString();

	/// <summary>
	/// Unit-card id slots; "-1" marks an unused one.
	/// </summary>
	public string ucid0 = (-1).ToString();
	public string ucid1 = (-1).ToString();
	public string ucid2 = (-1).ToString();
	public string ucid3 = (-1).ToString();
	public string ucid4 = (-1).ToString();
	public string ucid5 = (-1).ToString();
	public string ucid6 = (-1).ToString();
	public string ucid7 = (-1).ToString();
	public string ucid8 = (-1).ToString();
	public string ucid9 = (-1).ToString();

	/// <summary>
	/// Item id slots, using the same "-1" rule.
	/// </summary>
	public string iid0 = (-1).ToString();
	public string iid1 = (-1).ToString();
	public string iid2 = (-1).ToString();
	public string iid3 = (-1).ToString();
	public string iid4 = (-1).ToString();
	public string iid5 = (-1).ToString();
	public string iid6 = (-1).ToString();
	public string iid7 = (-1).ToString();
	public string iid8 = (-1).ToString();
	public string iid9 = (-1).ToString();

	/// <summary>
	/// Fills ucid0–ucid9 from the first ten units' Card.ucId and iid0–iid9 from the first ten
	/// items' iId, each converted with ToString. With three units and one item, ucid0–ucid2 and
	/// iid0 change and the other slots keep their earlier value. Both lists must be non-null;
	/// entries past the tenth are ignored.
	/// </summary>
	public void SetupMaterialIds(List<UnitModel.Param> units, List<ItemModel.Param> items)
	{
		// Skips the unit slots for an empty list; the length checks alone would already do so.
		if (units.Count > 0)
		{
			int ucidLength = units.Count;
			if (0 < ucidLength)
			{
				// Reads the id through each unit's Card, so every unit must have a Card set.
				ucid0 = units[0].Card.ucId.ToString();
			}
			if (1 < ucidLength)
			{
				ucid1 = units[1].Card.ucId.ToString();
			}
			if (2 < ucidLength)
			{
				ucid2 = units[2].Card.ucId.ToString();
			}
			if (3 < ucidLength)
			{
				ucid3 = units[3].Card.ucId.ToString();
			}
			if (4 < ucidLength)
			{
				ucid4 = units[4].Card.ucId.ToString();
			}
			if (5 < ucidLength)
			{
				ucid5 = units[5].Card.ucId.ToString();
			}
			if (6 < ucidLength)
			{
				ucid6 = units[6].Card.ucId.ToString();
			}
			if (7 < ucidLength)
			{
				ucid7 = units[7].Card.ucId.ToString();
			}
			if (8 < ucidLength)
			{
				ucid8 = units[8].Card.ucId.ToString();
			}
			if (9 < ucidLength)
			{
				ucid9 = units[9].Card.ucId.ToString();
			}
		}
		// Item slots are filled separately, so an empty item list leaves them untouched.
		if(items.Count > 0)
		{
			int iidLength = items.Count;
			if (0 < iidLength)
			{
				iid0 = items[0].iId.ToString();
			}
			if (1 < iidLength)
			{
				iid1 = items[1].iId.ToString();
			}
			if (2 < iidLength)
			{
				iid2 = items[2].iId.ToString();
			}
			if (3 < iidLength)
			{
				iid3 = items[3].iId.ToString();
			}
			if (4 < iidLength)
			{
				iid4 = items[4].iId.ToString();
			}
			if (5 < iidLength)
			{
				iid5 = items[5].iId.ToString();
			}
			if (6 < iidLength)
			{
				iid6 = items[6].iId.ToString();
			}
			if (7 < iidLength)
			{
				iid7 = items[7].iId.ToString();
			}
			if (8 < iidLength)
			{
				iid8 = items[8].iId.ToString();
			}
			if (9 < iidLength)
			{
				iid9 = items[9].iId.ToString();
			}
		}
	}
}
