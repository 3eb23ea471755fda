// A stand-in for the touch gesture library (not its code): SwipeInfo, what a gesture event hands its listeners.
using UnityEngine;

// スワイプ一回分の情報
public class SwipeInfo
{
	public Vector2 startPoint;
	public Vector2 endPoint;
	public Vector2 direction;	// endPoint - startPoint
	public float angle;			// direction の角度 (0-360度)
	public float duration;		// 秒
	public int index;			// 指の番号
}
