/// <summary>
/// Names the guild and the member who is the target of the master delegation.
/// </summary>
public class GuildDelegateGuildMasterSendParam
{
	public int guildId;
	public int targetUserId;
}
