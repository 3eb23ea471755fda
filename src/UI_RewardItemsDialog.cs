/*
 * Shows a modal reward dialog for an event raid. LoadAndShow instantiates the prefab under a
 * parent, plays the item-get jingle and calls Open, which fills the title, detail text and item
 * slots and animates the dialog in. Buttons are wired to OnButton in Init and stay disabled until
 * the scale-in finishes. Pressing ButtonOK disables them again, animates the dialog out and
 * destroys it, while the close callback runs immediately.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UI_RewardItemsDialog : MonoBehaviour
{
    /// <summary>
    /// Serializable so each slot's sprite, label and icon parent are assigned in the inspector; one
    /// instance drives one reward slot.
    /// </summary>
    [Serializable]
    class ItemView
    {
        public UISprite m_BG;
        public UILabel m_Count;
        public Transform m_IconParent;
        private UI_PresentIcon m_uiPresetnIcon;

        public void SetItem(PresentModel.Param present)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
            Transform objTransform = obj.transform;
            objTransform.parent = m_IconParent;
            objTransform.localPosition = Vector3.zero;
            objTransform.localScale = Vector3.one;
            m_uiPresetnIcon = obj.GetComponent<UI_PresentIcon>();
            m_uiPresetnIcon.SetPresent(present);
            // The count label is the CMN_NUM_X message formatted with the present's quantity.
            m_Count.text = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), present.Num);
            m_Count.enabled = true;
            m_IconParent.gameObject.SetActive(true);
            // A white background marks a filled slot, in contrast with the color that SetNoneItem
            // applies.
            m_BG.color = Color.white;
        }

        public void SetNoneItem(Color color)
        {
            m_IconParent.gameObject.SetActive(false);
            m_Count.enabled = false;
            m_BG.color = color;
        }
    }

    const string AssetPath = "UI/Prefabs/UI_RewardItemsDialog";

    [SerializeField]
    GameObject m_Anchor;
    [SerializeField]
    UISprite m_FadeColor;
    [SerializeField]
    UILabel m_TitleLabel;
    [SerializeField]
    UILabel m_DetailText;
    [SerializeField]
    ItemView[] m_ItemView;
    [SerializeField]
    Color m_ItemInvalid;

    Action m_OnCloseButton;

    List<UIButtonMessage> m_UIButtonMessage = new List<UIButtonMessage>();
    /// <summary>
    /// Points every child UIButtonMessage at OnButton and records them so EnableButton can switch
    /// them all at once. The list is cleared first so that repeated calls do not add duplicates.
    /// </summary>
    void Init()
    {
        m_UIButtonMessage.Clear();
        foreach (var message in transform.GetComponentsInChildren<UIButtonMessage>())
        {
            message.functionName = "OnButton";
            m_UIButtonMessage.Add(message);
        }
    }

    public static void LoadAndShow(Transform parent, CoopPortal.EventRaidRewardData data, Action onCloseButton)
    {
        GameObject obj = Instantiate(Resources.Load(AssetPath)) as GameObject;
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UI_RewardItemsDialog dialog = obj.GetComponent<UI_RewardItemsDialog>();
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
        dialog.Open(data, onCloseButton);
    }

    void Open(CoopPortal.EventRaidRewardData data, Action onCloseButton)
    {
        Init();
        gameObject.SetActive(true);
        EnableButton(false);
        m_OnCloseButton = onCloseButton;
        m_TitleLabel.text = data.GetTitleText();
        m_DetailText.text = data.GetDetailText();
        // Slots are filled in order. With 4 views and 2 rewards, slots 0 and 1 get items and slots
        // 2 and 3 are blanked with m_ItemInvalid; rewards past the view count are not shown.
        for (int i = 0; i < m_ItemView.Length; i++)
        {
            ItemView view = m_ItemView[i];
            if (i < data.GetRewardCount()) {
                view.SetItem(data.GetRewardData(i));
            } else {
                view.SetNoneItem(m_ItemInvalid);
            }
        }
        // Alpha starts at 0 so the backdrop fades from clear to half-opaque black over 0.3
        // seconds.
        m_FadeColor.color = new Color(0f, 0f, 0f, 0f);
        iTween.ValueTo(m_FadeColor.gameObject, iTween.Hash(
            "from", 0f, "to", 0.5f, "time", 0.3f, "onupdate",
            (Action<float>)((value) =>
            {
                Color col = m_FadeColor.color;
                col.a = value;
                m_FadeColor.color = col;
            }
        )));
        // ScaleFrom grows the anchor from zero to its current scale. Buttons re-enable only when
        // it completes, so input during the intro is ignored.
        iTween.ScaleFrom(m_Anchor, iTween.Hash(
            "scale", Vector3.zero, "isLocal", true, "time", 0.3f, "delay", 0f, "oncomplete", (Action)(() =>
            {
                EnableButton(true);
            }
        )));
    }

    public void OnButton(GameObject obj)
    {
        // Dispatches on the clicked object's name; names other than ButtonOK do nothing.
        switch (obj.name)
        {
            case "ButtonOK":
                EnableButton(false);
                iTween.ValueTo(m_FadeColor.gameObject, iTween.Hash(
                    "from", 0.5f, "to", 0f, "time", 0.3f, "onupdate",
                    (Action<float>)((value) =>
                    {
                        Color col = m_FadeColor.color;
                        col.a = value;
                        m_FadeColor.color = col;
                    }
                )));
                iTween.ScaleTo(m_Anchor, iTween.Hash(
                    "scale", Vector3.zero, "isLocal", true, "time", 0.3f, "delay", 0f, "oncomplete", (Action)(() =>
                    {
                        Destroy(gameObject);
                    }
                )));
                // The callback runs at once, before the 0.3-second scale-out finishes and the
                // dialog is destroyed.
                if (m_OnCloseButton != null)
                {
                    m_OnCloseButton();
                }
                break;
        }
    }

    private void EnableButton(bool bEnable)
    {
        for (int i = 0; i < m_UIButtonMessage.Count; i++)
        {
            m_UIButtonMessage[i].enabled = bEnable;
        }
    }
}
