using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The Inn's party and the character gacha as player 1 reaches them from the Area (MenuScreenTests.OnArea), against the server
// stand-in: the party edited is the server's answer; a draw takes its crystals and its card joins the account, the Inn lists it;
// with too few crystals the store opens and, having no store here, sells nothing.
public class PartyAndGachaTests
{
	static UI_UnitEditList OpenPartyEdit()
	{
		// The scene changes only when the Inn is not already open, so a second call reuses it.
		if (Object.FindObjectOfType<UI_Inn>() == null) SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		UI_InnTopMenu top = Wait(() => Object.FindObjectOfType<UI_InnTopMenu>());
		int frame = 0;
		UI_UnitEditList edit = Wait(() =>	// the button, once the Inn's top has opened (deck/info answered)
		{
			// The first tap is on the 60th poll and then every 60th after that, repeated until the
			// edit list appears.
			if (frame++ % 60 == 59) top.SendMessage("OnButton", top.ButtonDeckEdit.gameObject);
			return Object.FindObjectOfType<UI_UnitEditList>();
		});
		return Wait(() => edit.SelectUnitListItems[0].m_Unit != null && !(bool)typeof(UI_UnitSelectList).GetField("m_IsLoading", Private).GetValue(edit) ? edit : null);	// its characters loaded
	}

	const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

	static string[] Party() { return GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Where(u => u != null).Select(u => u.Card.name).ToArray(); }

	// the drop's own step (UI_UnitSelectList.OnDropItem / OnDragOut): the player's drag between the slots and the stock
	static void Call(UI_UnitEditList edit, string method, params object[] args)
	{
		typeof(UI_UnitSelectList).GetMethod(method, Private).Invoke(edit, args);
		// Thirty frames after the call let the drop's step play out before the next check.
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}

	[Fact]
	public void PartyEditedIsSentAndTheServersDeckComesBack()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_UnitEditList edit = OpenPartyEdit();
			Assert.Equal(new[] { "Swordsman", "Axe Fighter" }, Party());
			UI_UnitListItem axe = edit.SelectUnitListItems[1];
			// The callback fails the test if the axe is not removed.
			Call(edit, "RemoveSelectUnit", axe, (System.Action<bool>)(removed => Assert.True(removed)));
			Tap(edit, "OnButton", "Button Decide");
			Wait(() => Object.FindObjectOfType<UI_UnitEditList>() == null ? menu : null);
			Assert.Equal(new[] { "Swordsman" }, Party());	// the deck/updatedeck answer's decks

			edit = OpenPartyEdit();
			UI_UnitListItem stock = edit.StockUnitListItems.First(i => i.m_Unit != null && i.m_Unit.Card.name == "Axe Fighter");
			// The Axe Fighter goes back into slot 1, the second slot.
			Assert.Equal("None", typeof(UI_UnitSelectList).GetMethod("SetSelectUnit", Private).Invoke(edit, new object[] { 1, stock }).ToString());
			Tap(edit, "OnButton", "Button Decide");
			Wait(() => Object.FindObjectOfType<UI_UnitEditList>() == null ? menu : null);
			Assert.Equal(new[] { "Swordsman", "Axe Fighter" }, Party());
		});
	}

	[Fact]
	public void DrawsTakeTheirCrystalsAndTooFewOpenTheStoreWhichSellsNothing()
	{
		MenuScreenTests.OnArea(menu =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
			UI_Gacha gacha = Wait(() => Object.FindObjectOfType<UI_Gacha>());
			// Three draws at 50 each take 150 crystals, and the account ends at 0.
			foreach (string drawn in new[] { "Knight", "Lancer", "Knight" })
			{
				int crystals = GlobalDataManager.I.m_Player.status.crystal;
				UI_GachaCharaCrystal offer = Wait(() => Object.FindObjectsOfType<UI_GachaCharaCrystal>().LastOrDefault());
				Tap(offer, "OnButton", "Gacha Single Button");
				Tap(Wait(OpenDialog), "OnButton", "Button Yes");
				// The wait is for a drop of exactly 50, the price of one draw.
				Wait(() => GlobalDataManager.I.m_Player.status.crystal == crystals - 50 ? gacha : null);
				UI_GachaCharaResult result = Wait(() =>
				{
					// The tap is repeated on each poll until a result card named after this draw
					// shows.
					Tap(gacha, "OnButton", "Page Acting");	// the effect skipped
					return Object.FindObjectsOfType<UI_GachaCharaResult>().FirstOrDefault(r => r.GetComponentsInChildren<UILabel>().Any(l => l.name == "name" && l.text == drawn));
				});
				Tap(gacha, "OnButton", "Button Chara Result Back");
				// The next draw waits until no dialog is open and the front collider is off.
				Wait(() => OpenDialog() == null && !UIManager.I.CommonUI.FrontalCollider ? gacha : null);
			}
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.crystal);
			Assert.Equal(new[] { "Axe Fighter", "Knight", "Knight", "Lancer", "Swordsman" }, GlobalDataManager.I.m_Player.stockCards.Select(c => c.name).OrderBy(n => n));

			Tap(Object.FindObjectsOfType<UI_GachaCharaCrystal>().Last(), "OnButton", "Gacha Single Button");
			Tap(Wait(OpenDialog), "OnButton", "Button Yes");	// too few: to the store
			UI_PurchaseListItem crystal100 = Wait(() => Object.FindObjectOfType<UI_PurchaseListItem>());
			Assert.Equal("Crystal x100", TitleScreenTests.Get<UILabel>(crystal100, "m_LabelName").text);
			Tap(crystal100, "OnButton", "Button BG");
			// The store closes without a purchase, and the crystals stay at 0.
			Wait(() => Object.FindObjectOfType<UI_Purchase>() == null ? gacha : null);
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.crystal);

			UI_UnitEditList edit = OpenPartyEdit();	// the Inn lists the cards drawn
			Assert.Equal(new[] { "Axe Fighter", "Knight", "Knight", "Lancer", "Swordsman" },
				edit.StockUnitListItems.Where(i => i.m_Unit != null).Select(i => i.m_Unit.Card.name).OrderBy(n => n));
		});
	}
}
