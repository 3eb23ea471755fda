/*
 * Game Center auth registration: the send param carries player id, unique id and region, and the
 * reply extends the deck list data with a user id and a hash.
 */
using App;

/// @brief サーバからのデータ == RegistAuthGameCenterResponse.class
public class RegistAuthGameCenterModel : BaseModel
{
	public class Param : DeckAllListModel.Param
	{
		public int userId = 0;
		public string uh = string.Empty;
	}

	public Param result = new Param();

	public static string URL = "ajax/regist/authgamecenter";
}


/// @brief サーバに送信するデータ
public class RegistAuthGameCenterModelSendParam
{
	public string 			playerId = string.Empty;
	public string 			uniqueId = string.Empty;
	public int 				region = 0;

	/// <summary>
	/// Device type codes: 0 for iOS and 1 for Android.
	/// </summary>
	public static int 		DeviceTypeIOS = 0;
	public static int 		DeviceTypeAndroid = 1;
}
