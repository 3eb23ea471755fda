/// <summary>
/// Models the splash-image request, whose reply is one string.
/// </summary>
public class SplashVersionModel : BaseModel
{
    public static string URL = "ajax/regist/get-splash-image";

    public string splash;
}
