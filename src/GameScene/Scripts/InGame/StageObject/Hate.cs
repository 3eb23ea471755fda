/// <summary>
/// ヘイト値（敵がどれだけ狙いたいか）.
/// Volatilization は時間で減る分、Accumulation は溜まったまま残る分.
/// </summary>
public class Hate
{
	/// <summary>揮発するヘイト（時間で減る）</summary>
	public float Volatilization;

	/// <summary>蓄積するヘイト（減らない）</summary>
	public float Accumulation;

	/// <summary>いまのヘイト値</summary>
	public float GetValue()
	{
		return (Volatilization > 0f ? Volatilization : 0f) + Accumulation;
	}
}
