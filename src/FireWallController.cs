/// <summary>
/// @brief ファイアーウォール（呼び出し側が使う炎の色の種類）.
/// </summary>
public class FireWallController
{
    /// <summary>
    /// 炎の色（配置データの num）.
    /// </summary>
    public enum FireColorType
    {
        Red = 0,
        Blue = 1,
    }
}
