/*
 * Shows one page of the trading card album. On opening it loads the background, fetches the page
 * through TradingCardHelper.Network, preloads its thumbnails and then builds one icon per card
 * plus the paging, collection and sort labels. The page buttons, the jump dialog and the sort
 * dialog all go through RequestTradingCardList and then SetupMenu, so the reply stored in
 * m_TradingCardList drives the page numbers and icons. Tapping an unlocked icon fetches its
 * detail, opens UI_TradingCardDetail and hides the album anchor until that view closes.
 */
using System;
using System.Collections.Generic;
using MonsterBookExtension;
using UnityEngine;

public class UI_TradingCardAlbum : UIController {
	[SerializeField] UIGrid m_Grid;
	[SerializeField] Transform m_Anchor;
	[SerializeField] UILabel m_PageLabel;
	[SerializeField] UILabel m_CollectionNumLabel;
	[SerializeField] UILabel m_SortLabel;
	[SerializeField] UIButton m_LeftButton;
	[SerializeField] UIButton m_RightButton;
	[SerializeField] UITexture m_BG;
	[SerializeField] UIButton m_HelpButton;
	[SerializeField] UIButton m_BackButton;
	private UI_TradingCardDetail m_TradingCardDetail;
	private UI_MonsterBookJumpDialog m_MonsterBookJumpDialog;
	private UI_TradingCardAlbumSortList m_TradingCardAlbumSortList;
	private TradingCardListModel.Param m_TradingCardList = new TradingCardListModel.Param();
	private List<UI_TradingCardAlbumIcon> m_TradingCardAlbumIconList = new List<UI_TradingCardAlbumIcon>(25);
	/// <summary>
	/// These are set elsewhere before the album opens. OnButtonReturn checks isFromTown first, then
	/// summonQuestId, then eventLocationId, and resets the one it used.
	/// </summary>
	public static bool isFromTown = false;
	public static int summonQuestId = -1;
	public static int eventLocationId = -1;

	// ============================================
	// Default

	public override void Open(Action<bool> onComplete) {
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);

		m_MonsterBookJumpDialog = UI_Util.CreateUI<UI_MonsterBookJumpDialog>(Singleton<UIManager>.I.SystemGUIParent.transform);
		m_TradingCardAlbumSortList = UI_Util.CreateUI<UI_TradingCardAlbumSortList>(Singleton<UIManager>.I.SystemGUIParent.transform, "TradingCard/UI_TradingCardAlbumSortList");

		// The order is fixed: background, then a forced fetch of the current page, then the menu,
		// which reports true to onComplete. The force flag lets the default page through the
		// equal-page check.
		SetupBgData(() => {
				RequestTradingCardList(m_TradingCardList.page, () => {
						SetupMenu(onComplete);
					}, true);
			});
	}

	public override void Close() {
		if (m_TradingCardDetail != null) {
			ObjectReleaser.Release(m_TradingCardDetail);
		}
		ObjectReleaser.Release(m_MonsterBookJumpDialog);
		ObjectReleaser.Release(m_TradingCardAlbumSortList);

		m_TradingCardAlbumIconList.DestroyAndClear();

		Singleton<ResourceManager>.I.Unload(AssetModel.TradingCard.GetBGImagePath(), this);
	}

	// ============================================
	// Setup

	private void SetupMenu(Action<bool> onComplete) {
		SetupIcons();

		// The page is zero-based in the reply but shown one-based: page 0 with maxPage 4 reads as
		// 1 and 4.
		m_PageLabel.text = Message.Common_msg.MONSTER_BOOK_PAGEING.GetMessage(m_TradingCardList.page + 1, m_TradingCardList.maxPage.Natural());
		m_CollectionNumLabel.text = Message.Common_msg.MONSTER_BOOK_PAGEING.GetMessage(m_TradingCardList.num, m_TradingCardList.maxNum);

		m_SortLabel.text = Message.Common_msg.TRADING_CARD_SORT_LABEL.GetMessage();

		m_LeftButton.isEnabled = m_TradingCardList.page > 0;
		// With maxPage 3, page 2 disables the right button and page 0 disables the left one.
		m_RightButton.isEnabled = m_TradingCardList.page < (m_TradingCardList.maxPage - 1);
		m_HelpButton.gameObject.SetActive(!string.IsNullOrEmpty(m_TradingCardList.helpNewsUrl));

		Util.SafeInvoke(onComplete, true);
	}

	private void SetupIcons() {
		m_TradingCardAlbumIconList.DestroyImmediateAndClear();

		foreach (var info in m_TradingCardList.tradingCards) {
			var tradingCardIcon = UI_Util.CreateUI<UI_TradingCardAlbumIcon>( m_Grid.transform, "TradingCard/UI_TradingCardAlbumIcon");
			// Locked cards get no tap, so only unlocked ones can open the detail view.
			tradingCardIcon.SetTapEnable(!info.IsLock());
			tradingCardIcon.SetInfo(info);
			tradingCardIcon.SetTapHandler(OnTapIcon);
			tradingCardIcon.SetNewIcon(info.IsNew());
			m_TradingCardAlbumIconList.Add(tradingCardIcon);
		}

		m_Grid.Reposition();
	}

	private void SetupBgData(Action onComplete) {
		Singleton<ResourceManager>.I.LoadAsyncRequest(AssetModel.TradingCard.GetBGImagePath(), this, (AssetModel asset) => {
				m_BG.mainTexture = asset.asset as Texture2D;
				onComplete.SafeInvoke();
			});
	}

	// ============================================
	// System

	private void RequestTradingCardList(int page, Action onComplete, bool force = false) {
		// Clamps to the last reported page. With maxPage 5, Next from page 4 asks for 5, which
		// clamps to 4 and equals the current page. Unforced, the method then returns without a
		// request and without calling onComplete, so the menu stays as it is.
		page = Mathf.Clamp(page, 0, m_TradingCardList.maxPage.Natural() - 1);
		if (page == m_TradingCardList.page && !force) {
			return;
		}
		TradingCardHelper.Network.TradingCardList(page, (ret) => {
				// Raised again after the helper lowered it, so it stays up while the page's
				// thumbnails load.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

				// The reply replaces the whole model, so SetupMenu then reads the new page, counts
				// and help address.
				m_TradingCardList = ret.result;
				Singleton<ResourceManager>.I.LoadAsyncRequest(ret.result.tradingCards.GetThumbnailAssetsPath(), this, (AssetsModel assets) => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						onComplete.SafeInvoke();
					});
			});
	}

	// ============================================
	// Callback

	private void OnTapIcon(UI_TradingCardAlbumIcon tradingCardIcon) {
		TradingCardListModel.TradingCardInfo info = tradingCardIcon.GetInfo();
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		TradingCardHelper.Network.TradingCardDetail(info, (ret) => {
				// 戻ってきた時にアンカーがすでにDestroyされているのは、遷移総崩れが怒っているため、対策を入れておく
				if (m_Anchor == null) {
					return;
				}
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				tradingCardIcon.SetNewIcon(false);
				m_TradingCardDetail = UI_Util.CreateUI<UI_TradingCardDetail>(Singleton<UIManager>.I.SystemGUIParent.transform, "TradingCard/UI_TradingCardDetail");
				m_TradingCardDetail.SetCloseHandler(OnCloseDetailUI);
				m_TradingCardDetail.SetInfo(ret.result);
				m_TradingCardDetail.Setup();
				m_Anchor.gameObject.SetActive(false);
			});
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
	}

	/// <summary>
	/// Shows the album again and releases the detail view, and the next tap creates a new one.
	/// </summary>
	private void OnCloseDetailUI(UI_TradingCardDetail detailUI) {
		m_Anchor.gameObject.SetActive(true);
		ObjectReleaser.Release(m_TradingCardDetail);
	}

	private void OnCloseSortDialog(ConfigModel.Param.SortTypeTradingCardAlbum sortType, ConfigModel.Param.SortOrder sortOrder) {
		Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardAlbumType = sortType;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardAlbumOrder = sortOrder;
		// The sort is saved first because TradingCardHelper reads it from save data. The fetch is
		// forced because the page number is unchanged and would otherwise be skipped.
		RequestTradingCardList(m_TradingCardList.page, () => {
				SetupMenu(null);
			}, true);
	}

	// ============================================
	// ButtonCallback

	private void OnButtonNext(GameObject gameObject) {
		RequestTradingCardList(m_TradingCardList.page + 1, () => {
				SetupMenu(null);
			});
	}

	private void OnButtonPrev(GameObject gameObject) {
		RequestTradingCardList(m_TradingCardList.page - 1, () => {
				SetupMenu(null);
			});
	}

	private void OnButtonJump(GameObject gameObject) {
		// The chosen page still passes through RequestTradingCardList's clamp and equal-page
		// check.
		m_MonsterBookJumpDialog.Setup(m_TradingCardList.page, m_TradingCardList.maxPage, (selectPage) => {
				RequestTradingCardList(selectPage, () => {
						SetupMenu(null);
					});
			});
	}

	private void OnButtonSort(GameObject gameObject) {
		m_TradingCardAlbumSortList.SetSortType(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardAlbumType);
		m_TradingCardAlbumSortList.SetSortOrder(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardAlbumOrder);
		m_TradingCardAlbumSortList.SetCloseHandler(OnCloseSortDialog);
		m_TradingCardAlbumSortList.Setup();
	}

	private void OnButtonHelp(GameObject gameObject) {
		// The help address is relative and is joined to the app host. SetupMenu shows this button
		// only when the address is non-empty.
		Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + m_TradingCardList.helpNewsUrl);
	}

	private void OnButtonReturn(GameObject gameObject) {
		if (isFromTown) {
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town, true);

			isFromTown = false;
			return;
		}
		if (summonQuestId > 0) {
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.SummonBattle, true);
			summonQuestId = -1;
			return;
		}
		if (eventLocationId > 0) {
			Singleton<OutGameManager>.I.ChangeSceneToEventLocation(eventLocationId);
			eventLocationId = -1;
			return;
		}
		// With no origin flag set, the album returns to the area scene.
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
	}
}
