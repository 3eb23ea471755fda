/*
 * Response for joining a guild: the guild add parameter and quest bonus values plus the joined
 * guild's info, each an empty object by default.
 */
using System;


public class GuildJoinModel : BaseModel
{
	public static string URL = "ajax/guild/join";

	public GuildJoinModel.Param result = new GuildJoinModel.Param();

	[Serializable]
	public class Param
	{
		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();
		public GuildInfoModel.Param guildInfo = new GuildInfoModel.Param();
	}
}
