using System;

/// <summary>
/// ステージ上のドロップアイテムの中身
/// </summary>
[Serializable]
public class Item
{
	public Refer.ItemType type = Refer.ItemType.None;	// 種類
	public int num;					// 個数
	public int id;					// カード・武器などのID
	public int spId;				// 特殊ドロップID
	public int treasureId;			// 宝箱ID
	public int target;				// 回復対象
	public string name = string.Empty;
}
