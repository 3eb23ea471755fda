/// <summary>
/// Names the guild and the member who is the target of the sub-master delegation.
/// </summary>
public class GuildDelegateGuildSubMasterSendParam
{
	public int guildId;
	public int targetUserId;
}
