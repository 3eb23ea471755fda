/*
 * One elite rank tier: the rank number, its threshold, a display name and the rewards given at
 * that tier.
 */
using System.Collections.Generic;

public class EliteRewardRank
{
	public int rank;

	public int threshold;

	public string rankName = string.Empty;

	public List<EliteReward> rewards = new List<EliteReward>();

	public EliteRank Rank
	{
		get
		{
			return (EliteRank)this.rank;
		}
	}
}
