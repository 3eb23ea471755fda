/*
 * Text-edit popup: Open fills the input and stores a callback; the OK button hands the trimmed
 * text to that callback and leaves the view open, while any other button destroys it.
 */
using System;
using UnityEngine;

public class EditStringView : MonoBehaviour
{
	[SerializeField]
	private UIInput m_input;

	private Action m_onClose;

	private Action<string> m_onOk;

	public void Open(string text, Action<string> onOk)
	{
		this.m_input.value = text;
		this.m_onOk = onOk;
	}

	public void Close()
	{
		this.m_onOk = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			Util.SafeInvoke<string>(this.m_onOk, this.m_input.value.Trim());
			return;
		case "Button Back":
			break;
		}
		this.Close();
	}
}
