/*
 * Shows the player's emblems as a paged list of ten reusable rows and lets the player pick one to
 * set on the server. Open fetches every emblem and marks the player's current one as the selection
 * shown in the large top texture, then builds the row pool. SortEmblemList filters and orders the
 * data using sort and filter values from common save data, and UpdateEmblemList binds the current
 * page's slice to the rows. Row clicks go through SetListTopEmblem, which tracks the selection in
 * m_selectEmblem and owns the loaded top texture path in m_path. The OK button posts the
 * selection, and m_onClose reports whether it changed.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class UI_EmblemList : MonoBehaviour
{
	[SerializeField] private UIPanel m_ListPanel;
	[SerializeField] private UILabel m_LabelPage;
	[SerializeField] private UILabel m_LabelPageTotal;
	[SerializeField] private UILabel m_LabelCount;
	[SerializeField] private UILabel m_LabelNoList;
	[SerializeField] private UILabel m_LabelSort;
	[SerializeField] private UILabel m_LabelNoSetEmblem;
	[SerializeField] private UIButton m_ButtonPageR;
	[SerializeField] private UIButton m_ButtonPageL;
	[SerializeField] private UITexture m_TextureTopEmblem;
	[SerializeField] private UI_PresentPageJump m_PageJumpDialog;
	[SerializeField] private UI_EmblemListFilter m_FilterDialog;

	/// <summary>
	/// Rows per page and the upper bound of the row pool; all page arithmetic below divides by it.
	/// </summary>
	private readonly int MAX_LIST_ITEM = 10;

	private Action<bool, EmblemModel.Info> m_onClose;
	private EmblemModel.Param m_emblemInfo;
	private List<EmblemModel.Info> m_emblemInfoList = new List<EmblemModel.Info>();
	/// <summary>
	/// Never null: it starts as a blank Info, and SetListTopEmblem only replaces it with a non-null
	/// emblem or another blank Info.
	/// </summary>
	private EmblemModel.Info m_selectEmblem = new EmblemModel.Info();
	private List<UI_EmblemListItem> m_emblemList = new List<UI_EmblemListItem>();
	private int m_PageMax;
	private int m_PageNow;
	/// <summary>
	/// Path of the top emblem texture this component has loaded; Unload releases it and empties it.
	/// </summary>
	private string m_path = string.Empty;

	private void OnDestroy()
	{
		// Rows are destroyed first, then the top texture is released.
		DestroyEmblemList();
		Unload();
	}

	void Unload()
	{
		// Release is skipped when nothing is loaded or the resource manager singleton is no longer
		// valid.
		if (!string.IsNullOrEmpty(m_path) && Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(m_path, this);
		}
		m_path = string.Empty;
	}

	public void Open(Action<bool, EmblemModel.Info> onClose)
	{
		m_onClose = onClose;

		// Set for the whole request and cleared first in the response callback, on success and on
		// error alike.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<EmblemModel>(EmblemModel.URL, (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error == App.Network.Error.None)
			{
				m_emblemInfo = ret.result;
				string userEmblem = Singleton<GlobalDataManager>.I.m_Player.info.emblemAsset;
				// Matches the player's emblem by asset name; with no match Find gives null and
				// SetListTopEmblem shows the no-emblem state.
				EmblemModel.Info userInfo = m_emblemInfo.allEmblem.Find((e) => { return e.asset == userEmblem; });
				SetListTopEmblem(userInfo);
				CreateEmblemList();
			}
			else
			{
				// Yes retries the whole Open with the same callback; any other answer closes the
				// list and reports no change.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					inputId =>
				{
					if (inputId == Dialog.Result.Yes)
					{
						Open(onClose);
					}
					else
					{
						Util.SafeInvoke(m_onClose, false, null);
					}
				}
				);
			}
		}, string.Empty);
	}

	private void SetTopEmblem(EmblemModel.Info emblem)
	{
		if (emblem != null)
		{
			m_TextureTopEmblem.gameObject.TrySetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(emblem.LargeImagePath, this, (asset) =>
			{
				if (this == null) return;

				Texture2D tex = asset.asset as Texture2D;
				m_TextureTopEmblem.gameObject.TrySetActive(true);
				m_TextureTopEmblem.mainTexture = tex;
			}, true, false, true);
		}
	}

	private void CreateEmblemList()
	{
		// The pool is capped by the unfiltered total, and a filtered page can never hold more than
		// that, so no page needs more rows than exist.
		int MAX = Mathf.Min(MAX_LIST_ITEM, m_emblemInfo.allEmblem.Count);

		for (int i = 0; i < MAX; i++)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Emblem/UI_EmblemListItem")) as GameObject;
			obj.gameObject.TrySetActive(true);

			obj.transform.parent = m_ListPanel.cachedTransform;
			obj.transform.localScale = Vector3.one;
			// Rows stack downward 205 units apart from y = 40: row 0 at 40, row 1 at -165, row 9
			// at -1805.
			obj.transform.localPosition = new Vector3(0, 40f - i * 205f, 0);

			UI_EmblemListItem item = obj.GetComponent<UI_EmblemListItem>();
			m_emblemList.Add(item);
		}

		SortEmblemList();
	}

	private void SortEmblemList()
	{
		m_LabelSort.text = GetSortTypeString();

		var sortFunc = SortTypeToSortFunc(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.emblemType);
		bool isAsc = Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.emblemOrder == ConfigModel.Param.SortOrder.Asc;

		var sortList = m_emblemInfo.allEmblem;
		// Filtering runs before ordering, and LINQ ordering is stable, so emblems with equal keys
		// keep their server order.
		var sortedList = isAsc
			? sortList.Where(e => FilterEmblem(e)).OrderBy(e => sortFunc(e))
			: sortList.Where(e => FilterEmblem(e)).OrderByDescending(e => sortFunc(e));
		m_emblemInfoList = sortedList.ToList();

		int count = m_emblemInfoList.Count;
		m_LabelNoList.gameObject.TrySetActive(count == 0);

		// Example: 25 emblems give 2 plus a remainder of 5, so 3 pages; 20 give exactly 2; 0 give
		// 0 and are raised to 1 so the label reads 1 of 1.
		m_PageMax = count / MAX_LIST_ITEM;

		if (m_emblemInfoList.Count % MAX_LIST_ITEM != 0 || m_PageMax == 0)
		{
			m_PageMax++;
		}
		// Any re-sort or filter change jumps back to the first page.
		m_PageNow = 0;

		UpdateEmblemList();
	}

	private System.Func<EmblemModel.Info, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeEmblem s)
	{
		switch (s)
		{
			case ConfigModel.Param.SortTypeEmblem.Date:
			default:
				// Date and any unlisted type both sort by order.
				return w => w.order;
			case ConfigModel.Param.SortTypeEmblem.Rarity:
				return w => w.rarity;
			case ConfigModel.Param.SortTypeEmblem.Event:
				return w => w.eventOrder;
		}
	}

	private string GetSortTypeString()
	{
		ConfigModel.Param.SortTypeEmblem sortType = Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.emblemType;
		// Stays BLANK when the saved type matches no case.
		Message.Common_msg msg = Message.Common_msg.BLANK;
		switch (sortType)
		{
			case ConfigModel.Param.SortTypeEmblem.Date: msg = Message.Common_msg.CMN_GET_DATE; break;
			case ConfigModel.Param.SortTypeEmblem.Rarity: msg = Message.Common_msg.EMBLEM_GRADE; break;
			case ConfigModel.Param.SortTypeEmblem.Event: msg = Message.Common_msg.CHARA_EVENT_TYPE_MEMORIAL; break;
		}

		return Singleton<MessageManager>.I.GetMessage(msg);
	}

	private bool FilterEmblem(EmblemModel.Info emblem)
	{
		// Maps rarity r to filter value r - 1, so rarity 3 checks filter value 2; the saved list
		// holds the values to hide.
		ConfigModel.Param.FilterTypeEmblem type = (ConfigModel.Param.FilterTypeEmblem)(emblem.rarity - 1);
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.emblemFilterTypes.Contains(type))
		{
			return false;
		}
		return true;
	}

	private void DestroyEmblemList()
	{
		for (int i = 0; i < m_emblemList.Count(); i++)
		{
			GameObject.Destroy(m_emblemList[i].gameObject);
		}
		m_emblemList.Clear();
	}

	private void UpdateEmblemList()
	{
		// Example: 25 results on page index 2 give start 20 and count 5; with 0 results, start 0
		// and count 0 give an empty slice.
		int start = m_PageNow * MAX_LIST_ITEM;
		int count = Mathf.Min(MAX_LIST_ITEM, m_emblemInfoList.Count - start);

		List<EmblemModel.Info> list = m_emblemInfoList.GetRange(start, count);
		// Walks every pooled row; rows past the slice are unloaded and hidden, e.g. rows 5 to 9 on
		// the last page of 25 results.
		int ALL = Mathf.Max(m_emblemList.Count, list.Count);

		for (int i = 0; i < ALL; i++)
		{
			UI_EmblemListItem emblemItem = m_emblemList[i];
			if (list.Count <= i)
			{
				emblemItem.UnloadEmblem();
				emblemItem.gameObject.TrySetActive(false);
				continue;
			}

			EmblemModel.Info emblemInfo = list[i];
			emblemItem.gameObject.TrySetActive(true);
			// Rows are re-marked on every rebind, so the selection marker shows only while its
			// emblem is on the current page.
			bool isSelect = m_selectEmblem.emblemId == emblemInfo.emblemId;
			emblemItem.Setup(emblemInfo, isSelect, SetListTopEmblem);
		}

		// The scroll position is reset after every rebind.
		Util.ClearPanelScroll(m_ListPanel, Vector3.zero);

		UpdatePage();
	}

	private void ChangeNextEmblemList()
	{
		m_PageNow++;

		UpdateEmblemList();
	}

	private void ChangePrevEmblemList()
	{
		m_PageNow--;

		UpdateEmblemList();
	}

	private void UpdatePage()
	{
		m_LabelPage.text = (m_PageNow + 1).ToString();
		m_LabelPageTotal.text = m_PageMax.ToString();
		m_LabelCount.text = m_emblemInfoList.Count.ToString();

		bool isOn;
		UIButton buttonR = m_ButtonPageR;
		// Right is enabled only while a later page exists, e.g. on page index 1 of 3; left only
		// past the first page.
		isOn = m_PageMax > 1 && m_PageNow + 1 < m_PageMax;
		m_ButtonPageR.collider.enabled = isOn;
		buttonR.isEnabled = isOn;

		UIButton buttonL = m_ButtonPageL;
		isOn = 0 < m_PageNow;
		m_ButtonPageL.collider.enabled = isOn;
		buttonL.isEnabled = isOn;
	}

	private void SetListTopEmblem(EmblemModel.Info emblem)
	{
		// A null emblem or id 0 means no emblem; a row click that deselects arrives here as null.
		if (emblem == null || emblem.emblemId == 0)
		{
			m_TextureTopEmblem.gameObject.TrySetActive(false);
			m_LabelNoSetEmblem.gameObject.TrySetActive(true);
			m_TextureTopEmblem.mainTexture = null;
			Unload();
			m_selectEmblem = new EmblemModel.Info();
		}
		else if (m_selectEmblem.emblemId != emblem.emblemId)
		{
			// Reached only for a different emblem, so clicking the current one reloads nothing;
			// the old marker is cleared only if its row is on the current page.
			var current = m_emblemList.Find((o) => o.EmblemId == m_selectEmblem.emblemId);
			if (current != null)
			{
				current.SetSelect(false);
			}

			// The previous top texture is released before the new path is recorded, so each load
			// has one matching unload.
			Unload();
			m_path = emblem.LargeImagePath;
			m_selectEmblem = emblem;

			m_LabelNoSetEmblem.gameObject.TrySetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_path, this, (asset) =>
			{
				// The callback can arrive after this component is destroyed; Unity's overloaded
				// null comparison detects that.
				if (this == null) return;

				Texture2D tex = asset.asset as Texture2D;
				if (tex != null)
				{
					m_TextureTopEmblem.gameObject.TrySetActive(true);
					m_TextureTopEmblem.mainTexture = tex;
				}
			}, true, false, true);
		}
	}

	private void RequestUpdateEmblem()
	{
		// An unchanged selection closes without a request and reports no change.
		if (Singleton<GlobalDataManager>.I.m_Player.info.emblemAsset == m_selectEmblem.asset)
		{
			Util.SafeInvoke(m_onClose, false, null);
			return;
		}

		EmblemSetModel.PostData postData = new EmblemSetModel.PostData();
		postData.emblemId = m_selectEmblem.emblemId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<EmblemSetModel.PostData, EmblemSetModel>(EmblemSetModel.URL, postData, (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error == App.Network.Error.None)
			{
				// Player data takes the asset the server returns rather than the local selection.
				Singleton<GlobalDataManager>.I.m_Player.info.emblemAsset = ret.result.userSetEmblem.asset;
				Util.SafeInvoke(m_onClose, true, m_selectEmblem);
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					inputId =>
				{
					// Yes retries the post; any other answer leaves the list open.
					if (inputId == Dialog.Result.Yes)
					{
						RequestUpdateEmblem();
					}
				}
				);
			}
		}, string.Empty);
	}

	private void OpenPageDialog()
	{
		m_PageJumpDialog.gameObject.TrySetActive(true);
		m_PageJumpDialog.Open(m_PageNow + 1, m_PageMax, (bool isOK, int jumpPage) =>
		{
			m_PageJumpDialog.gameObject.TrySetActive(false);
			// jumpPage is 1-based; the list only rebinds when OK was pressed on a page other than
			// the current one.
			if (jumpPage - 1 != m_PageNow)
			{
				if (isOK)
				{
					m_PageNow = jumpPage - 1;
					UpdateEmblemList();
				}
			}
		});
	}

	private void OpenFilterUI()
	{
		m_FilterDialog.gameObject.TrySetActive(true);
		m_FilterDialog.Open((ConfigModel.Param.SortTypeEmblem sort, ConfigModel.Param.SortOrder order, List<ConfigModel.Param.FilterTypeEmblem> filter) =>
		{
			// The filter dialog has already written sort and filter into save data, so re-sorting
			// reads the new values; the callback arguments are not used.
			m_FilterDialog.gameObject.TrySetActive(false);

			SortEmblemList();
		});
	}

	private void OpenHelpPage()
	{
		string url = GlobalDataManager.NotificationUrl_EmblemHelp;
		Singleton<NotificationManager>.I.Open(url, null);
	}

	private void OnButton(GameObject obj)
	{
		// Dispatches on the pressed button's GameObject name; unknown names do nothing.
		switch (obj.name)
		{
			case "Button Close":
				{
					Util.SafeInvoke(m_onClose, false, null);
				}
				break;
			case "Button OK":
				{
					RequestUpdateEmblem();
				}
				break;
			case "Button R":
				{
					ChangeNextEmblemList();
				}
				break;
			case "Button L":
				{
					ChangePrevEmblemList();
				}
				break;
			case "Button Page":
				{
					OpenPageDialog();
				}
				break;
			case "Button Filter":
				{
					OpenFilterUI();
				}
				break;
			case "Button Help":
				{
					OpenHelpPage();
				}
				break;
		}
	}
}
