/*
 * Response for the delegatesubmaster request to a guild member, holding only a success value.
 */
using System;


public class GuildDelegateGuildSubMasterModel : BaseModel
{
	public static string URL = "ajax/guild/delegatesubmaster";

	public GuildDelegateGuildSubMasterModel.Param result = new GuildDelegateGuildSubMasterModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
