/*
 * Accessory sell request with a warehouse id and ten fixed uaid slots, all starting at "-1".
 */
using System.Collections.Generic;

// カード編成 アクセサリ売却実行 API送信用パラメータ
public class DeckSellAccessorySendParam
{
	public int warehouseId = 0;
	/// <summary>
	/// "-1" marks an unused slot.
	/// </summary>
	public string uaid0 = (-1).ToString();
	public string uaid1 = (-1).ToString();
	public string uaid2 = (-1).ToString();
	public string uaid3 = (-1).ToString();
	public string uaid4 = (-1).ToString();
	public string uaid5 = (-1).ToString();
	public string uaid6 = (-1).ToString();
	public string uaid7 = (-1).ToString();
	public string uaid8 = (-1).ToString();
	public string uaid9 = (-1).ToString();

	/// <summary>
	/// Stores warehouseId, then copies the uaId of up to the first ten accessories into
	/// uaid0–uaid9. For three accessories, uaid0–uaid2 are filled and the rest keep their earlier
	/// value ("-1" on a new object). Entries past the tenth are ignored. The list must not be null.
	/// </summary>
	public void SetMaterialUaIds(List<AccessoryModel.Param> accessories, int warehouseId = 0)
	{
		this.warehouseId = warehouseId;

		int length = accessories.Count;

		if (0 < length)
		{
			uaid0 = accessories[0].uaId;
		}
		if (1 < length)
		{
			uaid1 = accessories[1].uaId;
		}
		if (2 < length)
		{
			uaid2 = accessories[2].uaId;
		}
		if (3 < length)
		{
			uaid3 = accessories[3].uaId;
		}
		if (4 < length)
		{
			uaid4 = accessories[4].uaId;
		}
		if (5 < length)
		{
			uaid5 = accessories[5].uaId;
		}
		if (6 < length)
		{
			uaid6 = accessories[6].uaId;
		}
		if (7 < length)
		{
			uaid7 = accessories[7].uaId;
		}
		if (8 < length)
		{
			uaid8 = accessories[8].uaId;
		}
		if (9 < length)
		{
			uaid9 = accessories[9].uaId;
		}
	}
}
