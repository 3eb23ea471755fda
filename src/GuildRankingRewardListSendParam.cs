/// <summary>
/// Request body selecting, by rankingId, the ranking whose rewards are listed.
/// </summary>
public class GuildRankingRewardListSendParam
{
	public int rankingId;
}
