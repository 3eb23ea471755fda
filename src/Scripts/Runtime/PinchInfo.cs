// ピンチの情報 (magnitude: 二本の指の間の距離の変化量)
public class PinchInfo
{
	public float magnitude;
}
