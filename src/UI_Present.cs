/*
 * Drives a paged present box: it fetches one page of presents from the server, builds one list
 * item per present, and lets the player receive a single present, every present on the page, or a
 * hand-picked set. Filter and sort settings are restored from the shared save data on open, sent
 * with each list request, and saved again when the filter dialog reports a change. A successful
 * receive merges the reward data into the global player, shows a result dialog, reloads the full
 * deck data, and then requests the list again. Every failed request goes through the same retry
 * dialog, and choosing No there leaves for the fatal scene.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using App;
using App.Network;

public class UI_Present : MonoBehaviour
{
	/// <summary>
	/// Batch receive of the whole page versus receive of a picked set; Max is only the count used
	/// to cycle between the two.
	/// </summary>
	public enum Mode
	{
		Receive = 0,        // 一括受取り.
		SelectReceive = 1,	// 選択受取り.
		Max
	}
	[SerializeField] private UIPanel m_PresentList = null;
	[SerializeField] private UILabel m_LabelNotFound = null;
	[SerializeField] private UILabel m_LabelPage = null;
	[SerializeField] private UILabel m_LabelPageTotal = null;
	[SerializeField] private UIButton m_ButtonPageP = null;
	[SerializeField] private UIButton m_ButtonPageM = null;
	[SerializeField] private UIButton m_ButtonReceiveAll = null;
	[SerializeField] private UIButton m_ButtonSelect = null;
	[SerializeField] private UISprite m_SpriteReceiveAll = null;
	[SerializeField] private UILabel m_LabelCount = null;

	[SerializeField] private UIButton m_modeChangeButton = null;
	[SerializeField] private UILabel m_LabelChangeSelect = null;
	[SerializeField] private UILabel m_LabelChangeReceive = null;

	[SerializeField] private UI_PresentPageJump m_PageJumpDialog = null;
	[SerializeField] private UI_PresentFilter m_FilterDialog = null;
	[SerializeField] private UIButton m_FilterButton = null;
	[SerializeField] private UISprite m_FIlterButtonSprite = null;
	[SerializeField] private UILabel m_FilterButtonLabel = null;

	/// <summary>
	/// Sprite names for the filter button: the second is used while at least one filter type is
	/// hidden.
	/// </summary>
	private readonly static string FILTER_BUTTON_SPR_DEFAULT = "btn_normal";
	private readonly static string FILTER_BUTTON_SPR_FILTERED = "btn_normal3";

	/// <summary>
	/// Stored by Open and invoked by OnButton_Close; this class never hides itself.
	/// </summary>
	private Action m_OnClose = null;

	/// <summary>
	/// Presents of the current page exactly as the last list response returned them; RemovePresents
	/// also trims it after a receive.
	/// </summary>
	private List<PresentModel.Param> m_Presents = new List<PresentModel.Param>();
	/// <summary>
	/// Item views built from m_Presents; every rebuild destroys the old GameObjects before it
	/// clears the list.
	/// </summary>
	private List<UI_PresentListItem> m_PresentListItems = new List<UI_PresentListItem>();

	/// <summary>
	/// Ids of the picked presents, not the presents themselves; stays null until the first
	/// ChangeMode, which Open always reaches.
	/// </summary>
	public List<string> m_SelectPresents = null; // 選択受取っているプレゼントリスト.

	// 現在のページ番号.
	private int m_PageNow = 0;
	// 絞り込み後のプレゼント全件数.
	private int m_FilteredPresentNum = 0;

	/// <summary>
	/// Number of pages reported by the server, kept at 1 or more by the setter: a response of 0 is
	/// stored as 1, so the clamp in RequestPresentList still has the valid range 0..0.
	/// </summary>
	private int m_PageMaxImpl = 1;
	private int m_PageMax
	{
		get
		{
			return m_PageMaxImpl;
		}
		set
		{
			//プレゼント0件の場合、ページ最大は1となる.
			m_PageMaxImpl = Mathf.Max(value, 1);
		}
	}

	/// <summary>
	/// Cap enforced by SetSelectPresentList on how many ids can be picked at once.
	/// </summary>
	private int selectReceiveLimit = 20; // 選択受取り可能数.
	public int SelectReceiveLimit
	{
		get
		{
			return this.selectReceiveLimit;
		}
	}

	// モード.
	private Mode m_mode = Mode.Receive;
	public Mode CurrentMode
	{
		get
		{
			return this.m_mode;
		}
	}

	/// <summary>
	/// Both page buttons stay disabled until the first UpdateView sets them from the page counts.
	/// </summary>
	void Awake()
	{
		m_ButtonPageP.isEnabled = false;
		m_ButtonPageM.isEnabled = false;
	}

	/// <summary>
	/// Entry point: the filter dialog must be set up before Open_Impl, because the first list
	/// request reads its hidden filters and sort order.
	/// </summary>
	public void Open(Action onClose)
	{
		m_OnClose = onClose;

		m_PageJumpDialog.gameObject.TrySetActive(false);

		InitializeFilterDialog();

		Open_Impl();
	}

	/// <summary>
	/// Clears old items and asks for page 0, then resets to batch mode at once, while that request
	/// is still pending; the response later builds items with the mode set here.
	/// </summary>
	void Open_Impl()
	{
		for (int i = 0; i < m_PresentListItems.Count; i++)
		{
			UI_PresentListItem item = m_PresentListItems[i];
			GameObject.Destroy(item.gameObject);
		}
		m_PresentListItems.Clear();

		m_LabelNotFound.gameObject.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		RequestPresentList(0);
		ChangeMode(Mode.Receive);
	}

	/// <summary>
	/// Restores hidden filters and sort order from the save data; with no GlobalDataManager the
	/// filter button is hidden and defaults are used.
	/// </summary>
	private void InitializeFilterDialog()
	{
		m_FilterDialog.gameObject.SetActive(false);

		if (!Singleton<GlobalDataManager>.IsValid())
		{
			InitializeFilterDialogDefault();
			return;
		}

		var hideFilters = PresentModel.StringToFilterTypes(Singleton<GlobalDataManager>.I.m_CommonSaveData.GetPresentBoxHideFiltersString());
		var obtainOnlyFilter = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetPresentBoxFiltersString();

		// Filter data saved in the older format lists types to show rather than to hide. It is
		// turned into the hide list: shown types plus every type with a value of 15 or more are
		// taken out of the hidden set, and the old entry is then erased so this runs only once.
		if (!string.IsNullOrEmpty(obtainOnlyFilter))
		{
			// ローカルのセーブデータに以前の方式で保存された絞り込みデータがあったら、
			// 非表示データ設定に上書きすることで、それ以外の絞り込みをなくして対応する.
			var typeArr = PresentModel.GetAllFilters();
			var onlyShowTypes = typeArr.Where(t => (int)t >= 15);
			var showTypes = PresentModel.StringToFilterTypes(obtainOnlyFilter).Union(onlyShowTypes);
			hideFilters = hideFilters.Except(showTypes).ToArray();

			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetPresentBoxFiltersString(string.Empty);
		}

		int sortOrder = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetPresentBoxSortOrder();

		m_FilterDialog.SetHideFilterAndSortOrder(hideFilters, (PresentModel.Param.SortOrder)sortOrder);

		UpdateFilterButton();
	}

	private void InitializeFilterDialogDefault()
	{
		m_FilterButton.gameObject.TrySetActive(false);

		m_FilterDialog.SetHideFilterAndSortOrder(null, PresentModel.Param.SortOrder.Desc);

		UpdateFilterButton();
	}

	/// <summary>
	/// The button's look and label depend only on whether the hidden-filter array is non-empty, not
	/// on the sort order.
	/// </summary>
	private void UpdateFilterButton()
	{
		bool isFiltered = m_FilterDialog.CurrentHideFilters().Length > 0;
		m_FIlterButtonSprite.spriteName = isFiltered ? FILTER_BUTTON_SPR_FILTERED : FILTER_BUTTON_SPR_DEFAULT;
		m_FilterButtonLabel.text = Singleton<MessageManager>.I.GetMessage(isFiltered ? Message.Common_msg.SYS_PRESENT_FILTER_ON : Message.Common_msg.SYS_PRESENT_FILTER_OFF);
	}

	/// <summary>
	/// Rebuilds the whole page from m_Presents. True resets the scroll position; false only removes
	/// leftover SpringPanel components so that a running scroll animation stops.
	/// </summary>
	private void UpdateView(bool bReposition)
	{
		// スクロールバーリセット.
		if (bReposition)
		{
			Util.ClearPanelScroll(m_PresentList, Vector3.zero);
		}
		else
		{
			var springPanels = m_PresentList.GetComponents<SpringPanel>();
			for (int i = 0, end = springPanels.Length; i < end; ++i)
			{
				GameObject.Destroy(springPanels[i]);
			}
		}

		for (int i = 0; i < m_PresentListItems.Count; i++)
		{
			UI_PresentListItem item = m_PresentListItems[i];
			GameObject.Destroy(item.gameObject);
		}
		m_PresentListItems.Clear();

		// The not-found label shows exactly when the current page has no presents.
		m_LabelNotFound.gameObject.SetActive(m_Presents.Count <= 0);

		var prefab = Resources.Load("UI/Prefabs/UI_PresentListItem");
		for (int i = 0; i < m_Presents.Count; ++i)
		{
			PresentModel.Param data = m_Presents[i];

			var obj = GameObject.Instantiate(prefab) as GameObject;
			obj.transform.parent = m_PresentList.cachedTransform;
			obj.transform.localScale = Vector3.one;
			// Items are stacked 160 units apart starting at y = 270, so the third item (i = 2)
			// sits at y = -50.
			obj.transform.localPosition = Vector3.up * 270.0f + Vector3.down * 160.0f * i;
			var item = obj.GetComponent<UI_PresentListItem>();
			m_PresentListItems.Add(item);

			item.Open(data, RequestReceivePresent, this);
			item.SetMode(m_mode);
		}

		// "#,0" groups thousands, so 12345 shows as "12,345"; the page label shows the 1-based
		// page number.
		m_LabelCount.text = string.Format("{0:#,0}", m_FilteredPresentNum);
		m_LabelPage.text = string.Format("{0:#,0} ", m_PageNow + 1).Trim();
		m_LabelPageTotal.text = string.Format("{0:#,0}", m_PageMax);

		// With m_PageMax = 3: "next" works on pages 0 and 1, and "previous" works on pages 1 and
		// 2.
		var isPageP = m_PageNow < m_PageMax - 1;
		m_ButtonPageP.collider.enabled = isPageP;
		m_ButtonPageP.isEnabled = isPageP;

		var isPageM = m_PageNow > 0;
		m_ButtonPageM.collider.enabled = isPageM;
		m_ButtonPageM.isEnabled = isPageM;
	}

	/// <summary>
	/// プレゼントを選択して受取り処理に追加する.
	/// </summary>
	/// <param name="present">選択するプレゼントデータ.</param>
	/// <param name="isAdd">追加する場合はtrue, 除く場合はfalse.</param>
	/// <returns>選択受取りリストにプレゼントを追加できた場合はtrue, 追加できない場合はfalse.</returns>
	public bool SetSelectPresentList(PresentModel.Param present, bool isAdd)
	{
		//追加しようとしており、リストが20件を超える場合は、追加せずfalseを返却する.
		bool retval = true;
		if (isAdd)
		{
			if (!m_SelectPresents.Contains(present.id))
			{
				if (m_SelectPresents.Count >= this.selectReceiveLimit)
				{
					retval = false;
				}
				else
				{
					m_SelectPresents.Add(present.id);
				}
			}
		}
		else
		{
			if (m_SelectPresents.Contains(present.id))
			{
				m_SelectPresents.Remove(present.id);
			}
		}

		return retval;
	}

	/// <summary>
	/// The page is clamped against the page count from the previous response, so with m_PageMax = 5
	/// a request for page 7 asks for page 4. The FrontalCollider flag is raised before sending and
	/// lowered only in the success path.
	/// </summary>
	void RequestPresentList(int page)
	{
		// ページ番号更新.
		m_PageNow = Mathf.Clamp(page, 0, m_PageMax - 1);

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		PresentListSendParam param = new PresentListSendParam();
		param.page = m_PageNow;
		param.filters = GetShowFilterTypeString();
		param.sortOrder = GetSortOrder();

		// The retry closure captures the page argument as it was passed, not the clamped value; a
		// retry clamps it again.
		Singleton<NetworkManager>.I.Request<PresentListSendParam, PresentListModel>(PresentListModel.URL, param, (PresentListModel ret) =>
		{
			if (ret.Error != Error.None)
			{
				//何らかの理由でリクエスト失敗
				ReRequest(ret, () => RequestPresentList(page));
			}
			else
			{
				// The page's presents, the player's total present count, the filtered count and
				// the page count all come from this one response.
				m_Presents = ret.result.presents;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.userPresentNum;
				m_FilteredPresentNum = ret.result.filteredPresentNum;
				m_PageMax = ret.result.pageNumMax;

				if (Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}

				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				UpdateView(true);
			}
		}, string.Empty);
	}

	/// <summary>
	/// プレゼント一覧に表示する条件のtype値文字列を取得する.
	/// </summary>
	/// <returns>type値文字列.</returns>
	string GetShowFilterTypeString()
	{
		// The server receives the types to show: every filter type except the hidden ones, so an
		// empty hide list sends all types.
		var allFilterTypes = PresentModel.GetAllFilters();
		var currentHideFilters = m_FilterDialog.CurrentHideFilters();
		var filterTypes = allFilterTypes.Except(currentHideFilters).ToArray();

		return PresentModel.FilterTypesToString(filterTypes);
	}

	/// <summary>
	/// プレゼント一覧のソート順を取得する.
	/// </summary>
	/// <returns>ソート順を表す整数値.</returns>
	int GetSortOrder()
	{
		// Falls back to the value 1 when no filter dialog is assigned; otherwise it uses the
		// dialog's current order.
		if (m_FilterDialog == null)
		{
			return 1;
		}
		else
		{
			return (int)m_FilterDialog.CurrentSortOrder();
		}
	}

	/// <summary>
	/// 一つのプレゼントを受け取るリクエスト（ボタン押下など）.
	/// </summary>
	/// <param name="item">受け取るプレゼントのItem.</param>
	void RequestReceivePresent(UI_PresentListItem item)
	{
		// Receiving a single item happens only in batch mode; in select mode the item's press has
		// no effect here.
		switch (m_mode)
		{
			case Mode.Receive:
			{
				RequestReceivePresent(item.m_PresentData);
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// シングルプレゼントを受け取るリクエスト.
	/// </summary>
	/// <param name="present">受け取るプレゼントのデータ.</param>
	void RequestReceivePresent(PresentModel.Param present)
	{
		List<PresentModel.Param> params_ = new List<PresentModel.Param>();
		params_.Add(present);

		RequestReceivePresent(params_);
	}

	/// <summary>
	/// プレゼント受取りリクエスト.
	/// </summary>
	/// <param name="presents">プレゼント受取りPresentParamのリスト</param>
	void RequestReceivePresent(List<PresentModel.Param> presents)
	{
		// The ids are copied into sendParam before the request, so later changes to the presents
		// list (RemovePresents, or a Clear of the picked list) do not change what was sent.
		PresentReceiveSendParam sendParam = new PresentReceiveSendParam();
		for (int i = 0; i < presents.Count; i++)
		{
			PresentModel.Param present = presents[i];
			sendParam.ids.Add(present.id);
		}
		Action<PresentReceiveModel> callback = (PresentReceiveModel ret) =>
		{
			if (ret.Error != Error.None)
			{
				//何らかの理由でリクエスト失敗
				ReRequest(ret, () => RequestReceivePresent(presents));
			}
			else
			{
				// Status and addParameter are replaced, while the stock lists and the units of
				// every deck are appended to; RequestDeckAllList later replaces these with the
				// full data from the server.
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
				Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(ret.result.userCards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.userWeapons);
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories.AddRange(ret.result.userAccessories);
				Singleton<GlobalDataManager>.I.m_Player.stockFragments.AddRange(ret.result.userFragments);

				for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.decks.Count; i++)
				{
					DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks[i];
					deck.units.AddRange(ret.result.units);
				}

				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				if (ret.result.footerData != null)
				{
					Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
				}

				if (Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
				}
				
				//任務情報更新
				if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.gameObject.activeSelf)
				{
					Singleton<TownManager>.I.UpdateTownInfo();
				}

				string message = string.Empty;
				int presentsCount = ret.result.receivePresentNum;
				message = PresentReceiveDialog(ret);

				Singleton<SoundManager>.I.Play(SoundManager.SE.get2);

				// The dialog returns at once, so RemovePresents below runs before the player
				// closes it. The deck reload and the new list request happen only after the dialog
				// is closed.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, inputId =>
				{
					RequestDeckAllList(() =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// 受け取ったプレゼントの数が今のページに表示していた数以上であれば前ページへ戻す
						if (m_PresentListItems.Count <= presentsCount && m_PageNow > 0)
						{
							m_PageNow--;
						}
						RequestPresentList(m_PageNow);
					});
				}, false);
				RemovePresents(sendParam.ids);
			}

		};

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(PresentReceiveModel.URL, sendParam
			, callback, string.Empty);
	}

	/// <summary>
	/// プレゼント受取りリクエスト.
	/// </summary>
	/// <param name="presents">プレゼント一覧.</param>
	void RequestReceivePresent(List<string> presents)
	{
		PresentReceiveSendParam sendParam = new PresentReceiveSendParam();
		for (int i = 0; i < presents.Count; i++)
		{
			sendParam.ids.Add(presents[i]);
		}
		Action<PresentReceiveModel> callback = (PresentReceiveModel ret) =>
		{
			if (ret.Error != Error.None)
			{
				//何らかの理由でリクエスト失敗
				ReRequest(ret, () => RequestReceivePresent(presents));
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
				Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(ret.result.userCards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.userWeapons);
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories.AddRange(ret.result.userAccessories);
				Singleton<GlobalDataManager>.I.m_Player.stockFragments.AddRange(ret.result.userFragments);

				for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.decks.Count; i++)
				{
					DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks[i];
					deck.units.AddRange(ret.result.units);
				}

				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				if (ret.result.footerData != null)
				{
					Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
				}

				if (Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
				}
				
				//任務情報更新
				if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.gameObject.activeSelf)
				{
					Singleton<TownManager>.I.UpdateTownInfo();
				}

				string message = string.Empty;
				int presentsCount = ret.result.receivePresentNum;
				message = PresentReceiveDialog(ret);

				Singleton<SoundManager>.I.Play(SoundManager.SE.get2);

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, inputId =>
				{
					RequestDeckAllList(() =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// 受け取ったプレゼントの数が今のページに表示していた数以上であれば前ページへ戻す
						if (m_PresentListItems.Count <= presentsCount && m_PageNow > 0)
						{
							m_PageNow--;
						}
						RequestPresentList(m_PageNow);
					});
				}, false);
				RemovePresents(sendParam.ids);
			}

		};

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(PresentReceiveModel.URL, sendParam
			, callback, string.Empty);
	}

	/// <summary>
	/// プレゼント受け取り結果のダイアログに表示する文言.
	/// </summary>
	/// <param name="ret">プレゼント受取りモデル.</param>
	/// <returns>表示する文言.</returns>
	string PresentReceiveDialog(PresentReceiveModel ret)
	{
		// プレゼント受取数.
		int receivePresentNum = ret.result.receivePresentNum;

		// 受取してないプレゼントがなくなる場合
		if (receivePresentNum <= 0)
		{
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE);
		}

		int convertJewelNum = ret.result.convertJewel.Count;
		int convertItemNum = ret.result.convertItem.Count;

		// 変換もしたアイテムがない場合(変換アイテムがアイテム)
		if (convertJewelNum <= 0 && convertItemNum <= 0)
		{
			return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_RESULT_RECEIVE),
								 receivePresentNum);
		}
		else
		{
			// 変換アイテムがあった場合はそれぞれのメッセージを表示する(変換アイテムが2種類->3行表示する必要があるのでStringBuilderで)
			if (convertItemNum > 0)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_RESULT_RECEIVE),
												 receivePresentNum));
				builder.AppendLine();
				builder.AppendLine(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CHANGE_MULTIPLE_TITLE));
				var fixFromItemMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CHANGE_MULTIPLE);
				for (int i = 0; i < convertItemNum; i++)
				{
					PresentReceiveModel.ConvertInfo info = ret.result.convertItem[i];
					builder.AppendLine(string.Format(fixFromItemMessage, info.fromItemName, info.toItemName));
				}

				return builder.ToString();
			}
			else
			{
				// A single jewel conversion fills its name and amount into one format; otherwise
				// all names are joined with newlines and the amounts are summed.
				if(convertJewelNum == 1)
				{
					ConvertJewelModel.Param convertJewel = ret.result.convertJewel[0];

					return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CHANGE_ONLY_JEWEL_RESULT_RECEIVE), convertJewel.name, convertJewel.num);
				}
				else
				{
					// アイテムからジュエルへ変換した場合（変換後が1つのため１行分のスペースをあける）.
					string jewelNames = string.Empty;
					int totalItemNum = 0;	// ジュエル変換した総数.

					// Example: jewels A×3 and B×5 give "A\nB\n" plus an extra "\n", with a total
					// of 8.
					for (int i = 0; i < convertJewelNum; i++)
					{
						jewelNames += ret.result.convertJewel[i].name + "\n";
						totalItemNum += ret.result.convertJewel[i].num;
					}

					//1行分のスペースを追加する.
					jewelNames = jewelNames + "\n";

					return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CHANGE_JEWEL_RESULT_RECEIVE),
											jewelNames,
											totalItemNum);
				}
			}
		}
	}

	/// <summary>
	/// 受け取ったプレゼントの削除.
	/// </summary>
	/// <param name="ids">プレゼント一覧.</param>
	void RemovePresents(List<string> ids)
	{
		// Removes only the first entry with a matching id in m_Presents, one per id; an id that is
		// not found is skipped. The picked ids are cleared in every case.
		for (int i = 0; i < ids.Count; i++)
		{
			string id = ids[i];
			for (int j = 0; j < m_Presents.Count; j++)
			{
				if (m_Presents[j].id == id)
				{
					m_Presents.RemoveAt(j);
					break;
				}
			}
		}
		m_SelectPresents.Clear();
	}

	/// <summary>
	/// デッキデータ一括取得リクエスト.
	/// </summary>
	/// <param name="onComplete">正常に動作した際に実行するメソッド.</param>
	void RequestDeckAllList(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL, (DeckAllListModel ret) =>
		{
			if (ret.Error != Error.None)
			{
				//何らかの理由でリクエスト失敗
				ReRequest(ret, () => RequestDeckAllList(onComplete));
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
				Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				onComplete();
			}
		}, string.Empty);
	}

	/// <summary>
	/// リクエストエラー時の再リクエスト処理.
	/// </summary>
	/// <param name="ret">リクエストモデル.</param>
	/// <param name="onRequest">リクエスト処理.</param>
	void ReRequest(BaseModel ret, Action onRequest)
	{
		// The error itself is shown in a Yes/No dialog: Yes runs the same request again, and any
		// other answer changes to the fatal out-game scene.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result inputId) =>
		{
			if (inputId == Dialog.Result.Yes)
			{
				onRequest();
			}
			else
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}

	public void OnButton_Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	// 全て受取るボタン
	public void OnButton_ReceiveAll()
	{
		// Batch mode confirms and receives everything in m_Presents; select mode confirms and
		// receives the picked ids. When the chosen list is empty, no dialog opens.
		switch (m_mode)
		{
			case Mode.Receive:
			{
				if (m_Presents.Count > 0)
				{
					string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CONFIRM_RECEIVE_BATCH), m_Presents.Count);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestReceivePresent(m_Presents);
						}
					}, false);
				}
				break;
			}
			case Mode.SelectReceive:
			{
				if (m_SelectPresents.Count > 0)
				{
					string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CONFIRM_RECEIVE_BATCH), m_SelectPresents.Count);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message , (sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestReceivePresent(m_SelectPresents);
						}
					}, false);
				}
				break;
			}
			default:
				break;
		}
	}

	// ページ+1ボタン.
	public void OnButton_PagePlus()
	{
		RequestPresentList(m_PageNow + 1);
	}

	// ページ-1ボタン.
	public void OnButton_PageMinus()
	{
		RequestPresentList(m_PageNow - 1);
	}

	// ページ移動ボタン.
	public void OnButton_PageJump()
	{
		m_PageJumpDialog.gameObject.TrySetActive(true);
		// The dialog works with 1-based pages, hence the +1 and -1. Picking the current page
		// closes the dialog without a request, whether or not OK was pressed.
		m_PageJumpDialog.Open(m_PageNow + 1, m_PageMax, (isOK, jumpPage) =>
		{
			m_PageJumpDialog.gameObject.TrySetActive(false);
			if (jumpPage - 1 == m_PageNow)
			{
				return;
			}
			if (isOK)
			{
				RequestPresentList(jumpPage - 1);
			}
		});
	}

	// フィルターボタン
	public void OnButton_Filter()
	{
		// Only a reported change saves the hidden filters and sort order, updates the button, and
		// reloads from page 0.
		m_FilterDialog.Open((isChange) =>
		{
			if (!isChange)
			{
				return;
			}

			string hideFilterTypes = PresentModel.FilterTypesToString(m_FilterDialog.CurrentHideFilters());
			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetPresentBoxHideFiltersString(hideFilterTypes);

			int sortOrder = (int)m_FilterDialog.CurrentSortOrder();
			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetPresentBoxSortOrder(sortOrder);

			UpdateFilterButton();

			RequestPresentList(0);
		});
	}

	// 注意事項ボタン
	public void OnButton_Warning()
	{
		Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Present, null);
	}

	// モード変更ボタン
	public void OnButton_ChangeMode()
	{
		// Steps to the next mode and wraps around at Max: Receive → SelectReceive → Receive.
		ChangeMode((Mode)(((int)m_mode + 1) % (int)Mode.Max));
	}

	// モード変更
	private void ChangeMode(Mode mode)
	{
		m_mode = mode;
		switch (mode)
		{
			case Mode.Receive:
			{
				m_ButtonReceiveAll.gameObject.SetActive(true);
				m_LabelChangeSelect.gameObject.SetActive(true);
				m_ButtonSelect.gameObject.SetActive(false);
				m_LabelChangeReceive.gameObject.SetActive(false);
			}
			break;

			case Mode.SelectReceive:
			{
				m_ButtonReceiveAll.gameObject.SetActive(false);
				m_LabelChangeSelect.gameObject.SetActive(false);
				m_ButtonSelect.gameObject.SetActive(true);
				m_LabelChangeReceive.gameObject.SetActive(true);
			}
			break;
		}

		//リストの内容をクリアする.
		if (m_SelectPresents == null)
		{
			m_SelectPresents = new List<string>();
		}
		else
		{
			m_SelectPresents.Clear();
		}

		// プレゼントリストの表示Obj全てのモード変更を行う.
		for (int i = 0; i < m_PresentListItems.Count; i++)
		{
			UI_PresentListItem item = m_PresentListItems[i];
			item.SetMode(m_mode);
		}
	}
}
