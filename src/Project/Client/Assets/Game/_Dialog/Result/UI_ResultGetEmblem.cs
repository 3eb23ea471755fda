/*
 * Popup announcing an obtained emblem. Setup hides the root and the texture, sets the name, and
 * requests the large image asynchronously; the texture shows only if the load yields a Texture2D.
 * Open stores the callback, shows the root and starts the scale tween. The OK button runs the
 * callback and destroys the popup, and OnDestroy unloads resources requested under this owner.
 */
using System;
using UnityEngine;

public class UI_ResultGetEmblem : MonoBehaviour
{
    [SerializeField]
    private UITexture m_TextureEmblem;

    [SerializeField]
    private GameObject m_DialogRoot;

    [SerializeField]
    private UILabel m_LabelName;

    [SerializeField]
    private TweenScale m_OpenTween;
    
	private Action m_OnClose;

	public void OnDestroy()
	{
		// Checked first so teardown does not reach a ResourceManager that no longer exists.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

    public void Setup(EmblemModel.Info info)
    {
        m_DialogRoot.SetActive(false);

        m_LabelName.text = info.name;

        m_TextureEmblem.gameObject.SetActive(false);
        Singleton<ResourceManager>.I.LoadAsyncRequest(info.LargeImagePath, this, (asset) =>
        {

			// Unity's null check catches the case where the load finishes after this popup has
			// been destroyed.
			if(this == null)
			{
				return;
			}

            Texture2D texture = asset.asset as Texture2D;
            if (texture != null)
            {
                m_TextureEmblem.mainTexture = texture;
                m_TextureEmblem.gameObject.TrySetActive(true);
            }
        }, true, false, true);
    }

    //	表示してタップで自分で消える
	public void Open(Action onComplete = null)
	{
		m_OnClose = onComplete;
		
		m_DialogRoot.SetActive(true);
        m_OpenTween.enabled = true;
	}

    private void Close()
    {
		if(m_OnClose != null)
		{
			m_OnClose();
		}

        GameObject.Destroy( gameObject );
    }

#region ButtonCallback
    public void OnButton(GameObject button)
    {
        switch (button.name)
        {
        case "Button OK":	Close();	break;
        }
    }
#endregion
}
