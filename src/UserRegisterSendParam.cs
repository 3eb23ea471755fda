/// <summary>
/// Request body for registration; every string field starts empty rather than null.
/// </summary>
public class UserRegisterSendParam {
	public string d = string.Empty;
	public string fromCode = string.Empty;
	public string fromParam = string.Empty;
	public string fromAffiliate = string.Empty;
}
