/*
 * Shows a texture as a link button: Init sizes the widget to the texture and keeps the URL, and a
 * press opens that URL through NotificationManager, whose callback then re-requests the footer
 * data.
 */
using UnityEngine;

public class UI_AreaLinkToWebButton : MonoBehaviour
{
    [SerializeField] private UITexture buttonTexture;
    private string jumpURL;

    public void Init(Texture2D texture, string url)
    {
        this.buttonTexture.autoResizeBoxCollider = true;
        this.buttonTexture.mainTexture = texture;
        this.buttonTexture.width = texture.width;
        this.buttonTexture.height = texture.height;
        this.jumpURL = url;
    }

    private void OnButtonPressed()
    {
        Singleton<NotificationManager>.I.Open(this.jumpURL, (value) =>
        {
            Singleton<NetworkManager>.I.Request<MenuFooterDataModel>(MenuFooterDataModel.URL, (ret) =>
            {
                // Only a reply with no error and a non-null result replaces the global footer
                // data, and the bottom menu is redrawn only when OutGameManager exists.
                if (ret.Error != App.Network.Error.None)
                {
                }
                else if (ret.result != null)
                {                    
                    Singleton<GlobalDataManager>.I.m_FooterData = ret.result;
                    if (Singleton<OutGameManager>.IsValid())
                    {
                        Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
                    }
                }
            }, string.Empty);
        });
    }
}
