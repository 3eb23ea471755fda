/// <summary>
/// Request body naming the guild to show.
/// </summary>
public class GuildShowSendParam
{
	public int guildId;
}
