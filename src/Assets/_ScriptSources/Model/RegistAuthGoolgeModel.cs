/*
 * Reply model for the Google auth registration call at URL: it extends the deck list data with the
 * user id, hash fields, feature flags, localization keys, user info, user status, added parameters
 * and footer data.
 */
using System.Collections.Generic;

using App;

/// @brief サーバからのデータ == RegistAuthGoolgeResponse.class
public class RegistAuthGoolgeModel : BaseModel
{
	public class Param : DeckAllListModel.Param
	{
		public int userId = 0;
		public int isResetUser = 0;
		public bool isExploreOpen = false;
		public bool exploreTutorial = false;
		public int enableFollowMatch = 0;
		public List<string> lKeys;
		public string uh = string.Empty;
		public string userIdHash = string.Empty;
		public int isDailyMissionNew = 0;
		public UserInfoModel.Param			userInfo				= new UserInfoModel.Param();
		public UserStatusModel.Param		userStatus				= new UserStatusModel.Param();
		public UserStatusModel.AddParameter	addParameter			= new UserStatusModel.AddParameter();
		public BaseModel.FooterData			footerData				= new BaseModel.FooterData();

		/// <summary>
		/// Both flags arrive as ints, and only the value 1 counts as true.
		/// </summary>
		public bool IsResetUser { get { return isResetUser == 1; } }
		public bool IsEnableFollowMatch { get { return 1 == enableFollowMatch; } }
	}
	
	public Param result = new Param();

	public static string URL = "ajax/regist/authgoogle";
}
