public class GuildRankingListSendParam
{
}
