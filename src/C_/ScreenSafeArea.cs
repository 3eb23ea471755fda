using UnityEngine;

/// <summary>
/// 画面のセーフエリア (ノッチなどで隠れる画面端の余白, 単位はピクセル)
/// </summary>
public static class ScreenSafeArea
{
	public class EdgeInsets
	{
		public float top;
		public float bottom;
		public float left;
		public float right;
	}

	/// <summary>
	/// 現在の画面の余白を取得. 端末からの取得手段が無い環境では余白なしとなる
	/// </summary>
	public static EdgeInsets GetSafeArea()
	{
		return new EdgeInsets();
	}
}
