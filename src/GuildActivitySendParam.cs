/// <summary>
/// Request body naming the guild for the cooperative activity call.
/// </summary>
public class GuildActivitySendParam
{
	public int guildId;
}
