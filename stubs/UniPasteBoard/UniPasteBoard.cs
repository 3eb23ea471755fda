// A stand-in for the UniPasteBoard device plugin (clipboard bridge): hands on to the engine's copy buffer.
using UnityEngine;

/// <summary>
/// 端末のクリップボードとのブリッジ
/// </summary>
public static class UniPasteBoard
{
	/// <summary>クリップボードの文字列を取得</summary>
	public static string GetClipBoardString()
	{
		return GUIUtility.systemCopyBuffer;
	}
}
