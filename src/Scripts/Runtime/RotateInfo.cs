// 二本指の回転の情報 (magnitude: 回転量)
public class RotateInfo
{
	public float magnitude;
}
