/*
 * Loads the common message asset for m_Language and caches every text by enum value, so a lookup
 * is an array read. Open runs from Awake, and GetMessage falls back to a key search on the asset.
 */
using UnityEngine;
using System;

/// <summary>
/// メッセージ管理
/// </summary>
public class MessageManager : Singleton<MessageManager>
{
	public MessageUtil.LANGUAGE m_Language;
	public MessageData m_Common_msg;

	private string[] m_msgCache;

	protected override void Awake()
	{
		base.Awake();
		Open();
	}

	public void Open()
	{
		string resource_path = MessageUtil.RESOURCE_PATH_ROOT + "Common_msg_" + MessageUtil.GetLanguageSuffix(m_Language) + ".msg";
		m_Common_msg = UnityEngine.Resources.Load(resource_path) as MessageData;
		
		// The cache covers enum values 0 through 2862. Any other value bypasses it.
		var msgLength = 2863;
		m_msgCache = new string[msgLength];
		for (int i = 0; i < msgLength; i++)
		{
			var key = (Message.Common_msg) i;
			
			if (m_Common_msg == null)
			{
				m_msgCache[i] = "(Null)";
			}
			else
			{
				m_msgCache[i] = m_Common_msg.GetString(key);
			}
		}
	}

	public string GetMessage(Message.Common_msg id)
	{
		var idValue = (int) id;
		
		// An empty cached entry also falls back, so a blank text is looked up again by its name.
		if (
			m_msgCache != null &&
			idValue >= 0 &&
			idValue < m_msgCache.Length &&
			!String.IsNullOrEmpty(m_msgCache[idValue])
		)
		{
			return m_msgCache[idValue];
		}
		else
		{
			if (m_Common_msg == null)
			{
				return "(Null)";
			}
			
			return m_Common_msg.GetString(id.ToString());
		}
	}

	public string GetMessage(Message.Common_msg id ,params object[] args)
	{
		// The message text is used as the format string, so its {0}, {1}… slots take args in
		// order.
		return string.Format(GetMessage(id), args);
	}


	public bool IsReady()
	{
		return m_Common_msg != null ;
	}
}
