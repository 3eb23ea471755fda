/// <summary>
/// Request body holding the new display name, starting empty.
/// </summary>
public class UserUpdateNameSendParam {
	public string name = string.Empty;
}
