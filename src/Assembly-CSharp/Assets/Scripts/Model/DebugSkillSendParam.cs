// デバッグ用: スキル設定 パラメータ送信用クラス
public class DebugSkillSendParam
{
	/// <summary>
	/// All skill ids are sent in this one string field.
	/// </summary>
	public string ids;
}
