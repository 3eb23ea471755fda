/// <summary>
/// ヒットスコアアタックのゲージの受け手
/// </summary>
public interface IGaugeEventListner
{
	/// <summary>ゲージが満たされた時</summary>
	void OnGaugeFilled();
}
