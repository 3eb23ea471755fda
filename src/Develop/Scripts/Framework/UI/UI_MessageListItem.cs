/*
 * Fills one chat row's labels from a ChatInfo and grows the background sprite by the message
 * label's height. For a Talking value of 1 it moves every part to a fixed alternate layout; 0 and
 * any other value keep the prefab layout.
 */
using UnityEngine;

public class UI_MessageListItem : MonoBehaviour
{
    #region SerializeField
	[SerializeField] private GameObject m_Card;
	[SerializeField] private UITexture m_LeaderCard;
	[SerializeField] private GameObject m_ChatBg;
	[SerializeField] private UISprite m_ChatBgSprite;
	[SerializeField] private GameObject m_Date;
	[SerializeField] private UILabel m_TextDate;
	[SerializeField] private GameObject m_Level;
	[SerializeField] private UILabel m_TextLevel;
	[SerializeField] private GameObject m_Message;
	[SerializeField] private UILabel m_TextMessage;
	[SerializeField] private GameObject m_UserName;
	[SerializeField] private UILabel m_TextName;
    #endregion //SerializeField
    #region プロパティ

    public UISprite ChatBgSprite { get { return m_ChatBgSprite; } }

    #endregion

    #region MonoBehaviour

	void Start () {
		
	}
	
	void Update () {
		
	}

    #endregion //MonoBehaviour

    #region Public 

	public void SetUp(Chat.ChatInfo info)
	{
		m_TextDate.text = info.Date.ToString();
		// The suffix follows the number, so level 5 is shown as 5.Lv.
		m_TextLevel.text = info.Level.ToString() + ".Lv";
		m_TextMessage.text = info.Message;
		m_TextName.text = info.Name;
		
		// Must come after the message text is set, since the sprite grows by the label height.
		// UI_MessageList reads ChatBgSprite.height afterwards to stack rows.
		SetUpSpriteLength();
		
		switch (info.Talking) {
		case 0:
			break;
		case 1:
			SetUpPosition();
			break;
		}
		
	}

    #endregion //Public


    #region Private

	private void SetUpPosition()
	{
		m_Card.transform.localPosition = new Vector3(230f, 118f);
		m_ChatBg.transform.localPosition = new Vector3(-66f, 180f);
		m_Date.transform.localPosition = new Vector3(34f, 136f);
		m_Level.transform.localPosition = new Vector3(-110f, 136f);
		m_Message.transform.localPosition = new Vector3(-272f, 86f);
		m_UserName.transform.localPosition = new Vector3(-272f, 136f);
	}

	private void SetUpSpriteLength()
	{
		int length = m_TextMessage.height;
		// Adds rather than sets, so each call makes the background taller by the current label
		// height again.
		m_ChatBgSprite.height += length;
	}

    #endregion //Private

}
