using UnityEngine;

/// <summary>
/// 拡張ゲージ（フィーバー）の受け手
/// </summary>
public interface IGaugeExtendEventListner
{
	/// <summary>ゲージが満たされた時</summary>
	void OnGaugeFilledAction(GameObject gaugeObj);
}
