/// <summary>
/// Empty request body; showing the user's own guild sends no fields.
/// </summary>
public class GuildShowMyGuildSendParam
{
}
