using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ConsumptionItemTab : UI_ItemTab {
	
	public UITexture itemBanner;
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
		List<ItemModel.Param> list = Enumerable.ToList<ItemModel.Param>(this.m_Items.Where((ItemModel.Param w) => w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Consumption && !w.HasExpireDate()));
		List<ItemModel.Param> list2 = Enumerable.ToList<ItemModel.Param>(this.m_Items.Where((ItemModel.Param w) => w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Consumption && w.HasExpireDate()));
		if (0 < list2.Count)
		{
			for (int i = 0; i < list2.Count; i++)
			{
				ItemModel.Param param = list2[i];
				for (int j = 0; j < param.dateInfoList.Count; j++)
				{
					ItemModel.Param.ExpireDateInfo expireDateInfo = param.dateInfoList[j];
					ItemModel.Param param2 = new ItemModel.Param();
					param2.clone(param);
					param2.text = expireDateInfo.text;
					param2.dateInfoList.Add(expireDateInfo);
					param2.num = expireDateInfo.num;
					list.Add(param2);
				}
			}
		}
		return list;
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Items":
				{
					GameObject itemShopObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
					itemShopObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					itemShopObj.transform.localScale = Vector3.one;
					itemShopObj.transform.localPosition = Vector3.zero;
					UI_ItemShop component = itemShopObj.GetComponent<UI_ItemShop>();
					component.m_OnRequestBuyComplete = delegate(List<ItemModel.Param> resultItems)
					{
						this.RefreshItems(resultItems);
					};
					component.m_OnClose = delegate(bool itemBought, bool jewelPurchased)
					{
						this.m_ItemBought |= itemBought;
						this.m_JewelPurchased |= jewelPurchased;
						UnityEngine.Object.Destroy(itemShopObj);
					};
					break;
				}
				case "Catora Shop Items":
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_CatoraShop")) as GameObject;
					gameObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localPosition = Vector3.zero;
					UI_CatoraShop component2 = gameObject.GetComponent<UI_CatoraShop>();
					break;
				}
				case "Terms1":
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
