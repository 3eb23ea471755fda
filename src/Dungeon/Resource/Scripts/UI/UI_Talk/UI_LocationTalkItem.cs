/*
 * Holds references to a talk window and its caption label so that location talk commands can reach
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LocationTalkItem : MonoBehaviour
{
	[SerializeField]
	private UI_TalkListItem m_TalkItem = null;
	[SerializeField]
	private UILabel m_CaptionLabel = null;

	public UI_TalkListItem TalkItem { get { return m_TalkItem; } }
	public UILabel CaptionLabel { get { return m_CaptionLabel; } }
}
