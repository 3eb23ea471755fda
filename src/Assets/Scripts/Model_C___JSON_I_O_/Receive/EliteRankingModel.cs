/*
 * Response carrying the user's elite points and elite rank.
 */
using System;

public class EliteRankingModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int elitePoint;

		public int eliteRank;
	}

	public EliteRankingModel.Param result = new EliteRankingModel.Param();

	public static string URL = "ajax/user/eliteranking";
}
