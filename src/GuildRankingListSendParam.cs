/// <summary>
/// Empty request body; the ranking list call sends no fields.
/// </summary>
public class GuildRankingListSendParam
{
}
