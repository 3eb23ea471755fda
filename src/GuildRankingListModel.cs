/*
 * Response for the guild ranking list: event status, ranking id, banner, remaining time text,
 * ranked guilds, the user guild entries, rule images, and progress toward the next total reward.
 */
using System;
using System.Collections.Generic;


public class GuildRankingListModel : BaseModel
{
	public static string URL = "ajax/guild/rankinglist";

	public GuildRankingListModel.Param result = new GuildRankingListModel.Param();

	[Serializable]
	public class Param
	{
		public int eventStatus;
		public int rankingId;
		public string bannerImg;
		public string remainTime;
		public List<GuildInfoModel.Param> guildList = new List<GuildInfoModel.Param>();
		public List<UserGuildInfoModel.Param> userGuildList = new List<UserGuildInfoModel.Param>();
		public NextTotalReward nextTotalReward = new NextTotalReward();
		public List<string> ruleImgList = new List<string>();

		/// <summary>
		/// Compares currentPoint with the next threshold point and lists that reward's box rarity
		/// and items.
		/// </summary>
		[Serializable]
		public class NextTotalReward
		{
			public int currentPoint;
			public int point;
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
