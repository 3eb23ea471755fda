/*
 * Reward lists for a crusade event: result holds a floor reward list and a point reward list, both
 * created empty rather than null.
 */
using System;
using System.Collections.Generic;

// 討伐イベントの報酬一覧
public class CrusadeRewardModel : BaseModel
{
	public static string URL = "ajax/crusade/reward";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<GlobalDataManager.RewardItem> floorRewards = new List<GlobalDataManager.RewardItem>();
		public List<GlobalDataManager.RewardItem> pointRewards = new List<GlobalDataManager.RewardItem>();
	}
}
