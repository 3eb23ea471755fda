/*
 * Response for editing guild settings: a success value plus the guild's info, which is an empty
 * object by default.
 */
using System;


public class GuildEditModel : BaseModel
{
	public static string URL = "ajax/guild/edit";

	public GuildEditModel.Param result = new GuildEditModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
		public GuildInfoModel.Param guildInfo = new GuildInfoModel.Param();
	}
}
