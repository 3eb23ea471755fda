/*
 * Drives the Inn's weapon shop and unit bar by taps, as player 1 does from the Area, then checks
 * what the game reads back into the player's weapons, gold, items and deck. Each test runs inside
 * MenuScreenTests.OnArea. It opens a screen through OpenInn or OpenShop, picks rows with Pick,
 * confirms with Answer, and waits on the state it expects before asserting. Wait and OpenDialog
 * come from AccountLoginTests through the static import. Where the game refuses a step, the test
 * shows the warning is closed and then checks that gold, level or stock did not change.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The Inn's weapon shop (enhance, evolve, sell, ticket trade, storage, custom) and its unit bar (weapon change, soul tree) as
// player 1 reaches them from the Area (MenuScreenTests.OnArea), against the server stand-in: each change the server makes
// is read back by the game, and a mistake the game checks gets its own answer with nothing sent.
public class InnJobTests
{
	// a tap as a player gives it: then a second (60 frames) for the screen to settle, as the start gives each step
	static void Tap(Component screen, string method, string name)
	{
		// The 60 frames let the screen finish what the tap began before the next step or assertion
		// reads it.
		AccountLoginTests.Tap(screen, method, name);
		EngineLoop.RunFrames(60);
	}

	static UI_Inn Inn() { return OutGameManager.I.Inn; }

	/// <summary>
	/// Reads the Inn's own state context, so the helpers can tell the Inn top from the weapon top
	/// while both screens' objects exist.
	/// </summary>
	static UI_Inn.State State() { return TitleScreenTests.Get<UI_Inn.StateContext>(Inn(), "m_StateContext").m_CurrentState; }

	// the Inn's top, once its deck info is answered and its characters stand
	static UI_Inn OpenInn()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		// The unit bar's unit is part of the check because the Inn is not fully set up until the
		// deck info is answered; the weapon change test reads bar.m_Unit right after this returns.
		return Wait(() => Object.FindObjectOfType<UI_Inn>() is UI_Inn inn && inn.gameObject.activeInHierarchy && State() == UI_Inn.State.InnTop
			&& TitleScreenTests.Get<UI_UnitBar>(inn, "m_InnUnitBar").m_Unit != null ? inn : null);
	}

	// the weapon shop's top, then its button
	static void OpenShop(System.Func<UI_InnWeaponTop, UIButton> button)
	{
		UI_Inn inn = OpenInn();
		// The tapped GameObject is passed because the menu's OnButton decides which button was
		// pressed from the object it gets.
		inn.MenuInnTop.SendMessage("OnButton", inn.MenuInnTop.ButtonWeapon.gameObject);
		Wait(() => State() == UI_Inn.State.WeaponTop ? inn : null);
		// The selector picks which shop opens, so every shop test shares this one path through the
		// Inn top and the weapon top.
		inn.MenuWeaponTop.SendMessage("OnButton", button(inn.MenuWeaponTop).gameObject);
		EngineLoop.RunFrames(60);
	}

	static UI_WeaponEditList List(string field) { return TitleScreenTests.Get<UI_WeaponEditList>(Inn(), field); }

	// a weapon's row of the list tapped, once the list shows it
	static void Pick(UI_WeaponEditList list, string weapon)
	{
		// FirstOrDefault returns null until the list has built a row for this weapon, so Wait
		// keeps polling; rows with no weapon yet are skipped.
		UI_WeaponEditListItem row = Wait(() => list.GetComponentsInChildren<UI_WeaponEditListItem>().FirstOrDefault(i => i.m_Weapon != null && i.m_Weapon.name == weapon));
		EngineLoop.RunFrames(60);
		row.SendMessage("OnButton", row.gameObject);
		EngineLoop.RunFrames(60);
	}

	/// <summary>
	/// Gives null when no weapon has this name, which the tests use to show a weapon was sold,
	/// evolved away or stored; with two of the same name it returns the first.
	/// </summary>
	static WeaponModel.Param Stock(string name) { return GlobalDataManager.I.m_Player.stockWeapons.FirstOrDefault(w => w.name == name); }

	static int Gold() { return GlobalDataManager.I.m_Player.status.gold; }

	static int Items(int iId) { return GlobalDataManager.I.m_Player.GetStockItemNum(iId); }

	// the open dialog's answer, then the dialog closed
	static void Answer(string button)
	{
		// Waits for a dialog to open, taps its button, then waits until no dialog is open. The
		// string stands in for true only because Wait needs a reference type.
		Tap(Wait(OpenDialog), "OnButton", button);
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

	/// <summary>
	/// Only an object active in the hierarchy counts, so a hidden screen of the same type left from
	/// an earlier step is not picked.
	/// </summary>
	static T Open<T>() where T : Component { return Wait(() => Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy)); }

	[Fact]
	public void EnhanceRaisesTheWeaponsLevelForItsGoldAndTooLittleGoldIsTheGamesWarning()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenShop(top => top.ButtonEnhance);
			UI_WeaponEditList list = List("m_WeaponEnhanceList");
			Pick(list, "Bronze Sword");
			Tap(list, "OnButton", "Button Decide");
			UI_WeaponEnhanceDetail detail = Open<UI_WeaponEnhanceDetail>();
			Tap(detail, "OnButton", "Button Count +");
			// After this enhance the gold is checked at 6,000, so the player held 12,000 before
			// it.
			Assert.Equal("6,000", TitleScreenTests.Get<UILabel>(detail, "m_LabelCostGold").text);	// the level table's cost of two levels
			Tap(detail, "OnButton", "Button OK");
			Answer("Button Yes");
			Wait(() => Stock("Bronze Sword").level == 7 ? list : null);
			Assert.Equal(6000, Gold());
			Assert.Equal(128, Stock("Bronze Sword").atk);

			Tap(Open<UI_WeaponEnhanceResult>(), "OnButton", "BG Collider");
			Pick(list, "Bronze Sword");
			Tap(list, "OnButton", "Button Decide");
			// The level check makes sure this is the detail for the enhanced sword, not the one
			// shown before the enhance.
			detail = Wait(() => Object.FindObjectOfType<UI_WeaponEnhanceDetail>() is UI_WeaponEnhanceDetail d && d.m_Weapon.level == 7 ? d : null);
			Tap(detail, "OnButton", "Button Count +");
			Tap(detail, "OnButton", "Button Count +");
			Assert.False(detail.mEnoughGold);	// three levels: 9,000 of 6,000
			Assert.True(TitleScreenTests.Get<UIButton>(detail, "m_ButtonOKDisable").gameObject.activeSelf);
			// The disabled OK button shows only the warning, with a single OK and no Yes, so the
			// unchanged gold and level below show that no request was sent.
			Tap(detail, "OnButton", "Button OK Disable");
			Assert.True(OpenDialog().transform.Find("m_ButtonOK").gameObject.activeSelf);	// the game's warning, nothing asked
			Answer("Button OK");
			Assert.Equal(6000, Gold());
			Assert.Equal(7, Stock("Bronze Sword").level);
		});
	}

	[Fact]
	public void EvolveMakesTheWeaponAtItsMaxLevelItsNextForGoldAndARune()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenShop(top => top.ButtonEvolve);
			UI_WeaponEditList list = List("m_WeaponEvolutionList");
			Pick(list, "Old Spear");
			Tap(list, "OnButton", "Button Decide");
			Tap(Open<UI_WeaponDetail>(), "OnButton", "Button OK");
			Answer("Button Yes");
			WeaponModel.Param spear = Wait(() => Stock("Knight Spear"));
			Assert.Null(Stock("Old Spear"));
			// The tuple checks the evolved weapon's ids, level and max level in one assertion; the
			// level starts again at 1.
			Assert.Equal(("2000013", 40012, 1, 40), (spear.uwId, spear.wId, spear.level, spear.levelMax));
			Assert.Equal(11000, Gold());
			Assert.Equal(1, Items(2));	// a Rune Stone of two

			// back on the evolution, the Knight Spear's detail: its enhance to the max (39 levels) is more gold than there is
			Tap(Open<UI_WeaponEvolutionResult>(), "OnButton", "BG Collider");
			// Waits for the detail to show the evolved Knight Spear, because the Old Spear it came
			// from is no longer in stock.
			UI_WeaponDetail detail = Wait(() => Object.FindObjectOfType<UI_WeaponDetail>() is UI_WeaponDetail d && d.m_Weapon.name == "Knight Spear" ? d : null);
			Assert.False(detail.mEnoughGold);
			Tap(detail, "OnButton", "Button OK Disable");
			Answer("Button OK");
			Assert.Equal(1, Stock("Knight Spear").level);
		});
	}

	[Fact]
	public void SellWithNothingPickedGoesBackAndAWeaponSoldLeavesForItsGold()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenShop(top => top.ButtonSell);
			UI_WeaponEditList list = List("m_WeaponSellList");
			// Waits for rows so that Decide is tapped with a filled list and no pick; this is the
			// "nothing picked" case.
			Wait(() => list.GetComponentsInChildren<UI_WeaponEditListItem>().Length > 0 ? list : null);
			Tap(list, "OnButton", "Button Decide");
			Wait(() => State() == UI_Inn.State.WeaponTop ? list : null);	// nothing picked: nothing asked
			Assert.NotNull(Stock("Short Sword"));

			// The empty Decide went back to the weapon top, so the sell list is opened again with
			// the top's own button.
			Inn().MenuWeaponTop.SendMessage("OnButton", Inn().MenuWeaponTop.ButtonSell.gameObject);
			Pick(list, "Short Sword");
			Tap(list, "OnButton", "Button Decide");
			Answer("Button Yes");
			Answer("Button OK");	// the report
			Assert.Null(Stock("Short Sword"));
			Assert.Equal(12200, Gold());
			// Only the sold weapon left the stock.
			Assert.Equal(3, GlobalDataManager.I.m_Player.stockWeapons.Count);
		});
	}

	[Fact]
	public void TicketTradeGivesTheWeaponForTicketsAndTooFewIsTheGamesWarning()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenShop(top => top.GetButtonTicketTradeObject().GetComponent<UIButton>());
			UI_SimpleTalk talk = Open<UI_SimpleTalk>();	// the first visit's talk
			// Each tap moves the talk on, and the extra 30 frames let it show its next page. The
			// loop ends once the talk is hidden, so a talk of any length is passed.
			while (talk != null && talk.gameObject.activeInHierarchy) { Tap(talk, "OnButton", "BG Collider"); EngineLoop.RunFrames(30); }
			UI_WeaponEditList list = List("m_weaponTicketTradeList");
			Pick(list, "Hero Blade");
			Tap(list, "OnButton", "Button Decide");
			Tap(Open<UI_WeaponTradeDetail>(), "OnButton", "Button OK");
			WeaponModel.Param blade = Wait(() => Stock("Hero Blade"));
			Assert.Equal(1, Items(4));	// two Weapon Tickets of three
			Assert.Equal(10041, blade.wId);

			Tap(Open<UI_WeaponEvolutionResult>(), "OnButton", "BG Collider");
			Pick(list, "Hero Blade");
			Tap(list, "OnButton", "Button Decide");
			Tap(Open<UI_WeaponTradeDetail>(), "OnButton", "Button OK");
			Answer("Button OK");	// too few tickets: the game's warning, nothing asked
			// Exactly one Hero Blade shows that the refused second trade added none.
			Assert.Single(GlobalDataManager.I.m_Player.stockWeapons, w => w.name == "Hero Blade");
			Assert.Equal(1, Items(4));
		});
	}

	[Fact]
	public void StorageTakesWeaponsInAndGivesThemBack()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenShop(top => top.ButtonStorage);
			UI_WeaponEditList list = List("m_WeaponStorageList");
			Pick(list, "Old Spear");
			// Both weapons are picked, so one Decide moves both. The two Answers that follow close
			// the confirmation and then the report.
			Pick(list, "Short Sword");
			Tap(list, "OnButton", "Button Storage Decide");
			Answer("Button Yes");
			Answer("Button OK");
			PlayerModel.Param player = GlobalDataManager.I.m_Player;
			// The names are sorted, so the check does not depend on the order storage holds them
			// in.
			Assert.Equal(new[] { "Old Spear", "Short Sword" }, player.storageWeapons.Select(w => w.name).OrderBy(n => n));
			Assert.Null(Stock("Old Spear"));

			// Switches the list to what storage holds, so picking the Old Spear now moves it back
			// into stock.
			Tap(list, "OnButton", "Button Storage");	// the storage's side
			Pick(list, "Old Spear");
			Tap(list, "OnButton", "Button Storage Decide");
			Answer("Button Yes");
			Answer("Button OK");
			Assert.NotNull(Stock("Old Spear"));
			Assert.Equal(new[] { "Short Sword" }, player.storageWeapons.Select(w => w.name));
		});
	}

	[Fact]
	public void CustomChangesTheOpenSlotsSkillsButTheLockedOneForGoldAndRunes()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenShop(top => top.ButtonCustom);
			UI_SimpleTalk talk = Open<UI_SimpleTalk>();	// the first visit's talk
			while (talk != null && talk.gameObject.activeInHierarchy) { Tap(talk, "OnButton", "BG Collider"); EngineLoop.RunFrames(30); }
			UI_WeaponEditList list = List("m_WeaponCustomList");
			Pick(list, "Short Sword");	// the one weapon with open slots
			Tap(list, "OnButton", "Button Decide");
			// Slot 0 is the slot to lock; only its active row counts.
			UI_WeaponCustomDetailItem first = Wait(() => Object.FindObjectsOfType<UI_WeaponCustomDetailItem>().FirstOrDefault(i => i.SlotIndex == 0 && i.gameObject.activeInHierarchy));
			Tap(first, "OnButton", "ButtonSlotLock");
			// Waits until the player's stock shows slot 0 locked, so the lock is in place before
			// the custom request is made.
			Wait(() => Stock("Short Sword").Combine.IsLocked(0) ? first : null);
			Tap(Open<UI_WeaponCustomDetail>(), "OnButton", "Button Custom");
			Tap(Open<UI_WeaponCustomMaterialDetail>(), "OnButton", "Button OK Normal");
			// The second slot's skill changing marks the custom as done; the first slot, locked,
			// must keep its skill.
			Wait(() => Stock("Short Sword").Combine.csName2 == "HP Up" ? list : null);
			WeaponModel.Combine combine = Stock("Short Sword").Combine;
			Assert.Equal("ATK Up", combine.csName1);	// locked: kept
			Assert.Equal(11000, Gold());
			Assert.Equal(2, Items(3));	// two Fire Runes of four
		});
	}

	[Fact]
	public void WeaponChangeGivesTheLeaderAnotherSwordTheUnitBarReadsBack()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Inn inn = OpenInn();
			UI_UnitBar bar = TitleScreenTests.Get<UI_UnitBar>(inn, "m_InnUnitBar");
			Tap(bar, "OnButton", "Button Weapon Change");
			UI_WeaponEditList list = List("m_InnWeaponEditList");
			Pick(list, "Short Sword");
			Tap(list, "OnButton", "Button Decide");
			// Both the Inn back at its top and the bar's unit carrying the new sword must hold
			// before the deck is read.
			Wait(() => State() == UI_Inn.State.InnTop && bar.m_Unit.Weapon.name == "Short Sword" ? bar : null);
			// The leader's hand unit now holds the picked sword's uwId, so the change reached the
			// deck and not only the bar.
			Assert.Equal("2000014", GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[0].uwId);
			Assert.Equal("Short Sword", TitleScreenTests.Get<UILabel>(bar, "m_WeaponLabel").text);
		});
	}

	[Fact]
	public void SoulTreeLearnsANodeForSoulAndOneBeyondTheSoulCannotBeLearned()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Inn inn = OpenInn();
			Tap(TitleScreenTests.Get<UI_UnitBar>(inn, "m_InnUnitBar"), "OnButton", "Button Show Enhance Tree");
			// Waits until all three nodes of the tree are built.
			UI_UnitEnhanceTreeItem[] nodes = Wait(() => Object.FindObjectsOfType<UI_UnitEnhanceTreeItem>() is var n && n.Length == 3 ? n : null);
			UI_UnitEnhanceTreeItem atk = nodes.Single(n => n.m_Skill.no == 1), def = nodes.Single(n => n.m_Skill.no == 3);
			Tap(atk, "OnButton", "x");
			Tap(Open<UI_UnitEnhanceDetail>(), "OnButton", "Button OK Normal");
			Answer("Button Yes");
			// Soul down to 200 marks the learn as answered before the card's ATK is read.
			Wait(() => GlobalDataManager.I.m_Player.status.soul == 200 ? nodes : null);
			Assert.Equal(250, (int)GlobalDataManager.I.m_Player.stockCards.Single(c => c.name == "Swordsman").atk);	// ATK +10
			Assert.True(atk.m_Skill.IsLearned());

			Tap(def, "OnButton", "x");	// DEF +10 with HP +30 before it: 300 soul of 200
			UI_UnitEnhanceDetail detail = Open<UI_UnitEnhanceDetail>();
			// The disabled OK button means this node cannot be learned from here.
			Assert.False(TitleScreenTests.Get<UIButton>(detail, "m_ButtonOKNormal").isEnabled);
		});
	}
}
