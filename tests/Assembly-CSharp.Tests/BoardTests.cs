using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The soul board's EX boards (fragments) as player 1 reaches them from the Inn's unit bar (its soul board, the EX button), against
// the server stand-in: the Swordsman's Flame Board in its first slot, its nodes learned one by one or all at once, and the
// board list's level-up of the Wind Board, then the board set in the slot; the soul each takes and the boards' levels read back.
public class BoardTests
{
	// a tap, then half a second for the screen to settle (the soul board's frames are slow: its tests stay short)
	static void Tap(Component screen, string method, string name)
	{
		AccountLoginTests.Tap(screen, method, name);
		EngineLoop.RunFrames(30);
	}

	/// <summary>
	/// Inactive copies left in the scene are passed over; only an active one counts as open.
	/// </summary>
	static T Open<T>() where T : Component { return Wait(() => Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy)); }

	/// <summary>
	/// Taps the open dialog's button, then waits until no dialog is open. Without the wait, the
	/// next Answer could tap the dialog that is still closing.
	/// </summary>
	static void Answer(string button)
	{
		Tap(Wait(OpenDialog), "OnButton", button);
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

	static int Soul() { return GlobalDataManager.I.m_Player.status.soul; }

	/// <summary>
	/// Single throws if no stock fragment, or more than one, has that name.
	/// </summary>
	static ExBoardModel.Param Board(string name) { return GlobalDataManager.I.m_Player.stockFragments.Single(f => f.name == name); }

	// the Inn's soul board of the Swordsman, its EX side (fragment/tree) and the Flame Board's nodes to learn (its detail's Open)
	static UI_UnitEnhanceTreeItem[] OpenFlameBoard(System.Action<UI_UnitEnhanceExBoardDetail> onDetail = null)
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		// The bar counts only once it is active and has its unit. Tapping it earlier would open
		// nothing.
		UI_UnitBar bar = Wait(() => Object.FindObjectOfType<UI_UnitBar>() is UI_UnitBar b && b.gameObject.activeInHierarchy && b.m_Unit != null ? b : null);
		Tap(bar, "OnButton", "Button Show Enhance Tree");
		// Three tree items on screen are taken as the sign that the menu is built.
		UI_UnitEnhanceTreeMenu menu = Wait(() => Object.FindObjectsOfType<UI_UnitEnhanceTreeItem>().Length == 3 ? Object.FindObjectOfType<UI_UnitEnhanceTreeMenu>() : null);
		Tap(menu, "OnClickExBoardIcon", "m_ButtonExBoardMenu");
		// The EX side is ready once its three board items are listed.
		UI_UnitEnhanceTree tree = Wait(() => UI_UnitEnhanceTree.m_instance.m_ExBoardEnhanceTreeItems.Count == 3 ? UI_UnitEnhanceTree.m_instance : null);
		EngineLoop.RunFrames(40);
		// Taps through every talk, since a talk left open would take the taps meant for the tree.
		for (UI_SimpleTalk talk; (talk = Object.FindObjectOfType<UI_SimpleTalk>()) != null; ) AccountLoginTests.Tap(talk, "OnButton", "BG Collider");	// the first visit's talk
		Tap(tree, "OnExBoardEdit", "Texture ExBoard UR");
		UI_UnitEnhanceExBoardDetail detail = Open<UI_UnitEnhanceExBoardDetail>();
		Assert.Equal("Flame Board", tree.m_ExBoard.slot1.userFragment.name);
		// With onDetail the caller carries on from the detail itself, and no nodes are returned.
		if (onDetail != null) { onDetail(detail); return null; }
		Tap(detail, "OnButton", "Button Board Open");
		// Ordered by skill number: [0] ATK +5, [1] HP +20, [2] DEF +5.
		return tree.m_ExBoardEnhanceTreeItems.OrderBy(i => i.m_Skill.no).ToArray();
	}

	[Fact]
	public void ExBoardNodesAreLearnedForSoulAndOneBeyondTheSoulCannotBeLearned()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_UnitEnhanceTreeItem[] nodes = OpenFlameBoard();
			Tap(nodes[0], "OnButton", "x");	// ATK +5 for 50 soul (fragment/learnskill)
			Tap(Open<UI_UnitEnhanceDetail>(), "OnButton", "Button OK Normal");
			Answer("Button Yes");
			// 50 soul paid leaves 250, so the account starts with 300.
			Wait(() => Soul() == 250 ? nodes : null);
			// One level per node learned here: 2 after the first, 3 after the second.
			Assert.Equal(2, Board("Flame Board").lv);
			Assert.Equal(5, Board("Flame Board").addatk);
			Answer("Button OK");	// the board's level-up

			Tap(Object.FindObjectOfType<UI_UnitEnhanceTreeMenu>(), "OnClickFullOpen", "m_ButtonFullOpenEnable");	// all the soul pays for (fragment/learnskills)
			Tap(Open<UI_UnitEnhanceDetail>(), "OnButton", "Button OK Normal");
			Answer("Button Yes");
			// 250 - 50 = 200 for the HP node. 200 is below DEF +5's 400, so that node stays
			// unlearned.
			Wait(() => Soul() == 200 ? nodes : null);	// HP +20; DEF +5's 400 soul is beyond
			Assert.Equal(3, Board("Flame Board").lv);
			Assert.Equal(20, Board("Flame Board").addhp);
			Assert.Equal(new[] { true, true, false }, nodes.Select(n => n.m_Skill.IsLearned()).ToArray());
			Answer("Button OK");

			Tap(nodes[2], "OnButton", "x");	// DEF +5: 400 soul of 200
			// A node the soul can't pay for still opens its detail, but with OK disabled.
			Assert.False(TitleScreenTests.Get<UIButton>(Open<UI_UnitEnhanceDetail>(), "m_ButtonOKNormal").isEnabled);
		});
	}

	[Fact]
	public void BoardListLevelsUpABoardByItsNodesAndSetsItInTheSlot()
	{
		MenuScreenTests.OnArea(menu =>
		{
			OpenFlameBoard(detail => Tap(detail, "OnButton", "Button Board Change"));
			UI_ExBoardListItem row = Wait(() => Object.FindObjectsOfType<UI_ExBoardListItem>().FirstOrDefault(r => TitleScreenTests.Get<UILabel>(r, "m_ExBoardName").text == "Wind Board"));
			Tap(row, "OnButtonLevelUp", "x");	// fragment/info, then its nodes learned (fragment/learnskills)
			Tap(Open<UI_UnitEnhanceDetail>(), "OnButton", "Button OK Normal");
			Answer("Button Yes");
			Wait(() => Soul() == 240 ? row : null);
			Assert.Equal(3, Board("Wind Board").lv);
			Assert.Equal(5, Board("Wind Board").addagi);
			Answer("Button OK");	// the board's level-up
			Assert.Contains(Object.FindObjectsOfType<UI_ExBoardListItem>(), r => TitleScreenTests.Get<UILabel>(r, "m_ExBoardName").text == "Wind Board"
				&& TitleScreenTests.Get<UILabel>(r, "m_ExBoardLv").text.EndsWith("3"));	// the list read again

			// The row is looked up again because the list was read again after the level-up.
			row = Object.FindObjectsOfType<UI_ExBoardListItem>().First(r => TitleScreenTests.Get<UILabel>(r, "m_ExBoardName").text == "Wind Board");
			Tap(row, "OnButtonEquip", "x");	// set in the Flame Board's slot (deck/updatefragment)
			Answer("Button Yes");
			UI_UnitEnhanceTree tree = Wait(() => UI_UnitEnhanceTree.m_instance.m_ExBoard.slot1.userFragment.name == "Wind Board" ? UI_UnitEnhanceTree.m_instance : null);
			Assert.Equal(3, tree.m_ExBoard.slot1.userFragment.lv);
			// The card's first slot changes in the player's stock too, not only on the screen.
			Assert.Equal("4000012", GlobalDataManager.I.m_Player.stockCards.Single(c => c.name == "Swordsman").fSlot1);
			// The replaced board is no longer marked equipped.
			Assert.False(Board("Flame Board").isEquip);
		});
	}
}
