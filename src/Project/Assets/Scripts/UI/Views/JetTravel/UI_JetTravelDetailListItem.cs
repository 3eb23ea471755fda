/*
 * Shows one quest entry by name, with a detail button only when the entry has a news URL; pressing
 * the button opens that URL on the app host.
 */
using UnityEngine;

/// <summary>
/// ルーンの記憶 詳細: このイベントで遊べるクエスト / 協力クエスト1件
/// </summary>
public class UI_JetTravelDetailListItem : MonoBehaviour
{
	// クエスト名
	[SerializeField]
	private UILabel m_NameLabel;

	// 詳細ボタン (ニュースがあるときのみ)
	[SerializeField]
	private GameObject m_DetailButton;

	private JetTravelLocationModel.JetTravelLocationInfo m_Location;

	public void Setup(JetTravelLocationModel.JetTravelLocationInfo location)
	{
		m_Location = location;
		m_NameLabel.text = location.name;
		m_DetailButton.SetActive(!string.IsNullOrEmpty(location.newsUrl));
	}

	// 詳細ボタン: ニュース画面を開く
	private void OnButton(GameObject button)
	{
		if (m_Location == null || string.IsNullOrEmpty(m_Location.newsUrl))
		{
			return;
		}
		// The relative newsUrl is appended to APP_HOST to form the full address.
		Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + m_Location.newsUrl, null);
	}
}
