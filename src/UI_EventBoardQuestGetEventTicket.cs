/*
 * Event ticket reward dialog: Setup fills in the labels and starts loading the ticket image, Open
 * shows it and stores a close callback, and the OK button runs that callback and destroys the
 * dialog.
 */
using UnityEngine;

public class UI_EventBoardQuestGetEventTicket : MonoBehaviour
{
	[SerializeField] private UITexture   m_TicketTexture = null;
	[SerializeField] private GameObject  m_DialogRoot    = null;
	[SerializeField] private UILabel     m_TicketName    = null;
	[SerializeField] private UILabel     m_TicketCount   = null;
	[SerializeField] private TweenScale  m_OpenTween     = null;
	[SerializeField] private UILabel m_GetMessage = null;

	//----------------------------------------------------------------
	private System.Action m_OnClose = null;

	//----------------------------------------------------------------
	public void OnDestroy()
	{
		// Releases the assets that Setup loaded with this component as their owner.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	public void Setup(QuestCompleteModel.Drop.EventTicket data)
	{
		// The dialog and the image stay hidden until Open runs and the texture has loaded.
		this.m_DialogRoot.SetActive(false);
		this.m_TicketTexture.gameObject.SetActive(false);

		// eventExtend内を参照.
		string path = "Event/Ticket/" + data.img + "_l.png";
		
		if(string.IsNullOrEmpty(path) == false)//念のため
		{
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( path, this, ( AssetModel asset ) => {
				// A destroyed Unity object compares equal to null, so a load that ends after the
				// dialog has closed does nothing.
				if(this == null)//仕方ないのでnullチェック
				{
					return;
				}
				this.m_TicketTexture.mainTexture = (Texture2D)asset.asset;
				this.m_TicketTexture.gameObject.SetActive(true);
			}, true, false, true, false));
		}

		this.m_TicketName.text = data.name;
		// The localized format string gets the ticket count as its argument.
		this.m_TicketCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_TICKET_NUM), data.num);
		this.m_GetMessage.text = data.description;
	}

	//----------------------------------------------------------------
	public void Open(System.Action onComplete=null)
	{
		m_OnClose = onComplete;
		m_DialogRoot.SetActive(true);
		m_OpenTween.enabled = true;
	}

	//----------------------------------------------------------------
	private void Close()
	{
		// The callback runs before the dialog's object is destroyed.
		if(m_OnClose != null)
		{
			m_OnClose();
		}

		Destroy(this.gameObject);
	}

	//----------------------------------------------------------------
	public void OnButton(GameObject button)
	{
		switch( button.name )
		{
		case "Button OK": Close(); break;
		}
	}
}
