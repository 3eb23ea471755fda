/*
 * Holds item data and builds asset paths from item ids. Param carries one item's fields and
 * exposes its int-coded fields as enum views. clone copies the scalar fields but not dateInfoList.
 * SplitByExpireDate uses that to turn one stack with several expiry entries into one Param per
 * entry. SortByExpireDate orders such Params by the first entry's timestamp, with undated ones
 * last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public enum CategoryGroup
		{
			None,
			Rune,
			Consumption,
			TownItem
		}

		public enum ItemType
		{
			None,
			Rune,
			Exceed,
			Boost_1,
			Boost_2,
			Boost_3,
			EventRune,
			/// <summary>
			/// The explicit 10 leaves 7 to 9 unused, and the members after it take 11 to 14.
			/// </summary>
			TownBuildTicket = 10,
			MONTHLY_BOSS_TICKET,
			WEAPON_TICKET,
			GACHA_TICKET,
			SkillAllOpenItem
		}

		public enum ItemDisplayEffect
		{
			None,
			Normal,
			High,
			Star
		}

		public enum ItemSellViewType
		{
			/// <summary>
			/// Values start at 1, so a viewType of 0 casts to an unnamed value.
			/// </summary>
			Texture = 1,
			Model3D
		}

		public class ExpireDateInfo
		{
			public string date;

			public int num;

			public int id;

			public string text;

			public string timestamp;
		}

		public int iId;

		public int rar;

		public int num;

		public string name = string.Empty;

		public string text = string.Empty;

		public int price;

		/// <summary>
		/// Expiry entries for this stack; an empty list means no expiry date.
		/// </summary>
		public List<ItemModel.Param.ExpireDateInfo> dateInfoList = new List<ItemModel.Param.ExpireDateInfo>();

		/// <summary>
		/// NonSerialized keeps Unity's serializer from saving these fields, unlike iId, num or
		/// excludeFlag.
		/// </summary>
		[NonSerialized]
		public int itemType;

		[NonSerialized]
		public int cId;

		[NonSerialized]
		public string cName;

		[NonSerialized]
		public int cGroup;

		[NonSerialized]
		public int dEffect;

		[NonSerialized]
		public int viewType;

		public int excludeFlag;

		[NonSerialized]
		public int effectTime;

		public string desc
		{
			get
			{
				return this.text;
			}
		}

		public bool HasExpireDate()
		{
			return this.dateInfoList.Count > 0;
		}

		/// <summary>
		/// Any positive excludeFlag counts as excluded; zero or a negative value does not.
		/// </summary>
		public bool IsExclude
		{
			get
			{
				return this.excludeFlag > 0;
			}
		}

		/// <summary>
		/// The cast has no range check, so an unknown code gives an unnamed enum value.
		/// </summary>
		public ItemModel.Param.ItemType ItemType_
		{
			get
			{
				return (ItemModel.Param.ItemType)this.itemType;
			}
		}

		public ItemModel.Param.CategoryGroup CategoryGroup_
		{
			get
			{
				return (ItemModel.Param.CategoryGroup)this.cGroup;
			}
		}

		public ItemModel.Param.ItemDisplayEffect ItemDisplayEffect_
		{
			get
			{
				return (ItemModel.Param.ItemDisplayEffect)this.dEffect;
			}
		}

		public ItemModel.Param.ItemSellViewType ItemSellViewType_
		{
			get
			{
				return (ItemModel.Param.ItemSellViewType)this.viewType;
			}
		}

		public string GetImagePath()
		{
			return ItemModel.GetImagePath(this.iId);
		}

		public string GetLargeImagePath()
		{
			return ItemModel.GetLargeImagePath(this.iId);
		}

		public string GetSpecialImagePath()
		{
			return ItemModel.GetSpecialImagePath(this.iId);
		}

		public string GetModelPath()
		{
			return ItemModel.GetModelPath(this.iId);
		}

		/// <summary>
		/// Copies each scalar field but not dateInfoList, so the copy keeps its own list, which is
		/// empty for a new Param.
		/// </summary>
		public void clone(ItemModel.Param org)
		{
			this.iId = org.iId;
			this.rar = org.rar;
			this.num = org.num;
			this.name = org.name;
			this.text = org.text;
			this.price = org.price;
			this.itemType = org.itemType;
			this.cId = org.cId;
			this.cName = org.cName;
			this.cGroup = org.cGroup;
			this.dEffect = org.dEffect;
			this.viewType = org.viewType;
			this.excludeFlag = org.excludeFlag;
			this.effectTime = org.effectTime;
		}

		/// <summary>
		/// Returns a Param with no expiry entries, whatever this one holds.
		/// </summary>
		public ItemModel.Param Clone()
		{
			ItemModel.Param param = new ItemModel.Param();
			param.clone(this);
			return param;
		}
	}

	public ItemModel.Param result;

	/// <summary>
	/// Gives one Param per expiry entry, each holding only that entry, with num taken from it. For
	/// example, entries with num 3 and 5 give two Params with num 3 and 5, and the source total is
	/// not used. With no entries, returns a one-element array holding a Clone.
	/// </summary>
	public static ItemModel.Param[] SplitByExpireDate(ItemModel.Param srcModel)
	{
		if (!srcModel.HasExpireDate())
		{
			return new ItemModel.Param[]
			{
				srcModel.Clone()
			};
		}
		int count = srcModel.dateInfoList.Count;
		ItemModel.Param[] splitParams = new ItemModel.Param[count];
		for (int i = 0; i < count; i++)
		{
			ItemModel.Param.ExpireDateInfo expireDateInfo = srcModel.dateInfoList[i];
			ItemModel.Param param = new ItemModel.Param();
			param.clone(srcModel);
			param.dateInfoList.Add(expireDateInfo);
			param.num = expireDateInfo.num;
			splitParams[i] = param;
		}
		return splitParams;
	}

	/// <summary>
	/// Comparison for sorting. Two undated items compare equal, undated items go after dated ones,
	/// and dated items go by the timestamp of dateInfoList[0], earliest first.
	/// </summary>
	public static int SortByExpireDate(ItemModel.Param x, ItemModel.Param y)
	{
		bool xHasExpireDate = x.HasExpireDate();
		bool yHasExpireDate = y.HasExpireDate();
		if (!xHasExpireDate && !yHasExpireDate)
		{
			return 0;
		}
		if (!xHasExpireDate)
		{
			return 1;
		}
		if (!yHasExpireDate)
		{
			return -1;
		}
		return Util.DateAtomToDateTime(x.dateInfoList[0].timestamp).CompareTo(Util.DateAtomToDateTime(y.dateInfoList[0].timestamp));
	}

	public static string GetImagePath(int iId)
	{
		// D6 pads to six digits, so iId 42 gives Item/Images/item_000042.png; longer ids are
		// written in full.
		return string.Format("Item/Images/item_{0:D6}.png", iId);
	}

	public static string GetImagePath(string name)
	{
		return string.Format("Item/Images/item_{0}.png", name);
	}

	public static string GetGroupImagePath(int iId)
	{
		return string.Format("Item/Images/Group/set_{0:D6}.png", iId);
	}

	public static string GetLargeImagePath(int iId)
	{
		return string.Format("Item/Images/item_{0:D6}_l.png", iId);
	}

	public static string GetSpecialImagePath(int iId)
	{
		return string.Format("Item/Images/item_{0:D6}_sp.png", iId);
	}

	public static string GetEventMoneyImagePath(int areaId)
	{
		return string.Format("Area/{0}/eventMoney.png", areaId);
	}

	public static string GetEventMoneyImagePathNoAreaId(int id)
	{
		return string.Format("TexturesDL/Event/{0}/eventMoney.png", id);
	}

	public static string GetModelPath(int iId)
	{
		return string.Format("Item/Prefabs/item_{0:D6}.prefab", iId);
	}

	public static string GetGroupModelPath(int iId)
	{
		return string.Format("Item/Prefabs/Group/set_{0:D6}.prefab", iId);
	}

	public static string GetSpItemModelPath(int spId)
	{
		return string.Format("Item/Prefabs/SpecialTreasure/item_spbox_{0:D6}.prefab", spId);
	}
}
