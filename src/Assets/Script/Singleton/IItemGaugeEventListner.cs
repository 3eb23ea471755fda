/// <summary>
/// アイテムゲージの受け手
/// </summary>
public interface IItemGaugeEventListner
{
	/// <summary>ゲージが満たされた時</summary>
	void OnGaugeFilled();

	/// <summary>ゲージが空になった時</summary>
	void OnGaugeEmpty();
}
