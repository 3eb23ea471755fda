/*
 * One changer button. It remembers its index, reports that index through the click callback, and
 * shows either its selected or its unselected object.
 */
using System;
using UnityEngine;

/// <summary>
/// チェンジャーのアイテム
/// </summary>
public class UI_ShareHouseAlbumDetailChangerItem : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Selected;		// 選択時

	[SerializeField]
	private GameObject m_NonSelected;	// 未選択時

	/// <summary>アイテムのリストでの位置</summary>
	private int m_Index;

	/// <summary>クリックしたときのコールバック</summary>
	private Action<int> m_OnClick;

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(int index, bool isSelect, Action<int> onClick)
	{
		m_OnClick = onClick;
		m_Index = index;
		ChangeSelectState(isSelect);
	}

	/// <summary>
	/// ボタンがクリックされた
	/// </summary>
	private void OnClick(GameObject button)
	{
		// Without a callback the click is ignored.
		if (m_OnClick != null)
		{
			m_OnClick(m_Index);
		}
	}

	/// <summary>
	/// 表示の切り替え
	/// </summary>
	public void ChangeSelectState(bool isSelected)
	{
		// SetActive is called only where the state differs. Afterwards exactly one of the two
		// objects is active.
		if (isSelected)
		{
			if (!m_Selected.activeSelf)
			{
				m_Selected.SetActive(true);
			}
			if (m_NonSelected.activeSelf)
			{
				m_NonSelected.SetActive(false);
			}
		}
		else
		{
			if (m_Selected.activeSelf)
			{
				m_Selected.SetActive(false);
			}
			if (!m_NonSelected.activeSelf)
			{
				m_NonSelected.SetActive(true);
			}
		}
	}
}
