/// <summary>
/// Request body naming the guild and carrying a message for the join request.
/// </summary>
public class GuildRequestJoinSendParam
{
	public int guildId;
	public string message;
}
