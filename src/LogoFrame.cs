using UnityEngine;

/// <summary>
/// 起動時に表示されるロゴのフレーム処理
/// </summary>
public class Logo : MonoBehaviour {
	/// <summary>
	/// Public, so Unity serializes it and it is set per instance.
	/// </summary>
	public Animation targetAnimation;
}
