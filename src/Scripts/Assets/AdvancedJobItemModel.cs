using System;
using System.Collections.Generic;

/// <summary> ジョブ進化素材の情報 </summary>
public class AdvancedJobItemModel : BaseModel
{
	/// <summary> ジョブ進化素材一覧 </summary>
	[Serializable]
	public class Param
	{
		/// <summary> 所持情報のリスト </summary>
		public List<Item> items;
		
		/// <summary>
		/// A null list and an empty list both count as empty.
		/// </summary>
		public bool IsEmpty { get { return items == null || items.Count <= 0; } }

		/// <summary> 指定したIDの情報を返す </summary>
		public Item GetData(ID id = ID.Normal)
		{
			if (IsEmpty == true) { return null; }

			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				if(item == null) {
					continue;
				}

				if (item.id == (int)id) { return item; }
			}

			return null;
		}
	}

	/// <summary> 各素材情報 </summary>
	public class Item
	{
		/// <summary> 素材ID </summary>
		public int id;
		
		/// <summary> 所持数 </summary>
		public int num;

		/// <summary> 最大所持数 </summary>
		public int maxNum;
		
		/// <summary> 素材名 </summary>
		public string name;
	}

	/// <summary> ジョブ進化素材のID </summary>
	public enum ID
	{
		/// <summary> 指定なし </summary>
		None = 0,

		/// <summary> 通常素材 </summary>
		Normal = 1,
	}

	// 素材画像のパス取得メソッド =================================================

	/// <summary> 画像のパス </summary>
	public static string GetImagePath(int id)
	{
		// The ID is padded to three digits, so ID 1 gives "icn_stone_001.png". The large variant
		// adds "_l".
		return string.Format("AdvancedJobItem/Icon/icn_stone_{0:D3}.png", id);
	}
	/// <summary> 画像のパス (大サイズ) </summary>
	public static string GetLargeImagePath(int id)
	{
		return string.Format("AdvancedJobItem/Icon/icn_stone_{0:D3}_l.png", id);
	}
}
