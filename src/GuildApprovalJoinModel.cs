/*
 * Response for deciding on a join request to a guild, holding only a success value.
 */
using System;


public class GuildApprovalJoinModel : BaseModel
{
	public static string URL = "ajax/guild/approvaljoin";

	public GuildApprovalJoinModel.Param result = new GuildApprovalJoinModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
