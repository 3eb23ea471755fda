/// <summary>
/// Sends an invite code to the request URL; the result type has no fields.
/// </summary>
public class InputInviteCode : BaseModel
{
	public class Param
	{
	}

	public class Request
	{
		public static string URL = "ajax/user/inputinvitecode";

		public string inviteCode;
	}

	public InputInviteCode.Param result = new InputInviteCode.Param();
}
