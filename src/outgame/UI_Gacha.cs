/*
 * Gacha screen controller: Open runs a startup bundle check, preloads backgrounds, effects and a
 * sound, then opens the character or weapon gacha top chosen by the environment's pending gacha
 * option. That option fires at most one auto-open action and is reset so it applies only once.
 * RequestExeGacha sends a draw request, turns each error into a dialog, and on success merges
 * crystals, cards, weapons, items, stamps and units into the global player data. A static, lazily
 * captured server time is the cutoff that hides expired tickets. OnDestroy destroys the
 * instantiated objects and unloads the image assets.
 */
using App.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Gacha : UIController
{
	/// <summary>
	/// Static, so the cutoff survives across instances of this screen until
	/// UpdateTicketRejectionTime replaces it.
	/// </summary>
	static DateTime? s_ticketRejectionTime;

	/// <summary>
	/// Captures server time on the first call only, so later calls compare tickets against that
	/// same moment rather than the current time.
	/// </summary>
	static DateTime GetTicketRejectionTime()
	{
		if (s_ticketRejectionTime == null)
		{
			s_ticketRejectionTime = Singleton<GlobalDataManager>.I.GetServerTime();
		}
		return s_ticketRejectionTime.Value;
	}

	void UpdateTicketRejectionTime(DateTime dateTime)
	{
		s_ticketRejectionTime = dateTime;
	}

	/// <summary>
	/// Picks the player's stock items whose iId is in iIds and passes them to the overload below;
	/// the list held by stockItems at call time is the one that is filtered.
	/// </summary>
	public static IEnumerable<ItemModel.Param> GetVisibleTickets(IEnumerable<int> iIds)
	{
		var items = Singleton<GlobalDataManager>.I.m_Player.stockItems.Where(item => iIds.Contains(item.iId));
		return GetVisibleTickets(items);
	}

	/// <summary>
	/// The deadline is read as soon as this method is called, but splitting and filtering are
	/// deferred until the result is enumerated. Each stock entry is split by expire date first, so
	/// a stack whose units expire at different times keeps its unexpired parts.
	/// </summary>
	public static IEnumerable<ItemModel.Param> GetVisibleTickets(IEnumerable<ItemModel.Param> items)
	{
		var deadline = GetTicketRejectionTime();
		return items.SelectMany(item => ItemModel.SplitByExpireDate(item)).Where(item => !item.HasExpired(deadline));
	}

	#region<const member variable
	/// <summary>
	/// These effect ids are passed to AssetModel.Effect.GetAssetPath in Open, so their assets are
	/// loaded before the top page shows.
	/// </summary>
	public const int EFFECT_CURRENT_ID = 8397;
	public const int EFFECT_EXECUTE_ID = 8398;

	// アセットパス
	const string m_pathGachaBG = "OutGame/CharacterGacha/Prefabs/CharaGacha_BG.prefab";
	const string m_pathGachaWeaponBG = "OutGame/WeaponGacha/Prefabs/bukigachaBG.prefab";

	const string CatoraCharaGachaPrefabPath = "UI/Prefabs/Gacha/UI_GachaCharaCrystal_catora";
	const string CatoraCharaGachaResultPrefabPath = "UI/Prefabs/Gacha/UI_GachaCharaResult_catora";
	const string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
	const string pathGachaSilverTexture = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
	const string pathGachaGoldTexture = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
	const string CatoraCharaGachaMultiResultPrefabPath = "UI/Prefabs/Gacha/UI_GachaCharaResultMulti_catora";
	const string CatoraWeaponGachaPrefabPath = "UI/Prefabs/Gacha/UI_GachaWeaponCrystal_catora";
	const string CatoraWeaponGachaResultPrefabPath = "UI/Prefabs/Gacha/UI_GachaWeaponResult_catora";
	const string CatoraShopPrefabPath = "UI/Prefabs/UI_CatoraShop";
	#endregion

	#region<serialized member variable
	[SerializeField]
	GameObject		m_PageTop;
	[SerializeField]
	GameObject		m_PageActing;
	[SerializeField]
	UIPanel			m_PanelGacha;
	[SerializeField]
    UILabel			m_LabelNotFound;
	[SerializeField]
	UIButton		m_ButtonGachaChara;
	[SerializeField]
	UIButton		m_ButtonGachaWeapon;
	[SerializeField]
	UIButton		m_ButtonCrystal;
	#endregion

	#region<not serialized member variable
	UI_GachaStampConfirmDialog m_GachaStampConfirmDialog;
	private List<GameObject> m_ObjectListItems = new List<GameObject>();
	private List<Player> m_Players = new List<Player>();
	private List<GameObject> m_Weapons = new List<GameObject>();
	private List<GameObject> m_SubWeapons = new List<GameObject>();
	State m_state;

	public UITexture eventBanner;
	#endregion

	#region<キャラ・武器共通で使用する変数>
	private int m_IndexRarityList;
	private GameObject m_ObjGachaEffectRarity;
	private Texture m_TextureGachaRaritySilver;
	private Texture m_TextureGachaRarityGold;
	#endregion

	#region<キャラガチャ用>
	bool m_bSkipChara = false;
	bool m_bSkipCharaLast = false;
	bool m_bEndCharaGachaEffect = false;
	bool m_bNewChara = false;
	private GameObject m_ObjGachaBG;
	private Animation m_AnimGachaBG;
	private GachaInfoModel.Param m_GachaInfo;
	private GachaExeModel.Param m_GachaResult;
	private GameObject m_ObjGachaEffectCut01;
	private GameObject m_ObjGachaEffectCut02;
	private GameObject m_ObjGachaEffectCut03;
	private GameObject m_ObjRainbowRune;
	private AssetsModel m_assets;
	private AssetsModel m_AssetsGachaCharaImg;
	private AssetsModel m_AssetsGachaWeaponImg;
	private List<string> m_PathCharaEffect;
	private int m_IndexLogoList;
	private int m_IndexWeaponModel;
	private List<string> m_PathEffect;
	private EffectController m_gachaEffect;
	#endregion

	#region<武器ガチャ用>
	private GameObject m_ObjGachaWeaponBG;
	private GachaWeaponInfoModel.Param m_GachaWeaponInfo;
	private GachaWeaponExeModel.Param m_GachaWeaponResult;
	private GameObject m_ObjGachaWeaponEffect;
	private GameObject m_ObjGachaWeaponEffectRarity;
	private List<GameObject> m_ObjGachaWeaponEffectRarities;
	private GameObject m_revivalDialog;
	private GachaWeaponInfoModel.Param.Info lastWeaponGachaInfo;
	private bool m_bInPlayGachaWeaponMultiEffect;
	#endregion

	private UI_SimpleTalk	m_SimpleTalk;
	private UnityEngine.GameObject	m_Finger;

	private GachaMaster selectGachaMaster;
	public GachaMaster CurrentGachaMaster { get; private set; }

	private int selectGachaId;
	private MainGachaType m_mainGachaType;

	private UI_GachaStampDetailView gachaStampDetailView;

	[SerializeField] private UI_GachaHeader m_header;

	//ガチャ排出率ボタン関連
	public GameObject m_GachaRateButton;
	public UILabel m_GachaRateLabel;
	private string gachaRateUrl;

	/// <summary>
	/// The last tab picked in the revival list and in the ticket list.
	/// </summary>
	private UI_GachaTab.TabState m_lastSelectedRevivalTab;
	private UI_GachaTab.TabState m_lastSelectedTicketTab;

	public bool prismchk = true;
	public bool weaponprismchk = true;

	#region<public method>
	/// <summary>
	/// Receives the jewelPurchased flag whenever the menu's item window closes, through the
	/// OnCloseItem hook that OnEnable installs.
	/// </summary>
	private System.Action<bool> m_PurchasedCallback;

	/// <summary>
	/// Clearing the callback first means a menu close that happens during teardown invokes nothing.
	/// </summary>
	protected void OnDestroy()
	{
		m_PurchasedCallback = null;

		// キャラガチャ
		if (m_ObjGachaBG != null)
		{
			Destroy(m_ObjGachaBG);
			m_ObjGachaBG = null;
		}

		if (m_ObjGachaWeaponBG != null)
		{
			Destroy(m_ObjGachaWeaponBG);
			m_ObjGachaWeaponBG = null;
		}

		if (m_ObjGachaEffectCut01 != null)
		{
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}

		if (m_ObjGachaEffectCut02 != null)
		{
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}

		if (m_ObjGachaEffectCut03 != null)
		{
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}

		if (m_ObjGachaEffectRarity != null)
		{
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}

		// 武器ガチャ
		if (m_ObjGachaWeaponEffect != null)
		{
			Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}

		// Each entry is null-checked because entries may already have been destroyed elsewhere;
		// the list itself is then dropped.
		if (m_ObjGachaWeaponEffectRarities != null)
		{
			foreach (GameObject obj in m_ObjGachaWeaponEffectRarities)
			{
				if (obj != null)
				{
					Destroy(obj);
				}
			}

			m_ObjGachaWeaponEffectRarities.Clear();
			m_ObjGachaWeaponEffectRarities = null;
		}

		if (m_ObjRainbowRune != null)
		{
			Destroy(m_ObjRainbowRune);
			m_ObjRainbowRune = null;
		}

		if (m_revivalDialog != null)
		{
			Destroy(m_revivalDialog);
			m_revivalDialog = null;
		}

		DestroySimpleTalk();
		DestroyFinger();

		//共通で使用するアセット
		UnloadAssetsGachaWeaponImg();
		UnloadAssetsGachaCharaImg();

		// The singleton may already be gone during scene teardown, so it is checked before closing
		// common dialogs.
		if (Singleton<UIManager>.IsValid())
		{
			Singleton<UIManager>.I.CommonUI.CloseAll();
		}
	}

	/// <summary>
	/// Routes the menu's close callback to m_PurchasedCallback while this screen is enabled;
	/// OnDisable removes the hook so a hidden gacha screen gets no purchase notices.
	/// </summary>
	void OnEnable()
	{
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu != null)
		{
			Singleton<OutGameManager>.I.Menu.OnCloseItem = (bool itemBought, bool jewelPurchased)
				=> Util.SafeInvoke(m_PurchasedCallback, jewelPurchased);
		}
	}

	void OnDisable()
	{
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu != null)
		{
			Singleton<OutGameManager>.I.Menu.OnCloseItem = null;
		}
	}

	/// <summary>
	/// If the bundle check reports invalid, nothing more happens and onComplete is never called.
	/// The two stamp dialogs are created right away, without waiting for the check's coroutine to
	/// finish.
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		base.StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, delegate (bool isValid) {
			if (!isValid) { return; }

			Shader.SetGlobalColor("_BackGroundMulColor", Color.white);

			List<string> paths = new List<string>();
			paths.Add(m_pathGachaBG);
			paths.Add(m_pathGachaWeaponBG);

			paths.Add(AssetModel.Effect.GetAssetPath(EFFECT_EXECUTE_ID));
			paths.Add(AssetModel.Effect.GetAssetPath(EFFECT_CURRENT_ID));
			paths.Add(AssetModel.Sound.GetAssetPath("dl_gacha_stamp_get"));

			// ライトの向き
			Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.5f, -0.1f, -1.0f, 0.0f);

			LoadResources(paths, onComplete);
		}));

		CreateGachaStampDialog();
		CreateGachStampConfirmDialog();
	}

	/// <summary>
	/// On a load error, Yes retries with the same paths and callback, and No sends the game to the
	/// Fatal scene; onComplete runs only after a successful load.
	/// </summary>
	void LoadResources(List<string> paths, System.Action<bool> onComplete = null)
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			if (assets.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					assets.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							LoadResources(paths, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				return;
			}

			m_ObjGachaBG = GameObject.Instantiate(assets.results[m_pathGachaBG].asset) as GameObject;
			m_AnimGachaBG = m_ObjGachaBG.GetComponentInChildren<Animation>();
			m_ObjGachaWeaponBG = GameObject.Instantiate(assets.results[m_pathGachaWeaponBG].asset) as GameObject;
			// The pending option is copied and a fresh Option is stored in its place, so its
			// auto-open flags act on this open only and not on the next one.
			var option = Singleton<GlobalDataManager>.I.m_Environment.gachaOption;
			Singleton<GlobalDataManager>.I.m_Environment.gachaOption = new Option();
			// The flags are checked in a fixed order and only the first set one acts; for example,
			// with both autoOpenPurchaseItem and autoOpenTicketList set, only the item shop opens.
			this.OpenTop(option, () =>
			{
				if (option.autoOpenPurchaseItem)
				{
					this.OpenItemShop();
				}
				else if (option.autoOpenPurchaseCrystal)
				{
					this.OpenPurchaseUI(null);
				}
				else if (option.autoOpenTicketList)
				{
					this.ShowTicketList();
				}
				else if (option.autoOpenRevivalList)
				{
					this.ShowRevivalList();
				}

				Util.SafeInvoke(onComplete, true);
			});
		}, true, false, true);
	}

	/// <summary>
	/// Loads and opens the character or weapon top for the given main type and gacha id. Any other
	/// subGachaType does nothing and never calls onComplete.
	/// </summary>
	void OpenTop(Option option, Action onComplete)
	{
		switch (option.subGachaType)
		{
		case GachaRevivalGachaModel.GachaType.Chara:
			this.LoadAndOpenCharaGachaTop(option.mainGachaType, option.gachaId, onComplete);
			break;
		case GachaRevivalGachaModel.GachaType.Weapon:
			this.LoadAndOpenWeaponGachaTop(option.mainGachaType, option.gachaId, onComplete);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// ガチャ画面遷移時のスクロールバーをリセットする（上段にもどす）
	/// </summary>
	void ResetScrollView()
	{
		Util.ClearPanelScroll(m_PanelGacha, Vector3.zero);
		UIScrollView sv = m_PanelGacha.GetComponent<UIScrollView>();
		sv.RestrictWithinBounds(true);
		sv.ResetPosition();
	}

	/// <summary>
	/// onComplete gets (succeeded, ticketInvalid). A full-screen collider blocks input for the
	/// whole request; every failure path turns it off, while the success path leaves it on.
	/// </summary>
	void RequestExeGacha(MainGachaType type, GachaMaster gachaMaster, Action<bool, bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestCharaGachaExeImpl(type, gachaMaster, ret =>
		{
			switch (ret.Error)
			{
			// Falls through to the same result handling as Error.None.
			case Error.ERR_CRYSTAL_USED_ERR:
				break;
			// Either answer ends with (false, false); Yes first opens the crystal purchase UI and
			// waits for it to close.
			case Error.ERR_CRYSTAL_NOT_ENOUGH:
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
					s =>
					{
						if (s == Dialog.Result.Yes)
						{
							this.OpenPurchaseUI(bPurchased =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								onComplete.Invoke(false, false);
							});
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							onComplete.Invoke(false, false);
						}
					}, false);
				return;
			case Error.None:
				break;
			case Error.ERR_GACHA_EXE_OUT_OF_VERSION:
				// アプリのバージョンが古い
				string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_REQUEST_VERSION_UP);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							Native.launchMyselfMarket();
						}

						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete.Invoke(false, false);
					}, false);
				return;
			// The only case that reports ticketInvalid = true.
			case Error.ERR_TICKET_GACHA_EXE_INVALID:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.ErrorMsg,
					(Dialog.Result sel) =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete.Invoke(false, true);
					}, false);
				return;
			// Yes reissues the same request recursively; No goes to the Fatal scene.
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestExeGacha(type, gachaMaster, onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			m_GachaResult = ret.result;
			// A master in the result replaces both the selected and the current master, and the
			// campaign info below is applied to whichever master is now selected.
			if (ret.result.gachaMaster != null)
			{
				this.selectGachaMaster = ret.result.gachaMaster;
				this.CurrentGachaMaster = ret.result.gachaMaster;
			}

			selectGachaMaster.UpdateCampaignInfo(ret.result.campaignGachaInfo);
			m_GachaInfo.UpdateCampaignInfo(gachaMaster.id, ret.result.campaignGachaInfo);

			// クリスタル数更新
			if (m_GachaResult.crystal >= 0)
			{
				Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaResult.crystal;
			}
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;			

			// キャラクターカードデータ追加
			Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);

			// 武器データ追加
			Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);

			// 所持アイテム更新
			if (ret.result.items != null)
			{
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
			}

			// ガチャスタンプ更新
			if (m_GachaResult.gachaStampResult != null)
			{
				this.m_GachaInfo.UpdateGachaStampModel(m_GachaResult.gachaStampResult.gachaStamp);
			}
			else
			{
				var gachaStampModel = this.m_GachaInfo.GetGachStampInfo(gachaMaster.id);
				if (gachaStampModel != null && this.m_GachaInfo.gachaStamp != null)
				{
					this.m_GachaInfo.gachaStamp.Remove(gachaStampModel);
				}
			}

			// ユニットデータ追加
			foreach (DeckModel.Param param in Singleton<GlobalDataManager>.I.m_Player.decks)
			{
				param.units.AddRange(m_GachaResult.units);
			}

			// キャラのデータを取得して更新しているのでタグなども更新
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

			onComplete.Invoke(true, false);

		});

	}

	/// <summary>
	/// Builds the weapon model path list from m_GachaWeaponInfo, not from the gachaInfo argument,
	/// which is used only for its news URL. Resource loading and the news popup run at the same
	/// time, and onComplete is called only after both finish.
	/// </summary>
	System.Collections.IEnumerator LoadResourceAndShowNews(GachaWeaponInfoModel.Param gachaInfo, Action onComplete)
	{
		List<string> loadweaponPaths = new List<string>();
		foreach (GachaWeaponInfoModel.Param.Info gm in m_GachaWeaponInfo.gachaMasterList)
		{
			foreach (GachaWeaponInfoModel.Param.Info.WeaponAd w in gm.weaponAds)
			{
				string path = WeaponModel.GetModelPath(w.wId, false);
				// Paths are de-duplicated; a repeated main path also skips its sub path, which was
				// already added with it.
				if (loadweaponPaths.Contains(path))
				{
					continue;
				}

				loadweaponPaths.Add(path);
				// Double swords add a second model path, taken with the sub-model flag set.
				if (w.type == Refer.WeaponType.DoubleSword)
				{
					string subpath = WeaponModel.GetModelPath(w.wId, true);
					if (!loadweaponPaths.Contains(subpath))
					{
						loadweaponPaths.Add(subpath);
					}
				}
			}
		}

		// 自動ダウンロードが必要なresourceが読み終わった
		bool completeResource = false;

		// Weapon models load first and the gacha images after them; only then is completeResource
		// set.
		LoadWeapons(loadweaponPaths, delegate
		{
			LoadAllGachaWeaponImg(m_GachaWeaponInfo, ()=>
			{
				completeResource = true;
			});
		});

		bool completeNews = true;

		// なんのガチャが始まる告知
		string newsUrl = gachaInfo.newsUrl;
		// The URL is marked read before the notification opens, so it appears at most once even if
		// this screen is left before it closes.
		if (!string.IsNullOrEmpty(newsUrl) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(newsUrl))
		{
			completeNews = false;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(newsUrl);
			Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + newsUrl,
				delegate(string x)
				{
					completeNews = true;
				});
		}

		// Polls once per frame until both tasks report done.
		while (!completeResource || !completeNews)
		{
			yield return null;
		}

		onComplete();
	}

	/// <summary>
	/// Same retry-or-fatal handling as LoadResources; onComplete is optional and runs only on
	/// success.
	/// </summary>
	void LoadWeapons(List<string> loadweaponPaths, System.Action onComplete = null)
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(loadweaponPaths, this, (assets) =>
		{
			if (assets.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					assets.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							LoadWeapons(loadweaponPaths, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				return;
			}
			else if (onComplete != null)
			{
				onComplete();
			}
		}, true, false, true);
	}
	#endregion
}
