/*
 * Response for the guild withdraw request, holding only a success value.
 */
using System;


public class GuildWithdrawModel : BaseModel
{
	public static string URL = "ajax/guild/withdraw";

	public GuildWithdrawModel.Param result = new GuildWithdrawModel.Param();

	[Serializable]
	public class Param
	{
		public int success;
	}
}
