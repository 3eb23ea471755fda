using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The game's other requests a player reaches, from the start's managers against the server's stand-in: the Area menu's
// Event button of an account without events (quest/eventlist), and Stone Valley's Stone Wall, an object of the map raised
// with items (its location's locationDialogParam opens UI_EventLocationMenu, its button the enhance dialog
// UI_UseItemEnhanceDialog: object-level/displayobjectstatus, object-level/tradeitem), and a ranking quest's result
// (TournamentEventObserver's result state: quest/ranking).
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
			// The Area moving to EventSelect shows that the list opened.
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
			// The ?. skips locations whose LocationParam is not set yet, and the Wait polls until
			// location 203 appears.
			UI_AreaLocation wall = Wait(() => Object.FindObjectsOfType<UI_AreaLocation>().FirstOrDefault(l => l.LocationParam?.locationId == 203));
			UI_UseItemEnhanceDialog dialog = Enhance(wall, "0");
			Tap(dialog, "OnButton", "Button Count +");
			Tap(dialog, "OnButton", "Button Count +");
			Assert.False(Field<UIButton>(dialog, "m_ButtonOK").gameObject.activeSelf);	// level 3: 5 Fire Runes, 4 held
			Assert.True(Field<UIButton>(dialog, "m_ButtonOKDisable").gameObject.activeSelf);
			// Going back to two levels makes the OK usable again.
			Tap(dialog, "OnButton", "Button Count -");
			Tap(dialog, "OnButton", "Button OK");
			// dialog == null uses Unity's equality, which is true once the dialog is destroyed.
			// The two levels leave 4 − 2 = 2 Fire Runes.
			Wait(() => dialog == null && GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == 3)?.num == 2 ? "" : null);
			Assert.Equal(1, GlobalDataManager.I.m_Player.stockItems.Find(i => i.iId == 2).num);

			dialog = Enhance(wall, "2");
			// Row 1 of the costs is the Fire Runes, and 2 are owned after the first raise.
			Assert.Equal("2", Field<List<UI_EventObjectEnhanceDialog.ViewCostItem>>(dialog, "m_ViewCostItems")[1].m_LabelNumOwn.text);
			Assert.False(Field<UIButton>(dialog, "m_ButtonOK").gameObject.activeSelf);	// 3 Fire Runes, 2 left
		});
	}

	// a field of the dialog's base class (its labels and buttons)
	static T Field<T>(UI_EventObjectEnhanceDialog dialog, string field)
	{
		// The fields are private to the base class, which is why GetField is called on
		// UI_EventObjectEnhanceDialog and not on the derived type.
		return (T)typeof(UI_EventObjectEnhanceDialog).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
	}

	// the location touched: its menu shows the level, its button opens the enhance dialog at that level
	static UI_UseItemEnhanceDialog Enhance(UI_AreaLocation wall, string level)
	{
		Tap(wall, "OnButton", "m_UISprite");
		UI_EventLocationMenu menu = Wait(() => Object.FindObjectOfType<UI_EventLocationMenu>());
		Assert.Equal(level, TitleScreenTests.Get<List<UILabel>>(menu, "statusLevelLabels")[0].text);
		Tap(menu, "OnButton", "Button 1");
		// The dialog counts as open only once it shows the same level and its Back button is
		// active.
		return Wait(() => Object.FindObjectOfType<UI_UseItemEnhanceDialog>() is UI_UseItemEnhanceDialog d
			&& Field<UILabel>(d, "m_LabelLevel").text == level && Field<UIButton>(d, "m_ButtonBack").gameObject.activeSelf ? d : null);
	}

	// a ranking quest (relayFlag and rankingFlag 1: Slime Race) played to its result: quest/ranking with the floor's clear
	// time, the ranked players shown with the player's time in its place, a tap on to the list, its OK to the complete; the
	// account keeps the best time, which the next ranking reads back (a slower run is no new record)
	[Fact]
	public void ARankingQuestsResultShowsThePlayersPlaceAndTheAccountKeepsItsBestTime()
	{
		QuestTests.Run(() =>
		{
			GlobalDataManager.I.m_CurrentGeneratedQuest = GenerateSlimeRace();
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
			QuestTests.Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			// The observer's presence shows the quest was set up as a ranking quest.
			Assert.NotNull(Object.FindObjectOfType<TournamentEventObserver>());
			QuestTests.AttackUntilCleared();
			UI_InGameTournamentResultRankInfo mine = Wait(() => Object.FindObjectsOfType<UI_InGameTournamentResultRankInfo>()
				.FirstOrDefault(i => i.RankingInfo.userInfo.id == 100001));
			// The clear time is the sum of the lap times; for example, laps of 3000 and 4000 give
			// 7000.
			int time = InGameManager.I.tornamentInfo.GetResultRapTime().Sum();
			Assert.Equal(time, mine.RankingInfo.time);
			// The rank is 1 plus each time at or under the player's. For example, 13000 beats 2500
			// and 12000, which gives rank 3, and a tie ranks after.
			Assert.Equal(1 + new[] { 2500, 12000, 45000 }.Count(t => t <= time), mine.RankingInfo.rank);	// among Quests.json's three

			QuestTests.Wait(() =>	// taps (once its cut scene plays, on to the ranking list) and the list's OK once it has played: the complete
			{
				// Each poll makes a tap: a touch that begins in one frame and ends in the next.
				Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Began);
				EngineLoop.RunFrame();
				Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Ended);
				if (Object.FindObjectOfType<UI_InGameTournamentResultRankList>() is UI_InGameTournamentResultRankList list) list.SendMessage("OnClickOK", list.gameObject);
				return Object.FindObjectOfType<UI_ResultRewardDialog>() != null;
			});

			QuestRankingModel next = QuestTests.Request<QuestRankingModel.SendParam, QuestRankingModel>(QuestRankingModel.addres,
				new QuestRankingModel.SendParam { qt = GenerateSlimeRace().qt, stageClearTimes = new[] { time + 1000 } });
			Assert.Equal(0, next.result.isNewRecord);
			Assert.Equal(time, next.result.ranking.Single(r => r.userInfo.id == 100001).time);
		});
	}

	static QuestGenerateModel.Param GenerateSlimeRace()
	{
		// Every call makes a new quest token for quest 93011.
		return QuestTests.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres,
			new QuestGenerateModel.RequestSendForm { qt = QuestGenerateModel.CreateQuestToken(), qid = 93011 }).result;
	}
}
