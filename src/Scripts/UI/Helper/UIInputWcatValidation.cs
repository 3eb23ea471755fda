/*
 * On submit, replaces characters the font cannot show with '*': surrogate pairs, and code units in
 * the listed symbol ranges.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// フォントに表示できないデータが含まれた場合に'*'で置き換える
/// </summary>
public class UIInputWcatValidation : MonoBehaviour
{
	/// <summary>
	/// 入力確定時に実行される。
	/// </summary>
	public void OnSubmit()
	{
		var input = this.GetComponent<UIInput>();

		if (input != null) {
			OnSubmit(input);
		}
	}

	public void OnSubmit(UIInput input)
	{
		input.value = Validation(input.value);
	
		string msg = input.value;

		string temp = string.Empty;

		for (int i = 0; i < msg.Length; i++) {
			string t = msg.Substring(i, 1);

			int code = StringToInt32(t);

			temp += string.Format("0x{0:X4} ", code);
		}
	}

	public string Validation(string source)
	{
		// After each replacement, recursion rescans the string from the start, so no matching
		// character is left. A surrogate pair is removed as two units and becomes a single '*'.
		for (int i = 0; i < source.Length; ++i) {
			if (Char.IsSurrogate(source, i)) {
				source = source.Remove(i, 2);
				source = source.Insert(i, "*");
				return Validation(source);
			}

			var s = source.Substring(i, 1);
			int code = StringToInt32(s);

			// Example: '①' has code 0x2460, inside the circled-number range, so it becomes '*'.
			if (
				   code >= 0x2150 && code <= 0x219F  // 分数数字
				|| code >= 0x2460 && code <= 0x24EF  // 円囲み数字
				|| code >= 0x2600 && code <= 0x2604  // 天気記号
				|| code >= 0x2607 && code <= 0x265F  // 天気記号
				|| code >= 0x3220 && code <= 0x324F  // 囲み文字
				|| code >= 0x3280 && code <= 0x33FF  // 囲み文字
				)
			{
				source = source.Remove(i, 1);
				source = source.Insert(i, "*");
				return Validation(source);
			}
		}
		return source;
	}

	public static Int32 StringToInt32(string s)
	{
		// UTF-16 little-endian puts the low byte first, so 'A' gives bytes 0x41, 0x00 and the
		// result 0x0041. Only the first code unit of s is read.
		byte[] sjisBytes = Encoding.Unicode.GetBytes(s);
		Int32 code = (sjisBytes[1] << 8) + sjisBytes[0];
		return code;
	}
}
