/*
 * Response for the delegatemaster request to a guild member, holding only a success value.
 */
using System;


public class GuildDelegateGuildMasterModel : BaseModel
{
	public static string URL = "ajax/guild/delegatemaster";

	public GuildDelegateGuildMasterModel.Param result = new GuildDelegateGuildMasterModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
