/*
 * Runs a guild search screen that shows either a search pane or a detail pane. Open stores whether
 * joining is allowed and a guild object, then resets the name input, the advanced filters and the
 * result list. A search sends the typed name to the server, plus the stored advanced filters when
 * asked, and rebuilds the result rows from the reply. Tapping a row fetches that guild's details
 * into a detail view that is created once and then reused. A failed request opens a Yes/No dialog:
 * Yes repeats the same request and No switches to the fatal scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_GuildSearch : MonoBehaviour
{
	/// <summary>
	/// Selects which of the two panes ChangeInfoType leaves active.
	/// </summary>
	private enum InfoType
	{
		Search,
		Detail
	}

	[SerializeField]
	private GameObject m_SearchObj;

	[SerializeField]
	private GameObject m_DetailObj;

	[SerializeField]
	private UIInput m_SearchInput;

	[SerializeField]
	private UILabel m_SearchInputLabel;

	[SerializeField]
	private UIButton m_SearchButton;

	[SerializeField]
	private UIButton m_SearchOptionButton;

	[SerializeField]
	private UIPanel m_PanelItemList;

	[SerializeField]
	private UILabel m_LabelNotFound;

	/// <summary>
	/// Created on the first successful detail reply and reused for every later one.
	/// </summary>
	private UI_GuildShowInfo m_GuildShowInfo;

	private List<UI_GuildListItem> m_GuildListItems = new List<UI_GuildListItem>();

	private GameObject m_GuildObj;

	private List<GuildInfoModel.Param> m_GuildInfoList;

	/// <summary>
	/// eventStatus from the last search reply; only the value 1 makes CreateGuildList ask rows to
	/// show rank.
	/// </summary>
	private int m_EventStatus;

	/// <summary>
	/// Set by Open. It is sent as forJoin (1 or 0) and picks Join or View mode for the detail view.
	/// </summary>
	private bool m_CanJoin;

	/// <summary>
	/// Starts at the enum's default value and flips between GUILD and GUILD_MASTER on each click of
	/// the change-info button.
	/// </summary>
	private UI_GuildListItem.DisplayType m_CurrentGuildDisplayType;

	/// <summary>
	/// Advanced filters persist across searches until InitializeView resets them. The advanced
	/// dialog's values are copied into this object field by field.
	/// </summary>
	private AdvGuildSearchParams m_AdvSearchParams = new AdvGuildSearchParams();

	/// <summary>
	/// Copied into the detail view only when that view is first created, so assigning it later does
	/// not reach an existing view.
	/// </summary>
	public Action<bool> m_OnClose;

	private void Awake()
	{
		m_LabelNotFound.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		DestroyGuildListItem();
		m_GuildShowInfo = null;
		m_GuildObj = null;
		if (m_GuildInfoList != null)
		{
			m_GuildInfoList.Clear();
		}
		m_GuildInfoList = null;
		m_AdvSearchParams = null;
		m_OnClose = null;
	}

	public void Open(bool canJoin, GameObject guildObj)
	{
		m_CanJoin = canJoin;
		m_GuildObj = guildObj;
		InitializeView();
	}

	public void InitializeView()
	{
		ChangeInfoType(InfoType.Search);
		m_SearchInput.value = string.Empty;
		m_SearchInputLabel.text = string.Empty;
		// Defaults are level 1 to 100, rank 1 to 100, isActive 0 and country 0. acceptType is not
		// reset here, so it keeps its last value.
		m_AdvSearchParams.minLevel = 1;
		m_AdvSearchParams.maxLevel = 100;
		m_AdvSearchParams.minRank = 1;
		m_AdvSearchParams.maxRank = 100;
		m_AdvSearchParams.isActive = 0;
		m_AdvSearchParams.country = 0;
		DestroyGuildListItem();
		m_LabelNotFound.gameObject.SetActive(false);
	}

	public void Close()
	{
	}

	public void DestroyGuildListItem()
	{
		// Unity's overloaded == treats already destroyed rows as null, so those rows are skipped.
		// The row callback is cleared before destroying each live row.
		m_GuildListItems.ForEach(delegate(UI_GuildListItem x)
		{
			if (!(x == null))
			{
				x.m_OnButton = null;
				UnityEngine.Object.Destroy(x.gameObject);
			}
		});
		m_GuildListItems.Clear();
		GC.Collect();
	}

	private void CreateGuildList(List<GuildInfoModel.Param> guildInfoList)
	{
		DestroyGuildListItem();
		// Resets the list panel's scroll with Vector3.zero before the new rows are placed.
		Util.ClearPanelScroll(m_PanelItemList, Vector3.zero);
		bool showRank = m_EventStatus == 1;
		int num = 0;
		foreach (GuildInfoModel.Param guildInfo in guildInfoList)
		{
			// Entries without a masterUser get no row and do not use up a position slot, because
			// num counts only the rows created.
			if (guildInfo.masterUser != null)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GuildListItem")) as GameObject;
				gameObject.transform.parent = m_PanelItemList.transform;
				gameObject.transform.localScale = Vector3.one;
				// Rows step down 130 units from y = 285. For example, the third created row (num
				// 2) sits at 285 - 260 = 25.
				gameObject.transform.localPosition = Vector3.up * 285f + Vector3.down * 130f * num;
				UI_GuildListItem component = gameObject.GetComponent<UI_GuildListItem>();
				component.Open(guildInfo, showRank);
				component.m_OnButton = OnSelectGuildListItem;
				m_GuildListItems.Add(component);
				num++;
			}
		}
		// The not-found label shows whenever no row was created, including when every entry lacked
		// a master user.
		m_LabelNotFound.gameObject.SetActive(m_GuildListItems.Count <= 0);
	}

	public void RequestSearchGuild(bool isOptionSearch, Action onComplete)
	{
		GuildSearchSendParam param = new GuildSearchSendParam();
		param.forJoin = ((!m_CanJoin) ? 0 : 1);
		// The name is read from the label untrimmed, unlike the trimmed copy that
		// OnClickSearchButton validates.
		param.name = m_SearchInputLabel.text;
		// A plain search sends only forJoin and name, so the filter fields keep
		// GuildSearchSendParam's defaults.
		if (isOptionSearch)
		{
			param.minRank = m_AdvSearchParams.minRank;
			param.maxRank = m_AdvSearchParams.maxRank;
			param.minLevel = m_AdvSearchParams.minLevel;
			param.maxLevel = m_AdvSearchParams.maxLevel;
			param.isActive = m_AdvSearchParams.isActive;
			param.acceptType = (int)m_AdvSearchParams.acceptType;
			param.country = m_AdvSearchParams.country;
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildSearchSendParam, GuildSearchModel>(GuildSearchModel.URL, param, delegate(GuildSearchModel ret)
		{
			App.Network.Error error = ret.Error;
			// A retry calls this method again with the same flag and callback, so the advanced
			// filters are read again at retry time. The collider is cleared here and set again by
			// the retry.
			if (error != 0)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestSearchGuild(isOptionSearch, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
			else
			{
				// eventStatus must be stored before CreateGuildList runs, because that method
				// reads it to decide whether rows show rank.
				m_GuildInfoList = ret.result.guildList;
				m_EventStatus = ret.result.eventStatus;
				CreateGuildList(m_GuildInfoList);
				onComplete();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
		}, string.Empty);
	}

	public void RequestGuildInfo(int guildId, Action onComplete)
	{
		GuildShowSendParam param = new GuildShowSendParam();
		param.guildId = guildId;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildShowSendParam, GuildShowModel>(GuildShowModel.URL, param, delegate(GuildShowModel ret)
		{
			App.Network.Error error = ret.Error;
			if (error != 0)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestGuildInfo(guildId, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
			else
			{
				GuildShowModel.Param result = ret.result;
				// Switches to the detail pane before the view is created or filled.
				ChangeInfoType(InfoType.Detail);
				if (m_GuildShowInfo == null)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GuildShowInfo")) as GameObject;
					gameObject.transform.parent = m_DetailObj.transform;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localPosition = Vector3.zero;
					m_GuildShowInfo = gameObject.GetComponent<UI_GuildShowInfo>();
					m_GuildShowInfo.m_OnClose = m_OnClose;
					// The view's back action returns this screen to the search pane.
					m_GuildShowInfo.m_OnBack = OnBackButton;
				}
				if (m_CanJoin)
				{
					m_GuildShowInfo.Open(UI_GuildShowInfo.ViewMode.Join, m_GuildObj, result, true);
				}
				else
				{
					m_GuildShowInfo.Open(UI_GuildShowInfo.ViewMode.View, m_GuildObj, result, true);
				}
				onComplete();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
		}, string.Empty);
	}

	private void ChangeInfoType(InfoType infoType)
	{
		// Both panes are hidden first so that exactly one ends up active. A value outside the enum
		// would leave both hidden.
		m_SearchObj.SetActive(false);
		m_DetailObj.SetActive(false);
		switch (infoType)
		{
		case InfoType.Search:
			m_SearchObj.SetActive(true);
			break;
		case InfoType.Detail:
			m_DetailObj.SetActive(true);
			break;
		}
	}

	private void OnSelectGuildListItem(UI_GuildListItem item)
	{
		// Requests details for the guild id held by the tapped row, with an empty completion
		// callback.
		RequestGuildInfo(item.m_guildInfo.id, delegate
		{
		});
	}

	private void OnClickSearchButton(GameObject buttonObj)
	{
		string text = m_SearchInputLabel.text.Trim();
		// A name that fails the check shows an OK dialog and sends no request.
		if (!GuildInfoHelper.CheckGuildSearch(text))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_SEARCH_INPUT_ERROR), null, false);
			return;
		}
		RequestSearchGuild(false, delegate
		{
		});
	}

	private void OnClickAdvancedSearchButton(GameObject buttonObj)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GuildAdvancedSearch")) as GameObject;
		// The advanced dialog is parented under the system GUI camera and opened with the
		// currently stored filters.
		gameObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		UI_GuildAdvancedSearch searchAdv = gameObject.GetComponent<UI_GuildAdvancedSearch>();
		searchAdv.Open(m_AdvSearchParams);
		// Closing without searching destroys the dialog immediately and leaves the stored filters
		// unchanged.
		searchAdv.m_OnClose = delegate
		{
			UnityEngine.Object.DestroyImmediate(searchAdv.gameObject);
		};
		// Copies seven fields into the stored filters instead of keeping the passed object, then
		// searches with the filters applied. The dialog is destroyed right after the request is
		// sent, before the reply arrives.
		searchAdv.m_OnSearch = delegate(AdvGuildSearchParams searchParams)
		{
			m_AdvSearchParams.acceptType = searchParams.acceptType;
			m_AdvSearchParams.minRank = searchParams.minRank;
			m_AdvSearchParams.maxRank = searchParams.maxRank;
			m_AdvSearchParams.minLevel = searchParams.minLevel;
			m_AdvSearchParams.maxLevel = searchParams.maxLevel;
			m_AdvSearchParams.isActive = searchParams.isActive;
			m_AdvSearchParams.country = searchParams.country;
			RequestSearchGuild(true, delegate
			{
			});
			UnityEngine.Object.DestroyImmediate(searchAdv.gameObject);
		};
	}

	private void OnClickChangeInfoButton(GameObject buttonObj)
	{
		if (m_CurrentGuildDisplayType == UI_GuildListItem.DisplayType.GUILD)
		{
			m_CurrentGuildDisplayType = UI_GuildListItem.DisplayType.GUILD_MASTER;
		}
		else
		{
			m_CurrentGuildDisplayType = UI_GuildListItem.DisplayType.GUILD;
		}
		// Applies the new mode to every existing row.
		foreach (UI_GuildListItem guildListItem in m_GuildListItems)
		{
			guildListItem.SwitchDisplayedInfo(m_CurrentGuildDisplayType);
		}
	}

	private void OnBackButton()
	{
		// Called by the detail view's back action.
		ChangeInfoType(InfoType.Search);
	}
}
