/*
 * Response listing ranking rewards by rank band and total rewards by point threshold. Each reward
 * carries a box rarity and GlobalDataManager.Item entries, and each list is empty by default.
 */
using System;
using System.Collections.Generic;


public class GuildRankingRewardListModel : BaseModel
{
	public static string URL = "ajax/guild/rankingrewardlist";

	public GuildRankingRewardListModel.Param result = new GuildRankingRewardListModel.Param();

	[Serializable]
	public class Param
	{
		public List<RankingReward> rankingRewardList = new List<RankingReward>();
		public List<TotalReward> totalRewardList = new List<TotalReward>();

		/// <summary>
		/// One reward band covering ranks fromRank through toRank.
		/// </summary>
		[Serializable]
		public class RankingReward
		{
			public int fromRank;
			public int toRank;
			public int boxRarity;
			public List<GlobalDataManager.Item> rewards = new List<GlobalDataManager.Item>();
		}

		/// <summary>
		/// A reward tied to a point threshold, with a display name and two loop values.
		/// </summary>
		[Serializable]
		public class TotalReward
		{
			public int point;
			public string rewardName;
			public int loop;
			public int loopPoint;
			public int boxRarity;
			public List<GlobalDataManager.Item> rewards = new List<GlobalDataManager.Item>();
		}

		[Serializable]
		public class RewardItem
		{
			public int type;
			public int num;
			public int id;
		}
	}
}
