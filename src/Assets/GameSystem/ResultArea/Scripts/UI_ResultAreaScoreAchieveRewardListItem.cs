/*
 * Fills one reward row: sets its message and places a new present icon, scaled 1.7 times, under
 * the icon placeholder.
 */
using UnityEngine;

public class UI_ResultAreaScoreAchieveRewardListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelMessage;
	
	[SerializeField]
	private GameObject m_PlacePresentIcon;

	[SerializeField]
	private GameObject m_SpriteIconFrame;

	private UI_PresentIcon m_PresentIcon;

	public void SetItem(UI_ResultRewardDialog.ListItemData data)
	{
		m_LabelMessage.text = data.message;
		
		GameObject presentIcon = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
		Util.SetLayerInChildren(presentIcon.transform, "WCAT_UI");
		presentIcon.transform.parent = m_PlacePresentIcon.transform;
		presentIcon.transform.localPosition = Vector3.zero;
		presentIcon.transform.localScale = Vector3.one * 1.7f;
		
		m_PresentIcon = presentIcon.GetComponent<UI_PresentIcon>();
		m_PresentIcon.SetPresent(data.iconInfo);

		// Accessory icons drop the frame and sit 4 units lower. The shift adds to the
		// placeholder's current position, so each call on the same row moves it down again.
		if(data.iconInfo.type == UI_PresentIcon.IconInfo.Type.Accessory)
		{
			m_SpriteIconFrame.gameObject.SetActive(false);
			m_PlacePresentIcon.transform.localPosition += Vector3.up * -4;
		}
	}
}
