/*
 * Renders one reward row: a message label plus a present icon, created once and reused across
 * SetItem calls. Ticket rows hide the icon sprite and load a texture by path asynchronously. The
 * loaded texture is released when the row is destroyed.
 */
using UnityEngine;

public class UI_ResultRewardListItem : MonoBehaviour
{
	[SerializeField] UILabel m_LabelMessage = null;
	[SerializeField] GameObject m_PlacePresentIcon = null;
    [SerializeField] UITexture m_DownloadTicketIcon = null;

	UI_PresentIcon m_PresentIcon = null;
	GameObject m_iconObject = null;
    private const string TICKET_PATH_HEAD = "TexturesDL/";


	public void SetItem(UI_ResultRewardDialog.ListItemData data){

		// Created only on the first call, so calling SetItem again reuses the icon instead of
		// stacking new ones.
		if( m_iconObject == null ) {
			m_iconObject = Instantiate( Resources.Load( "UI/Prefabs/UI_PresentIcon" ) ) as GameObject;
			Util.SetLayerInChildren( m_iconObject.transform, "WCAT_UI" );
			m_iconObject.transform.parent = m_PlacePresentIcon.transform;
			m_iconObject.transform.localPosition = Vector3.zero;
			m_iconObject.transform.localScale = Vector3.one * 1.7f;
			m_PresentIcon = m_iconObject.GetComponent<UI_PresentIcon>();
		}
        // Hidden on every call, so a reused row does not keep an old ticket texture; the load
        // callback shows it again.
        if (m_DownloadTicketIcon != null) {
            m_DownloadTicketIcon.gameObject.SetActive(false);
        }

		m_LabelMessage.text = data.message;
        m_PresentIcon.IsThumbNail = true;
		m_PresentIcon.SetPresent( data.iconInfo, 0 );
        if (string.IsNullOrEmpty(data.ticketImg) == false) {
            //ダウンロードチケットの場合
            m_PresentIcon.SpriteIcon.gameObject.SetActive(false);
            // The ticket name is appended to the fixed "TexturesDL/" folder prefix to form the
            // download path.
            LoadTicketImage(TICKET_PATH_HEAD + data.ticketImg);
        }
	}

    private void LoadTicketImage(string imgPath) {
        Singleton<ResourceManager>.I.LoadAsyncRequest( imgPath, this, (asset) => {
            // Unity's overloaded null check catches a row destroyed before the load finished; any
            // load error leaves the texture hidden.
            if (this == null) { return; }
            if (asset.Error != App.Network.Error.None) { return; }

            if (m_DownloadTicketIcon != null) {
                m_DownloadTicketIcon.gameObject.SetActive(true);
                m_DownloadTicketIcon.mainTexture = (asset.asset as Texture);
            }
            return;
        },true,false,true );
    }

    void OnDestroy()
    {
        if (m_DownloadTicketIcon != null)
        {
            m_DownloadTicketIcon.mainTexture = null;
        }
        // Passes this component to Unload, the same object given as owner in LoadTicketImage; this
        // is skipped if the manager no longer exists.
        if( Singleton< ResourceManager >.IsValid() )
        {
            Singleton< ResourceManager >.I.Unload( this );
        }
    }
}
