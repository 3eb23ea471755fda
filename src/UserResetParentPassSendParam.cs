/// <summary>
/// Request body for the parent password reset; the password starts empty, not null.
/// </summary>
public class UserResetParentPassSendParam {
	public string password = string.Empty;
}
