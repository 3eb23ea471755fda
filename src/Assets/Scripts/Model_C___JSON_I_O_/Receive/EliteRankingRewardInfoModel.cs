/*
 * Response listing every elite rank tier together with the rewards for that tier.
 */
using System;
using System.Collections.Generic;

public class EliteRankingRewardInfoModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<EliteRewardRank> rewardRanks = new List<EliteRewardRank>();
	}

	public EliteRankingRewardInfoModel.Param result = new EliteRankingRewardInfoModel.Param();

	public static string URL = "ajax/user/eliterankingrewardinfo";
}
