/*
 * Dialog listing newly opened buildings. Open builds one list item per entry, sizes the background
 * to fit and scales the dialog in. The OK button calls Close, which scales it out and runs the
 * callback given to Open. An empty list skips the dialog and runs that callback at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ResultOpenBuildingDialog : MonoBehaviour
{
    [SerializeField] private UIButton m_Button;
    [SerializeField] private UISprite m_SpriteBG;
    [SerializeField] private UISprite m_SpriteBGColider;
    [SerializeField] private GameObject m_DialogObj;
    [SerializeField] private GameObject m_PlaceList;

    private Action m_OnClose;
    /// <summary>
    /// Vertical step between list items; the negative y stacks them downward.
    /// </summary>
    private Vector3 m_ListItemMargin = Vector3.down * 180.0f;

	/// <summary>
	/// ボタン.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
            case "Button OK":
                Close();
                break;
		}
	}

    public void Open(List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos, Action onClose)
    {
        m_OnClose = onClose;
        // With no entries, onClose still runs and nothing is built or animated.
        if(messageInfos.Count == 0)
        {
            if(m_OnClose != null)
            {
                m_OnClose();
            }
            return;
        }

        int itemCount = 0;
        foreach(UI_ResultOpenBuildingListItem.OpenBuildingInfo info in messageInfos)
        {
            GameObject itemObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingListItem")) as GameObject;
            UI_ResultOpenBuildingListItem item = itemObj.GetComponent<UI_ResultOpenBuildingListItem>();
            item.transform.parent = m_PlaceList.transform;
            item.transform.localPosition = m_ListItemMargin * itemCount;
            item.transform.localScale = Vector3.one;
            item.SetItem(info);
            ++itemCount;
        }

        // The background height is 200 plus 180 per item, so three items give 740.
        m_SpriteBG.height = 200 + (int)Mathf.Abs(m_ListItemMargin.y * itemCount);

        iTween.ScaleFrom(m_DialogObj, iTween.Hash(
            "scale", Vector3.zero,
            "isLocal", true,
            "time", 0.5f,
            "delay", 0.0f,
            "oncomplete", (Action)(() =>
            {
            })
        ));
    }

    public void Close()
    {
        iTween.ScaleTo(m_DialogObj, iTween.Hash(
            "scale", Vector3.zero,
            "isLocal", true,
            "time", 0.25f,
            "delay", 0.0f,
            "oncomplete", (Action)(() =>
            {
            })
        ));
        // The collider sprite turns fully transparent, and the callback runs right after the
        // 0.25-second scale-out starts rather than when it ends.
        m_SpriteBGColider.color = Color.clear;
        if(m_OnClose != null)
        {
            m_OnClose();
        }
    }
}
