/// <summary>
/// Request body naming the guild to join.
/// </summary>
public class GuildJoinSendParam
{
	public int guildId;
}
