/*
 * Edits a search name, accept type, required rank and guild level, then passes them to m_OnSearch.
 * Open fills the labels, and the two arrow handlers cycle the accept type with wraparound. The
 * search handler parses rank and level back from the label text. A parse failure shows an OK
 * dialog instead of searching.
 */
using System;
using UnityEngine;

public class UI_GuildSearchOption : MonoBehaviour
{
	[SerializeField]
	private UILabel m_NameLabel;

	[SerializeField]
	private UILabel m_AcceptTypeLabel;

	[SerializeField]
	private UILabel m_NeedRankLabel;

	[SerializeField]
	private UILabel m_GuildLevelLabel;

	private GuildInfoModel.GuildAcceptType m_AcceptType;

	private int m_NeedRank;

	private int m_GuildLevel;

	public Action m_OnClose;

	/// <summary>
	/// Arguments are name, required rank, guild level and the accept type as an int.
	/// </summary>
	public Action<string, int, int, int> m_OnSearch;

	private void Awake()
	{
		// Both callbacks are cleared in Awake, so they must be assigned after the object is
		// created.
		m_OnClose = null;
		m_OnSearch = null;
	}

	private void OnDestroy()
	{
	}

	public void Open(string name, int needRank, int guildLevel, GuildInfoModel.GuildAcceptType acceptType)
	{
		m_NameLabel.text = name;
		m_AcceptType = acceptType;
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
		m_NeedRank = needRank;
		m_NeedRankLabel.text = m_NeedRank.ToString();
		m_GuildLevel = guildLevel;
		m_GuildLevelLabel.text = m_GuildLevel.ToString();
	}

	public void Close()
	{
	}

	private void OnAcceptTypePrevButton(GameObject buttonObj)
	{
		// Public and Private are the two ends of the cycle. Going back from Public wraps to
		// Private, and any other value decrements.
		if (m_AcceptType == GuildInfoModel.GuildAcceptType.Public)
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Private;
		}
		else
		{
			m_AcceptType--;
		}
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	private void OnAcceptTypeNextButton(GameObject buttonObj)
	{
		// Going forward from Private wraps to Public, and any other value increments.
		if (m_AcceptType == GuildInfoModel.GuildAcceptType.Private)
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Public;
		}
		else
		{
			m_AcceptType++;
		}
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	private void OnSearchOptionButton(GameObject buttonObj)
	{
		string text = m_NameLabel.text.Trim();
		// Parses straight into the field. On failure TryParse leaves 0 in it and no search
		// happens.
		if (!int.TryParse(m_NeedRankLabel.text, out m_NeedRank))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
			}, false);
		}
		else if (!int.TryParse(m_GuildLevelLabel.text, out m_GuildLevel))
		{
			// The level is checked only after the rank parses, so at most one error dialog appears
			// per click.
			string message2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_GUILD_LEVEL_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message2, delegate
			{
			}, false);
		}
		else
		{
			// Invoked without a null check, so m_OnSearch must be set before this button is used.
			m_OnSearch(text, m_NeedRank, m_GuildLevel, (int)m_AcceptType);
		}
	}

	private void OnBackButton()
	{
		m_OnClose();
	}
}
