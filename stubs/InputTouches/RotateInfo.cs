// A stand-in for the touch gesture library (not its code): RotateInfo, what a gesture event hands its listeners.
// 二本指の回転の情報 (magnitude: 回転量)
public class RotateInfo
{
	public float magnitude;
}
