using System;
using UnityEngine;

public class UI_EventActionButton : MonoBehaviour
{
	Action m_OnClickButtonEvent;

	public  void SetClickEvent(Action e)
	{
		m_OnClickButtonEvent = e;
	}

	public void SetPosition(Vector2 pos)
	{
		transform.localPosition = pos;
	}

	/// <summary>
	/// Raises the click event action button event.
	/// </summary>
	private void OnClickEventActionButton()
	{
		// With no action set, a click does nothing.
		if (m_OnClickButtonEvent != null)
		{
			Util.SafeInvoke(m_OnClickButtonEvent);
		}
	}
}
