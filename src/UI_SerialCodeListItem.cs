/*
 * List row for entering a serial or invite code; it shows a title and an optional expiry line and
 * passes the typed code to the send callback.
 */
using UnityEngine;
using System;
using System.Globalization;
using Message;

public class UI_SerialCodeListItem : MonoBehaviour {

	public enum SerialType{
		Invite,
		Serial
	}

	[SerializeField] private UILabel m_TitleLabel = null;
	[SerializeField] private UILabel m_DateLabel = null;
	[SerializeField] private UIInput m_SerialInput = null;
	[SerializeField] private UIButton m_SendButton = null;
	[SerializeField] private int m_height = 0;
	public int Height { get { return m_height; } }
	private int m_id = 0;
	private SerialType m_type = SerialType.Serial;
	private Action<int, string, SerialType> m_callbackSend = null;

	public void Setup(int id, string title, string date, SerialType type, Action<int, string, SerialType> onSend)
	{
		m_id = id;
		m_TitleLabel.text = title;

		if (false == string.IsNullOrEmpty(date))
		{
			// ParseExact throws FormatException for any other layout. The difference from now is
			// counted in whole days, so an expiry 800 days away exceeds 720 and is hidden, while
			// one 30 days away, or one already past, is shown.
			DateTime time = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			TimeSpan timeSpan = new TimeSpan(time.Ticks - DateTime.Now.Ticks);
			if (720 < timeSpan.Days)
			{
				// 720日 ( 2年 ) 前後なら、期間無限と言われているのでLimit表示を行わない.
				date = string.Empty;
			}
		}

		if (string.IsNullOrEmpty(date))
		{
			m_DateLabel.text = string.Empty;
		}
		else
		{
			m_DateLabel.text = string.Format(MessageManager.I.GetMessage(Common_msg.SYS_SERIAL_LIMITTIME), date);
		}
		
		// The input is emptied on every Setup.
		m_SerialInput.value = string.Empty;
		m_type = type;
		m_callbackSend = onSend;
	}

	// イベント
	// 送信ボタン
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button (Send) Serial":
				if (null != m_callbackSend)
				{
					// Sends this row's id, the current input text and the type given to Setup.
					m_callbackSend(m_id, m_SerialInput.value, m_type);
				}
				break;
		}
	}
}
