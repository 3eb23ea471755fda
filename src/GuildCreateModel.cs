/*
 * Response for guild creation: a success value, the resulting crystal count and the new guild's
 * info, which is an empty object by default.
 */
using System;


public class GuildCreateModel : BaseModel
{
	public static string URL = "ajax/guild/create";

	public GuildCreateModel.Param result = new GuildCreateModel.Param();

	[Serializable]
	public class Param
	{
		public int crystal;
		public int success;
		public GuildInfoModel.Param guildInfo = new GuildInfoModel.Param();
	}
}
