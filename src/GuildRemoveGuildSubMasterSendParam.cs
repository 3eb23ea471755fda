/// <summary>
/// Names the guild and the sub-master who is the target of the removal.
/// </summary>
public class GuildRemoveGuildSubMasterSendParam
{
	public int guildId;
	public int targetUserId;
}
