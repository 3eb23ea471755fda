/*
 * Prepares user text for sending: escape produces the inside of a JSON string and
 * removeSpecialChars strips characters that are not sent; both return an empty string for null or
 * empty input.
 */
using System.Text;

/// <summary>
/// 送信する文字列（名前・コメント・メッセージ）を JSON に埋め込める形にする
/// </summary>
public static class JsonEscape
{
	/// <summary>JSON 文字列の中身としてエスケープする（前後の " は付けない）</summary>
	public static string escape(string src)
	{
		if (string.IsNullOrEmpty(src)) return string.Empty;
		StringBuilder sb = new StringBuilder(src.Length + 8);
		foreach (char c in src) {
			switch (c) {
			case '"':  sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\b': sb.Append("\\b"); break;
			case '\f': sb.Append("\\f"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
				break;
			}
		}
		return sb.ToString();
	}

	/// <summary>送れない文字（制御文字・絵文字などサロゲートペアの文字）を取り除く</summary>
	public static string removeSpecialChars(string src)
	{
		if (string.IsNullOrEmpty(src)) return string.Empty;
		StringBuilder sb = new StringBuilder(src.Length);
		foreach (char c in src) {
			if (char.IsSurrogate(c)) continue;
			// Tab and carriage return are dropped too; only newline survives.
			if (char.IsControl(c) && c != '\n') continue;
			sb.Append(c);
		}
		return sb.ToString();
	}
}
