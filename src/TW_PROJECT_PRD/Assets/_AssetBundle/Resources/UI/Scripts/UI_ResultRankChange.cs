/*
 * Shows a rank-change dialog that needs calls in a set order. Setup fills the texts and starts an
 * async image load while the dialog stays hidden. Open then shows the dialog, starts its scale
 * tween and keeps a callback. The "Button OK" press runs that callback and destroys the whole
 * object, and OnDestroy then releases the resources loaded for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultRankChange : MonoBehaviour
{
    [SerializeField]
    private UITexture m_Texture = null;

    [SerializeField]
    private GameObject m_DialogRoot = null;

    [SerializeField]
    private UILabel m_Title = null;

    [SerializeField]
    private UILabel m_Rank = null;

    [SerializeField]
    private List<UILabel> m_Messages = null;

    [SerializeField]
    private TweenScale m_OpenTween = null;

    private Action m_OnClose = null;

    /// <summary>
    /// Skips the unload when the ResourceManager singleton is no longer valid, as can happen while
    /// the scene or app is being torn down.
    /// </summary>
    public void OnDestroy()
    {
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    public void Setup(QuestCompleteModel.EventStatusRankChangeInfo data)
    {
        // Hides both the dialog and the texture so neither shows until Open is called and the
        // image has arrived.
        this.m_DialogRoot.SetActive(false);
        this.m_Texture.gameObject.SetActive(false);
        base.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(data.GetImagePath(), this, delegate(AssetModel asset)
        {
            // Unity's overloaded null check is true once this component has been destroyed, for
            // example when OK is pressed before the load finishes, so the callback stops before it
            // touches destroyed labels.
            if (this == null)
            {
                return;
            }
            this.m_Texture.mainTexture = (asset.asset as Texture2D);
            this.m_Texture.gameObject.SetActive(true);
        }, true, false, true, false));
        this.m_Title.text = data.title;
        this.m_Rank.text = data.rankName;
        // Fills labels only up to the shorter of the two lists: with 3 labels and 2 messages, the
        // third label keeps its prefab text; with more messages than labels, the extras are
        // dropped.
        for (int i = 0; i < this.m_Messages.Count; i++)
        {
            if (i >= data.messageList.Count)
            {
                break;
            }
            this.m_Messages[i].text = data.messageList[i];
        }
    }

    public void Open(Action onComplete = null)
    {
        // The callback is kept until Close, which runs it just before the object is destroyed.
        this.m_OnClose = onComplete;
        this.m_DialogRoot.SetActive(true);
        this.m_OpenTween.enabled = true;
    }

    private void Close()
    {
        if (this.m_OnClose != null)
        {
            this.m_OnClose();
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void OnButton(GameObject button)
    {
        string name = button.name;
        switch (name)
        {
            case "Button OK":
                this.Close();
                break;
        }
    }
}
