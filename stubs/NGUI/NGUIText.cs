// A stand-in for the NGUI UI library (not NGUI itself): NGUIText, the text settings and the text measuring and
// [encoding] parsing that labels share. Without real font data a glyph is half the font size wide, or the
// whole size for wide (CJK / full-width) characters.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUIText
{
	// settings of the label being printed (set by UILabel.UpdateNGUIText)
	internal static int fontSize = 16;
	internal static float fontScale = 1f;
	internal static float spacingX;
	internal static float spacingY;
	internal static bool encoding = true;
	internal static int maxLines;
	internal static float rectWidth = 1000000f;
	internal static float rectHeight = 1000000f;

	internal static float finalSize { get { return fontSize * fontScale; } }
	internal static float finalLineHeight { get { return finalSize + spacingY * fontScale; } }

	static bool IsWide(int ch)
	{
		return (ch >= 0x1100 && ch <= 0x115F) || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3)
			|| (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFE30 && ch <= 0xFE4F) || (ch >= 0xFF00 && ch <= 0xFF60) || (ch >= 0xFFE0 && ch <= 0xFFE6);
	}

	/// <summary>How far the pen moves to print ch after prev, in pixels at the current settings.</summary>
	public static float GetGlyphWidth(int ch, int prev)
	{
		if (ch == '\n' || ch == '\r') return 0f;
		float w = IsWide(ch) ? finalSize : finalSize * 0.5f;
		return w + spacingX * fontScale;
	}

	static int Hex(char c)
	{
		if (c >= '0' && c <= '9') return c - '0';
		if (c >= 'a' && c <= 'f') return c - 'a' + 10;
		if (c >= 'A' && c <= 'F') return c - 'A' + 10;
		return -1;
	}
	static bool IsHex(string s, int start, int count)
	{
		if (start + count > s.Length) return false;
		for (int i = start; i < start + count; ++i) if (Hex(s[i]) < 0) return false;
		return true;
	}

	/// <summary>The colour written as RRGGBB (hex) at offset.</summary>
	public static Color ParseColor(string text, int offset = 0)
	{
		if (text == null || !IsHex(text, offset, 6)) return Color.white;
		float r = (Hex(text[offset]) << 4 | Hex(text[offset + 1])) / 255f;
		float g = (Hex(text[offset + 2]) << 4 | Hex(text[offset + 3])) / 255f;
		float b = (Hex(text[offset + 4]) << 4 | Hex(text[offset + 5])) / 255f;
		return new Color(r, g, b);
	}

	static float ParseAlpha(string text, int offset)
	{
		return (Hex(text[offset]) << 4 | Hex(text[offset + 1])) / 255f;
	}

	/// <summary>The colour as RRGGBB (hex), as the [RRGGBB] tag takes it.</summary>
	public static string EncodeColor(Color c)
	{
		int r = Mathf.Clamp(Mathf.RoundToInt(c.r * 255f), 0, 255);
		int g = Mathf.Clamp(Mathf.RoundToInt(c.g * 255f), 0, 255);
		int b = Mathf.Clamp(Mathf.RoundToInt(c.b * 255f), 0, 255);
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}

	/// <summary>
	/// Reads an encoding tag ([RRGGBB], [RRGGBBAA], [-], [b], [i], [u], [s], [sub], [sup], [c], [url=..] and their
	/// closings) at index; when there is one, moves index past it, applies it and returns true.
	/// </summary>
	public static bool ParseSymbol(string text, ref int index, BetterList<Color> colors, bool premultiply,
		ref int sub, ref bool bold, ref bool italic, ref bool underline, ref bool strike)
	{
		int length = text.Length;
		if (index + 3 > length || text[index] != '[') return false;
		if (text[index + 2] == ']')
		{
			switch (text[index + 1])
			{
				case '-':
					if (colors != null && colors.size > 1) colors.RemoveLast();
					index += 3; return true;
				case 'b': bold = true; index += 3; return true;
				case 'i': italic = true; index += 3; return true;
				case 'u': underline = true; index += 3; return true;
				case 's': strike = true; index += 3; return true;
				case 'c': index += 3; return true;
			}
		}
		if (index + 4 <= length && text[index + 3] == ']' && text[index + 1] == '/')
		{
			switch (text[index + 2])
			{
				case 'b': bold = false; index += 4; return true;
				case 'i': italic = false; index += 4; return true;
				case 'u': underline = false; index += 4; return true;
				case 's': strike = false; index += 4; return true;
				case 'c': index += 4; return true;
			}
		}
		if (index + 5 <= length && text[index + 4] == ']')
		{
			string tag = text.Substring(index + 1, 3);
			if (tag == "sub") { sub = 1; index += 5; return true; }
			if (tag == "sup") { sub = 2; index += 5; return true; }
		}
		if (index + 6 <= length && text[index + 5] == ']')
		{
			string tag = text.Substring(index + 1, 4);
			if (tag == "/sub" || tag == "/sup") { sub = 0; index += 6; return true; }
			if (tag == "/url") { index += 6; return true; }
		}
		if (index + 5 <= length && text.Substring(index + 1, 4) == "url=")
		{
			int close = text.IndexOf(']', index + 5);
			if (close != -1) { index = close + 1; return true; }
		}
		if (index + 8 <= length && text[index + 7] == ']' && IsHex(text, index + 1, 6))
		{
			if (colors != null)
			{
				Color c = ParseColor(text, index + 1);
				c.a = colors.size > 0 ? colors[colors.size - 1].a : 1f;
				if (premultiply && c.a != 1f) c = Color.Lerp(Color.clear, c, c.a);
				colors.Add(c);
			}
			index += 8;
			return true;
		}
		if (index + 10 <= length && text[index + 9] == ']' && IsHex(text, index + 1, 8))
		{
			if (colors != null)
			{
				Color c = ParseColor(text, index + 1);
				c.a = ParseAlpha(text, index + 7);
				if (premultiply && c.a != 1f) c = Color.Lerp(Color.clear, c, c.a);
				colors.Add(c);
			}
			index += 10;
			return true;
		}
		return false;
	}

	/// <summary>The text without its encoding tags (when encoding is on).</summary>
	internal static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text) || !encoding) return text ?? "";
		StringBuilder sb = new StringBuilder(text.Length);
		int sub = 0; bool b = false, it = false, u = false, s = false;
		for (int i = 0; i < text.Length; )
		{
			if (ParseSymbol(text, ref i, null, false, ref sub, ref b, ref it, ref u, ref s)) continue;
			sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	/// <summary>Splits the (tag-free) text into lines no wider than rectWidth, breaking at spaces where it can.</summary>
	internal static List<string> WrapLines(string text, out float widest)
	{
		List<string> lines = new List<string>();
		widest = 0f;
		foreach (string para in (text ?? "").Replace("\r\n", "\n").Split('\n'))
		{
			int start = 0;
			while (true)
			{
				float w = 0f;
				int i = start, lastSpace = -1, prev = 0;
				while (i < para.Length)
				{
					float gw = GetGlyphWidth(para[i], prev);
					if (w + gw > rectWidth + 0.01f && i > start) break;
					if (para[i] == ' ') lastSpace = i;
					w += gw;
					prev = para[i];
					++i;
				}
				if (i >= para.Length)
				{
					lines.Add(para.Substring(start));
					widest = Mathf.Max(widest, w);
					break;
				}
				int end = lastSpace > start ? lastSpace : i;
				string line = para.Substring(start, end - start);
				lines.Add(line);
				widest = Mathf.Max(widest, CalculateWidth(line));
				start = lastSpace > start ? lastSpace + 1 : i;
			}
		}
		return lines;
	}

	internal static float CalculateWidth(string line)
	{
		float w = 0f;
		int prev = 0;
		foreach (char c in line) { w += GetGlyphWidth(c, prev); prev = c; }
		return w;
	}
}
