/// <summary>
/// Holds the message resource paths and maps a language to its file suffix. Any language at or past
/// the suffix table's length falls back to JAPAN's "ja".
/// </summary>
public static class MessageUtil
{
	public const string KEY_WORD = "メッセージ";
	
	public enum LANGUAGE
	{
		JAPAN,
		MAX_NUM,
	};

	public const string RESOURCE_PATH_ROOT = "Message/";
	public const string ASSET_PATH_ROOT = "Assets/App/Resources/Message/";

	public static readonly string[] LanguageSuffix =
	{
		"ja",
	};
	
	public static string GetLanguageSuffix(MessageUtil.LANGUAGE language)
	{
		int index = (int)(language >= (LANGUAGE)LanguageSuffix.Length ? LANGUAGE.JAPAN : language);
		
		return LanguageSuffix[index];
	}
}
