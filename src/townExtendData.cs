/// <summary>
/// Bundles a BGM name, a theme color object and an effect array, where the effect array starts
/// empty rather than null.
/// </summary>
public class TownExtendData
{
    /** BGMファイル名 */
    public string bgm;
    public TownThemeColor themeColor = new TownThemeColor();
    public TownEnvironmentEffect[] effects = new TownEnvironmentEffect[0];
}
