// 引き継ぎアカウント作成（Google）: 返る内容は RegistCreateWcatAccountModel と同じ
public class RegistCreateGoogleAccountModel
{
	public static string URL = "ajax/regist/creategoogleaccount";
}
