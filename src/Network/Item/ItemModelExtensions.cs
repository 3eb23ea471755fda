/*
 * Extension helpers that test item expiry against server time or a given deadline, and that total
 * item counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ItemModelExtensions
{
	public static bool HasImpendingExpiration(this ItemModel.Param item)
	{
		return item.HasExpireDate() && item.dateInfoList.Exists((ItemModel.Param.ExpireDateInfo dateInfo) => dateInfo.HasImpendingExpiration());
	}

	public static bool HasImpendingExpiration(this ItemModel.Param.ExpireDateInfo dateInfo)
	{
		// An entry is impending when its timestamp is less than 72 hours after server time. This
		// also holds for entries already past.
		TimeSpan t = TimeSpan.FromHours(72.0);
		DateTime dateTime = Singleton<GlobalDataManager>.I.GetServerTime();
		return Util.DateAtomToDateTime(dateInfo.timestamp) - dateTime < t;
	}

	public static bool HasExpired(this ItemModel.Param item, DateTime deadline)
	{
		// Checks only the first entry, so an item with several entries goes by the first
		// timestamp.
		return item.HasExpireDate() && item.dateInfoList[0].HasExpired(deadline);
	}

	public static bool HasExpired(this ItemModel.Param.ExpireDateInfo dateInfo, DateTime deadline)
	{
		return Util.DateAtomToDateTime(dateInfo.timestamp) - deadline < TimeSpan.Zero;
	}

	public static int GetTotalCount(this IEnumerable<ItemModel.Param> items)
	{
		return items.Sum((ItemModel.Param item) => item.num);
	}
}
