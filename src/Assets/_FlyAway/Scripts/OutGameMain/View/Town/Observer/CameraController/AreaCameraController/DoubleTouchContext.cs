using UnityEngine;

/// <summary>
/// 2点タッチのある時点の状態
/// </summary>
public struct DoubleTouchContext
{
	public Vector2 pos1;
	public Vector2 pos2;

	// 2点間の距離と向き (pos1 - pos2)
	public float distance;
	public Vector2 direction;
}
