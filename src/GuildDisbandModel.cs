/*
 * Response for the guild disband request, holding only a success value.
 */
using System;


public class GuildDisbandModel : BaseModel
{
	public static string URL = "ajax/guild/disband";

	public GuildDisbandModel.Param result = new GuildDisbandModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
