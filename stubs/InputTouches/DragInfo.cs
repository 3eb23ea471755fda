// A stand-in for the touch gesture library (not its code): DragInfo, what a gesture event hands its listeners.
using UnityEngine;

// ドラッグ中の情報
public class DragInfo
{
	public Vector2 pos;
	public Vector2 delta;
	public int index;		// 指の番号
	public int fingerCount;
}
