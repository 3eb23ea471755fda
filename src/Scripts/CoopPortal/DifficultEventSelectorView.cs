/*
 * Extends the difficulty list screen for event locations: after the base view builds the title,
 * difficulty list and extra buttons, Show adds a help button, a location background, raid boss
 * status with its reward dialog, a campaign stamp, an event status message, a trade shop button
 * and a passive item button. Most steps are asynchronous resource loads; Show waits on each
 * through an isFinished flag set by the step's completion callback, so every path in those helpers
 * must invoke onComplete or Show never finishes. Hide and OnDestroy tear down what Show created,
 * and this view is passed as owner to every load request so OnDestroy can unload them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
	public class DifficultEventSelectorView : DifficultSelectorView
	{
		public const string ASSET_PATH = "UI/Prefabs/Coop/DifficultEventSelectorView";

		[SerializeField]
		UIButton m_HelpButton;

		[SerializeField]
		UISprite m_HelpSprite;

		[SerializeField]
		UITexture m_HelpTexture;

		[SerializeField]
		GameObject m_LocationBGRoot;

		[SerializeField]
		UITexture[] m_LocationBGTextures;


		/// <summary>
		/// Relative help URL from the last Show; empty means no help, which keeps the button hidden
		/// and makes OnButtonHelp do nothing.
		/// </summary>
		string					m_HelpURL = string.Empty;
		/// <summary>
		/// Target that the location prefab's BGCamera renders into; replaced on each prefab-mode
		/// background load and destroyed in Hide and OnDestroy.
		/// </summary>
		RenderTexture			m_renderTexture;
		/// <summary>
		/// Instance of the 3D location prefab, parented under the OutGameManager singleton rather
		/// than under this view, so it is destroyed explicitly in Hide and OnDestroy.
		/// </summary>
		GameObject				m_locationPrefab;
		/// <summary>
		/// Boss status panel, present only when the location has valid raid boss data and creation
		/// returned a view.
		/// </summary>
		RaidStatusView			m_RaidStatusView;
		GameObject				m_CampaignStamp;
		UI_EventBoardQuestTicketWindow	m_EventMessage;
		UI_EventActionButton	m_TradeShopShowingButton;
		UI_PassiveItemListLocationButton m_PassiveItemShowingButton;

		// ==============================================
		// DifficultSelectorViewAssetInterface
		// ==============================================
		public override IEnumerator Show(object param)
		{
			// 背景を非表示にしておく
			m_LocationBGRoot.SetActive(false);


			// Show accepts only a LocationModel; anything else ends the coroutine before the base
			// view runs, leaving only the background root hidden.
			LocationModel location = param as LocationModel;
			if (location == null)
			{
				yield break;
			}

			// 親のビュー表示
			yield return StartCoroutine( base.Show(param) );

			// ヘルプボタン
			{
				// The help step goes first and blocks until SetupHelpButton reports completion,
				// whether or not an icon had to be loaded.
				bool isFinished = false;
				SetupHelpButton(location, () => {
					isFinished = true;
				});
				while (!isFinished) yield return null;	// 完了待ち
			}

			// ロケーション背景
			{
				// Background loading is awaited the same way; every failure path still fires the
				// callback, so Show continues with the background root left hidden.
				bool isFinished = false;
				LoadAndSetupLocationBG(location, () => {
					isFinished = true;
				});
				while (!isFinished) yield return null;	// 完了待ち
			}


			// ボス情報
			System.Action raidRewardAct = () => {
				// 報酬の設定 ボス情報がないとボスに勝てず報酬が取れないのでこの中で
				if (location.Event.HasRaidReward())
				{
					// The dialog opens on this view's parent transform, and its callback clears
					// the stored raid reward through ClearRaidReward.
					UI_RewardItemsDialog.LoadAndShow(transform.parent, location.Event.GetRaidRewardData(), () => {
						// 報酬を閲覧したら削除
						location.Event.ClearRaidReward();
					});
				}
			};

			// The reward action depends on the boss: with valid status data it is handed to the
			// status view as the action for its destroy act, otherwise it runs at once below. In
			// both cases the dialog appears only if HasRaidReward is true.
			EventRaidBossData raidBossData = location.GetRaidBossData();
			if ((raidBossData != null) && (raidBossData.IsValidStatusData()))
			{
				// ボス外形作成（データがないと出しようがない）
				CreateRaidStatusView();
				// ボス情報のセットアップ
				{
					// Only the status view's own setup (onComplete) is awaited; the reward action
					// is passed separately and may run later.
					bool isFinished = false;
					SetupRaidBossData(raidBossData, ()=>{
						isFinished = true;
					}, raidRewardAct);
					while (!isFinished) yield return null;	// 完了待ち
				}
			}
			else
			{
				raidRewardAct();	// 表示しない場合実行
			}

			// キャンペーンスタンプ
			SetupCampaignStamp( location.DifficultCampaignStampPath );

			// 状態文章
			global::LocationModel.EventStatusParam eventStatus = location.EventResourceData;
			// The campaign stamp requested just above is not awaited and appears whenever its load
			// finishes. The status message window is created only when the location carries event
			// resource data.
			if (eventStatus != null)
			{
				SetupEventMessage( eventStatus );
			}

			// トレードショップボタン
			SetupTradeShopButton( location.EventTradeShop );

			// パッシブアイテム
			yield return StartCoroutine( LoadAndSetupPassiveItemButton(location.PassiveItemInfo) );
		}

		/// <summary>
		/// Runs the base Hide first, which hides the title, list and extra root and clears list
		/// items and additional buttons, then destroys what this subclass created. The event
		/// message window is not destroyed here; the next SetupEventMessage replaces it.
		/// </summary>
		public override IEnumerator Hide()
		{
			yield return StartCoroutine (base.Hide ());
			m_LocationBGRoot.SetActive(false);

			m_HelpButton.gameObject.SetActive(false);

			if (m_RaidStatusView != null) {
				GameObject.Destroy (m_RaidStatusView.gameObject);
				m_RaidStatusView = null;
			}


			if (m_CampaignStamp != null)
			{
				GameObject.Destroy( m_CampaignStamp );
				m_CampaignStamp = null;
			}

			// The render texture and prefab keep their references after Destroy; Unity's boolean
			// test treats destroyed objects as false, so later checks here and in OnDestroy skip
			// them.
			if (m_renderTexture) {
				GameObject.Destroy (m_renderTexture);
			}

			if (m_locationPrefab) {
				GameObject.Destroy (m_locationPrefab);
			}
			ClearTradeShopButton();
			ClearPassiveItemButton();
		}



		// 全てのビューでヘルプボタンを同じように扱いたいので
		// ここで特殊処理
		void SetupHelpButton(LocationModel location, System.Action onComplete)
		{
			// The URL is stored for OnButtonHelp; the button is hidden until the outcome is known
			// and stays hidden when no URL is set.
			m_HelpURL = location.HelpURL;

			m_HelpButton.gameObject.SetActive(false);

			if (!string.IsNullOrEmpty(m_HelpURL))
			{
				LoadAndSetupHelpButtonImage(location, onComplete);
			}
			else
			{
				Util.SafeInvoke(onComplete);
			}
		}

		/// <summary>
		/// Chooses between the default sprite and a loaded icon texture: with no icon name the
		/// sprite is shown at once; otherwise the texture is enabled before loading and, if the
		/// load returns no asset, the sprite is restored. The button becomes visible in each case,
		/// and onComplete runs once from whichever path finishes.
		/// </summary>
		void LoadAndSetupHelpButtonImage(LocationModel location, System.Action onComplete)
		{
			if (string.IsNullOrEmpty(location.HelpIconName))
			{
				m_HelpButton.gameObject.SetActive(true);

				m_HelpTexture.enabled = false;
				m_HelpSprite.enabled = true;

				Util.SafeInvoke(onComplete);

				return;
			}

			m_HelpTexture.enabled = true;
			m_HelpSprite.enabled = false;

			string path = location.GetHelpIconImagePath();

			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
			{
				if ( (asset == null) || (asset.asset == null) ) {
					m_HelpButton.gameObject.SetActive(true);

					m_HelpTexture.enabled = false;
					m_HelpSprite.enabled = true;
				}
				else
				{
					m_HelpButton.gameObject.SetActive(true);

					// 必要ならここに枠単位の調整を挟むと良い
					m_HelpTexture.mainTexture = (asset.asset as Texture2D);
				}

				Util.SafeInvoke(onComplete);

			}, /*autoload:*/true, /*doCheck:*/false, /*useCache*/true);
		}

		/// <summary>
		/// Two modes, chosen by LocationPrefabPath: a path starting with "Location/Prefab"
		/// instantiates a 3D scene and renders its camera into the first texture slot; any other
		/// value loads LocationBGPaths as flat textures into the slots in order. An empty
		/// LocationBGPaths skips both modes, even when a prefab path exists.
		/// </summary>
		void LoadAndSetupLocationBG(LocationModel location, System.Action onComplete)
		{
			List<string> locationBGPaths = location.LocationBGPaths;

			if (Util.Size(locationBGPaths) == 0)
			{
				// 未設定時
				Util.SafeInvoke(onComplete);
				return;
			}
			// ロケーション情報からPrefabPath取ってくる
			string path = location.LocationPrefabPath;

			if (path.StartsWith ("Location/Prefab")) {

				Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
					{
						if ((asset == null) || (asset.asset == null)) {
							Util.SafeInvoke (onComplete);
							return;
						}
						// A texture or prefab from an earlier load is destroyed before its
						// replacement is made; the new target is 1024×512 with a 24-bit depth
						// buffer in ARGB32.
						if (m_renderTexture) {
							GameObject.Destroy (m_renderTexture);
						}
						// RenderTextureの作成
						m_renderTexture = new RenderTexture (1024, 512, 24, RenderTextureFormat.ARGB32);

						if (m_locationPrefab) {
							GameObject.Destroy (m_locationPrefab);
						}
						// Parented under the OutGameManager singleton with worldPositionStays
						// false, so the prefab keeps its local transform there.
						m_locationPrefab = (GameObject)Object.Instantiate (asset.asset);
						m_locationPrefab.transform.SetParent (Singleton<OutGameManager>.I.transform, false);

						// ロケーションカメラ取って来る
						Transform bgCameraTrans = m_locationPrefab.transform.FindChild ("BGCamera");
						// The camera comes from a child named "BGCamera"; without one the prefab
						// stays instantiated, nothing is displayed and the background root remains
						// hidden.
						Camera  locationCamera = (bgCameraTrans != null) ? bgCameraTrans.GetComponent<Camera> () : null;
						if (locationCamera == null) {
							Util.SafeInvoke (onComplete);
							return;
						}
						// The viewport rect is read before the camera gets its target texture and
						// written back afterwards, so the rect set in the prefab is kept across
						// the assignment.
						var rect = locationCamera.rect;
						// Cameraとテクスチャを関連付ける
						locationCamera.targetTexture = m_renderTexture;
						locationCamera.rect = rect;

						// Only slot 0 shows the rendered scene; every other slot is hidden in the
						// loop below.
						m_LocationBGTextures [0].mainTexture = m_renderTexture;
						m_LocationBGTextures [0].gameObject.SetActive (true);

						// 残りは非表示にする
						for (int i = 1; i < Util.Size (m_LocationBGTextures); ++i) {
							m_LocationBGTextures [i].gameObject.SetActive (false);


						}
						m_LocationBGRoot.SetActive (true);
						Util.SafeInvoke (onComplete);

					}, /*autoload:*/true, /*doCheck:*/false, /*useCache*/true);

			} else {

				// All paths go in one request, and slot i gets the texture for path i when that
				// result exists. With three slots and two paths of which only the first loaded,
				// slot 0 is shown and slots 1 and 2 are hidden.
				Singleton<ResourceManager>.I.LoadAsyncRequest (locationBGPaths, this, (asset) => {
					// A null result skips slot setup and leaves the root hidden, but onComplete
					// still runs.
					if (asset != null) {
						for (int i = 0; i < Util.Size (m_LocationBGTextures); ++i) {
							if ((i < Util.Size (locationBGPaths)) && asset.results.ContainsKey (locationBGPaths [i])) {
								m_LocationBGTextures [i].mainTexture = (asset.results [locationBGPaths [i]].asset as Texture2D);
								m_LocationBGTextures [i].gameObject.SetActive (true);
							} else {
								m_LocationBGTextures [i].gameObject.SetActive (false);
							}
						}
						m_LocationBGRoot.SetActive (true);
					}
					Util.SafeInvoke (onComplete);

				}, /*autoload:*/true, /*doCheck:*/false, /*useCache*/true);
			}
		}


		// ==============================================
		// Event Handler
		// ==============================================
		void OnButtonHelp(GameObject btn)
		{
			// Opens the help page by prefixing the stored relative URL with
			// NetworkManager.APP_HOST and passing it through ReplaceUrl; nothing happens when no
			// help URL was set, and the GameObject argument is unused.
			if (string.IsNullOrEmpty(m_HelpURL))
			{
				return;
			}

			Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + m_HelpURL), null);
		}


		// ==============================================
		// Raid Status
		// ==============================================
		void CreateRaidStatusView()
		{
			// The extra root is activated and the title hidden before the status view is created
			// under the extra root; if CreateView returns null the field stays null and
			// SetupRaidBossData falls back to calling both callbacks.
			m_ExtraViewRoot.SetActive(true);

			// タイトルの表示を消しておく
			HideTitleRoot();

			// ボスステータス表示の作成
			m_RaidStatusView = m_Manager.CreateView<RaidStatusView>(RaidStatusView.CreatePrefab(), m_ExtraViewRoot.transform);
			if (m_RaidStatusView == null)
			{
				return;
			}

			// Scale is reset and the panel is placed 136.6 units above the extra root's origin.
			m_RaidStatusView.transform.localScale    = Vector3.one;
			m_RaidStatusView.transform.localPosition = new Vector3(0f, 136.6f, 0f);
		}

		/// <summary>
		/// Forwards both callbacks to the status view. Without a status view it invokes onComplete
		/// and then onCompleteDestroyAct at once, so the caller's wait ends and any raid reward is
		/// still offered.
		/// </summary>
		public void SetupRaidBossData(EventRaidBossData raidBossData, System.Action onComplete,  System.Action onCompleteDestroyAct)
		{
			if (m_RaidStatusView == null)
			{
				Util.SafeInvoke(onComplete);
				Util.SafeInvoke(onCompleteDestroyAct);
				return;
			}
			m_RaidStatusView.UpdateRaidStatusView(raidBossData, onComplete, onCompleteDestroyAct);
		}


		// ==============================================
		// Campaign
		// ==============================================
		public void SetupCampaignStamp(string path)
		{
			// An empty path means no campaign stamp; otherwise the stamp is loaded without waiting
			// and instantiated under the extra root when the load finishes.
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
			                                              {
				// Unity's overloaded equality makes a destroyed view compare equal to null, so a
				// load finishing after this view was destroyed does nothing.
				if (this == null)
				{
					return;
				}
				if (asset.Error != App.Network.Error.None || asset.asset == null)
				{
					return;
				}
				m_CampaignStamp = (GameObject)Instantiate(asset.asset);
				m_CampaignStamp.transform.SetParent(m_ExtraViewRoot.transform, false);
			}, true, false, true);
		}

		// ==============================================
		// State Message
		// ==============================================
		private void SetupEventMessage(global::LocationModel.EventStatusParam eventStatus)
		{
			// Only one message window is kept: the previous one is destroyed before a new one is
			// created under the extra root.
			if (m_EventMessage != null)
			{
				Destroy(m_EventMessage.gameObject);
			}
			m_EventMessage = UI_EventBoardQuestTicketWindow.Create(eventStatus, m_ExtraViewRoot.transform, null);
		}

		// ==============================================
		// TradeShopButton
		// ==============================================
		private void ClearTradeShopButton()
		{
			if (m_TradeShopShowingButton != null)
			{
				Object.Destroy(m_TradeShopShowingButton.gameObject);
			}
		}

		private void SetupTradeShopButton(global::LocationModel.EventTradeShop tradeShopParam)
		{
			// Clearing first means a location without trade shop data ends with no button.
			ClearTradeShopButton();

			if (tradeShopParam == null)
			{
				return;
			}
			// Clicking the button opens the trade shop; when the shop reports a changed event
			// status, that status is sent as UpdateEventResourceDataEvent to all controllers and
			// the current message window's text is replaced, if a window exists.
			m_TradeShopShowingButton = UI_TradeShop.CreateTradeShopButton(tradeShopParam, m_ExtraViewRoot.transform, ()=>{
				UI_TradeShop.ShowTradeShop(tradeShopParam, (global::LocationModel.EventStatusParam updatedEventStatus)=>{
					// 状態変更を受けた時の処理
					// ステータスメッセージを書き換える
					m_Manager.SendViewEvent(new UpdateEventResourceDataEvent(updatedEventStatus), ControllerFilter.All);
					if (m_EventMessage != null)
					{
						m_EventMessage.SetText(updatedEventStatus.statusValue);
					}
				}, (HelperInfo unlockNpcUser)=>{
					// アンロックされたときの挙動
				}, null);
			});
		}


		// ==============================================
		// PassiveItemButton
		// ==============================================
		void ClearPassiveItemButton()
		{
			if (m_PassiveItemShowingButton != null)
			{
				Object.Destroy(m_PassiveItemShowingButton.gameObject);
			}
		}

		IEnumerator LoadAndSetupPassiveItemButton(global::LocationModel.PassiveItemInfo passiveItemInfo)
		{
			ClearPassiveItemButton();

			// Missing or empty info ends the coroutine at once, so Show does not wait and no
			// button is left after the clear above.
			if (passiveItemInfo == null || passiveItemInfo.IsEmpty() == true) {
				yield break;
			}

			// The button and list item prefabs are requested together; the button is created in
			// the request's callback, and Show waits on isFinish until that callback has run.
			List<string> paths = new List<string>();
			paths.Add( passiveItemInfo.ButtonAssetPath );
			paths.Add( passiveItemInfo.ListItemAssetPath );


			bool isFinish = false;

			Singleton<ResourceManager>.I.LoadAsyncRequest (paths, this, (asset) =>
			{
				// 装備済みを表示するボタンのセットアップ
				m_PassiveItemShowingButton = UI_PassiveItemListLocationButton.Create(passiveItemInfo, m_ExtraViewRoot.transform, new Vector2(248, 139));
				// Clicking opens the item list; when it returns a changed list, the list is
				// written back into passiveItemInfo and the button shows the first item whose
				// IsSelected is true, or null if none is selected.
				m_PassiveItemShowingButton.SetClickEvent( ()=>{
					UI_PassiveItemList.Show(passiveItemInfo, (List<global::LocationModel.PassiveItemModel>  itemList) =>
					{
						// 装備を変更していた場合の処理
						// キャッシュを更新
						passiveItemInfo.itemList = itemList;

						// 表示を更新
						global::LocationModel.PassiveItemModel selectedInfo = null;
						for (int i = 0; i < itemList.Count; ++i) {
							global::LocationModel.PassiveItemModel item = itemList[i];
							if (item.IsSelected () == true) {
								selectedInfo = item;
								break;
							}
						}
						m_PassiveItemShowingButton.UpdateView( selectedInfo );

					}  );
				} );

				isFinish = true;
			}, /*autoload:*/true, /*doCheck:*/false, /*useCache*/true);

			while (!isFinish) yield return null;
		}

		/// <summary>
		/// Calls Unload with this view, the owner passed to each LoadAsyncRequest above, but only
		/// while the ResourceManager singleton is valid. The render texture and location prefab are
		/// destroyed here as well, since neither is a child of this view.
		/// </summary>
		void OnDestroy()
		{
			if ( Singleton<ResourceManager>.IsValid() ) {
				Singleton<ResourceManager>.I.Unload(this);
			}

			if (m_renderTexture) {
				GameObject.Destroy (m_renderTexture);
			}
			if (m_locationPrefab) {
				GameObject.Destroy (m_locationPrefab);
			}
		}
	}
}
