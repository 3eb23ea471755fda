/// <summary>
/// Holds only the device-registration endpoint. NotificationSendParam below carries the tokens,
/// client version and token type sent with it.
/// </summary>
public class NotificationDeviceModel : BaseModel
{
	public static string URL = "ajax/pushnotification/device/post";
}

public class NotificationSendParam
{
	/// <summary>
	/// tokenType stores one of these values as a plain int, 1 or 2.
	/// </summary>
	public enum TokenType
	{
		GCM_APNS = 1,	// ATOM v1系
		FCM = 2,		// ATOM v2系
	}

	public string mainToken;
	public string clientVer;
	public string deviceToken;
	public int tokenType;
}
