/// <summary>
/// Names the guild and the applicant, and carries the isApprove decision as an int.
/// </summary>
public class GuildApprovalJoinSendParam
{
	public int guildId;
	public int targetUserId;
	public int isApprove;
}
