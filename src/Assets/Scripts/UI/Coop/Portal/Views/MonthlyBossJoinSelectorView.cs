/*
 * Shows the join screen for a monthly boss quest: the ticket count and image, rating, help button,
 * a location background, the boss models, an event message window and a trade shop button.
 * ShowImpl runs the setup coroutines one after another and calls the base ShowImpl last. Each
 * asset load waits on its callback, either by polling a flag each frame or by yielding the
 * loader's own coroutine. The render texture, location prefab and monster objects are created here
 * and kept in fields, and both Hide and Destroy release them. SetActiveUI reads m_helpURL, which
 * SetupHelpButton stores, to decide whether the help button is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	public class MonthlyBossJoinSelectorView : JoinSelectorView {
		public const string AssetPath = "UI/Prefabs/Coop/MonthlyBossJoinSelectorView";

		private string m_helpURL = string.Empty;

		[SerializeField] protected GameObject m_ticketRoot;
		[SerializeField] protected UITexture[] m_ticketImages;
		[SerializeField] protected UILabel m_ticketCurrentNum;
		[SerializeField] protected UILabel m_ticketRequireNum;
		[SerializeField] protected UILabel m_ratingLabel;

		[SerializeField] private UIButton m_HelpButton;
		[SerializeField] private UISprite m_HelpSprite;
		[SerializeField] private UITexture m_HelpTexture;
		
		[SerializeField] private GameObject m_LocationBGRoot;
		[SerializeField] private UITexture[] m_LocationBGTextures;

		UI_EventActionButton m_tradeShopShowingButton;
		[SerializeField] protected GameObject m_extraViewRoot;

		private UI_EventBoardQuestTicketWindow m_eventMessage;

		private RenderTexture m_renderTexture;
		private GameObject m_locationPrefab;
		private GameObject[] m_monsters;

		protected override void SetActiveUI(bool isActive) {
			base.SetActiveUI(isActive);
			m_LocationBGRoot.SetActive(isActive);
			m_ticketRoot.SetActive(isActive);
			m_extraViewRoot.SetActive(isActive);
			// The help button is shown only while the view is active and the current location has
			// a help URL.
			m_HelpButton.gameObject.SetActive(isActive && !string.IsNullOrEmpty(m_helpURL));
		}

		protected override IEnumerator ShowImpl(QuestModel quest) {
			var location = quest.GetLocation();

			// A help page the player has not opened yet is opened at once and recorded as read, so
			// it opens automatically only the first time.
			if (!string.IsNullOrEmpty(location.HelpURL) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(location.HelpURL)) {	//新しくHelpを開く場合
				Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(location.HelpURL);
				Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + location.HelpURL), null);
			}

			var monthly = location.GetMonthlyBossData();
			// Without monthly boss data the coroutine ends here, so nothing below runs, including
			// the base ShowImpl.
			if (monthly == null)
				yield break;

			yield return StartCoroutine(SetupTicketInfo(monthly));
			yield return StartCoroutine(SetupHelpButton(location));

			// A prefab path under "Location/Prefab" gets a 3D scene rendered through a camera; any
			// other path falls back to plain background images.
			if (location.LocationPrefabPath.StartsWith("Location/Prefab")) {
				yield return StartCoroutine(LoadAndSetupLocationPrefab(location));
			}
			else {
				yield return StartCoroutine(LoadAndSetupLocationBg(location));
			}

			// Models from an earlier showing are removed first, so showing the view again does not
			// stack boss models.
			DestroyMonsters();
			if (monthly.Data.bosses != null) {
				// The array is sized before any load starts because each load callback writes into
				// its own slot by index.
				m_monsters = new GameObject[monthly.Data.bosses.Length];
				for (int i = 0; i < monthly.Data.bosses.Length; i++) {
					yield return StartCoroutine(LoadAndSetupLocationMonsterModel(monthly.Data.bosses[i], i));
				}
			}

			var eventStatus = location.EventResourceData;
			if (eventStatus != null) {
				SetupEventMessage(eventStatus);
			}
			var tradeShopParam = location.EventTradeShop;
			if (tradeShopParam != null) {
				SetupTradeShopButton(tradeShopParam);
			}

			yield return StartCoroutine(base.ShowImpl(quest));
		}

		public override IEnumerator Hide() {
			if (m_renderTexture) {
				Destroy(m_renderTexture);
			}
			if (m_locationPrefab) {
				Destroy(m_locationPrefab);
			}
			DestroyMonsters();
			yield return StartCoroutine(base.Hide());
		}

		/// <summary>
		/// Setting the array to null afterwards lets the next ShowImpl allocate a new one and makes
		/// a second call do nothing.
		/// </summary>
		private void DestroyMonsters() {
			if (m_monsters == null) {
				return;
			}
			foreach (var monster in m_monsters) {
				if (monster) {
					Destroy(monster);
				}
			}
			m_monsters = null;
		}

		public override void Destroy() {
			if (m_renderTexture) {
				Destroy(m_renderTexture);
			}
			if (m_locationPrefab) {
				Destroy(m_locationPrefab);
			}
			DestroyMonsters();
			base.Destroy();
		}

		private IEnumerator SetupTicketInfo(Assets.App.Scripts.UI.Coop.Model.EventMonthlyBossData monthly) {
			m_ratingLabel.text = monthly.Data.rate.ToString();
			m_ticketCurrentNum.text = monthly.Data.item.GetHaveNum();
			m_ticketRequireNum.text = monthly.Data.item.requireNum.ToString();
			// The menu-close callback refreshes the owned ticket count, so the number is current
			// after the player returns from a menu.
			Singleton<OutGameManager>.I.Menu.OnCloseMenu = () => {
				if (m_ticketRequireNum) {
					m_ticketCurrentNum.text = monthly.Data.item.GetHaveNum();
				}
			};
			var path = monthly.Data.item.GetImagePath();
			var isFinished = false;
			// One texture is loaded and shared by every ticket image; if it fails, all of them are
			// hidden.
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => {
				foreach (var ticket in m_ticketImages) {
					if (asset == null || asset.asset == null) {
						ticket.enabled = false;
					}
					else {
						ticket.mainTexture = asset.asset as Texture2D;
					}
				}
				isFinished = true;
			});

			// Waits one frame at a time until the load callback sets the flag, so ShowImpl moves
			// on only after the ticket image is set.
			while (!isFinished) {
				yield return null;
			}
		}

		private IEnumerator LoadAndSetupLocationBg(LocationModel location)
		{
			var paths = location.LocationBGPaths;
			// With no background paths nothing is loaded and the background textures are left
			// unchanged.
			if (Util.Size(paths) == 0) {
				yield break;
			}

			bool isFinished = false;
			Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (asset) => {
				if (asset != null) {
					// Texture slots are matched to paths by index and slots with no loaded result
					// are hidden. For example, with 3 slots and 2 paths, slots 0 and 1 get images
					// and slot 2 is hidden.
					for (int i = 0; i < Util.Size(m_LocationBGTextures); ++i) {
						if (i < Util.Size(paths) && asset.results.ContainsKey(paths[i])) {
							m_LocationBGTextures[i].mainTexture = asset.results[paths[i]].asset as Texture2D;
							m_LocationBGTextures[i].gameObject.SetActive(true);
						}
						else {
							m_LocationBGTextures[i].gameObject.SetActive(false);
						}
					}
				}
				isFinished = true;
			});
			while(!isFinished) {
				yield return null;
			}
		}

		private IEnumerator LoadAndSetupLocationPrefab(LocationModel location) {
			var path = location.LocationPrefabPath;
			if (string.IsNullOrEmpty(path)) {
				yield break;
			}

			// Unlike the request-based loaders, this yields the loader's coroutine directly, so no
			// finished flag is needed.
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) => {
				if (m_renderTexture)
				{
					Destroy(m_renderTexture);
				}
				// Any earlier render texture and prefab are destroyed before new ones are made, so
				// reloading does not leave old objects behind. The texture is 1024 by 512 with a
				// 24-bit depth buffer.
				m_renderTexture = new RenderTexture(1024, 512, 24);
				if (m_locationPrefab)
				{
					Destroy(m_locationPrefab);
				}
				m_locationPrefab = Instantiate(asset.asset) as GameObject;
				m_locationPrefab.transform.SetParent(Singleton<OutGameManager>.I.transform, false);
				var camera = m_locationPrefab.transform.FindChild("BGCamera").GetComponent<Camera>();
				// The camera's viewport rect is read before targetTexture is assigned and written
				// back after it, so the prefab's own rect is kept.
				var rect = camera.rect;
				camera.targetTexture = m_renderTexture;
				camera.rect = rect;
				// Only the first background slot shows the rendered scene; every other slot is
				// hidden.
				m_LocationBGTextures[0].mainTexture = m_renderTexture;
				m_LocationBGTextures[0].gameObject.SetActive(true);
				for (int i = 1; i < Util.Size(m_LocationBGTextures); ++i) {
					m_LocationBGTextures[i].gameObject.SetActive(false);
				}
			}, true, false, true, false));
		}

		private IEnumerator LoadAndSetupLocationMonsterModel(CoopQuestModel.MonthlyBoss.BossStatus boss, int index = 0) {
			var modelId = boss.modelId;
			// A boss with no model id (zero or less) is skipped, so its slot stays null.
			if (modelId <= 0) {
				yield break;
			}

			var info = new MonsterBook.MonsterInfo();
			info.id = boss.id;
			info.modelId = boss.modelId;

			var modelPath = AssetModel.Monster.GetAssetPath(modelId);
			var animPath = MonsterBookHelper.Monster.GetAnimationAssetPath(info);
			var paths = new List<string> {
				modelPath,
				animPath,
			};

			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (asset) => {
				// Both the model and its animation must load, two results in all; otherwise no
				// model is placed for this boss.
				if (asset == null || asset.results == null || asset.results.Count != paths.Count) {
					return;
				}
				if (m_monsters[index])
				{
					Destroy(m_monsters[index]);
				}
				m_monsters[index] = Instantiate(asset.results[modelPath].asset) as GameObject;
				// With a location prefab, the model joins the 3D scene on the "Location" layer
				// that the prefab's camera renders; otherwise it sits under the UI background root
				// on the UI layer.
				if (m_locationPrefab) {
					m_monsters[index].transform.SetParent(m_locationPrefab.transform, false);
					Util.SetLayerInChildren(m_monsters[index].transform, "Location");
				}
				else {
					m_monsters[index].transform.SetParent(m_LocationBGRoot.transform, false);
					Util.SetLayerInChildren(m_monsters[index].transform, "WCAT_UI");
				}
				// One boss uses its single offset. With two bosses, for example, each uses
				// TwoModelOffset with its own index, 0 or 1.
				m_monsters[index].transform.localPosition = m_monsters.Length <= 1 ? boss.ModelOffset : boss.TwoModelOffset(index);
				m_monsters[index].transform.rotation = Quaternion.Euler(boss.ModelRotation);
				m_monsters[index].transform.localScale = boss.ModelScale;
				// The light direction is a global setting, so with several bosses the one loaded
				// last decides it.
				Singleton<GraphicsManager>.I.lightDirection = boss.ModelLightDir;
				if (m_monsters[index].animation) {
					var anim = (AnimationClip)asset.results[animPath].asset;
					// The clip is forced to loop so the idle animation keeps playing while the
					// screen is open.
					if (anim.wrapMode != WrapMode.Loop) {
						anim.wrapMode = WrapMode.Loop;
					}
					m_monsters[index].animation.AddClip(anim, anim.name);
					m_monsters[index].animation.Play(anim.name);
				}
			}, true, false, true, false));
		}

		private IEnumerator SetupHelpButton(LocationModel location) {
			m_helpURL = location.HelpURL;

			// The sprite is positioned even when there is no help URL.
			m_HelpSprite.transform.localPosition = location.HelpOffset;

			if (!string.IsNullOrEmpty(m_helpURL)) {
				yield return StartCoroutine(LoadAndSetupHelpButtonImage(location));
			}
		}

		private IEnumerator LoadAndSetupHelpButtonImage(LocationModel location)
		{
			// Without an icon name the default sprite is shown; the texture is used only when an
			// icon loads, and the view falls back to the sprite if that load fails.
			if (string.IsNullOrEmpty(location.HelpIconName)) {
				m_HelpTexture.enabled = false;
				m_HelpSprite.enabled = true;
				yield break;
			}
			m_HelpTexture.enabled = true;
			m_HelpSprite.enabled = false;

			var newsIconImage = location.GetHelpIconImagePath();
			
			var isFinished = false;
			Singleton<ResourceManager>.I.LoadAsyncRequest(newsIconImage, this, (asset) =>
			{
				if (asset == null || asset.asset == null) {
					m_HelpTexture.enabled = false;
					m_HelpSprite.enabled = true;
				}
				else {
					m_HelpTexture.mainTexture = asset.asset as Texture2D;
				}
				isFinished = true;
			});

			while (!isFinished)
			{
				yield return null;
			}
		}

		protected void OnButtonHelp(GameObject btn)
		{
			// Clicks do nothing when the current location has no help URL.
			if (string.IsNullOrEmpty(m_helpURL)) {
				return;
			}

			Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + m_helpURL), null);
		}

		void SetupEventMessage(global::LocationModel.EventStatusParam eventStatus)
		{
			// A window from an earlier showing is destroyed first, so only one event message
			// window exists at a time.
			if(m_eventMessage != null) {
				GameObject.Destroy(m_eventMessage.gameObject);
			}
			m_eventMessage = UI_EventBoardQuestTicketWindow.Create(eventStatus, m_extraViewRoot.transform, null);
		}

		void SetupTradeShopButton(global::LocationModel.EventTradeShop tradeShopParam)
		{
			// Any earlier trade shop button is destroyed first for the same reason.
			if (m_tradeShopShowingButton != null) {
				GameObject.Destroy(m_tradeShopShowingButton.gameObject);
			}
			// トレードショップ表示ボタン出す
			m_tradeShopShowingButton = UI_TradeShop.CreateTradeShopButton(tradeShopParam, m_extraViewRoot.transform, () => {
				// ボタン押されたとき、ダイアログでトレードショップ出す
				UI_TradeShop.ShowTradeShop(tradeShopParam, (updatedEventStatus) => {
					// After a trade, every controller gets the updated event resource data, and
					// the event window's text shows the new status value.
					m_Manager.SendViewEvent(new UpdateEventResourceDataEvent(updatedEventStatus), ControllerFilter.All);
					if(m_eventMessage != null) {
						m_eventMessage.SetText(updatedEventStatus.statusValue);
					}
				}, (unlockNpcUser) => {
				}, null);
			});
		}

	}
}
