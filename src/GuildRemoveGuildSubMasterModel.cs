/*
 * Response for removing a guild sub-master, holding only a success value.
 */
using System;


public class GuildRemoveGuildSubMasterModel : BaseModel
{
	public static string URL = "ajax/guild/removesubmaster";

	public GuildRemoveGuildSubMasterModel.Param result = new GuildRemoveGuildSubMasterModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
