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
		// the pouch button is tapped again every 60 frames until the list is found.
		int frame = 0;
		UI_ItemList pouch = Wait(() =>	// tapped again while the Area's opening still holds the menu (a roulette or drops reserved)
		{
			if (frame++ % 60 == 0) Tap(menu, "OnButtonPouch", "Button Pouch");
			return Object.FindObjectOfType<UI_ItemList>();
		});
		Tap(pouch, "OnButton", "Button Consumption");
		return Wait(() => Object.FindObjectOfType<UI_ConsumptionItemTab>());
	}

	static UI_ItemListItemButton Row(int iId)
	{
		// rows whose item is not set yet are passed over.
		return Wait(() => Object.FindObjectsOfType<UI_ItemListItemButton>().FirstOrDefault(b => b.GetItem()?.iId == iId));
	}

	[Fact]
	public void CatoraShopListsTheServersItems()
	{
		MenuScreenTests.OnArea(menu =>
		{
			Tap(ConsumptionTab(menu), "OnButton", "Catora Shop Items");
			// the shop is waited for until its list holds the server's items.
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
			// two bags: the stock reads 1 after the first is used, 0 after the second.
			for (int left = 1; left >= 0; left--)
			{
				Tap(use, "OnButton", "Button Use");
				UI_LuckyBagResult result = Wait(() => Object.FindObjectOfType<UI_LuckyBagResult>());
				// the label is waited for until it is filled after the bag opens.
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
			// one tap of + sells a single rune.
			Tap(sale, "OnButton", "Button Sell Num +");
			Tap(sale, "OnButton", "Button Sell OK");
			// the confirmation, then its close is waited for, so the next OpenDialog finds the
			// result dialog and not the confirmation.
			Tap(Wait(OpenDialog), "OnButton", "Button Yes");
			Wait(() => OpenDialog() == null ? "closed" : null);
			Tap(Wait(OpenDialog), "OnButton", "Button OK");
			Assert.Equal("7", Wait(() => TitleScreenTests.Get<UILabel>(sale, "m_LabelStockNum").text is var n && n == "7" ? n : null));
			Assert.Equal(7, GlobalDataManager.I.m_Player.GetStockItemNum(3));
		});
	}

	// every rune sold, the rune tab opened again shows none of the old rows beside its not-found label
	[Fact]
	public void AllRunesSoldLeaveTheRuneTabEmpty()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_ItemList pouch = ConsumptionTab(menu).GetComponentInParent<UI_ItemList>();
			Tap(pouch, "OnButton", "Button Rune");
			// rune 3 held 4 times, rune 2 twice: + tapped once per rune held sells them all.
			foreach ((int iId, int held) in new[] { (3, 4), (2, 2) })
			{
				Tap(Row(iId), "OnButton", "Button Item");
				UI_ItemSale sale = Wait(() => Object.FindObjectOfType<UI_ItemSale>());
				for (int n = 0; n < held; n++) Tap(sale, "OnButton", "Button Sell Num +");
				Tap(sale, "OnButton", "Button Sell OK");
				Tap(Wait(OpenDialog), "OnButton", "Button Yes");
				Wait(() => OpenDialog() == null ? "closed" : null);
				Tap(Wait(OpenDialog), "OnButton", "Button OK");
				// the stock must read 0 before the next rune, or the next Row could find the row
				// just sold.
				Wait(() => OpenDialog() == null && GlobalDataManager.I.m_Player.GetStockItemNum(iId) == 0 ? "sold" : null);
			}
			// switching away and back builds the rune tab again from the account.
			Tap(pouch, "OnButton", "Button Consumption");
			Tap(pouch, "OnButton", "Button Rune");
			UI_RuneTab tab = Wait(() => Object.FindObjectOfType<UI_RuneTab>());
			Wait(() => TitleScreenTests.Get<UILabel>(tab, "m_LabelItemNotFound").gameObject.activeSelf ? "shown" : null);
			Wait(() => Object.FindObjectOfType<UI_RuneListRow>() == null ? "gone" : null);
		});
	}

	// the Inn's unit bar: the costume change opens on the photo studio's answer with the card's three costumes; the locked
	// one is refused with the server's reason, another is worn and read back
	[Fact]
	public void CostumeChangeOpensOnThePhotoStudiosAnswerAndWearsACostume()
	{
		MenuScreenTests.OnArea(menu =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			UI_UnitBar bar = Wait(() => Object.FindObjectOfType<UI_Inn>() is UI_Inn inn && inn.gameObject.activeInHierarchy
				&& TitleScreenTests.Get<UI_UnitBar>(inn, "m_InnUnitBar") is UI_UnitBar b && b.m_Unit != null ? b : null);
			EngineLoop.RunFrames(60);
			Tap(bar, "OnButton", "Button Costume Change");
			UI_ChangeCostumeMenu costume = Wait(() => Object.FindObjectOfType<UI_ChangeCostumeMenu>() is UI_ChangeCostumeMenu c
				&& TitleScreenTests.Get<System.Collections.IList>(c, "m_UnitCostumeList").Count == 3 ? c : null);
			Wait(() => costume.IsLoading ? null : costume);
			List<UI_UnitListItem> rows = TitleScreenTests.Get<List<UI_UnitListItem>>(costume, "m_UnitCostumeList");
			// the locked costume: the server's reason, nothing worn
			Tap(rows[2], "OnPressButton", "btn");
			Tap(rows[2], "OnButton", "btn");
			Tap(Wait(OpenDialog), "OnButton", "Button OK");
			Wait(() => OpenDialog() == null ? "closed" : null);
			Tap(rows[1], "OnPressButton", "btn");
			Tap(rows[1], "OnButton", "btn");
			Wait(() => costume.IsLoading ? null : costume);
			Tap(costume, "OnButton", "Button Ok");
			// worn: the card the game keeps and the unit bar read the costume's card back
			Wait(() => GlobalDataManager.I.m_Player.stockCards.First(c => c.ucId == "1000011").cId == 10100011 ? "worn" : null);
			Wait(() => bar.m_Unit.Card.cId == 10100011 ? bar : null);
		});
	}
}
