/*
 * Row for one network session; it shows the game name, the player count and the comment, and hands
 * itself to the click callback.
 */
using UnityEngine;
using System;

public class UI_SessionListItem : MonoBehaviour
{
	[SerializeField] private UIButtonMessage m_Button = null;
	[SerializeField] private UILabel m_TextGameName = null;
	[SerializeField] private UILabel m_TextMemberNum = null;
	[SerializeField] private UILabel m_TextComment = null;

	public HostData m_Session;

	private Action<UI_SessionListItem> m_OnClick;

	public void Open(GameObject target, int index, HostData session, Action<UI_SessionListItem> onClick)
	{
		m_Session		= session;
		m_OnClick		= onClick;

		m_TextGameName.text = m_Session.gameName;
		// Shown as connected players over the limit, for example "3/8".
		m_TextMemberNum.text = string.Format("{0}/{1}", m_Session.connectedPlayers, m_Session.playerLimit);
		m_TextComment.text = m_Session.comment;
	}

	public void OnButton(GameObject buttonObj)
	{
		// Any button reports this row, and Open must have run first or the callback is null.
		m_OnClick(this);
	}
}
