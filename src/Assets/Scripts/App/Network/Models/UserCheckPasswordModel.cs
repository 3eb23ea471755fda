
// パスワード確認
public class UserCheckPasswordModel : BaseModel
{
    public static string URL = "ajax/user/checkpassword";


    // リクエストパラメータ
    public class Param
    {
		// パスワード合ってれば有効判定
        public bool bCorrect;
    }
    /// <summary>
    /// bCorrect starts false until a response fills it in.
    /// </summary>
    public Param result = new Param();
}
