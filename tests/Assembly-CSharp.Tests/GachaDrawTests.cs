using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The weapon gacha and the gacha's revival and ticket tabs as player 1 reaches them from the Area (MenuScreenTests.OnArea),
// against the server stand-in: a weapon drawn takes its crystals and the Inn's weapon list shows it; the revival tab lists its
// gacha, which opens its own page; a ticket draw takes its ticket from the pouch and with none left is refused; the prism-stone
// gachas (isCrystalGacha false: catoragacha/exe, catoragacha/weaponexe) take their prism stones from the pouch, not crystals;
// the gacha footer's PRESENT page (shown for the register check's footerData.presentUrl) asks the footer's data again on closing.
public class GachaDrawTests
{
	static UI_Gacha OpenGacha()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
		return Wait(() => Object.FindObjectOfType<UI_GachaCharaCrystal>() != null ? Object.FindObjectOfType<UI_Gacha>() : null);
	}

	// the draw's effect skipped (a tap a second) until the result page shows its name
	static void SkipToResult(UI_Gacha gacha, string drawn)
	{
		int frame = 0;
		Wait(() =>
		{
			if (frame++ % 60 == 0) Tap(gacha, "OnButton", "Page Acting");
			return gacha.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.name == "name" && l.text == drawn);
		});
	}

	[Fact]
	public void WeaponDrawnTakesItsCrystalsAndShowsInTheInnsWeaponList()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Gacha gacha = OpenGacha();
			Tap(gacha, "OnButton", "Button Switch Weapon Gacha");
			UI_GachaWeaponCrystal offer = Wait(() => Object.FindObjectsOfType<UI_GachaWeaponCrystal>().LastOrDefault());	// the crystal gacha, after the prism one
			Tap(offer, "OnButton", "Button Gacha 1");
			Tap(Wait(OpenDialog), "OnButton", "Button Yes");
			Wait(() => GlobalDataManager.I.m_Player.status.crystal == 100 ? gacha : null);	// 150 less the gacha's 50
			SkipToResult(gacha, "Steel Sword");
			Tap(Wait(OpenDialog), "OnButton", "Button OK");	// the weapon got
			Wait(() => OpenDialog() == null ? gacha : null);

			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			UI_InnTopMenu top = Wait(() => Object.FindObjectOfType<UI_InnTopMenu>());
			UI_InnWeaponTop shop = Object.FindObjectOfType<UI_Inn>().MenuWeaponTop;
			int frame = 0;
			UI_WeaponEditListItem[] rows = Wait(() =>	// the weapon button once the Inn's top has opened (deck/info answered), then the sale's list of all
			{
				if (frame++ % 60 == 59)
				{
					top.SendMessage("OnButton", top.ButtonWeapon.gameObject);
					shop.SendMessage("OnButton", shop.ButtonSell.gameObject);
				}
				return Object.FindObjectsOfType<UI_WeaponEditListItem>() is var items && items.Any(i => i.m_Weapon.name == "Steel Sword") ? items : null;
			});
			Assert.Equal(new[] { "Bronze Sword", "Hand Axe", "Old Spear", "Short Sword", "Steel Sword" }, rows.Select(r => r.m_Weapon.name).OrderBy(n => n));
		});
	}

	[Fact]
	public void RevivalTabListsItsGachaAndATicketDrawTakesItsTicketUntilNoneIsLeft()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Gacha gacha = OpenGacha();
			Assert.Equal("出現キャラ一覧", TitleScreenTests.Get<UILabel>(gacha, "m_GachaRateLabel").text);	// the rate button, for the server's rate page
			Assert.True(TitleScreenTests.Get<GameObject>(gacha, "m_GachaRateButton").activeSelf);

			Tap(gacha, "OnButton", "Button Switch Rivival Gacha");
			UI_GachaEventBanner revival = Wait(() => Object.FindObjectOfType<UI_GachaEventBanner>());
			Assert.Equal(301, ((GachaRevivalGachaModel)revival.model).id);
			Tap(revival, "OnButton", "banner");
			Wait(() => Object.FindObjectsOfType<UILabel>().Any(l => l.name == "m_LabelDescription" && l.text == "The Knight again") ? gacha : null);

			Tap(gacha, "OnButton", "Button Switch Ticket Gacha");
			UI_GachaEventBanner ticket = Wait(() => Object.FindObjectOfType<UI_GachaEventBanner>() is UI_GachaEventBanner b && ((GachaRevivalGachaModel)b.model).id == 401 ? b : null);
			Tap(ticket, "OnButton", "banner");
			UI_GachaCharaCrystal offer = Wait(() => Object.FindObjectsOfType<UI_GachaCharaCrystal>().FirstOrDefault(c => c.GetComponentsInChildren<UILabel>().Any(l => l.text == "An Archer for a ticket")));
			Tap(offer, "OnButton", "Gacha Single Button");
			Tap(Wait(OpenDialog), "OnButton", "Button Yes");
			Wait(() => GlobalDataManager.I.m_Player.GetStockItemNum(900) == 0 ? gacha : null);	// the pouch's one ticket
			Assert.Equal(150, GlobalDataManager.I.m_Player.status.crystal);
			SkipToResult(gacha, "Archer");
			Assert.Contains(GlobalDataManager.I.m_Player.stockCards, c => c.name == "Archer");

			Tap(gacha, "OnButton", "Button Chara Result Back");
			Wait(() => OpenDialog() == null && !UIManager.I.CommonUI.FrontalCollider ? gacha : null);	// the page opened again
			offer = Wait(() => Object.FindObjectsOfType<UI_GachaCharaCrystal>().LastOrDefault(c => c.GetComponentsInChildren<UILabel>().Any(l => l.text == "An Archer for a ticket")));
			Tap(offer, "OnButton", "Gacha Single Button");	// no ticket left: the game's own notice, nothing sent
			Assert.True(Wait(OpenDialog).transform.Find("m_ButtonOK").gameObject.activeSelf);
		});
	}

	static int Stones(int iId) { return GlobalDataManager.I.m_Player.stockItems.Where(i => i.iId == iId).Sum(i => i.num); }

	[Fact]
	public void PrismGachaDrawTakesItsPrismStonesAndTheCardJoinsTheUnits()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Gacha gacha = OpenGacha();
			UI_GachaCharaCrystal offer = Wait(() => Object.FindObjectsOfType<UI_GachaCharaCrystal>().FirstOrDefault(c => c.GetComponentsInChildren<UILabel>().Any(l => l.text == "A Cleric for prism stones")));
			Tap(offer, "OnButton", "Gacha Single Button");
			Tap(Wait(OpenDialog), "OnButton", "Button Yes");
			Wait(() => Stones(10000010) == 5 ? gacha : null);	// 10 less the gacha's 5, as the answer's pouch has it
			Assert.Equal(150, GlobalDataManager.I.m_Player.status.crystal);
			SkipToResult(gacha, "Cleric");
			PlayerModel.Param player = GlobalDataManager.I.m_Player;
			CardModel.Param cleric = player.stockCards.Single(c => c.name == "Cleric");
			Assert.Contains(player.decks[0].units, u => u.ucId == cleric.ucId);	// a unit out of the party, for the Inn's lists
		});
	}

	[Fact]
	public void PrismWeaponDrawsTakeTheirStonesUntilTooFewAreLeft()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Gacha gacha = OpenGacha();
			Tap(gacha, "OnButton", "Button Switch Weapon Gacha");
			foreach (int left in new[] { 3, 0 })
			{
				UI_GachaWeaponCrystal offer = Wait(() => Object.FindObjectsOfType<UI_GachaWeaponCrystal>().LastOrDefault(c => c.GetComponentsInChildren<UILabel>().Any(l => l.text == "A rod for prism stones")));
				Tap(offer, "OnButton", "Button Gacha 1");
				Tap(Wait(OpenDialog), "OnButton", "Button Yes");
				Wait(() => Stones(10000011) == left ? gacha : null);	// 6 less the gacha's 3 a draw
				SkipToResult(gacha, "Ash Staff");
				Tap(Wait(OpenDialog), "OnButton", "Button OK");	// the weapon got
				Wait(() => OpenDialog() == null ? gacha : null);
				Tap(Wait(() => Object.FindObjectOfType<UI_GachaWeaponResult>()), "OnButtonBack", "m_ButtonBack");
				Wait(() => Object.FindObjectOfType<UI_GachaWeaponResult>() == null && !UIManager.I.CommonUI.FrontalCollider ? gacha : null);
			}
			Assert.Equal(2, GlobalDataManager.I.m_Player.stockWeapons.Count(w => w.name == "Ash Staff"));
			Assert.Equal(150, GlobalDataManager.I.m_Player.status.crystal);

			UI_GachaWeaponCrystal last = Wait(() => Object.FindObjectsOfType<UI_GachaWeaponCrystal>().LastOrDefault(c => c.GetComponentsInChildren<UILabel>().Any(l => l.text == "A rod for prism stones")));
			Tap(last, "OnButton", "Button Gacha 1");	// none left: the game's own notice, nothing sent
			Assert.True(Wait(OpenDialog).transform.Find("m_ButtonOK").gameObject.activeSelf);
		});
	}

	[Fact]
	public void GachaFootersPresentPageAsksTheFooterAgainWhenClosed()
	{
		MenuScreenTests.OnArea(menu =>
		{
			BaseModel.FooterData registered = GlobalDataManager.I.m_FooterData;
			Assert.Equal("gacha/present", registered.presentUrl);	// the register check's
			Wait(() => Object.FindObjectOfType<UI_FooterMainButtonGacha>()).SendMessage("OnMainButton");
			UI_FooterSubButton present = Wait(() => Object.FindObjectsOfType<UI_FooterSubButton>().FirstOrDefault(b =>
				b.Subcategory == (int)UI_FooterMainButtonGacha.SubCategory.PRESENT && b.gameObject.activeInHierarchy));
			present.SendMessage("OnButton");
			NotificationManager page = Wait(() => NotificationManager.I.IsOpen ? NotificationManager.I : null);
			Tap(page, "OnButton", "Button (btn_back) Notification");
			Assert.False(page.IsOpen);
			Wait(() => GlobalDataManager.I.m_FooterData != registered ? GlobalDataManager.I.m_FooterData : null);	// footer/list's answer
			Assert.Equal("gacha/present", GlobalDataManager.I.m_FooterData.presentUrl);
		});
	}
}
