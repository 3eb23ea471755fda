/*
 * Runs a sell dialog for one stock item. Open stores the item, loads its texture or 3D model,
 * works out how many units can be sold before the player's gold reaches its cap, and draws the
 * view. The sale count changes through +/- taps, held-button auto-repeat driven from Update, or
 * the slider, and every change goes through RefreshView so labels, button states and slider stay
 * in step. Confirming sends a sell request; on success the shared player gold and stock are
 * replaced from the response, the dialog reloads the item or closes, and OnCompleteSale receives
 * the new stock list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Network = App.Network;

/// <summary>
/// アイテム売却　
/// </summary>
public class UI_ItemSale : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelItemName;
	[SerializeField]
	private UILabel m_LabelItemDescription;
	[SerializeField]
	private UILabel m_LabelSaleNum;
	[SerializeField]
	private UILabel m_LabelSalePrice;
	[SerializeField]
	private UILabel m_LabelStockNum;
	[SerializeField]
	private UILabel m_LabelStockGold;
	[SerializeField]
	private UIButton m_ButtonSaleNumP;
	[SerializeField]
	private UIButton m_ButtonSaleNumM;
	[SerializeField]
	private UIButton m_ButtonSaleOK;
	[SerializeField]
	private GameObject m_PlaceItemObject;
	[SerializeField]
	private UISlider m_Slider;
	[SerializeField]
	private UIButton m_sliderThumb;
	[SerializeField]
	private GameObject m_sellAllRoot;			//全部売るのまわり
	[SerializeField]
	private UILabel m_canNotSellLabel;							//売れない時の表示用ラベル
	[SerializeField]
	private UILabel m_saleLimitLabel;							//どのくらいが限界か表示用ラベル

	/// <summary>
	/// Instantiated 3D model parented under m_PlaceItemObject; it is destroyed before another path
	/// is loaded and rotated every frame while set.
	/// </summary>
	private GameObject m_ItemObject;
	/// <summary>
	/// Texture and model paths share this field, so reopening with an item whose path matches the
	/// last request skips the reload.
	/// </summary>
	private string m_LastLoadedItemPath;
	private ItemModel.Param m_CurrentItem = null;
	/// <summary>
	/// Units chosen to sell; AddSaleNum and OnChangeSlider keep it within 0..m_availableSaleNum.
	/// </summary>
	private int m_CurrentItemSaleNum = 0;
	/// <summary>
	/// Set by CalcAvailableSaleNum as the smaller of the held count and what the gold cap leaves
	/// room for.
	/// </summary>
	private int m_availableSaleNum = 0;			//売れる所持数
	/// <summary>
	/// Slider ratio of the sellable count to the held count; for example, 30 sellable of 120 held
	/// gives 0.25, and OnChangeSlider snaps back to it.
	/// </summary>
	private float m_maxSliderValue = 0f;		//一番大きいスライダーの値


	/// <summary>
	/// Called once the success dialog is dismissed, with the player's refreshed stock list.
	/// </summary>
	public System.Action<List<ItemModel.Param>> OnCompleteSale = null;

	/// <summary>
	/// Long-press state, with P for the + button and M for the - button: the flag marks holding,
	/// the time accumulates while held, and the countup time records the last auto-repeat step.
	/// </summary>
	private bool m_PressingFlagP = false;
	private bool m_PressingFlagM = false;
	private float m_PressingTimeP = 0.0f;
	private float m_PressingTimeM = 0.0f;
	private float m_LastCountupTimeP = 0.0f;
	private float m_LastCountupTimeM = 0.0f;


	/// <summary>
	/// 前更新
	/// </summary>
	private void Update()
	{
		UpdateItemRotation();

		UpdateButtonPressing();
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(ItemModel.Param item)
	{
		this.gameObject.SetActive(true);

		m_CurrentItem = item;
		// The count is reset before the limits are computed; CalcAvailableSaleNum reads price and
		// num, so m_CurrentItem must be assigned first.
		m_CurrentItemSaleNum = 0;
		LoadItemObject();
		m_availableSaleNum = CalcAvailableSaleNum();
		// A positive sellable count implies a positive held count, so the guard also keeps the
		// division away from zero; 30 sellable of 120 held gives 0.25.
		m_maxSliderValue = m_availableSaleNum > 0 ? (float)m_availableSaleNum / (float)m_CurrentItem.num : 0;

		//売却制限ラベル
		m_saleLimitLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_SELL_LIMIT);

		RefreshView();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 表示更新
	/// </summary>
	public void RefreshView()
	{
		m_LabelItemName.text = m_CurrentItem.name;
		m_LabelItemDescription.text = m_CurrentItem.desc;
		// The "#,0" format groups thousands, so 12345 shows as 12,345.
		m_LabelSaleNum.text = string.Format("{0:#,0}", m_CurrentItemSaleNum);
		m_LabelSalePrice.text = string.Format("{0:#,0}", GetCurrentSalePrice());
		m_LabelStockNum.text = string.Format("{0:#,0}", m_CurrentItem.num);
		m_LabelStockGold.text = string.Format("{0:#,0}", Singleton<GlobalDataManager>.I.m_Player.status.gold);

		// + stays enabled only below the sellable limit, while - and OK need at least one unit
		// chosen.
		m_ButtonSaleNumP.isEnabled = m_CurrentItemSaleNum < m_availableSaleNum;
		m_ButtonSaleNumM.isEnabled = m_CurrentItemSaleNum > 0;
		m_ButtonSaleOK.isEnabled = m_CurrentItemSaleNum > 0;

		//スライダー
		m_sliderThumb.isEnabled = m_availableSaleNum > 0;

		// The slider shows a fraction of the whole held count, not of the sellable count; the
		// guard avoids dividing by zero when none are held.
		if (m_CurrentItem.num > 0) 
		{
			m_Slider.value = (float)m_CurrentItemSaleNum / (float)m_CurrentItem.num;
		}
		else
		{
			m_Slider.value = 0;
		}

		//全部売却ボタン
		if (m_CurrentItem.IsExclude) 	//売却禁止		自身の売却が禁止
		{
			//全部売却ボタンは非表示
			m_sellAllRoot.gameObject.SetActive(false);

			//売れない時のラベル
			m_canNotSellLabel.gameObject.SetActive(true);
			m_canNotSellLabel.color = UI_Util.FontRed;
		}
		else
		{
			m_sellAllRoot.gameObject.SetActive(true);
			m_canNotSellLabel.gameObject.SetActive(false);
		}

		//売却制限ラベル
		if (m_CurrentItemSaleNum >= m_availableSaleNum && m_CurrentItemSaleNum != m_CurrentItem.num) 
		{
			// Shown when the gold cap, not the stock, stops the count; for example, 30 chosen with
			// 30 sellable of 120 held shows it, and choosing all 120 hides it.
			m_saleLimitLabel.gameObject.SetActive(true);
		}
		else
		{
			m_saleLimitLabel.gameObject.SetActive(false);
		}

	}


	/// <summary>
	/// 売却数を足す
	/// </summary>
	private void AddSaleNum(int addNum)
	{
		// Out-of-range results return without sound or refresh, so a held button simply stops
		// changing the count at either end.
		int number = m_CurrentItemSaleNum;
		number += addNum;
		if (number > m_availableSaleNum)
		{
			return;
		}
		if (number < 0)
		{
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.count);
		m_CurrentItemSaleNum = number;
		RefreshView();
	}

	/// <summary>
	/// 現在の売却数を取得
	/// </summary>
	private int GetCurrentSaleNum()
	{
		return m_CurrentItemSaleNum;
	}

	/// <summary>
	/// 現在の売却額を取得
	/// </summary>
	private int GetCurrentSalePrice()
	{
		// Total is unit price times count; for example, price 50 and count 12 give 600.
		return m_CurrentItem.price * GetCurrentSaleNum();
	}


	/// <summary>
	/// アイテム売却要求
	/// </summary>
	private void RequestItemSale(int num)
	{
		ItemSellItemSendParam sendParam = new ItemSellItemSendParam();
		sendParam.iId = m_CurrentItem.iId;
		sendParam.sellNum = num;
		// The client's current held count is sent alongside the sell count.
		sendParam.nowNum = m_CurrentItem.num;

		Singleton<NetworkManager>.I.Request<ItemSellItemSendParam, ItemSellItemModel>(
			ItemSellItemModel.URL,
			sendParam,
			(ret) =>
			{
				switch (ret.Error)
				{
					case Network.Error.None://成功した場合
					// This error takes the same path as success: the response's money, items and
					// job item info are applied.
					case Network.Error.ERR_ITEM_NOT_SELL_CHKADD:
						// Gold and the stock list are replaced wholesale with the server's values.
						Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
						if (Singleton<OutGameManager>.IsValid())
						{
							Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
						}

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_SALE), (s) =>
							{
								// The refreshed stock is searched by iId, and the first match
								// decides whether the dialog stays open.
								ItemModel.Param paramItem = Singleton<GlobalDataManager>.I.m_Player.stockItems
									.Where(w => w.iId == m_CurrentItem.iId)
									.FirstOrDefault();

								// When the entry is gone or empty, the dialog closes; otherwise it
								// takes the fresh entry and recomputes both limits, because gold
								// has changed.
								if (paramItem == null || paramItem.num <= 0)
								{
									//所持数が経った時
									Close();
								}
								else
								{
									//まだ所持数があるときは更新
									m_CurrentItem = paramItem;
									m_CurrentItemSaleNum = 0;
									m_availableSaleNum = CalcAvailableSaleNum();
									m_maxSliderValue = m_availableSaleNum > 0 ? (float)m_availableSaleNum / (float)m_CurrentItem.num : 0;
									RefreshView();
								}

								// Fires in both branches, including after Close.
								if (OnCompleteSale != null)
								{
									OnCompleteSale(Singleton<GlobalDataManager>.I.m_Player.stockItems);
								}
							});

						// Runs as soon as the response arrives, without waiting for the dialog.
						NetworkNative.unlockAchievements(ret.result.achievements); // アチーブメント開放処理
						break;
					case Network.Error.ERR_ITEM_EMPTY_ITEM_ID:
					case Network.Error.ERR_ITEM_EMPTY_SELL_NUM:
					case Network.Error.ERR_ITEM_NOT_FOR_SALE:	// 売却禁止アイテム
						// These errors show an OK-only dialog with no retry, and all state is left
						// unchanged.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
						break;
					default:
						// For any other error, Yes resends the same count through a recursive
						// call, and No switches to the fatal scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									RequestItemSale(num);
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
				}
			});
	}

	//アイテムのオブジェクトをロード
	private void LoadItemObject()
	{
		// Texture view puts the placeholder at local x 0, and model view moves it to x 5000; y and
		// z are kept in both cases.
		if (m_CurrentItem.ItemSellViewType_ == ItemModel.Param.ItemSellViewType.Texture)
		{
			m_PlaceItemObject.transform.localPosition = new Vector3(0f, m_PlaceItemObject.transform.localPosition.y, m_PlaceItemObject.transform.localPosition.z);
		}
		else
		{
			m_PlaceItemObject.transform.localPosition = new Vector3(5000f, m_PlaceItemObject.transform.localPosition.y, m_PlaceItemObject.transform.localPosition.z);
		}

		if (m_CurrentItem.ItemSellViewType_ == ItemModel.Param.ItemSellViewType.Texture)
		{
			string textureName = m_CurrentItem.GetLargeImagePath();
			// The path check skips reloading; otherwise the old texture is cleared and any
			// previous model is destroyed before the async load starts.
			if (m_LastLoadedItemPath != textureName)
			{
				//アイテムオブジェクトのロード
				UITexture objTexture = m_PlaceItemObject.GetComponent<UITexture>();
				if (objTexture != null)
				{
					objTexture.mainTexture = null;
				}

				//前のがあればそっちは削除
				if (m_ItemObject != null)
				{
					Destroy(m_ItemObject);
					m_ItemObject = null;
				}

				//次のを取得しにいく
				m_LastLoadedItemPath = textureName;
				// The coroutine runs on this component; the callback clears the texture when the
				// asset is null and returns early if the placeholder has been destroyed.
				this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(textureName, this, asset =>
				{
					if (objTexture != null)
					{
						UnityEngine.Object obj = asset.asset;
						if (obj == null)
						{
							objTexture.mainTexture = null;
						}
						else
						{
							if (m_PlaceItemObject == null)
							{
								return;
							}

							objTexture.mainTexture = obj as Texture;
						}
					}
				}));
			}
		}
		else
		{

			// Model view always clears the placeholder texture, even when the model path is
			// unchanged.
			UITexture objTexture = m_PlaceItemObject.GetComponent<UITexture>();
			if (objTexture != null)
			{
				objTexture.mainTexture = null;
			}

			string modelPath = m_CurrentItem.GetModelPath();
			if (m_LastLoadedItemPath != modelPath)
			{
				//前のがあればそっちは削除
				if (m_ItemObject != null)
				{
					Destroy(m_ItemObject);
					m_ItemObject = null;
				}
				m_LastLoadedItemPath = modelPath;
				this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(modelPath, this, asset =>
				{
					UnityEngine.Object obj = asset.asset;
					if (obj == null)
					{
						return;
					}

					if (m_PlaceItemObject == null)
					{
						return;
					}

					// The model is placed under the placeholder with a fixed offset, a -135 degree
					// yaw and scale 640, and it and all its children are moved to the named layer.
					m_ItemObject = Instantiate(obj) as GameObject;
					m_ItemObject.transform.parent = m_PlaceItemObject.transform;
					m_ItemObject.transform.localPosition = new Vector3(0f, -300f, 1800f);
					m_ItemObject.transform.localRotation = Quaternion.Euler(0f, -135f, 0f);
					m_ItemObject.transform.localScale = Vector3.one * 640f;
					Util.SetLayerInChildren(m_ItemObject.transform, "WCAT_UI (3D)");
				}));
			}
		}
	}


	/// <summary>
	/// 残金的に売れる個数 
	/// </summary>
	/// <returns></returns>
	private int CalcAvailableSaleNum()
	{
		// When the price is zero or negative, the whole held stock is sellable, which also avoids
		// dividing by zero below.
		int price = m_CurrentItem.price;
		if (price <= 0)
		{
			return m_CurrentItem.num;
		}

		int remainGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		int maxGold = Singleton<GlobalDataManager>.I.m_Player.info.maxGold;
		// Integer division floors the result: cap 10000, gold 9000 and price 300 give 1000 / 300 =
		// 3; gold already at the cap gives 0.
		int availableNum = (maxGold - remainGold) / price;

		//持ってる範囲で参照
		return Mathf.Min(availableNum, m_CurrentItem.num);
	}

	/// <summary>
	/// アイテム回転更新
	/// </summary>
	private void UpdateItemRotation()
	{
		if (m_CurrentItem == null || m_ItemObject == null)
		{
			return;
		}

		// Spins 40 degrees per second around y, scaled by TimeManager's DeltaTime3D.
		m_ItemObject.transform.Rotate(0, 40.0f * Singleton<TimeManager>.I.DeltaTime3D, 0);
	}


	/// <summary>
	/// ボタン　
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		//NOTE:
		//ボタンの名前で判別しているため、変更する際は注意
		switch (buttonObj.name)
		{
			// Buttons are told apart by GameObject name; both back buttons just close the dialog.
			case "Button Back":
				Close();
				break;
			case "Button Sell Back":
				Close();
				break;
			case "Button Sell OK":
				{
					// Selling is gated by the tutorial state; while it is locked, only a locked
					// message is shown.
					if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableSellRune())
					{
						// The message template receives name, count and total price as arguments
						// 0, 1 and 2.
						string dialogMsg = string.Format(
								Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_SELL_CONFIRM),
								m_CurrentItem.name,
								m_CurrentItemSaleNum,
								GetCurrentSalePrice());
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, dialogMsg, (sel) =>
							{
								if (sel == Dialog.Result.No)
								{
									return;
								}

								// Sends the count as it stands when Yes is chosen.
								RequestItemSale(m_CurrentItemSaleNum);
							});
					}
					else
					{
						string dialogMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, dialogMsg, null);
					}
				}
				break;
			case "Button Sell Num +":
				AddSaleNum(1);
				break;
			case "Button Sell Num -":
				AddSaleNum(-1);
				break;
		}
	}

	/// <summary>
	/// ボタン長押し開始
	/// </summary>
	private void OnPress(GameObject buttonObj)
	{
		// Press starts the repeat timer from zero; release only clears the flag.
		switch (buttonObj.name)
		{
			case "Button Sell Num +":
				m_PressingFlagP = true;
				m_PressingTimeP = 0.0f;
				m_LastCountupTimeP = 0.0f;
				break;
			case "Button Sell Num -":
				m_PressingFlagM = true;
				m_PressingTimeM = 0.0f;
				m_LastCountupTimeM = 0.0f;
				break;
		}
	}

	/// <summary>
	/// ボタン長押し終了
	/// </summary>
	private void OnRelease(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Sell Num +":
				m_PressingFlagP = false;
				break;
			case "Button Sell Num -":
				m_PressingFlagM = false;
				break;
		}
	}


	/// <summary>
	/// スライダーの値変更
	/// </summary>
	public void OnChangeSlider()
	{
		// Slider value maps back to units by rounding; 0.3 with 7 held gives 2.1, which becomes 2.
		int saleNum = Mathf.RoundToInt(m_Slider.value * m_CurrentItem.num);

		//残金を超えていたら、オーバーしなくなるまで戻す
		if (saleNum > m_availableSaleNum)
		{
			// Values past the gold limit are clamped, and the slider is snapped back to the
			// maximum ratio.
			saleNum = m_availableSaleNum;

			m_Slider.value = m_maxSliderValue;
		}

		// The count sound plays only when the value actually changes.
		if (m_CurrentItemSaleNum != saleNum)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count);
		}

		m_CurrentItemSaleNum = saleNum;

		RefreshView();
	}


	/// <summary>
	/// ボタン長押しの更新　
	/// </summary>
	private void UpdateButtonPressing()
	{
		// Repeat schedule: nothing for the first 0.5 s, since taps go through OnButton; then a
		// step after more than 0.2 s until 1 s, after more than 0.1 s until 2 s, and after more
		// than 0.05 s beyond that.
		if (m_PressingFlagP == true)
		{
			m_PressingTimeP += Singleton<TimeManager>.I.DeltaTime3D;
			if (m_PressingTimeP < 0.5f)
			{
				return;
			}

			if (m_PressingTimeP < 1.0f)
			{
				if ((m_PressingTimeP - m_LastCountupTimeP) > 0.2f)
				{
					m_LastCountupTimeP = m_PressingTimeP;
					AddSaleNum(1);
				}
			}
			else if (m_PressingTimeP < 2.0f)
			{
				if ((m_PressingTimeP - m_LastCountupTimeP) > 0.1f)
				{
					m_LastCountupTimeP = m_PressingTimeP;
					AddSaleNum(1);
				}
			}
			else
			{
				if ((m_PressingTimeP - m_LastCountupTimeP) > 0.05f)
				{
					m_LastCountupTimeP = m_PressingTimeP;
					AddSaleNum(1);
				}
			}
			// Holding ends once the count reaches the held count.
			m_PressingFlagP = m_CurrentItemSaleNum < m_CurrentItem.num;
		}
		if (m_PressingFlagM == true)
		{
			m_PressingTimeM += Singleton<TimeManager>.I.DeltaTime3D;
			if (m_PressingTimeM < 0.5f)
			{
				return;
			}

			if (m_PressingTimeM < 1.0f)
			{
				if ((m_PressingTimeM - m_LastCountupTimeM) > 0.2f)
				{
					m_LastCountupTimeM = m_PressingTimeM;
					AddSaleNum(-1);
				}
			}
			else if (m_PressingTimeM < 2.0f)
			{
				if ((m_PressingTimeM - m_LastCountupTimeM) > 0.1f)
				{
					m_LastCountupTimeM = m_PressingTimeM;
					AddSaleNum(-1);
				}
			}
			else
			{
				if ((m_PressingTimeM - m_LastCountupTimeM) > 0.05f)
				{
					m_LastCountupTimeM = m_PressingTimeM;
					AddSaleNum(-1);
				}
			}
			// Holding ends once the count reaches zero.
			m_PressingFlagM = m_CurrentItemSaleNum > 0;
		}
	}

}
