/*
 * Turns a loose key:value string into an AdditionalEventButtonInfo. Parse returns null for null or
 * empty input and otherwise hands off to Parser. Parser splits the text on braces into items, each
 * item on commas into pairs, and each pair on its first colon. Keys are matched by substring in a
 * fixed order, a later pair overwrites an earlier value for the same field, and eventType always
 * comes from the argument rather than the text.
 */
using UnityEngine;

/// <summary>
/// 追加された接触イベント情報
/// </summary>
public class AdditionalEventButtonInfo
{
	public string iconAssetName;
	public float offSetX;
	public float offSetY;
	public int eventType;
	public string value;
	public string webviewUrl = string.Empty;
	public string prefabName = string.Empty;
	public int firstAppearEffect;
	public string helpUrl = string.Empty;
	public int itemId;
	
	/// <summary>
	/// Plain cast of the stored int, with no range check.
	/// </summary>
	public AdditionalEventButtonType EventType { get { return (AdditionalEventButtonType)eventType; } }
	/// <summary>
	/// Any nonzero value turns the effect on.
	/// </summary>
	public bool IsFirstAppearEffect { get { return firstAppearEffect != 0; } }

	public static AdditionalEventButtonInfo Parse(string val, int eventType = 0)
	{
		// iconAssetName:'firework-icon-prefab',offSetX:-50.0,offSetY:250.0
		if(string.IsNullOrEmpty(val)) {
			return null;
		}

		return Parser.Parse(val, eventType);
	}

	private static class Parser
	{
		private const char ITEM_SEPARATOR = '{';
		private const char ITEM_CLOSE = '}';
		private const char VAL_SEPARATOR = ',';
		private const char KEYVAL_SEPARATOR = ':';

		private static readonly string ICON_ASSET_NAME = "iconAssetName";
		private static readonly string OFFSET_X = "offSetX";
		private static readonly string OFFSET_Y = "offSetY";
		private static readonly string FIRST_APPEAR_EFFECT = "firstAppearEffect";
		private static readonly string HELP_URL = "helpUrl";
		private static readonly string ITEM_ID = "itemId";
		public static AdditionalEventButtonInfo Parse(string data, int eventType = 0)
		{
			AdditionalEventButtonInfo ret = new AdditionalEventButtonInfo();

			// Braces act only as cut points, so "{a:1}{b:2}" becomes two items, and a string with
			// no braces is one item.
			string[] separatorString = new string[] {ITEM_SEPARATOR.ToString(), ITEM_CLOSE.ToString()};
			string[] eventDataArray = data.Split(separatorString, System.StringSplitOptions.RemoveEmptyEntries);

			for (int dataListIndex = 0; dataListIndex < eventDataArray.Length; dataListIndex++) {
				// Fragments shorter than two characters, such as a lone comma left between "}" and
				// "{", cannot hold a pair and are skipped.
				if (eventDataArray[dataListIndex].Length < 2) {
					continue;
				}

				string[] valueArray = eventDataArray[dataListIndex].Split(VAL_SEPARATOR);
				SetDataValue(ret, valueArray);
			}

			// Assigned after parsing, so it is not influenced by anything in the text.
			ret.eventType = eventType;

			return ret;
		}

		private static void SetDataValue(AdditionalEventButtonInfo info, string[] value)
		{
			for (int valueArrayIndex = 0; valueArrayIndex < value.Length; valueArrayIndex++) {
				string[] splitedValue = value[valueArrayIndex].Split(new char[] { KEYVAL_SEPARATOR }, 2);

				if (splitedValue.Length < 2) {
					continue;
				}

				// Keys match by Contains, so surrounding spaces or quotes around a key still
				// match, and the first listed key found wins. Single quotes are stripped from the
				// icon name only.
				if (splitedValue[0].Contains(ICON_ASSET_NAME)) {	// アイコンアセット名
					info.iconAssetName = splitedValue[1].Replace("'",string.Empty);
				} else if (splitedValue[0].Contains(OFFSET_X)) { 	// XOffset
					// float.Parse uses the current culture and throws on text it cannot read. For
					// example, "offSetX:-50.0" sets offSetX to -50.
					info.offSetX = float.Parse(splitedValue[1]);
				} else if (splitedValue[0].Contains(OFFSET_Y)) {	// YOffset
					info.offSetY = float.Parse(splitedValue[1]);
				} else if (splitedValue[0].Contains(FIRST_APPEAR_EFFECT)) {	// 接触演出表示フラグ
					info.firstAppearEffect = int.Parse(splitedValue[1]);
				} else if (splitedValue[0].Contains(HELP_URL)) {	// 詳しくはこちらURL
					// Stored as given, with quotes and spaces kept.
					info.helpUrl = splitedValue[1];
				} else if (splitedValue[0].Contains(ITEM_ID)) {	// アイテムID
					info.itemId = int.Parse(splitedValue[1]);
				}
			}
		}
	}
}
