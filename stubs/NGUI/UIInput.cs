// A stand-in for the NGUI UI library (not NGUI itself): UIInput, a text field. Its value is validated and cut to
// the character limit, shown in its label (or the default text while empty), and onChange / onSubmit fire.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	internal enum Validation { None, Integer, Float, Alphanumeric, Username, Name }

	/// <summary>The input whose delegates are running.</summary>
	internal static UIInput current;

	[SerializeField] internal UILabel label;
	[SerializeField] internal Validation validation = Validation.None;
	[SerializeField] internal int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";
	[SerializeField] protected string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			v = Validate(v);
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) { UpdateLabel(); return; }
			mValue = v;
			UpdateLabel();
			Fire(onChange);
		}
	}

	void Start()
	{
		if (label != null && string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}

	void Fire(List<EventDelegate> list)
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = before; }
	}

	/// <summary>The text with the characters its validation doesn't allow taken out.</summary>
	public string Validate(string val)
	{
		if (string.IsNullOrEmpty(val) || validation == Validation.None) return val ?? "";
		System.Text.StringBuilder sb = new System.Text.StringBuilder(val.Length);
		foreach (char c in val)
		{
			char r = Validate(sb.ToString(), sb.Length, c);
			if (r != 0) sb.Append(r);
		}
		return sb.ToString();
	}

	char Validate(string text, int pos, char ch)
	{
		switch (validation)
		{
			case Validation.Integer:
				if (ch >= '0' && ch <= '9') return ch;
				if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
				return (char)0;
			case Validation.Float:
				if (ch >= '0' && ch <= '9') return ch;
				if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
				if (ch == '.' && !text.Contains(".")) return ch;
				return (char)0;
			case Validation.Alphanumeric:
				return (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : (char)0;
			case Validation.Username:
				if (ch >= 'A' && ch <= 'Z') return (char)(ch - 'A' + 'a');
				return (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : (char)0;
			case Validation.Name:
				if (char.IsLetter(ch))
				{
					bool start = pos == 0 || text[pos - 1] == ' ';
					return start ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
				}
				if (ch == ' ' && pos > 0 && text[pos - 1] != ' ') return ch;
				if (ch == '\'' && pos > 0 && text[pos - 1] != ' ' && !text.Contains("'")) return ch;
				return (char)0;
		}
		return ch;
	}

	/// <summary>The Enter key of a focused field: fires onSubmit.</summary>
	void OnSubmit() { if (enabled) Fire(onSubmit); }
}
