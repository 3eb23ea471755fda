/*
 * Edits an advanced guild search filter held in an AdvGuildSearchParams object that Open receives
 * by reference, so each change lands directly in the caller's instance. Open paints the inputs,
 * the active toggle, the acceptance-type label and the country label from the params. The toggle,
 * the cycle buttons and the country picker each write back one field. The search button parses the
 * four number fields, rewrites isActive from the toggle and hands the object to m_OnSearch. Reset
 * restores defaults and repaints the panel through Open.
 */
using UnityEngine;
using System;
using Message;
using App.Network;

//ギルドの詳細検索
public class UI_GuildAdvancedSearch : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private GameObject m_AdvSearchObj;

	[SerializeField]
	private UILabel m_MinLevelLabel;
	[SerializeField]
	private UIInput m_MinLevelInput;

	[SerializeField]
	private UILabel m_MaxLevelLabel;
	[SerializeField]
	private UIInput m_MaxLevelInput;

	[SerializeField]
	private UILabel m_MinRankLabel;
	[SerializeField]
	private UIInput m_MinRankInput;

	[SerializeField]
	private UILabel m_MaxRankLabel;
	[SerializeField]
	private UIInput m_MaxRankInput;

	[SerializeField]
	private UI_Toggle m_ToggleActive;

	[SerializeField]
	private UILabel m_AcceptTypeLabel;

	[SerializeField]
	private UILabel m_CountryLabel;

	private AdvGuildSearchParams m_SearchParams;

	public Action m_OnClose;
	public Action<AdvGuildSearchParams> m_OnSearch;


	#endregion

	#region Operation

	void Awake()
	{
	}
	void OnDestroy()
	{
		// Clearing the callbacks drops this panel's references to the caller's handlers once it is
		// destroyed.
		m_OnClose = null;
		m_OnSearch = null;
	}

	#endregion

	#region Methods

	/// <summary>
	/// データの引継ぎ
	/// </summary>
	/// <param name="searchParams">引き継ぐデータ</param>
	public void Open(AdvGuildSearchParams searchParams)
	{
		this.m_SearchParams = searchParams;

		m_SearchParams.acceptType = m_SearchParams.acceptType; 
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_SearchParams.acceptType);


		m_MinLevelInput.value = m_SearchParams.minLevel.ToString();
		m_MaxLevelInput.value = m_SearchParams.maxLevel.ToString();
		m_MinRankInput.value = m_SearchParams.minRank.ToString();
		m_MaxRankInput.value = m_SearchParams.maxRank.ToString();

		// isActive is 0 or 1; any other value leaves the toggle as it was.
		if (m_SearchParams.isActive == 0)
		{
			m_ToggleActive.IsValid = false;
		}
		if (m_SearchParams.isActive == 1)
		{
			m_ToggleActive.IsValid = true;
		}

		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_SearchParams.country);
	}

	/// <summary>
	/// UI_ギルド詳細検索を閉じる
	/// </summary>
	public void Close()
	{
	}

	#endregion //Methods

	#region Events


	/// <summary>
	/// ギルドに加入しているプレイヤー名アクティブ
	/// </summary>
	private void OnToggleActiveButton()
	{
		m_ToggleActive.IsValid = !m_ToggleActive.IsValid;

		if (m_ToggleActive.IsValid)
		{
			// チェックあり
			m_SearchParams.isActive = 1;
		}
		else
		{
			// チェックなし
			m_SearchParams.isActive = 0;
		}
		
	}

	/// <summary>
	/// ギルドの加入種別前へボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnAcceptTypePrevButton(GameObject buttonObj)
	{
		// The cycle treats Public as the lowest value and Private as the highest. For example,
		// Prev from Public shows Private, and any other type steps down by one.
		if (m_SearchParams.acceptType == GuildInfoModel.GuildAcceptType.Public)
		{
			m_SearchParams.acceptType = GuildInfoModel.GuildAcceptType.Private;
		}
		else
		{
			m_SearchParams.acceptType -= 1;
		}

		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_SearchParams.acceptType);
	}

	/// <summary>
	/// ギルドの加入種別、次へボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnAcceptTypeNextButton(GameObject buttonObj)
	{
		// This mirrors the Prev button: Next from Private wraps to Public, and others step up by
		// one.
		if (m_SearchParams.acceptType == GuildInfoModel.GuildAcceptType.Private)
		{
			m_SearchParams.acceptType = GuildInfoModel.GuildAcceptType.Public;
		}
		else
		{
			m_SearchParams.acceptType += 1;
		}

		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_SearchParams.acceptType);
	}

	/// <summary>
	/// ギルドの国名選択
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnSelectCountryButton(GameObject buttonObj)
	{
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountry")) as GameObject;
		// The picker is parented under m_AdvSearchObj and reports the chosen id through
		// OnSelectCountryListItemButton.
		prefab.transform.parent = this.m_AdvSearchObj.transform;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		UI_GuildSelectCountry selectCountry = prefab.GetComponent<UI_GuildSelectCountry>();
		selectCountry.m_OnSelect = OnSelectCountryListItemButton;
		selectCountry.Open();
	}

	/// <summary>
	/// ギルドの国名選択
	/// </summary>
	/// <param name="countryId">国ID</param>
	private void OnSelectCountryListItemButton(int countryId)
	{
		m_SearchParams.country = countryId;

		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_SearchParams.country);
	}

	/// <summary>
	/// 詳細検索ボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnAdvancedSearchButton(GameObject buttonObj)
	{
		// The values are read from the labels in this order: min rank, max rank, min level, max
		// level. TryParse writes straight into the shared params, so failing text such as "abc"
		// leaves that field at 0, with any earlier fields already updated, before the dialog stops
		// the search.
		if (!int.TryParse(m_MinRankLabel.text, out m_SearchParams.minRank))
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		if (!int.TryParse(m_MaxRankLabel.text, out m_SearchParams.maxRank))
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		if (!int.TryParse(m_MinLevelLabel.text, out m_SearchParams.minLevel))
		{
			string message;
			// Both level checks share one message, as both rank checks do.
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_GUILD_LEVEL_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		if (!int.TryParse(m_MaxLevelLabel.text, out m_SearchParams.maxLevel))
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_GUILD_LEVEL_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		// isActive is derived again from the toggle, so the sent value matches what is shown even
		// if the params were changed elsewhere.
		m_SearchParams.isActive = !m_ToggleActive.IsValid ? 0 : 1;

		m_OnSearch(m_SearchParams);
	}

	/// <summary>
	/// リセットボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnResetButton(GameObject buttonObj)
	{
		// The defaults are levels and ranks 1 to 100, inactive, Public and country 0. Open then
		// repaints every control from them.
		m_SearchParams.minLevel = 1;
		m_SearchParams.maxLevel = 100;
		m_SearchParams.minRank = 1;
		m_SearchParams.maxRank = 100;
		m_SearchParams.isActive = 0;
		m_SearchParams.acceptType = GuildInfoModel.GuildAcceptType.Public;
		m_SearchParams.country = 0;

		Open(m_SearchParams);
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	private void OnBackButton()
	{
		m_OnClose();
	}

	#endregion //Events
}

/// <summary>
/// A plain mutable filter passed by reference between the search panel and its caller. isActive
/// holds 0 or 1, and country holds the id set by the picker.
/// </summary>
public class AdvGuildSearchParams
{
	public int minLevel;
	public int maxLevel;
	public int minRank;
	public int maxRank;
	public int isActive;
	public GuildInfoModel.GuildAcceptType acceptType;
	public int country;

	public int forJoin;
}
