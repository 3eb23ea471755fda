/*
 * Turns the present box's filter choice into a comma-separated string of type numbers and back,
 * and holds one present's fields. Param casts the raw type number to TypeIndex, and Num works out
 * a count from num or from the val string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// プレゼント情報
public class PresentModel : BaseModel
{
	// "1,2,5" 形式で保存する
	public static string FilterTypesToString(PresentModel.Param.TypeIndex[] types)
	{
		// Null gives an empty string, which StringToFilterTypes reads back as an empty filter
		// array.
		if (types == null) return string.Empty;
		var values = new string[types.Length];
		// For example, {Card, Gold, Item} becomes "1,2,8".
		for (int i = 0; i < types.Length; i++) values[i] = ((int)types[i]).ToString();
		return string.Join(",", values);
	}

	// プレゼントボックスで絞り込みできる種類
	public static PresentModel.Param.TypeIndex[] GetAllFilters()
	{
		// Has every TypeIndex member except Nothing and Exp.
		return new PresentModel.Param.TypeIndex[] {
			PresentModel.Param.TypeIndex.Card, PresentModel.Param.TypeIndex.Gold, PresentModel.Param.TypeIndex.Eather,
			PresentModel.Param.TypeIndex.Mate, PresentModel.Param.TypeIndex.Crystal, PresentModel.Param.TypeIndex.Weapon,
			PresentModel.Param.TypeIndex.Building, PresentModel.Param.TypeIndex.Item, PresentModel.Param.TypeIndex.Soul,
			PresentModel.Param.TypeIndex.Accessory, PresentModel.Param.TypeIndex.ExBoard, PresentModel.Param.TypeIndex.Ticket,
			PresentModel.Param.TypeIndex.Stamp, PresentModel.Param.TypeIndex.AdvancedJobItem, PresentModel.Param.TypeIndex.Emblem,
			PresentModel.Param.TypeIndex.TradingCard,
		};
	}

	public static PresentModel.Param.TypeIndex[] StringToFilterTypes(string str)
	{
		var list = new List<PresentModel.Param.TypeIndex>();
		if (string.IsNullOrEmpty(str)) return list.ToArray();
		foreach (var s in str.Split(','))
		{
			int v;
			// Parts that are not numbers are skipped. Numbers are cast without a range check, so
			// "1,x,99" gives Card and (TypeIndex)99.
			if (int.TryParse(s, out v)) list.Add((PresentModel.Param.TypeIndex)v);
		}
		return list.ToArray();
	}

	[Serializable]
	public class Param
	{
		public int AdvancedJobItemId { get { return iId; } }
		public int aId;
		public string buildingModelId;
		public int cId;
		public string comment;

		public int elem;
		public int Element { get { return elem; } }

		public string exboardModelId;
		public string expire;
		public int fId;
		public string id;
		public int iId;
		public string name;

		public string val = "0";
		// 個数（num が無ければ val から。アイテムは "id,個数" 形式）
		public int Num
		{
			get
			{
				// A positive num takes priority over val.
				if (num > 0) return num;
				int n;
				string[] split = (val ?? string.Empty).Split(',');
				// For an Item whose val is "305,4" the count is 4. For a Gold val of "500" it is
				// 500.
				string s = (PresentType == PresentModel.Param.TypeIndex.Item && split.Length > 1) ? split[1] : split[0];
				// A val that does not parse, including a null val, gives a count of 1.
				return int.TryParse(s, out n) ? n : 1;
			}
		}

		public int num;

		public PresentModel.Param.TypeIndex PresentType
		{
			get { return (PresentModel.Param.TypeIndex)type; }
			set { type = (int)value; }
		}

		public int rar;
		public int Rarity { get { return rar; } }

		public int setId;
		public int sId;

		public string stampImg;
		public string StampImg { get { return stampImg; } }

		public int type;

		public int weaponClass;
		public int WeaponClass { get { return weaponClass; } }

		public int wId;
		// プレゼントの種類
		public enum TypeIndex
		{
			Nothing = 0,
			Card = 1,
			Gold = 2,
			Eather = 3,
			Mate = 4,
			Crystal = 5,
			Weapon = 6,
			Building = 7,
			Item = 8,
			Soul = 9,
			Accessory = 10,
			ExBoard = 11,
			Ticket = 12,
			Stamp = 13,
			AdvancedJobItem = 15,
			Emblem = 17,
			TradingCard = 18,
			Exp = 201,
		}

		public enum SortOrder
		{
			Asc,
			Desc,
		}
	}
}
