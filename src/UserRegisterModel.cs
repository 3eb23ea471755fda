/*
 * Holds the server's answer to the registration request sent to URL. The result object and most of
 * its nested parts are created up front, so code can read them before the response fills them
 * without hitting null. Param adds the new user's id and hashes, profile, status, bonus
 * parameters, footer, terms of service, tutorial flags and hint data to the deck list fields it
 * extends. IsEnableFollowMatch turns the server's integer flag into a bool.
 */
using System.Collections.Generic;

public class UserRegisterModel : BaseModel
{
	public static string URL = "ajax/regist/create";
	public UserRegisterModel.Param result = new UserRegisterModel.Param();

	public class Param : DeckAllListModel.Param
	{
		public string uh = string.Empty;
		public string userIdHash = string.Empty;
		public int userId;
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public BaseModel.FooterData footerData = new FooterData();
		public UpdateTosVersionModel.TermsOfService tos = new UpdateTosVersionModel.TermsOfService();
		public int enableFollowMatch;
		public int isTutorialStream;
		public int isTutorialStreamNew;
		public List<string> lKeys;
		public string ustkn;
		public List<BaseModel.TipsGroup> adventureHint;
		public BaseModel.ItemShopBanner itemShopBannerData;
		
		/// <summary>
		/// Only the value 1 counts as enabled; 0 or any other number gives false.
		/// </summary>
		public bool IsEnableFollowMatch {get{return 1 == enableFollowMatch;}}
	}
}
