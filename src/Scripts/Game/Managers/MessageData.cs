/*
 * Holds message texts as two parallel lists, where m_Data[i] is the text for the key at m_Key[i].
 */
using System.Collections.Generic;

public class MessageData : DataClassBase
{

	public List<string> m_Key = new List<string>();
	public List<string> m_Data = new List<string>();

	public MessageData()
	{
	}
	public string GetString(string key)
	{
		if (m_Key == null || !m_Key.Contains(key))
		{
			return string.Empty;
		}

		// The first matching key wins. A key with no entry at that index in m_Data yields an empty
		// string.
		int index = m_Key.IndexOf(key);
		if (m_Data == null || index >= m_Data.Count)
		{
			return string.Empty;
		}
		return m_Data[index];
	}

	public string GetString(Message.Common_msg id)
	{
		string key = id.ToString();

		int index = (int)id;

		// Fast path: the enum value is used as a list index, and the entry is accepted only if its
		// key equals the enum name. Otherwise the lookup falls back to the key search.
		if (m_Key == null || index >= m_Key.Count || index < 0)
		{
			return GetString(key);
		}

		if (m_Key[index] != key)
		{
			return GetString(key);
		}

		if (m_Data == null || index >= m_Data.Count || index < 0)
		{
			return GetString(key);
		}
		return m_Data[index];
	}
}
