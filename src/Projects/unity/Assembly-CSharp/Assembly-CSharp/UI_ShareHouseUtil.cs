/*
 * Provides static helpers that build share-house asset paths and names by inserting the given name
 * into a fixed pattern. For example, CreateStampPath("abc") gives "Stamp/Icon/abc.png". Stills,
 * thumbnails, character icons and stamps get .png paths, mission talk data gets a .txt path, and
 * CreateEmotionName only adds a prefix, with no folder or extension. The name is inserted as
 * given, without checks.
 */
using UnityEngine;

/// <summary>
/// ShareHouse用の便利メソッドが置いてあるクラス.
/// </summary>
public class UI_ShareHouseUtil
{
	/// <summary>
	/// 立ち絵画像のパスを生成.
	/// </summary>
	public static string CreateStillPath(string imgName)
	{
		return string.Format("Card/Talk/sharehouse/{0}.png", imgName);
	}

	/// <summary>
	/// サムネイル画像のパスを生成.
	/// </summary>
	public static string CreateThumbnailPath(string imgName)
	{
		return string.Format("Card/Event/sharehouse/AlbumThumbnail/{0}.png", imgName);
	}

	/// <summary>
	/// キャラクターアイコン画像のパスを生成.
	/// </summary>
	public static string CreateCharacterIconPath(string imgName)
	{
		return string.Format("Card/Event/sharehouse/CharaIcon/{0}.png", imgName);
	}

	/// <summary>
	/// スタンプ画像のパスを生成.
	/// </summary>
	public static string CreateStampPath(string imgName)
	{
		return string.Format("Stamp/Icon/{0}.png", imgName);
	}

	/// <summary>
	/// 表情アニメ用の名前を生成.
	/// </summary>
	public static string CreateEmotionName(string name)
	{
		return string.Format("house_status_icn_{0}", name);
	}

	/// <summary>
	/// 会話データのパスを返す.
	/// </summary>
	public static string CreateMissionAssetPath(string assetName)
	{
		return string.Format("Event/MissionTalk/{0}.txt", assetName);
	}
}
