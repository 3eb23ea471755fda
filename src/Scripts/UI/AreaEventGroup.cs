/*
 * Shows the selected area-event group and cycles through opened groups on button press. Open
 * clamps the requested index, then the public UpdateUI stores the group count, shows a notice
 * dialog when a new group opened, and InitUI shows icons only for opened groups when more than one
 * exists. Only the button at the selected index stays active; the selected icon and frame are
 * white, the rest gray.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_AreaEventGroup : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> m_ButtonObjects = null;

	[SerializeField]
	private List<UITexture> m_IconTextures = null;

	[SerializeField]
	private List<UITexture> m_IconFrameTextures = null;

	private int m_CurrentSelectedIndex = 0;
	private int m_OpenedGroupCount = 0;
	private bool m_NewGroupOpen = false;

	private Action<int> m_OnButton = null;

	public void Open(int openedGroupCount, int selectedIndex, bool newGroupOpen, Action<int> onButton)
	{
		m_OnButton = onButton;

		// An index past the opened groups falls back to the first, e.g. index 3 with 3 groups
		// becomes 0.
		if (selectedIndex >= openedGroupCount)
		{
			selectedIndex = 0;
		}
		m_CurrentSelectedIndex = selectedIndex;

		UpdateUI(openedGroupCount, newGroupOpen);
	}

	private void InitUI(int selectedIndex)
	{
		for (int i = 0; i < m_IconTextures.Count; ++i)
		{
			GameObject iconObj = m_IconTextures[i].gameObject;
			GameObject iconFrameObj = m_IconFrameTextures[i].gameObject;
            // With a single opened group every icon stays hidden; the frame list needs at least as
            // many entries as m_IconTextures.
            bool isActive = m_OpenedGroupCount > 1 && i < m_OpenedGroupCount;
            iconObj.SetActive(isActive);
            iconFrameObj.SetActive(isActive);
        }

		UpdateUI(selectedIndex);
	}


	private void UpdateUI(int selectedIndex)
	{
		UpdateSelectedButton(selectedIndex);
		UpdateSelectedIcon(selectedIndex);
	}

	private void UpdateSelectedButton(int selectedIndex)
	{
		for (int i = 0, max = m_ButtonObjects.Count; i < max; ++i)
		{
			GameObject obj = m_ButtonObjects[i];
			obj.SetActive(selectedIndex == i);
		}
	}

	private void UpdateSelectedIcon(int selectedIndex)
	{
		for (int i = 0; i < m_OpenedGroupCount; ++i)
		{
			UITexture iconTex = m_IconTextures[i];
			UITexture iconFrameTex = m_IconFrameTextures[i];
			Color color = i != selectedIndex ? Color.gray : Color.white;
			iconTex.color = color;
			iconFrameTex.color = color;
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		// Wraps to the first group after the last, e.g. index 2 of 3 becomes 0; the new selection
		// is drawn before the callback receives it.
		m_CurrentSelectedIndex = (m_CurrentSelectedIndex + 1) % m_OpenedGroupCount;
		UpdateUI(m_CurrentSelectedIndex);
		if (m_OnButton != null)
		{
			m_OnButton(m_CurrentSelectedIndex);
		}
	}

	// 新グループが開放された時の通知
	private void NotifyNewGroup()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LOCATION_NEW_GROUP_OPEN), null, false);
	}

	public void UpdateUI(int openedGroupCount, bool newGroupOpen)
	{
		m_OpenedGroupCount = openedGroupCount;
		m_NewGroupOpen = newGroupOpen;
		if (m_NewGroupOpen)
		{
			NotifyNewGroup();
		}

		InitUI(m_CurrentSelectedIndex);
	}
}
