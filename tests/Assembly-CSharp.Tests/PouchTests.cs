using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The pouch's other screens (UI_ItemList's consumption tab) as player 1 reaches them from the Area's top menu, against the
// server stand-in: the Catora shop's list and a lucky bag opened, its contents read back in the next answer.
public class PouchTests
{
	static UI_ConsumptionItemTab ConsumptionTab(UI_Menu menu)
	{
		Tap(menu, "OnButtonPouch", "Button Pouch");
		UI_ItemList pouch = Wait(() => Object.FindObjectOfType<UI_ItemList>());
		Tap(pouch, "OnButton", "Button Consumption");
		return Wait(() => Object.FindObjectOfType<UI_ConsumptionItemTab>());
	}

	static UI_ItemListItemButton Row(int iId)
	{
		return Wait(() => Object.FindObjectsOfType<UI_ItemListItemButton>().FirstOrDefault(b => b.GetItem()?.iId == iId));
	}

	[Fact]
	public void CatoraShopListsTheServersItems()
	{
		MenuScreenTests.OnArea(menu =>
		{
			Tap(ConsumptionTab(menu), "OnButton", "Catora Shop Items");
			List<CatoraShopItemModel.Param.Info> list = Wait(() => Object.FindObjectOfType<UI_CatoraShop>() is UI_CatoraShop shop
				&& TitleScreenTests.Get<List<CatoraShopItemModel.Param.Info>>(shop, "m_ShopItemList") is var l && l.Count > 0 ? l : null);
			Assert.Equal(new[] { "Rune Stone", "Gold x1000" }, list.Select(i => i.name));
			Assert.Equal(2, list[0].itemId);	// "2,1": a Rune Stone for a Fire Rune
			Assert.Equal(3, list[0].costItems[0].iId);
		});
	}

	[Fact]
	public void LuckyBagsOpenedPutTheirRunesInTheAccount()
	{
		MenuScreenTests.OnArea(menu =>
		{
			ConsumptionTab(menu);
			Tap(Row(5), "OnButton", "Button Item");
			UI_ItemUse use = Wait(() => Object.FindObjectOfType<UI_ItemUse>());
			for (int left = 1; left >= 0; left--)
			{
				Tap(use, "OnButton", "Button Use");
				UI_LuckyBagResult result = Wait(() => Object.FindObjectOfType<UI_LuckyBagResult>());
				Assert.Equal("Fire Rune x2", Wait(() => TitleScreenTests.Get<UILabel>(result, "nameLabel").text is string s && s != "" ? s : null));
				Assert.Equal(left, GlobalDataManager.I.m_Player.GetStockItemNum(5));
				Tap(result, "OnButton", "Button OK");
			}
			Tap(use, "OnButton", "Button Back");
			// the next answer that carries the items (a Fire Rune sold) reads the bags' four runes back: 4 + 4 - 1
			UI_ItemList pouch = Object.FindObjectOfType<UI_ItemList>();
			Tap(pouch, "OnButton", "Button Rune");
			Tap(Row(3), "OnButton", "Button Item");
			UI_ItemSale sale = Wait(() => Object.FindObjectOfType<UI_ItemSale>());
			Tap(sale, "OnButton", "Button Sell Num +");
			Tap(sale, "OnButton", "Button Sell OK");
			Tap(Wait(OpenDialog), "OnButton", "Button Yes");
			Wait(() => OpenDialog() == null ? "closed" : null);
			Tap(Wait(OpenDialog), "OnButton", "Button OK");
			Assert.Equal("7", Wait(() => TitleScreenTests.Get<UILabel>(sale, "m_LabelStockNum").text is var n && n == "7" ? n : null));
			Assert.Equal(7, GlobalDataManager.I.m_Player.GetStockItemNum(3));
		});
	}
}
