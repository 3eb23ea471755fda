/*
 * Response for showing one guild: its base info, event status and member entries; baseInfo has no
 * default object.
 */
using System;
using System.Collections.Generic;


public class GuildShowModel : BaseModel
{
	public static string URL = "ajax/guild/show";

	public GuildShowModel.Param result = new GuildShowModel.Param();

	[Serializable]
	public class Param
	{
		public GuildInfoModel.Param baseInfo;
		public int eventStatus;
		public List<UserGuildInfoModel.Param> userGuildList = new List<UserGuildInfoModel.Param>();
	}
}
