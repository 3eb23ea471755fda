/*
 * Builds the weapon gacha top page, handles a draw request on one of its rows, and plays the
 * single-weapon reveal. OpenGachaWeaponTopPage stacks banners, draw rows and terms down
 * m_PanelGacha from m_GachaWeaponInfo, and records every spawned object in m_ObjectListItems so
 * the next rebuild can destroy them. A row tap goes through RequestWeaponGacha, which checks cost,
 * shows a shortage or confirm dialog, then starts the draw and reports (success, shouldReload)
 * back to the row. Banner and button images are loaded into m_AssetsGachaWeaponImg by
 * LoadAllGachaWeaponImg and read when the page is built. The reveal coroutine reads
 * m_GachaWeaponResult and tracks its loaded paths in m_PathEffect so the next reveal can unload
 * them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public partial class UI_Gacha : UIController
{
	/// <summary>
	/// Rebuilds the whole page from the current m_GachaWeaponInfo; it can be called again on reload
	/// because it first destroys everything the previous build made.
	/// </summary>
	private void OpenGachaWeaponTopPage(MainGachaType type,int gachaId)
	{
		// Purchases made while this page is open are routed to OnPurchaseInWeaponGacha.
		this.m_PurchasedCallback = new System.Action<bool>(this.OnPurchaseInWeaponGacha);
		this.m_state = UI_Gacha.State.None;
		this.selectGachaId = gachaId;
		this.m_mainGachaType = type;
		// Weapon is the default tab; only the Revival and Ticket types select another one.
		UI_GachaTab.TabState tabState = UI_GachaTab.TabState.Weapon;
		switch (this.m_mainGachaType)
		{
			case MainGachaType.Revival:
				tabState = UI_GachaTab.TabState.Revival;
				break;
			case MainGachaType.Ticket:
				tabState = UI_GachaTab.TabState.Ticket;
				break;
		}
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		this.m_PageTop.SetActive(true);
		this.m_PageActing.SetActive(false);
		this.m_ObjGachaBG.SetActive(false);
		this.m_ObjGachaWeaponBG.SetActive(true);
		this.m_GachaRateButton.SetActive(false);
		// The rate button appears only when a rate URL exists; the same URL also decides further
		// down whether the inline terms block is added.
		if (!string.IsNullOrEmpty(this.m_GachaWeaponInfo.rateUrl))
		{
			this.m_GachaRateButton.SetActive(true);
			this.m_GachaRateLabel.text = this.m_GachaWeaponInfo.rateWard;
			this.gachaRateUrl = this.m_GachaWeaponInfo.rateUrl;
		}
		// Chara and Weapon tabs are always visible; Revival and Ticket are added only when the
		// info has those gachas.
		UI_GachaTab.TabFlag tabFlag = UI_GachaTab.TabFlag.Chara | UI_GachaTab.TabFlag.Weapon;
		if (this.m_GachaWeaponInfo.HasRevivalGacha)
		{
			tabFlag |= UI_GachaTab.TabFlag.Revival;
		}
		if (this.m_GachaWeaponInfo.HasTicketGacha)
		{
			tabFlag |= UI_GachaTab.TabFlag.Ticket;
		}
		this.m_header.SetVisibleTab(tabFlag);
		this.m_header.SetTab(tabState);
		this.m_header.LoadItemShopBanner();
		this.m_header.LoadPurchaseBanner(this.m_GachaWeaponInfo.PurchaseBannerPath, this.m_GachaWeaponInfo.newsUrl, this.m_AssetsGachaWeaponImg);
		// Starts empty so RefreshTicketLimitAlert gets an array even without ticket gachas;
		// otherwise every gacha's ticketIds are flattened and de-duplicated, e.g. [1,2] and [2,3]
		// give [1,2,3].
		int[] ticketIDs = new int[0];
		if (this.m_GachaWeaponInfo.ticketGachaInfo != null)
		{
			ticketIDs = (from gacha in this.m_GachaWeaponInfo.ticketGachaInfo.gachaList
						 select gacha.ticketIds into tId
						 from id in tId
						 select id).Distinct<int>().ToArray<int>();
		}
		this.m_header.RefreshTicketLimitAlert(ticketIDs);
		this.m_header.ChangeRevivalButtonImage(this.m_GachaWeaponInfo.isEnablePromotionRevival);
		// Destroys the rows, banners and terms objects from the previous build so a rebuild does
		// not stack copies.
		using (List<GameObject>.Enumerator enumerator = this.m_ObjectListItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject listItem = enumerator.Current;
				UnityEngine.Object.Destroy(listItem);
			}
		}
		this.m_ObjectListItems.Clear();
		// posY is the top edge of the next element; it only decreases, so each element is placed
		// below the last.
		float posY = 0f;
		using (List<GachaWeaponInfoModel.Param.Info>.Enumerator masterEnumerator = this.m_GachaWeaponInfo.gachaMasterList.GetEnumerator())
		{
			while (masterEnumerator.MoveNext())
			{
				GachaWeaponInfoModel.Param.Info masterInfo = masterEnumerator.Current;
				// All Top-placement banners are laid out first, above every row, in master list
				// order.
				if (!string.IsNullOrEmpty(masterInfo.PathBannerImg) && masterInfo.AdPlacementType == GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.Top)
				{
					posY -= this.CreateBanner(masterInfo, posY);
				}
			}
		}

		// Groups entries into rows of three slots by draw count. A run of consecutive entries with
		// num 1, 5, 10 becomes one row; any other entry gets its own row, in slot 0 for num 1,
		// slot 1 for num 5, slot 2 for anything else. Example: nums [1,5,10,10] give
		// [[a,b,c],[null,null,d]].
		List<GachaWeaponInfoModel.Param.Info[]> infoGroups = new List<GachaWeaponInfoModel.Param.Info[]>();
		int i = 0;
		int count = this.m_GachaWeaponInfo.gachaMasterList.Count;
		while (i < count)
		{
			if (this.m_GachaWeaponInfo.gachaMasterList[i].num == 1 && i + 1 < count && this.m_GachaWeaponInfo.gachaMasterList[i + 1].num == 5 && i + 2 < count && this.m_GachaWeaponInfo.gachaMasterList[i + 2].num == 10)
			{
				infoGroups.Add(new GachaWeaponInfoModel.Param.Info[]
				{
					this.m_GachaWeaponInfo.gachaMasterList[i],
					this.m_GachaWeaponInfo.gachaMasterList[i + 1],
					this.m_GachaWeaponInfo.gachaMasterList[i + 2]
				});
				// Together with the i++ below this skips all three grouped entries.
				i += 2;
			}
			else
			{
				GachaWeaponInfoModel.Param.Info info = this.m_GachaWeaponInfo.gachaMasterList[i];
				if (info.num == 1)
				{
					infoGroups.Add(new GachaWeaponInfoModel.Param.Info[]
					{
						info,
						null,
						null
					});
				}
				else if (info.num == 5)
				{
					infoGroups.Add(new GachaWeaponInfoModel.Param.Info[]
					{
						null,
						info,
						null
					});
				}
				else
				{
					infoGroups.Add(new GachaWeaponInfoModel.Param.Info[]
					{
						null,
						null,
						info
					});
				}
			}
			i++;
		}

		int groupIndex = 0;
		using (List<GachaWeaponInfoModel.Param.Info[]>.Enumerator groupEnumerator = infoGroups.GetEnumerator())
		{
			while (groupEnumerator.MoveNext())
			{
				GachaWeaponInfoModel.Param.Info[] currents = groupEnumerator.Current;
				// Every group holds at least one non-null entry, so firstInfo is set; it alone
				// decides the banner above the row and the prefab.
				GachaWeaponInfoModel.Param.Info firstInfo = (from gachaMaster in currents
														 where gachaMaster != null
														 select gachaMaster).FirstOrDefault<GachaWeaponInfoModel.Param.Info>();
				// Only the first entry's ImmediatelyAbove banner is placed here, so in a 1/5/10
				// row the banners of the 5 and 10 entries are not shown.
				if (!string.IsNullOrEmpty(firstInfo.PathBannerImg) && firstInfo.AdPlacementType == GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.ImmediatelyAbove)
				{
					posY -= this.CreateBanner(firstInfo, posY);
				}
				// Crystal rows pick the prefab by the player's weapon skill flag; non-crystal rows
				// always use CatoraWeaponGachaPrefabPath.
				string path = (!Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill) ? "UI/Prefabs/Gacha/UI_GachaWeaponCrystal" : "UI/Prefabs/Gacha/UI_GachaWeaponCrystal_v2";
				if (!firstInfo.isCrystalGacha)
				{
					path = CatoraWeaponGachaPrefabPath;
				}
				GameObject gameObject = Instantiate(Resources.Load(path)) as GameObject;
				UI_GachaWeaponCrystal component = gameObject.GetComponent<UI_GachaWeaponCrystal>();
				this.m_ObjectListItems.Add(gameObject);
				gameObject.transform.parent = this.m_PanelGacha.transform;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = new Vector3(0f, posY, 0f);
				// The tap callback runs RequestWeaponGacha; on success a num of 1 opens the single
				// reveal and a larger num the multi reveal, while a failure with shouldReload
				// rebuilds the page. A plain failure changes nothing.
				component.Setup(currents, groupIndex == 0, delegate(GachaWeaponInfoModel.Param.Info info)
				{
					this.RequestWeaponGacha(info, delegate(bool b, bool shouldReload)
					{
						if (b)
						{
							if (info.num == 1)
							{
								this.OpenGachaWeaponEffectPage();
							}
							else if (info.num > 1)
							{
								this.OpenGachaWeaponMultiEffectPage();
							}
						}
						else if (shouldReload)
						{
							this.ReloadAndOpenWeaponGachaTop(null);
						}
					});
				}, this.m_AssetsGachaWeaponImg);
				// Moves down by the row's height plus a fixed 6-unit gap.
				posY -= component.GetHeight();
				posY -= 6f;
				// Rows, like banners from CreateBanner, stay inactive until the whole layout is
				// built, then are all enabled together below.
				gameObject.SetActive(false);
				groupIndex++;
			}
		}
		// This is non-zero exactly when gachaMasterList had entries, since each entry ends up in a
		// row.
		if (this.m_ObjectListItems.Count > 0)
		{
			this.m_ObjectListItems.ForEach(delegate(GameObject x)
			{
				x.SetActive(true);
			});
			// The inline terms block is shown only when there is no rate button, so one of the two
			// is always available.
			if (string.IsNullOrEmpty(this.m_GachaWeaponInfo.rateUrl))
			{
				GameObject termsObject = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsWeapon")) as GameObject;
				this.m_ObjectListItems.Add(termsObject);
				termsObject.transform.parent = this.m_PanelGacha.transform;
				termsObject.transform.localScale = Vector3.one;
				termsObject.transform.localPosition = new Vector3(0f, posY, 0f);
				if (!string.IsNullOrEmpty(this.m_GachaWeaponInfo.termsRune))
				{
					UI_GachaTermsRune termsRuneComponent = termsObject.GetComponent<UI_GachaTermsRune>();
					if (null != termsRuneComponent)
					{
						termsRuneComponent.SetTerms(false, this.m_GachaWeaponInfo.termsRune, this.m_GachaWeaponInfo.linkWard, this.m_GachaWeaponInfo.linkUrl);
					}
				}
				// posY advances by the terms component's height whether or not its text was set.
				posY -= termsObject.GetComponent<UI_GachaTermsRune>().Height;
			}
			posY -= 6f;
			// The terms link is always the last element, after a 6-unit gap.
			GameObject termsLinkObject = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
			this.m_ObjectListItems.Add(termsLinkObject);
			termsLinkObject.transform.parent = this.m_PanelGacha.transform;
			termsLinkObject.transform.localScale = Vector3.one;
			termsLinkObject.transform.localPosition = new Vector3(0f, posY, 0f);
			this.m_LabelNotFound.gameObject.SetActive(false);
		}
		else
		{
			this.m_LabelNotFound.gameObject.SetActive(true);
		}
		// The scroll view is reset only after the layout is complete, so it sees the final
		// content.
		this.ResetScrollView();
		this.TutorialGachaWeaponTop();
	}
	/// <summary>
	/// onComplete receives (drew, shouldReload); every path here that does not start a draw reports
	/// (false, false). Non-crystal gachas are handed to RequestWeaponCatoraGacha unchanged.
	/// </summary>
	private void RequestWeaponGacha(GachaWeaponInfoModel.Param.Info gachaInfo, System.Action<bool,bool> onComplete = null)
	{

		if (gachaInfo.isCrystalGacha)
		{
			weaponprismchk = gachaInfo.isCrystalGacha;
			// A ticket shortage is checked only when a cost item is set, against the total of its
			// visible tickets; e.g. costItem.num 3 with 2 held counts as lacking.
			bool lacksCrystal = gachaInfo.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal;
			bool lacksTicket = gachaInfo.costItem != null && gachaInfo.costItem.num > GetVisibleTickets(gachaInfo.costItem.iIds).GetTotalCount();
			if (lacksCrystal || lacksTicket)
			{
				// A ticket shortage gets a YesNo dialog offering purchase; a crystal-only shortage
				// uses the Shortage_Crystal dialog. If both are short, the YesNo type is used.
				Dialog.Type type = (!lacksTicket) ? Dialog.Type.Shortage_Crystal : Dialog.Type.YesNo;
				string weaponGachaShortageMessage = GetWeaponGachaShortageMessage(gachaInfo);
				Singleton<UIManager>.I.CommonUI.OpenDialog(type, weaponGachaShortageMessage, delegate (Dialog.Result s)
				{
					if (type == Dialog.Type.YesNo && s == Dialog.Result.Yes)
					{
						// After the purchase UI returns, the request still reports failure without
						// reload, whatever bPurchased is.
						this.OpenPurchaseUI(delegate (bool bPurchased)
						{
							Util.SafeInvoke(onComplete, false, false);
						});
					}
					else
					{
						Util.SafeInvoke(onComplete, false, false);
					}
				}, false);
			}
			else
			{
				// Kept so later steps can refer to the gacha that was drawn.
				this.lastWeaponGachaInfo = gachaInfo;
				// A free tutorial gacha starts the draw at once with no confirm dialog.
				if (0 >= gachaInfo.crystalNum && gachaInfo.IsTutorialGacha)
				{
					this.RequestExeGachaWeapon(this.m_mainGachaType, gachaInfo, onComplete);
				}
				else {
					string message = GetWeaponGachaConfirmMessage(gachaInfo);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate (Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							this.RequestExeGachaWeapon(this.m_mainGachaType, gachaInfo, onComplete);
						}
						else
						{
							Util.SafeInvoke(onComplete, false, false);
						}
					}, false);
				}
			}
		}
		else
		{
			this.RequestWeaponCatoraGacha(gachaInfo, onComplete);
		}
	}
	/// <summary>
	/// A set cost item always selects the ticket-shortage message with the item name; otherwise the
	/// crystal shortage message is used.
	/// </summary>
	private static string GetWeaponGachaShortageMessage(GachaWeaponInfoModel.Param.Info gachaInfo)
	{
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);
		if (gachaInfo.costItem != null)
		{
			message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_TICKET_SHORTAGE), gachaInfo.costItem.name);
		}
		return message;
	}
	private static string GetWeaponGachaConfirmMessage(GachaWeaponInfoModel.Param.Info gachaInfo)
	{
		// The crystal text gets cost, gacha name and current crystals in that order; the ticket
		// text gets item name, needed count, gacha name and visible ticket total. A campaign
		// description is appended after a blank line.
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM_2), gachaInfo.crystalNum, gachaInfo.name, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		if (gachaInfo.costItem != null)
		{
			GachaCostItem costItem = gachaInfo.costItem;
			message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_TICKET_CONFIRM), new object[]
			{
				costItem.name,
				costItem.num,
				gachaInfo.name,
				GetVisibleTickets(costItem.iIds).GetTotalCount()
			});
		}
		if (!string.IsNullOrEmpty(gachaInfo.CampaignDesc))
		{
			message = message + "\n\n" + gachaInfo.CampaignDesc;
		}
		return message;
	}
	/// <summary>
	/// Returns the vertical space the banner takes so the caller can move posY. When images are not
	/// loaded or this banner's image is missing, the banner is still created and tracked but not
	/// set up, and 0 is returned, so posY does not move.
	/// </summary>
	private float CreateBanner(GachaWeaponInfoModel.Param.Info gacha, float y)
	{
		float result = 0f;
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
		this.m_ObjectListItems.Add(gameObject);
		gameObject.transform.parent = this.m_PanelGacha.transform;
		gameObject.transform.localPosition = new Vector3(0f, y, 0f);
		gameObject.transform.localScale = Vector3.one;
		UI_GachaEventBanner component = gameObject.GetComponent<UI_GachaEventBanner>();
		// Taps are enabled only when the banner has a link type.
		component.SetEnableHit(gacha.LinkType != GachaMaster.LINK_TYPE.NONE);
		if (this.m_AssetsGachaWeaponImg != null && this.m_AssetsGachaWeaponImg.results.ContainsKey(gacha.PathBannerImg))
		{
			component.Setup(gacha, this.m_AssetsGachaWeaponImg, new System.Action<UI_GachaEventBanner>(this.OnWeaponGachaBanner));
			result = component.Height;
		}
		gameObject.SetActive(false);
		return result;
	}
	/// <summary>
	/// Only NEWS links act; they open the banner's NewsLinkUrl.
	/// </summary>
	private void OnWeaponGachaBanner(UI_GachaEventBanner banner)
	{
		GachaMaster.LINK_TYPE linkType = banner.model.LinkType;
		if (linkType != GachaMaster.LINK_TYPE.NEWS)
		{
			return;
		}
		Singleton<NotificationManager>.I.Open(banner.model.NewsLinkUrl, null);
	}
	/// <summary>
	/// Releases every image loaded for this page, with this as owner. Clearing and nulling the
	/// model afterward makes CreateBanner skip setup until a new load finishes.
	/// </summary>
	private void UnloadAssetsGachaWeaponImg()
	{
		// Nothing is unloaded when the ResourceManager singleton is not valid.
		if (!Singleton<ResourceManager>.IsValid())
		{
			return;
		}
		if (this.m_AssetsGachaWeaponImg != null)
		{
			using (Dictionary<string, AssetModel>.KeyCollection.Enumerator enumerator = this.m_AssetsGachaWeaponImg.results.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string assetPath = enumerator.Current;
					Singleton<ResourceManager>.I.Unload(assetPath, this);
				}
			}
			this.m_AssetsGachaWeaponImg.results.Clear();
			this.m_AssetsGachaWeaponImg = null;
		}
	}
	/// <summary>
	/// Replaces the page images: previous ones are unloaded first, then every banner, button,
	/// balloon, cost item, revival, ticket and purchase banner image is requested in one async
	/// load.
	/// </summary>
	private void LoadAllGachaWeaponImg(GachaWeaponInfoModel.Param gachaInfo, System.Action onComplete)
	{
		this.UnloadAssetsGachaWeaponImg();
		List<string> imagePaths = new List<string>();
		using (List<GachaWeaponInfoModel.Param.Info>.Enumerator enumerator = gachaInfo.gachaMasterList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GachaWeaponInfoModel.Param.Info masterInfo = enumerator.Current;
				if (!string.IsNullOrEmpty(masterInfo.PathBannerImg))
				{
					imagePaths.Add(masterInfo.PathBannerImg);
				}
				if (!string.IsNullOrEmpty(masterInfo.buttonImg))
				{
					imagePaths.Add(masterInfo.PathButtonImg);
				}
				if (!string.IsNullOrEmpty(masterInfo.PathBalloonImg))
				{
					imagePaths.Add(masterInfo.PathBalloonImg);
				}
				if (masterInfo.costItem != null)
				{
					imagePaths.Add(masterInfo.costItem.GetImagePath());
				}
			}
		}
		if (gachaInfo.revivalGachaInfo != null)
		{
			imagePaths.AddRange(from gacha in gachaInfo.revivalGachaInfo.gachaList
						  select gacha.PathRevivalImg into path
						  where !string.IsNullOrEmpty(path)
						  select path);
		}
		if (gachaInfo.ticketGachaInfo != null)
		{
			imagePaths.AddRange(from gacha in gachaInfo.ticketGachaInfo.gachaList
						  select gacha.PathRevivalImg into path
						  where !string.IsNullOrEmpty(path)
						  select path);
			// Adds one item image per distinct ticket id across all ticket gachas.
			imagePaths.AddRange(from x in (from gacha in gachaInfo.ticketGachaInfo.gachaList
									 select gacha.ticketIds into tId
									 from id in tId
									 select id).Distinct<int>()
						  select ItemModel.GetImagePath(x));
		}
		if (!string.IsNullOrEmpty(gachaInfo.PurchaseBannerPath))
		{
			imagePaths.Add(gachaInfo.PurchaseBannerPath);
		}
		// onComplete runs only from this load callback, after m_AssetsGachaWeaponImg is set.
		Singleton<ResourceManager>.I.LoadAsyncRequest(imagePaths, this, delegate (AssetsModel assetsModel)
		{
			this.m_AssetsGachaWeaponImg = assetsModel;
			onComplete();
		}, true, false, true);
	}
	private void OpenGachaWeaponEffectPage()
	{
		// Started by name, which lets Unity stop it by name with StopCoroutine.
		base.StartCoroutine("OpenGachaWeaponEffectPage_Impl");
	}
	private IEnumerator OpenGachaWeaponEffectPage_Impl()
	{
		// Marks the weapon reveal as the current state before anything is loaded.
		m_state = State.WeaponGacha;

		// Destroys any reveal objects left from the previous reveal, skipping those that are null.
		var SafeDestroy = new Action<GameObject>((obj) =>
		{
			if (obj != null)
			{
				GameObject.Destroy(obj);
				obj = null;
			}
		});

		SafeDestroy(m_ObjGachaWeaponEffect);
		SafeDestroy(m_ObjGachaWeaponEffectRarity);
		SafeDestroy(m_ObjGachaEffectRarity);

		//アンロード
		if (m_PathEffect != null)
        {
			// Assets of the previous reveal are unloaded and collected before the list is cleared
			// for reuse; on first use the list is created.
			if (m_PathEffect.Count > 0)
			{

				Singleton<ResourceManager>.I.Unload(this.m_PathEffect, this);

				Util.GCCollect();
			}
			m_PathEffect.Clear();
		}
		else
		{
			m_PathEffect = new List<string>();
		}

		// Fades out and waits the same 0.3 s so menus and pages are swapped while the screen is
		// covered.
		float time = 0.30f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		yield return new WaitForSeconds(time);

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_PageTop.SetActive(false);
		m_PageActing.SetActive(true);
		m_ObjGachaBG.SetActive(false);
		m_ObjGachaWeaponBG.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		// New when the player's stock has no weapon with the result's wId (FindIndex gives -1).
		// Only weapons[0] is used in this reveal.
		bool isNew = (0 > Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex(o => o.wId == this.m_GachaWeaponResult.weapons[0].wId));

		string pathBGTextureNormal = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
		string pathBGTextureSilver = "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
		string pathBGTextureGold = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
		string pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGacha_v4.prefab";
		string pathGachaEffectRarity = UI_Gacha.pathGachaEffectRarity;
		string pathWeaponModel = this.m_GachaWeaponResult.weapons[0].GetModelPath(false);
		// Only a DoubleSword result needs the second model from GetModelPath(true); others leave
		// it empty and it is not loaded.
		string pathWeaponModelSub = (this.m_GachaWeaponResult.weapons[0].WeaponType != Refer.WeaponType.DoubleSword) ? string.Empty : this.m_GachaWeaponResult.weapons[0].GetModelPath(true);

		//読み込みのパス
		var paths = new List<string>();
		paths.Add(pathGachaWeaponEffect);
		paths.Add(pathGachaEffectRarity);

		paths.Add(pathBGTextureNormal);
		paths.Add(pathBGTextureSilver);
		paths.Add(pathBGTextureGold);
		paths.Add(pathWeaponModel);
		if (!string.IsNullOrEmpty(pathWeaponModelSub)) { paths.Add(pathWeaponModelSub); }

		var assets = default(AssetsModel);
		// Waits for every path to load; assets is filled in by the callback.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => { assets = a; }, true, false, true, false));

		// Recorded so the next reveal can unload these assets.
		this.m_PathEffect.AddRange(paths);

		//ガチャの演出を生成
		this.m_ObjGachaWeaponEffect = GameObject.Instantiate(assets.results[pathGachaWeaponEffect].asset as GameObject) as GameObject;
		WeaponGacha weaponGacha = this.m_ObjGachaWeaponEffect.GetComponent<WeaponGacha>();
		// The material starts with the normal texture; each GachaWeaponEvent gets the silver and
		// gold textures and this material to switch to.
		weaponGacha.m_MeshRendererLion.sharedMaterial.mainTexture = assets.results[pathBGTextureNormal].asset as Texture;
		//レアリティに応じた背光を選ぶ
		if (4 <= this.m_GachaWeaponResult.weapons[0].rar)
		{
			this.m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjSuperRare;
		}
		else if (3 <= this.m_GachaWeaponResult.weapons[0].rar)
		{
			this.m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjRare;
		}
		else
		{
			this.m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjNormal;
		}

		//レアリティアイコンを生成
		this.m_ObjGachaEffectRarity = GameObject.Instantiate(assets.results[pathGachaEffectRarity].asset as GameObject) as GameObject;
		// Scaled by the UI height ratio and kept hidden until an event shows it.
		this.m_ObjGachaEffectRarity.transform.localScale *= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
		this.m_ObjGachaEffectRarity.SetActive(false);
		GameObject objRearityStar1 = this.m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
		GameObject objRearityStar2 = this.m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
		GameObject objRearityStar3 = this.m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
		GameObject objRearityStar4 = this.m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
		GameObject objRearityStar5 = this.m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
		GameObject objRearityRainbow1 = this.m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
		GameObject objRearityRainbow2 = this.m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
		GameObject objRearityRainbow3 = this.m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
		GameObject objRearityNew = this.m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;

		//イベントに、必要なパラメーターを渡す
		foreach (GachaWeaponEvent eventItem in this.m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>())
		{
			eventItem.Rarity = this.m_GachaWeaponResult.weapons[0].rar;
			eventItem.SilverTexture = assets.results[pathBGTextureSilver].asset as Texture;
			eventItem.GoldTexture = assets.results[pathBGTextureGold].asset as Texture;
			eventItem.RarityMaterial = weaponGacha.m_MeshRendererLion.sharedMaterial;
			eventItem.ObjBackLight = this.m_ObjGachaWeaponEffectRarity;
			eventItem.ObjLogo = this.m_ObjGachaEffectRarity;
		}

		// Everything starts hidden, then exactly one star object is shown; a rarity outside 1 to 5
		// shows star_05. The rainbow objects stay off here.
		this.m_ObjGachaWeaponEffect.SetActive(false);
		this.m_ObjGachaWeaponEffectRarity.SetActive(false);
		objRearityRainbow1.SetActive(false);
		objRearityRainbow2.SetActive(false);
		objRearityRainbow3.SetActive(false);
		objRearityStar1.SetActive(false);
		objRearityStar2.SetActive(false);
		objRearityStar3.SetActive(false);
		objRearityStar4.SetActive(false);
		objRearityStar5.SetActive(false);
		switch (this.m_GachaWeaponResult.weapons[0].rar)
		{
			case 1:
				objRearityStar1.SetActive(true);
				break;
			case 2:
				objRearityStar2.SetActive(true);
				break;
			case 3:
				objRearityStar3.SetActive(true);
				break;
			case 4:
				objRearityStar4.SetActive(true);
				break;
			case 5:
				objRearityStar5.SetActive(true);
				break;
			default:
				objRearityStar5.SetActive(true);
				break;
		}
		objRearityNew.SetActive(isNew);

		GameObject objWeapon = GameObject.Instantiate(assets.results[pathWeaponModel].asset as GameObject) as GameObject;
		{
			// Every material of the model is switched to the unlit mobile shader; r.materials
			// returns per-renderer instances, so the loaded asset's shared materials keep their
			// shader.
			var shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
			var renderers = new List<Renderer>();
			renderers.AddRange(objWeapon.GetComponentsInChildren<MeshRenderer>());
			renderers.AddRange(objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>());
			foreach (var r in renderers)
			{
				foreach (var m in r.materials)
				{
					m.shader = shader;
				}
			}
		}
		if (!string.IsNullOrEmpty(pathWeaponModelSub))
		{
			GameObject objSub = GameObject.Instantiate(assets.results[pathWeaponModelSub].asset as GameObject) as GameObject;
			{
				var shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
				var renderers = new List<Renderer>();
				renderers.AddRange(objSub.GetComponentsInChildren<MeshRenderer>());
				renderers.AddRange(objSub.GetComponentsInChildren<SkinnedMeshRenderer>());
				foreach (var r in renderers)
				{
					foreach (var m in r.materials)
					{
						m.shader = shader;
					}
				}
			}
			// The sub model is parented to the main weapon and attached with the sub flag; its
			// local transform is reset after AttachWeapon.
			objSub.transform.parent = objWeapon.transform;
			this.m_SubWeapons.Add(objSub);
			weaponGacha.AttachWeapon(objSub, this.m_GachaWeaponResult.weapons[0].WeaponType, true);
			objSub.transform.localPosition = Vector3.zero;
			objSub.transform.localScale = Vector3.one;
			objSub.transform.localRotation = Quaternion.identity;
          
        }
		else
		{
			// A null entry keeps m_SubWeapons aligned index for index with m_Weapons.
			this.m_SubWeapons.Add(null);
		}
		this.m_Weapons.Add(objWeapon);
		weaponGacha.AttachWeapon(objWeapon, this.m_GachaWeaponResult.weapons[0].WeaponType);
		objWeapon.transform.localPosition = Vector3.zero;
		objWeapon.transform.localScale = Vector3.one;
		objWeapon.transform.localRotation = Quaternion.identity;

		// Music, sound and effect start together, then the screen fades back in over the same 0.3
		// s.
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W, false);
		Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha, false, 0.0f);
		this.m_ObjGachaWeaponEffect.SetActive(true);
		weaponGacha.Play();
		Singleton<TransitionManager>.I.FadeIn(0.0f, time);
		// Waits 0.225 s (0.3 × 0.75) before polling, then yields each frame until the first
		// Animation in the effect stops; with no Animation the coroutine ends at once.
		yield return new WaitForSeconds(time * 0.75f);

		Animation anim = this.m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
		while (null != anim && anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
	}
}
