/*
 * Response for sending a join request to a guild, holding only a success value.
 */
using System;


public class GuildRequestJoinModel : BaseModel
{
	public static string URL = "ajax/guild/requestjoin";

	public GuildRequestJoinModel.Param result = new GuildRequestJoinModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
