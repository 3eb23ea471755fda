/*
 * Popup announcing a received stamp. Setup hides the root and texture, starts loading the stamp
 * image and sets the name. Open stores the callback, shows the root and enables the scale tween.
 * The OK button runs the callback and destroys the popup, and OnDestroy unloads resources
 * requested under this owner if the manager still exists.
 */
using System;
using UnityEngine;

public class UI_ResultGetStamp : MonoBehaviour
{
    [SerializeField]
    private UITexture m_StampTexture;

    [SerializeField]
    private GameObject m_DialogRoot;

    [SerializeField]
    private UILabel m_StampName;

    [SerializeField]
    private TweenScale m_OpenTween;
    
	private Action m_OnClose;

	public void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

    public void Setup(StampModel.StampReceiveParam data)
    {
        m_DialogRoot.SetActive(false);

        m_StampTexture.gameObject.SetActive(false);
        var loadPath = StampModel.GetStampRewardImagePath(data.img);

        // The load runs as a coroutine on this component. The name is set at once, while the
        // texture appears only when the load finishes and the popup still exists.
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(loadPath, this, (asset) =>
        {
            if(this == null)
            {
                return;
            }
            m_StampTexture.mainTexture = (Texture2D)asset.asset;
            m_StampTexture.gameObject.SetActive(true);
        }, true, false, true));
        m_StampName.text = data.name;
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
            case "Button OK": 
                Close(); 
                break;
        }
    }
    #endregion
}
