/*
 * When enabled, fills a UILabel with the common message named by m_KeyString. If no label is
 * assigned, it uses the label on the same object.
 */
using System;
using UnityEngine;

public class ReplaceMessage : MonoBehaviour
{
	public string m_KeyString;
	public UILabel m_Target;
	string m_Message;
	public bool m_RunOnlyOnce = true;

	void OnEnable()
	{
		if (!Singleton<MessageManager>.IsValid())
		{
			return;
		}

		// Once a message is stored, later enables do nothing while m_RunOnlyOnce is set.
		if (m_RunOnlyOnce && m_Message != null)
		{
			return;
		}

		if(m_Target == null)
		{
			m_Target = GetComponent<UILabel>();
		}

		if (m_Target == null)
		{
			return;
		}

		var msgKey = Message.Common_msg.BLANK; // Null非対応なのでデフォルト値です
		try
		{
			// A key string that is null or is not an enum name throws here, which leaves msgKey at
			// BLANK.
			msgKey = (Message.Common_msg) Enum.Parse(typeof(Message.Common_msg), this.m_KeyString);
		}
		catch (Exception)
		{
		}
		
		m_Message = Singleton<MessageManager>.I.GetMessage(msgKey);
		m_Target.text = (m_Message != null) ? m_Message : "Invalid Message";
	}
}
