using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The Area's bingo mission (UI_EventBingoMission) as a player reaches it, against the server stand-in: area 1's event
// button of type BingoMission (its value the bingo's id) sends bingo/info, whose sheet is drawn with its missions.
public class BingoTests
{
	/// <summary>
	/// Waits until the Area has built the event button of type BingoMission, since the list fills
	/// in after the Area opens.
	/// </summary>
	static UI_AreaEventUIButton BingoButton()
	{
		return Wait(() => Object.FindObjectsOfType<UI_AreaEventUIButton>().FirstOrDefault(b => b.EventType == AdditionalEventButtonType.BingoMission));
	}

	// player 1's sheet: its nine squares (the achieved ones stamped, the others by name), its counts; a square's mission
	// and the line rewards open their confirms; the close button returns to the Area, and the button opens it again
	[Fact]
	public void BingoButtonOpensTheSheetWithItsMissions()
	{
		MenuScreenTests.OnArea(menu =>
		{
			// the list set up in full: it follows the Area menu's first row
			UI_AreaMenuRow row = Wait(() => Object.FindObjectOfType<UI_AreaMenu>()?.FirstRow);
			// The row's OnMove being set is taken as the sign that the list is ready. A tap before
			// that may not reach the button.
			Wait(() => TitleScreenTests.Get<System.Action>(row, "OnMove"));
			Tap(BingoButton(), "OnButton", "m_Button");
			UI_BingoMissionSheet sheet = Wait(() => Object.FindObjectOfType<UI_BingoMissionSheet>());
			List<UI_BingoMissionSheetItem> items = TitleScreenTests.Get<List<UI_BingoMissionSheetItem>>(sheet, "m_itemList");
			Assert.Equal(9, items.Count);
			Assert.Equal("Clear Bridge Guard", TitleScreenTests.Get<UILabel>(items[2], "m_missionName").text);
			Assert.True(TitleScreenTests.Get<GameObject>(items[0], "m_ClearObj").activeSelf);	// achieved
			// The achieved count sits inside an NGUI colour tag. Here 3 of the 9 squares are
			// achieved.
			Assert.Equal("[FFe84e]3[-]/9", TitleScreenTests.Get<UILabel>(sheet, "m_bingoCount").text);
			Assert.Equal("[FFe84e]1[-]/2", TitleScreenTests.Get<UILabel>(sheet, "m_sheetCount").text);
			Tap(items[2], "OnButton", "ButtonItem");
			UI_TownMissionConfirm confirm = Wait(() => Object.FindObjectOfType<UI_TownMissionConfirm>());
			Assert.Equal("Clear Bridge Guard", TitleScreenTests.Get<UILabel>(confirm, "m_LabelTitle").text);
			Tap(confirm, "OnButton", "ButtonClose");
			// The mission's confirm has to be gone before NextButton. Otherwise the lookup below
			// for an open UI_TownMissionConfirm could find it instead of the lines confirm.
			Wait(() => Object.FindObjectOfType<UI_TownMissionConfirm>() == null ? "closed" : null);
			Tap(sheet, "OnButton", "NextButton");
			UI_EventBingoMissionConfirm lines = Wait(() => Object.FindObjectOfType<UI_EventBingoMissionConfirm>());
			Assert.Equal(new[] { "1條賓果", "2條賓果" }, lines.GetComponentsInChildren<UI_EventBingoMissionConfirmItem>()
				.Select(i => TitleScreenTests.Get<UILabel>(i, "m_lineText").text));
			// This closes the lines confirm through the UI_TownMissionConfirm found open. The
			// earlier wait for the mission's confirm to close is what makes that the right one.
			Tap(Object.FindObjectOfType<UI_TownMissionConfirm>(), "OnButton", "ButtonClose");
			Wait(() => Object.FindObjectOfType<UI_EventBingoMissionConfirm>() == null ? "closed" : null);
			Tap(Object.FindObjectOfType<UI_EventBingoMission>(), "OnButton", "CloseButton");
			Wait(() => Object.FindObjectOfType<UI_EventBingoMission>() == null ? "closed" : null);
			// the button list moves back in as the Area's menus return; a tap on a moving list is not taken
			UI_AreaEventUIList list = Object.FindObjectOfType<UI_AreaEventUIList>();
			// A null m_MoveCoroutine means the list has stopped moving, so the tap below is taken.
			Wait(() => TitleScreenTests.Get<Coroutine>(list, "m_MoveCoroutine") == null ? list : null);
			Tap(BingoButton(), "OnButton", "m_Button");
			Wait(() => Object.FindObjectOfType<UI_BingoMissionSheet>());
		});
	}

	// an account without the bingo's sheet (player 2): the answer's list is empty and the screen closes back to the Area
	[Fact]
	public void BingoWithoutASheetClosesBackToTheArea()
	{
		MenuScreenTests.OnArea(menu =>
		{
			Tap(BingoButton(), "OnButton", "m_Button");
			UI_EventBingoMission bingo = Wait(() => Object.FindObjectOfType<UI_EventBingoMission>());
			// The screen is deactivated rather than destroyed, so the test waits on activeSelf and
			// not on the object going away.
			Wait(() => bingo.gameObject.activeSelf ? null : "closed");
			// No sheet is built when the answer's list is empty.
			Assert.Null(Object.FindObjectOfType<UI_BingoMissionSheet>());
		}, "standin-token-0002");
	}
}
