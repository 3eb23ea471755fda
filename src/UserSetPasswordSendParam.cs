/// <summary>
/// Request body with the current, new and confirmation passwords, each starting empty.
/// </summary>
public class UserSetPasswordSendParam{
	public string password = string.Empty;
	public string newPassword = string.Empty;
	public string confirmPassword = string.Empty;
}
