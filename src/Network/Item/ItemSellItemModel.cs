/*
 * Response for selling items: money values, the updated item list, job item info and achievements.
 * The lists and the job item info start as empty instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSellItemModel : BaseModel
{
	public class Param
	{
		public int sellMoney;

		public int money;

		public List<ItemModel.Param> items = new List<ItemModel.Param>();

		public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param();

		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public static string URL = "ajax/item/sellitemcheckaddition";

	public ItemSellItemModel.Param result = new ItemSellItemModel.Param();
}
