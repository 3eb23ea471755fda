/// <summary>
/// Names the guild and the user who is the target of the withdrawal.
/// </summary>
public class GuildWithdrawSendParam
{
	public int guildId;
	public int targetUserId;
}
