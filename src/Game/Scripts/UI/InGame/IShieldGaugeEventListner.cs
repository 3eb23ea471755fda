/// <summary>
/// シールドゲージの受け手
/// </summary>
public interface IShieldGaugeEventListner
{
	/// <summary>ゲージが空になった時</summary>
	void OnGaugeEmpty();
}
