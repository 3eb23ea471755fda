/*
 * Search response holding the event status and the matching guilds, with the list empty by
 * default.
 */
using System;
using System.Collections.Generic;


public class GuildSearchModel : BaseModel
{
	public static string URL = "ajax/guild/search";

	public GuildSearchModel.Param result = new GuildSearchModel.Param();

	[Serializable]
	public class Param
	{
		public int eventStatus;
		public List<GuildInfoModel.Param> guildList = new List<GuildInfoModel.Param>();
	}
}
