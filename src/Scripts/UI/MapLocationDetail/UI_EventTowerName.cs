using UnityEngine;

/// <summary>
/// 連絡通路の表示
/// </summary>
public class UI_EventTowerName : MonoBehaviour {
    // 表示要素
	// 場所の名前
	[SerializeField] private UILabel m_locationName;
	// 背景画像要素
	[SerializeField] private UISprite m_bgImage;

	/// <summary>
	/// 名前の設定
	/// </summary>
	/// <param name="name"></param>
	public void SetName( string name ) {
		// Only the label changes; the background sprite is left as it is.
		m_locationName.text = name;
	}
}
