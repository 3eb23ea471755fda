using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The game's other requests a player reaches, from the start's managers against the server's stand-in: the Area menu's
// Event button of an account without events (quest/eventlist), and Stone Valley's Stone Wall, an object of the map raised
// with items (its location's locationDialogParam opens UI_EventLocationMenu, its button the enhance dialog
// UI_UseItemEnhanceDialog: object-level/displayobjectstatus, object-level/tradeitem).
public class OtherRequestTests
{
	// player 2 has no events: the list opens empty on the Area (no error dialog)
	[Fact]
	public void EventButtonWithoutEventsOpensAnEmptyList()
	{
		MenuScreenTests.OnArea(menu =>
		{
			Tap(Wait(() => Object.FindObjectOfType<UI_AreaMenu>()), "OnClickEvent", "eventButton");
			UI_Area area = Object.FindObjectOfType<UI_Area>();
			Wait(() => area.CurrentPlace == UI_Area.Place.EventSelect ? area : null);
			Assert.Empty(GlobalDataManager.I.m_CurrentEvent.events);
			Assert.Null(OpenDialog());
		}, "standin-token-0002");
	}

	// two levels for a Rune Stone and two Fire Runes; a third needs three more Fire Runes than are left: its OK is off. The
	// menu opened again reads level 2, the dialog the pouch's items left
	[Fact]
	public void StoneWallIsRaisedWithThePouchsItemsAndRefusedWhenTheyRunShort()
	{
		MenuScreenTests.OnArea(menu =>
		{
			GlobalDataManager.I.m_CurrentArea = new AreaModel.Param { areaId = 2 };	// as the world map's Go opens Stone Valley
			OutGameManager.I.ChangeScene(OutGameManager.Scene.Area);
			UI_AreaLocation wall = Wait(() => Object.FindObjectsOfType<UI_AreaLocation>().FirstOrDefault(l => l.LocationParam?.locationId == 203));
			UI_UseItemEnhanceDialog dialog = Enhance(wall, "0");
			Tap(dialog, "OnButton", "Button Count +");
			Tap(dialog, "OnButton", "Button Count +");
			Assert.False(Field<UIButton>(dialog, "m_ButtonOK").gameObject.activeSelf);	// level 3: 5 Fire Runes, 4 held
			Assert.True(Field<UIButton>(dialog, "m_ButtonOKDisable").gameObject.activeSelf);
			Tap(dialog, "OnButton", "Button Count -");
			Tap(dialog, "OnButton", "Button OK");
			Wait(() => dialog == null && GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == 3)?.num == 2 ? "" : null);
			Assert.Equal(1, GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == 2).num);

			dialog = Enhance(wall, "2");
			Assert.Equal("2", Field<List<UI_EventObjectEnhanceDialog.ViewCostItem>>(dialog, "m_ViewCostItems")[1].m_LabelNumOwn.text);
			Assert.False(Field<UIButton>(dialog, "m_ButtonOK").gameObject.activeSelf);	// 3 Fire Runes, 2 left
		});
	}

	// a field of the dialog's base class (its labels and buttons)
	static T Field<T>(UI_EventObjectEnhanceDialog dialog, string field)
	{
		return (T)typeof(UI_EventObjectEnhanceDialog).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
	}

	// the location touched: its menu shows the level, its button opens the enhance dialog at that level
	static UI_UseItemEnhanceDialog Enhance(UI_AreaLocation wall, string level)
	{
		Tap(wall, "OnButton", "m_UISprite");
		UI_EventLocationMenu menu = Wait(() => Object.FindObjectOfType<UI_EventLocationMenu>());
		Assert.Equal(level, TitleScreenTests.Get<List<UILabel>>(menu, "statusLevelLabels")[0].text);
		Tap(menu, "OnButton", "Button 1");
		return Wait(() => Object.FindObjectOfType<UI_UseItemEnhanceDialog>() is UI_UseItemEnhanceDialog d
			&& Field<UILabel>(d, "m_LabelLevel").text == level && Field<UIButton>(d, "m_ButtonBack").gameObject.activeSelf ? d : null);
	}
}
