/// <summary>
/// Request body naming the guild to disband.
/// </summary>
public class GuildDisbandSendParam
{
	public int guildId;
}
