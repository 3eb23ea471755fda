/*
 * Shows a location's name, description, text and progress number, drawing the number with digit
 * sprites, and opens the location's URL under the app host when its button is tapped.
 */
using UnityEngine;

public class UI_LocationProgressTabBase : MonoBehaviour
{
	[SerializeField]
	private UILabel m_labelName;
	[SerializeField]
	private UILabel m_labelDesc;
	[SerializeField]
	private UILabel m_labelText;
	[SerializeField]
	private UISprite[] m_spriteNums;

	private string m_url = string.Empty;

	private void Awake()
	{
		// Fonts are swapped only when the UIManager singleton exists, and inactive labels are
		// included.
		if (Singleton<UIManager>.IsValid())
		{
			UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
			foreach (UILabel label in labels)
			{
				label.bitmapFont = Singleton<UIManager>.I.UIMainFont;
			}
		}
	}

	public void Setup(LocationAdditionalInfo info)
	{
		m_labelName.text = info.name;
		m_labelDesc.text = info.description;
		m_labelText.text = info.text;
		// Digits go least significant first, so index 0 is the ones place. Progress 305 with four
		// sprites shows 5, 0, 3 and hides the fourth; index 0 is always shown, so 0 displays as
		// "0". Digits beyond the sprite count are dropped.
		int length = m_spriteNums.Length;
		int progress = info.progress;
		for (int i = 0; i < length; i++)
		{
			int num = progress % 10;
			m_spriteNums[i].gameObject.SetActive(i == 0 || progress > 0);
			m_spriteNums[i].spriteName = num.ToString();
			progress /= 10;
		}

		m_url = info.url;
	}

	private void TapUrlButton(GameObject buttonObj)
	{
		if (!string.IsNullOrEmpty(m_url))
		{
			// A tap with an empty URL does nothing.
			Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + m_url);
		}
	}
}
