/*
 * Response for the user's own guild screen. It holds guild details in the same shape as
 * GuildShowModel, the user's membership entry, the jewel count needed to create a guild, the
 * default country value, the country list, and the guild add parameter and quest bonus values.
 */
using System;
using System.Collections.Generic;


public class GuildShowMyGuildModel : BaseModel
{
	public static string URL = "ajax/guild/showmyguild";

	public GuildShowMyGuildModel.Param result = new GuildShowMyGuildModel.Param();

	[Serializable]
	public class Param
	{
		public GuildShowModel.Param guildInfo;
		public UserGuildInfoModel.Param myUserGuild;
		public int jewelNumForCreate;
		public int countryDefaultValue;
		public List<CountryInfoModel> countryInfoList = new List<CountryInfoModel>();
		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();
	}
}
