/// <summary>
/// Request for claiming elite ranking rewards, keyed by user id.
/// </summary>
public class EliteRankingRewardSendParam
{
	public int userId;
}
