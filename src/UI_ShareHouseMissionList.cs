/*
 * List window of the share-house missions. Setup stores the close and select callbacks and
 * destroys rows from any earlier setup. It then shows the player's name and comment, the mission
 * count and a fixed character icon, clones a hidden template row per mission and repositions the
 * grid. Row taps pass the mission to the select callback, and UpdateListItem refreshes the rows
 * whose mission id matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// シェアハウス安否確認リスト
/// </summary>
public class UI_ShareHouseMissionList : MonoBehaviour
{
	#region - CONST -

	const string HeroCharaIconImageName = "icn_face_00010_001";

	#endregion

	#region - INSPECTOR -

	[SerializeField]
	private GameObject m_OriginItem;
	[SerializeField]
	private Transform m_ListRoot;
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	UI_ShareHouseTextureLoader m_Icon;
	[SerializeField]
	UILabel m_UserName;
	[SerializeField]
	UILabel m_UserComment;
	[SerializeField]
	UILabel m_MissionCount;

	#endregion

	#region - PRIVATE -

	private Action m_OnClose;
	private Action<TownMissionModel.Param> m_OnSelectMission;

	List<UI_ShareHouseMissionListItem> m_ItemList = new List<UI_ShareHouseMissionListItem>();

	void Start()
	{
		// Disables the grid component and hides the template row and header labels; Setup turns
		// the labels back on.
		m_Grid.enabled = false;
		m_OriginItem.SetActive(false);
		m_UserName.gameObject.SetActive(false);
		m_UserComment.gameObject.SetActive(false);
		m_MissionCount.gameObject.SetActive(false);
	}

	#endregion

	#region - PUBLIC -

	/// <summary>
	/// セットアップする
	/// </summary>
	/// <param name="dataList">リスト情報</param>
	/// <param name="onClose">閉じる時イベント</param>
	/// <param name="onSelectMission">メッセージ詳細表示イベント</param>
	public void Setup(List<TownMissionModel.Param> dataList, Action onClose, Action<TownMissionModel.Param> onSelectMission)
	{
		m_OnClose = onClose;
		m_OnSelectMission = onSelectMission;

		this.ClearList();

		m_Icon.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(HeroCharaIconImageName), false);

		m_UserName.gameObject.SetActive(true);
		m_UserComment.gameObject.SetActive(true);
		m_MissionCount.gameObject.SetActive(true);
		// Name and comment are filled only when the manager, the player and the player info all
		// exist; otherwise the labels keep their previous text.
		if (Singleton<GlobalDataManager>.IsValid()
		    && Singleton<GlobalDataManager>.I.m_Player != null
		    && Singleton<GlobalDataManager>.I.m_Player.info != null)
		{
			m_UserName.text = Singleton<GlobalDataManager>.I.m_Player.info.GetSanitizedName();
			m_UserComment.text = Singleton<GlobalDataManager>.I.m_Player.info.comment;
		}
		m_MissionCount.text = dataList.Count.ToString();

		for (int i = 0; i < dataList.Count; ++i)
		{
			// Each row is a clone of the inactive template, activated and parented without keeping
			// its world position.
			var item = (GameObject)Instantiate(m_OriginItem);
			item.SetActive(true);
			item.transform.SetParent(m_ListRoot, false);
			var data = item.GetComponent<UI_ShareHouseMissionListItem>();
			data.Setup(dataList[i], OnSelectItem);
			m_ItemList.Add(data);
		}

		this.Reposition();
	}

	public void UpdateListItem(string missionId)
	{
		for (int i = 0; i < m_ItemList.Count; i++)
		{
			if (m_ItemList[i].Data.id == missionId)
			{
				// Passes the row's own Data back in, so the row shows whatever that object
				// currently holds. Every row with a matching id is refreshed.
				m_ItemList[i].UpdateStatus(m_ItemList[i].Data);
			}
		}
	}

	public void Reposition()
	{
		m_Grid.Reposition();
	}

	void ClearList()
	{
		for (int i = 0; i < m_ItemList.Count; ++i)
		{
			DestroyImmediate(m_ItemList[i].gameObject);
		}
		m_ItemList.Clear();
	}

	void OnSelectItem(TownMissionModel.Param data)
	{
		if (m_OnSelectMission != null)
		{
			m_OnSelectMission(data);
		}
	}

	void OnClickClose()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	void OnDestroy()
	{
		// Drops the callbacks so the parent screen is not called after this window is gone.
		m_OnClose = null;
		m_OnSelectMission = null;
	}

	#region 施設ヘルプ表示

	void OnClickHelp(GameObject button)
	{
		// Help button: ignored when there is no area screen or its map camera is under control.
		// Otherwise it is forwarded to the area's AreaWVBtn when present.
		UI_Area area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
		if (area == null)
		{
			return;
		}

		if (area.m_MapInfo.IsCameraControl())
		{
			return;
		}

		if (area.AreaWVBtn != null)
		{
			area.AreaWVBtn.OnButton(gameObject);
		}
	}

	#endregion

	#endregion
}
