/*
 * Response for claiming elite ranking rewards. It returns the rewards, a present count and a
 * received flag.
 */
using System;
using System.Collections.Generic;

public class EliteRankingRewardModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<EliteReward> rewards = new List<EliteReward>();

		public int presentNum;

		public bool receiveReward;
	}

	public EliteRankingRewardModel.Param result = new EliteRankingRewardModel.Param();

	public static string URL = "ajax/user/eliterankingreward";
}
