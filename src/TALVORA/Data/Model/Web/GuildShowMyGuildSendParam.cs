public class GuildShowMyGuildSendParam
{
}
