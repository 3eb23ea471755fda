/*
 * Response for the guild cooperative activity request, holding only a success value.
 */
using System;


public class GuildActivityModel : BaseModel
{
	public static string URL = "ajax/guild/coopactivity";

	public GuildActivityModel.Param result = new GuildActivityModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
