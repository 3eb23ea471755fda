/*
 * Row of buttons that switches between the large textures of one still. Setup destroys the
 * previous buttons, creates one per texture name from a template under m_ListRoot with the first
 * one selected, and lays them out with the grid. A click asks the owner to change the texture by
 * name, and the highlight moves only when the owner reports that the change succeeded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 立ち絵を切り替えるチェンジャー
/// </summary>
public class UI_ShareHouseAlbumDetailChanger : MonoBehaviour
{
	[SerializeField]
	private GameObject					m_OriginalItem;

	[SerializeField]
	private UIGridCustom				m_Grid;

	[SerializeField]
	private Transform					m_ListRoot;

	/// <summary>テクスチャを変更するコールバック</summary>
	private Func<string, bool>			m_OnChangeTexture;

	/// <summary>生成されたアイテムのリスト</summary>
	private List<UI_ShareHouseAlbumDetailChangerItem> m_ItemList = new List<UI_ShareHouseAlbumDetailChangerItem>();

	/// <summary>リストで保持している文字列リスト</summary>
	private List<string> m_NameList = new List<string>();

	private void Start()
	{
		// The grid is disabled, so layout happens only through the explicit Reposition call in
		// Setup.
		m_Grid.enabled = false;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(List<string> namelist, Func<string, bool> onChangeTexture)
	{
		CrearList();

		m_OnChangeTexture = onChangeTexture;

		m_NameList = namelist;
		// With zero or one name there is nothing to switch, so the changer is hidden; the old
		// buttons were already destroyed above.
		if ( namelist.Count <= 1 ) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);

		for (int i = 0; i < namelist.Count; ++i)
		{
			var instance			= (GameObject)Instantiate( m_OriginalItem );
			var item				= instance.GetComponent<UI_ShareHouseAlbumDetailChangerItem>();
			item.gameObject.transform.SetParent(m_ListRoot, false);
			bool isSelect = (i == 0);
			item.Setup(i, isSelect, OnClickItem);

			m_ItemList.Add(item);
		}

		m_Grid.Reposition();
	}

	private void CrearList()
	{
		for (int i = 0; i < m_ItemList.Count; ++i)
		{
			// DestroyImmediate removes the old items at once, so they are gone before the new ones
			// are laid out in the same frame.
			DestroyImmediate(m_ItemList[i].gameObject);
		}

		m_ItemList.Clear();
	}

	/// <summary>
	/// アイテムがクリックされた
	/// </summary>
	private void OnClickItem(int index)
	{
		if (m_OnChangeTexture == null)
		{
			return;
		}

		// The index is looked up in the name list from the latest Setup, which matches the item
		// order.
		bool isChange = m_OnChangeTexture(m_NameList[index]);

		// 状態切り替え
		if (isChange)
		{
			int length = m_ItemList.Count;
			for (int i = 0; i < length; ++i)
			{
				bool isSelected = (i == index) ? true : false;
				m_ItemList[i].ChangeSelectState(isSelected);
			}
		}
	}
}
