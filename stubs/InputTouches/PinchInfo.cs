// A stand-in for the touch gesture library (not its code): PinchInfo, what a gesture event hands its listeners.
// ピンチの情報 (magnitude: 二本の指の間の距離の変化量)
public class PinchInfo
{
	public float magnitude;
}
