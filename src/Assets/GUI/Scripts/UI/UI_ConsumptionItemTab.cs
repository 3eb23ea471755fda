/*
 * Item tab listing consumption items and showing a shop banner that is loaded asynchronously.
 * getDisplayItems keeps undated items as they are and expands each dated item into one entry per
 * expiry date. The buttons open the item shop or another shop prefab, or open terms pages.
 * Purchases made in the item shop refresh this tab, and the flags record whether anything was
 * bought during any item shop session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ConsumptionItemTab : UI_ItemTab {
	
	public UITexture itemBanner;
	/// <summary>
	/// Sticky flag: each item shop close ORs its result in, and nothing here resets it.
	/// </summary>
	private bool m_ItemBought = false;

	private bool m_JewelPurchased = false;

	public bool itemBought
	{
		get
		{
			return this.m_ItemBought;
		}
	}

	public bool jewerPurchased
	{
		get
		{
			return this.m_JewelPurchased;
		}
	}

    public override void Open(List<ItemModel.Param> items)
    {
		base.Open(items);
		// Cleared first so an older banner does not stay on screen; it stays empty when there is
		// no banner data or the load returns null.
		this.itemBanner.mainTexture = null;
		BaseModel.ItemShopBanner itemShopBannerData = Singleton<GlobalDataManager>.I.GetItemShopBannerData();
		if (itemShopBannerData != null)
		{
			string imagePath = BaseModel.ItemShopBanner.GetImagePath(itemShopBannerData.image);
			Singleton<ResourceManager>.I.LoadAsyncRequest(imagePath, this, delegate(AssetModel asset)
			{
				if (asset != null)
				{
					this.itemBanner.mainTexture = asset.asset as Texture2D;
				}
			});
		}
	}

	protected override List<ItemModel.Param> getDisplayItems()
	{
		// Undated consumption items come first in their source order, and the expanded dated
		// entries are appended after them.
		List<ItemModel.Param> displayItems = Enumerable.ToList<ItemModel.Param>(this.m_Items.Where((ItemModel.Param w) => w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Consumption && !w.HasExpireDate()));
		List<ItemModel.Param> expiringItems = Enumerable.ToList<ItemModel.Param>(this.m_Items.Where((ItemModel.Param w) => w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Consumption && w.HasExpireDate()));
		if (0 < expiringItems.Count)
		{
			for (int i = 0; i < expiringItems.Count; i++)
			{
				ItemModel.Param param = expiringItems[i];
				// An item with two date entries holding 3 and 5 becomes two cloned entries, with
				// num 3 and 5 and each entry's own text.
				for (int j = 0; j < param.dateInfoList.Count; j++)
				{
					ItemModel.Param.ExpireDateInfo expireDateInfo = param.dateInfoList[j];
					ItemModel.Param datedItem = new ItemModel.Param();
					datedItem.clone(param);
					datedItem.text = expireDateInfo.text;
					datedItem.dateInfoList.Add(expireDateInfo);
					datedItem.num = expireDateInfo.num;
					displayItems.Add(datedItem);
				}
			}
		}
		return displayItems;
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Items":
				{
					// The shop is parented under the system GUI camera at its origin with unit
					// scale.
					GameObject itemShopObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
					itemShopObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					itemShopObj.transform.localScale = Vector3.one;
					itemShopObj.transform.localPosition = Vector3.zero;
					UI_ItemShop itemShop = itemShopObj.GetComponent<UI_ItemShop>();
					itemShop.m_OnRequestBuyComplete = delegate(List<ItemModel.Param> resultItems)
					{
						// After a successful purchase, the tab is rebuilt from the items the shop
						// returns.
						this.RefreshItems(resultItems);
					};
					itemShop.m_OnClose = delegate(bool itemBought, bool jewelPurchased)
					{
						this.m_ItemBought |= itemBought;
						this.m_JewelPurchased |= jewelPurchased;
						// Closing the shop destroys its object, so a new one is created on every
						// press.
						UnityEngine.Object.Destroy(itemShopObj);
					};
					break;
				}
				case "Catora Shop Items":
				{
					GameObject catoraShopObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_CatoraShop")) as GameObject;
					catoraShopObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					catoraShopObj.transform.localScale = Vector3.one;
					catoraShopObj.transform.localPosition = Vector3.zero;
					// No callbacks are set here, so purchases in this shop neither refresh the tab
					// nor touch the bought flags.
					UI_CatoraShop catoraShop = catoraShopObj.GetComponent<UI_CatoraShop>();
					break;
				}
				case "Terms1":
				// Each terms button opens its own notification URL.
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal, null);
				break;

				case "Terms2":
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori, null);
				break;

				case "Terms3":
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai, null);
				break;
		}
	}
}
