/*
 * Shows the result screen for a multi-pull and lets the player open each pulled character on its
 * own. CreateCharaList fills one list item per icon slot from the result's order entries, and
 * tapping an item opens a single-character result window over the hidden list and buttons. Open
 * also sets up the repeat button's cost and optional downloaded overlay, the crystal or item
 * holdings, the campaign banner and the stamp progress, then goes to the stamp reward window
 * directly or after a join dialog. OnButtonGacha and OnButtonBack report true and false through
 * the callback that Open registers. Owner must be set before Open, which reads
 * Owner.CurrentGachaMaster.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// ガチャキャラ演出複数用
/// </summary>
public class UI_GachaCharaResultMulti : MonoBehaviour
{
	/// <summary>
	/// Height of m_SpriteBaseCrystal when the stamp label is hidden; HEIGHT_STAMP is used when it
	/// is shown.
	/// </summary>
	private const int HEIGHT_NOT_STAMP = 50;
	private const int HEIGHT_STAMP = 80;

	/// <summary>
	/// Icon slots; CreateCharaList puts one list item under each slot, in list order.
	/// </summary>
	[SerializeField]
	List<GameObject> m_ObjIconsParent;

	[SerializeField]
	public UIButton m_ButtonBack;

	[SerializeField]
	public UIButton m_ButtonOnceMore;

	[SerializeField]
	public GameObject m_CharaListRoot;
	[SerializeField]
	public GameObject m_ButtonRoot;

	[SerializeField]
	NumSprite m_NumJewel;
	[SerializeField]
	GameObject m_JewelSprite;
	[SerializeField]
	UITexture m_ItemTexture;
	[SerializeField]
	UISprite m_SpriteRenzokuEleven;
	[SerializeField]
	UILabel m_LabelCrystalNum;
	[SerializeField]
	Transform m_ItemPossessionRoot;
	/// <summary>
	/// Created on first use in RefreshCrystalNum under m_ItemPossessionRoot, then reused.
	/// </summary>
	UI_GachaItemPossession m_ItemPossesion;
	[SerializeField]
	UITexture m_TextureButtonOverlay;

	/// <summary>
	/// Assets loaded for the next-button overlay, keyed by resource path; UnloadAssetsGachaCharaImg
	/// releases them before every new load.
	/// </summary>
	AssetsModel m_AssetsGachaCharaImg;

	[SerializeField]
	UISprite m_SpriteBaseCrystal;
	[SerializeField]
	UILabel m_LabelStamp;
	[SerializeField]
	UILabel m_LabelStampNum;
	[SerializeField]
	UILabel m_LabelStampMax;

	[SerializeField]
	Transform m_campaignBannerLocator;
	/// <summary>
	/// Instantiated on demand by UpdateCampaignInfo and reused by later calls.
	/// </summary>
	UI_GachaButtonBanner m_campaignBanner;

	/// <summary>
	/// Gets true from OnButtonGacha and false from OnButtonBack; stays null, so those buttons do
	/// nothing, until Open registers it.
	/// </summary>
	Action<bool> completeCallback;
	GachaExeModel.Param m_ResultData;
	/// <summary>
	/// The single-character window now shown, if any; OpenGachaCharaResult destroys the old one
	/// before creating another.
	/// </summary>
	UI_GachaCharaResult m_CharaResult;
	/// <summary>
	/// CreateCharaList appends each list item it creates here.
	/// </summary>
	List<UI_GachaCharaResultMultiListItem> m_ListItem = new List<UI_GachaCharaResultMultiListItem>();

	/// <summary>
	/// One displayed digit and its shadow; setting Num to 7 selects the sprites "txt_7" and
	/// "txt_7_shadow".
	/// </summary>
	[Serializable]
	public class DigitSprite
	{
		[SerializeField]
		public UISprite m_Sprite;
		[SerializeField]
		public UISprite m_SpriteShadow;

		int num = 0;
		bool enable = false;

		public int Num
		{
			get { return num; }
			set
			{
				this.num = value;
				if (m_Sprite != null)
				{
					m_Sprite.spriteName = String.Format("txt_{0}", this.num);
				}
				if (m_SpriteShadow != null)
				{
					m_SpriteShadow.spriteName = String.Format("txt_{0}_shadow", this.num);
				}
			}
		}
		/// <summary>
		/// Shows or hides the digit and shadow objects together.
		/// </summary>
		public bool Enable
		{
			get { return enable; }
			set
			{
				this.enable = value;
				if (m_Sprite != null)
				{
					m_Sprite.gameObject.SetActive(this.enable);
				}
				if (m_SpriteShadow != null)
				{
					m_SpriteShadow.gameObject.SetActive(this.enable);
				}
			}
		}
	}

	/// <summary>
	/// Shows an integer with digitList[0] as the ones digit, digitList[1] as the tens, and so on.
	/// </summary>
	[Serializable]
	public class NumSprite
	{
		[SerializeField]
		public List<DigitSprite> digitList;

		int num = 0;

		public int Num
		{
			get { return num; }
			set
			{
				this.num = value;
				if (digitList != null)
				{
					// Example with four digits and 305: i=0 shows 5, i=1 shows 0, i=2 shows 3, and
					// i=3 is hidden because nothing is left; a value of 0 still shows "0" in
					// digitList[0].
					int tmpNum = num;
					for (int i = 0; i < digitList.Count; i++)
					{
						// Leading zeros are hidden, but the ones digit is always shown.
						if (i != 0 && tmpNum == 0)
						{
							digitList[i].Enable = false;
							continue;
						}
						int tmp = tmpNum % 10;
						digitList[i].Enable = true;
						digitList[i].Num = tmp;
						tmpNum /= 10;
					}
				}
			}
		}
	}

	/// <summary>
	/// 所有者.
	/// </summary>
	/// <value>The owner.</value>
	public UI_Gacha Owner { get; set; }

	/// <summary>
	/// キャラ演出を開く
	/// </summary>
	/// <param name="result"></param>
	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		// 結果データを保持
		this.m_ResultData = result;

		//画面を操作不能にする
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// リストを生成
		this.CreateCharaList(result);

		// A nextPrice of -1 makes the button use the master's own cost; any other value is shown
		// as the price.
		if (result.nextPrice != -1)
		{
			SetupButtonSprite(result.nextPrice);

			// 次のボタンの画像をダウンロード
			if (!string.IsNullOrEmpty(result.nextBtn))
			{
				// The callback is registered only inside the load callback, and only if the button
				// asset is found, so the buttons stay inactive until the load finishes.
				LoadAllGachaCharaImg(result, (bool isAsset) =>
				{
					//アセットからテクスチャ取得
					string path = "TexturesDL/Gacha/Button/" + result.nextBtn;
				
					// The key must match the path that LoadAllGachaCharaImg builds from nextBtn.
					if(m_AssetsGachaCharaImg != null && m_AssetsGachaCharaImg.results.ContainsKey(path))
					{
						AssetModel asset = m_AssetsGachaCharaImg.results[path];

						// ボタンにテクスチャをセットし表示
						SetupButtonTexture( asset );

						// 結果を登録
						this.completeCallback = onComplete;
					}
				});
			}
			else
			{
				// 結果を登録
				this.completeCallback = onComplete;
			}
		}
		else
		{
			SetupButtonSprite();
			// 結果を登録
			this.completeCallback = onComplete;
		}

		// RefreshCrystalNum reads costItem, so CurrentGachaMaster must not be null here.
		RefreshCrystalNum(this.Owner.CurrentGachaMaster);

		//10回対応
		if (result.gachaEndFlag == 0)
		{
			if (m_ButtonOnceMore != null)
			{
				m_ButtonOnceMore.gameObject.SetActive(false);
			}

			// With gachaEndFlag 0 the once-more button is hidden and the list is moved to y = -75.
			Vector3 pos = m_CharaListRoot.transform.localPosition;
			pos.y = -75;
			m_CharaListRoot.transform.localPosition = pos;
		}

		UpdateCampaignInfo(result.campaignGachaInfo);	

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);

		float duration = 0.3f;
		Singleton<TransitionManager>.I.FadeIn(0f, duration);

		// キャラを要素をオープン
		if (result.units.Count > 0)
		{
			// The dialog's message is filled in with the number of units; once it is closed, the
			// stamp check in OnCompleteGachaResultJoynCharacter runs.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_JOIN_MULTIPLE), result.units.Count), (Dialog.Result res) =>
			{
				this.OnCompleteGachaResultJoynCharacter();
			}
			, false);
		}
		else
		{
			OnCompleteGachaResultJoynCharacter();
		}

		// Progress is shown as LastGetStampPerSheet + 1 out of countPerPage, so 2 and 10 show "3"
		// and "10"; the base sprite grows to make room for the stamp label.
		if (result.gachaStampResult != null && result.gachaStampResult.gachaStamp != null)
		{
			m_SpriteBaseCrystal.height = HEIGHT_STAMP;
			m_LabelStamp.gameObject.SetActive(true);
			//10連回時の表示対応
			m_LabelStampNum.text = (result.gachaStampResult.gachaStamp.LastGetStampPerSheet + 1).ToString();
			m_LabelStampMax.text = (result.gachaStampResult.gachaStamp.countPerPage).ToString();
		}
		else
		{
			m_SpriteBaseCrystal.height = HEIGHT_NOT_STAMP;
			m_LabelStamp.gameObject.SetActive(false);
		}

		//戻るボタン無効化できない。そのため、ここで操作可能にする
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	// キャラ登用演出結果表示完了
	private void OnCompleteGachaResultJoynCharacter()
	{
		// スタンプチェック
		if ((m_ResultData.gachaStampResult == null) || (m_ResultData.gachaStampResult.getPresent == null) || m_ResultData.gachaStampResult.getPresent.Count <= 0)
		{
			// With no present from the stamp result, no stamp window opens.
			return;
		}

		//スタンプ演出
		var window = CreateGachaStampResult();
		window.Open(m_ResultData.gachaStampResult);
	}

	/// <summary>
	/// ガチャスタンプ受け取り演出のインスタンス作成
	/// </summary>
	private UI_GachaStampResult CreateGachaStampResult()
	{
		// The stamp window is parented to this screen with unit scale, so it is drawn over the
		// result list.
		GameObject soloObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaStampResult"));
		soloObj.transform.parent = transform;
		soloObj.transform.localScale = Vector3.one;
		UI_GachaStampResult window = soloObj.GetComponent<UI_GachaStampResult>();

		return window;
	}

	/// <summary>
	/// キャラリストを生成
	/// </summary>
	/// <param name="result"></param>
	void CreateCharaList(GachaExeModel.Param result)
	{
		if (m_ObjIconsParent == null)
		{
			return;
		}

		// Slot i shows order[i]. With 11 slots and 10 orders, slot 10 is still created but hidden.
		foreach (var obj in m_ObjIconsParent.Select((v, i) => new { v, i }))
		{
			//リスト表示生成
			GameObject listObj = Instantiate(Resources.Load("UI/Prefabs/UI_GachaCharaResultMultiListItem")) as GameObject;
			UI_GachaCharaResultMultiListItem list = listObj.GetComponent<UI_GachaCharaResultMultiListItem>();
			listObj.transform.parent = obj.v.transform;
			listObj.transform.localPosition = Vector3.zero;
			listObj.transform.localScale = Vector3.one;
			m_ListItem.Add(list);

			if (result.order.Count <= obj.i)
			{
				list.gameObject.SetActive(false);
			}
			else
			{
				list.gameObject.SetActive(true);
				var order = result.order[obj.i];
				GachaExeModel.PresentItem presentItem = null;
				// When no present item shares this order's iId, the card comes from the player's
				// stock cards; otherwise the card comes from the order itself.
				if (null == (presentItem = result.presentItems.Find(o => o.iId == order.iId)))
				{
					CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.cId == order.cId);
					//挿入
					GachaExeModel.Param omitParam = new GachaExeModel.Param();
					omitParam.order.Add(order);
					omitParam.userCards.Add(card);

					// The loop ends after the first deck, so only that deck is searched, and a
					// null unit is added when no unit's card matches.
					foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
					{
						UnitModel.Param unit = deck.units.Find(o => o.Card.cId == order.cId);
						//挿入
						omitParam.units.Add(unit);
						break;
					}
					if (null != list)
					{
						list.Open(card, presentItem, (UnitItem) =>
						{
							//挿入
							this.OpenGachaCharaResult(omitParam);
						});
					}
				}
				else
				{
					// card ends up pointing to order.card, so the elementType assignment also
					// changes the order's card.
					CardModel.Param card = new CardModel.Param();
					card = order.card;
					card.elementType = order.elementType;
					GachaExeModel.Param omitParam = new GachaExeModel.Param();
					omitParam.order.Add(order);
					omitParam.userCards.Add(card);
					// A non-empty presentItems turns on ShowDialogEnable in OpenGachaCharaResult.
					omitParam.presentItems.Add(presentItem);
					if (null != list)
					{
						list.Open(card, presentItem, (UnitItem) =>
						{
							//挿入
							this.OpenGachaCharaResult(omitParam);
						});
					}
				}
			}
		}
	}

	//キャラ登用演出
	void OpenGachaCharaResult(GachaExeModel.Param result)
	{
		// 表示中のキャラ演出を削除
		this.CloseGachaCharaResult();

		// The list and buttons are hidden while the single window plays; its completion callback
		// shows them again.
		if (m_ButtonRoot != null)
		{
			m_ButtonRoot.gameObject.SetActive(false);
		}
		if (m_CharaListRoot != null)
		{
			m_CharaListRoot.gameObject.SetActive(false);
		}
		// 新キャラ演出作成
		string resPath = "UI/Prefabs/Gacha/UI_GachaCharaResult";
		GameObject soloObject = Instantiate(Resources.Load(resPath)) as GameObject;
		soloObject.transform.parent = this.transform;
		soloObject.transform.localPosition = Vector3.zero;
		soloObject.transform.localScale = Vector3.one;
		soloObject.transform.localRotation = Quaternion.identity;
		UI_GachaCharaResult window = soloObject.GetComponent<UI_GachaCharaResult>();
		window.Owner = this.Owner;
		window.ButtonEnable = false;
		window.JoinSeEnable = true;
		// Because the present item is added only when it is found, the dialog appears only for
		// entries that came through the present box.
		window.ShowDialogEnable = result.presentItems.Count > 0; // プレゼントBOXがある場合にダイアログを表示する。
		window.Open(result, (ret) =>
		{
			if (m_ButtonRoot != null)
			{
				m_ButtonRoot.gameObject.SetActive(true);
			}
			if (m_CharaListRoot != null)
			{
				m_CharaListRoot.gameObject.SetActive(true);
			}
			//演出を削除
			Destroy(m_CharaResult.gameObject);
			this.m_CharaResult = null;
		});

		m_CharaResult = window;
	}

	//キャラ登用演出を削除
	void CloseGachaCharaResult()
	{
		if (m_CharaResult != null)
		{
			// 表示中のキャラ演出を削除
			Destroy(m_CharaResult.gameObject);
		}
		this.m_CharaResult = null;
	}

	/// <summary>
	/// Shows the master's own cost: the cost item's count with its texture when costItem is set,
	/// otherwise crystalNum with the jewel sprite.
	/// </summary>
	void SetupButtonSprite()
	{
		var gachaMaster = Owner.CurrentGachaMaster;

		if (gachaMaster != null)
		{
			if (m_SpriteRenzokuEleven != null)
			{
				m_SpriteRenzokuEleven.gameObject.SetActive(true);
				// The sprite stays visible only when the master's num is 11.
				switch (gachaMaster.num)
				{
					case 11:
						break;
					default:
						m_SpriteRenzokuEleven.gameObject.SetActive(false);
						break;
				}
			}

			var costItem = gachaMaster.costItem;

			if (m_NumJewel != null)
			{
				m_NumJewel.Num = (costItem == null) ? gachaMaster.crystalNum : costItem.num;
			}
			if (m_JewelSprite != null)
			{
				m_JewelSprite.gameObject.SetActive(costItem == null);
			}
			if (m_ItemTexture != null)
			{
				m_ItemTexture.gameObject.SetActive((costItem != null));
				if (costItem != null)
				{
					m_ItemTexture.mainTexture = Singleton<ResourceManager>.I.Load<Texture>(costItem.GetImagePath());
				}
			}
		}
	}

	/// <summary>
	/// クリスタル所持数更新
	/// </summary>
	/// <param name="gachaMaster">Gacha master.</param>
	public void RefreshCrystalNum(GachaMaster gachaMaster)
	{
		// Only one of two displays is shown: the crystal count when there is no cost item, or the
		// item holdings when there is.
		m_LabelCrystalNum.gameObject.SetActive(gachaMaster.costItem == null);
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		m_ItemPossessionRoot.gameObject.SetActive(gachaMaster.costItem != null);
		if (gachaMaster.costItem != null)
		{
			if (m_ItemPossesion == null)
			{
				//解放アイテム所持数生成
				m_ItemPossesion = UI_Util.CreateUI<UI_GachaItemPossession>(m_ItemPossessionRoot, "Gacha/UI_GachaItemPossession_Result");
			}

			m_ItemPossesion.Setup(gachaMaster.costItem);
		}
	}

	public void UpdateCampaignInfo(CampaignGachaInfo campaignInfo)
	{
		// A null info or an empty image path hides a banner that already exists and creates none.
		if (campaignInfo == null || string.IsNullOrEmpty(campaignInfo.buttonTopImgPath))
		{
			if (m_campaignBanner != null)
			{
				m_campaignBanner.gameObject.SetActive(false);
			}
		}
		else
		{
			if (m_campaignBanner == null)
			{
				// バナー生成
				GameObject instance = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaButtonBanner")) as GameObject;
				instance.transform.SetParent(m_campaignBannerLocator, false);
				m_campaignBanner = instance.GetComponent<UI_GachaButtonBanner>();
			}

			m_campaignBanner.gameObject.SetActive(true);
			m_campaignBanner.Setup(campaignInfo.buttonTopImgPath);
		}
	}

	void OnButtonGacha()
	{
		if (this.completeCallback != null)
		{
			this.completeCallback(true);
		}
	}

	void OnButtonBack()
	{
		if (this.completeCallback != null)
		{
			this.completeCallback(false);
		}
	}

	/// <summary>
	/// ボタンのスプライトをセットアップ
	/// </summary>
	void SetupButtonSprite(int num)
	{
		// Unlike the parameterless overload, this one sets only the number and leaves the jewel
		// sprite and item texture as they are.
		var gachaMaster = Owner.CurrentGachaMaster;

		if (gachaMaster != null)
		{
			if (m_SpriteRenzokuEleven != null)
			{
				m_SpriteRenzokuEleven.gameObject.SetActive(true);
				switch (gachaMaster.num)
				{
					case 11:
						break;
					default:
						m_SpriteRenzokuEleven.gameObject.SetActive(false);
						break;
				}
			}

			if (m_NumJewel != null)
			{
				m_NumJewel.Num = num;
			}
		}
	}

	/// <summary>
	/// ボタンテクスチャのセットアップ
	/// </summary>
	public void SetupButtonTexture(AssetModel asset)
	{
		if (m_TextureButtonOverlay != null)
		{
			// The overlay stays hidden when asset is null.
			m_TextureButtonOverlay.gameObject.SetActive(false);
			if( asset != null )
			{
				m_TextureButtonOverlay.gameObject.SetActive(true);

				m_TextureButtonOverlay.mainTexture = asset.asset as Texture2D;
			}
		}
	}

	void UnloadAssetsGachaCharaImg()
	{
		// Returns without doing anything when the ResourceManager singleton is not valid.
		if (Singleton<ResourceManager>.IsValid() == false)
		{
			return;
		}
		if (this.m_AssetsGachaCharaImg != null)
		{
			foreach (var path in this.m_AssetsGachaCharaImg.results.Keys)
			{
				// Each path is released with this as owner, the same owner passed to
				// LoadAsyncRequest.
				Singleton<ResourceManager>.I.Unload(path, this);
			}
			this.m_AssetsGachaCharaImg.results.Clear();
			this.m_AssetsGachaCharaImg = null;
		}
	}

	//ダウンロードしてあるフォルダを見る
	void LoadAllGachaCharaImg(GachaExeModel.Param result, Action<bool> onComplete)
	{
		// 古いテクスチャをアンロード
		UnloadAssetsGachaCharaImg();

		// ダウンロードするパスを生成
		List<string> paths = new List<string>();
		// Open calls this only when nextBtn is non-empty, so the list there holds one path.
		if (!string.IsNullOrEmpty(result.nextBtn))
		{
			paths.Add("TexturesDL/Gacha/Button/" + result.nextBtn);
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assetsModel) =>
		{
			// The loaded assets are stored before onComplete runs, because Open's callback looks
			// the button path up in them.
			this.m_AssetsGachaCharaImg = assetsModel;
			onComplete(true);
		}
		, true, false, true
		);
	}

}
