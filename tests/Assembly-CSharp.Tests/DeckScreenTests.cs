using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The Area's Deck as player 1 reaches it from a quest and its helper (MenuScreenTests.OnArea), against the server stand-in: a
// unit's icon opens its detail, whose favorite is sent when it closes and, as the server's answer has it, shown when it opens
// again; the quest info opens
// its detail (the quest's sub-missions) only for a quest that has sub-missions.
public class DeckScreenTests
{
	// Green Field's quest, its first helper: the Deck
	static UI_Area ToDeck(int quest)
	{
		UI_Area area = Object.FindObjectOfType<UI_Area>();
		// The first location of the Area.
		UI_AreaLocation at = TitleScreenTests.Get<System.Collections.Generic.List<UI_AreaLocation>>(area, "m_AreaLocations")[0];
		at.SendMessage("OnButton", at.gameObject);
		// Wait goes on until the lambda gives something other than null, so a list still too short
		// gives null.
		UI_QuestListItem row = Wait(() => area.m_LocationInfo.m_QuestListItems.Count > quest ? area.m_LocationInfo.m_QuestListItems[quest] : null);
		if (row is UI_QuestListTalkItem)	// the quest's talk before it first (Wolf Pack's), tapped through: then the quest's own row
		{
			Tap(row, "OnButton", "m_ButtonBG");
			UI_Talk talk = Wait(() => Object.FindObjectOfType<UI_Talk>());
			// Each tap advances the talk, with 30 frames between taps, until its window closes.
			while (talk != null && talk.gameObject.activeInHierarchy) { Tap(talk, "OnButton", "Sprite Window BG"); EngineLoop.RunFrames(30); }
			// The wait lasts until the talk row at that index is replaced by the quest's own row.
			row = Wait(() => area.m_LocationInfo.m_QuestListItems.Count > quest && !(area.m_LocationInfo.m_QuestListItems[quest] is UI_QuestListTalkItem) ? area.m_LocationInfo.m_QuestListItems[quest] : null);
		}
		Tap(row, "OnButton", "m_ButtonBG");
		// The first helper row goes to the Deck.
		Tap(Wait(() => Object.FindObjectOfType<UI_FriendListItem>()), "OnButton", "Button");
		return Wait(() => area.CurrentPlace == UI_Area.Place.Deck ? area : null);
	}

	// a finger on the object and lifted, as UICamera sends it (press, release, click)
	static void Touch(GameObject button)
	{
		// The order is press, release, click; receivers that lack a handler are skipped.
		button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		EngineLoop.RunFrame();
	}

	static UI_UnitDetail OpenLeaderDetail()
	{
		// The leader sits under the hand's first parent.
		UI_UnitListItem leader = Wait(() => Object.FindObjectsOfType<UI_UnitListItem>().FirstOrDefault(u => u.transform.parent.name == "m_HandUnitListItemParents0"));
		Touch(leader.gameObject);
		// The wait holds until the level label reads 20, so the detail is filled.
		return Wait(() => Object.FindObjectOfType<UI_UnitDetail>() is UI_UnitDetail d && TitleScreenTests.Get<UILabel>(d, "m_LabelLevel").text == "20" ? d : null);
	}

	static bool Shown(UI_UnitDetail detail, string part) { return TitleScreenTests.Get<GameObject>(detail, part).activeSelf; }

	[Fact]
	public void UnitIconOpensItsDetailWhoseFavoriteIsSentAndReadBack()
	{
		MenuScreenTests.OnArea(menu =>
		{
			ToDeck(0);
			UI_UnitDetail detail = OpenLeaderDetail();	// the Swordsman, level 20
			Assert.True(Shown(detail, "m_ObjButtonFavorite"));
			Tap(detail, "OnButton", "Button Favorite");
			Assert.True(Shown(detail, "m_ObjButtonUnFavorite"));
			// The card object is kept to compare with the one the answer brings.
			CardModel.Param kept = GlobalDataManager.I.m_Player.stockCards.Single(c => c.ucId == "1000011");
			Tap(detail, "OnButton", "Button (btn_no)");	// back: the favorites sent, the account's cards come back
			// The detail must be gone and the favorite update finished before the cards are read.
			Wait(() => Object.FindObjectOfType<UI_UnitDetail>() == null && !OutGameManager.I.IsUpdateCardFavorite ? menu : null);

			CardModel.Param answered = GlobalDataManager.I.m_Player.stockCards.Single(c => c.ucId == "1000011");
			Assert.NotSame(kept, answered);	// the cards of the server's answer
			Assert.True(answered.favorite);
			// The other card's favorite is untouched.
			Assert.False(GlobalDataManager.I.m_Player.stockCards.Single(c => c.ucId == "1000012").favorite);
			detail = OpenLeaderDetail();
			Assert.True(Shown(detail, "m_ObjButtonUnFavorite"));
			Assert.False(Shown(detail, "m_ObjButtonFavorite"));
		});
	}

	[Fact]
	public void QuestInfoOpensItsSubMissionsOnlyForAQuestThatHasThem()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_Area area = ToDeck(1);	// Wolf Pack: two sub-missions
			GameObject info = area.m_DeckInfo.m_QuestInfoWindow, detail = area.m_DeckInfo.m_QuestInfoDetailWindow;
			Assert.True(info.activeSelf);
			Assert.False(detail.activeSelf);
			Touch(info.transform.Find("DeckSelect QuestInfo").gameObject);
			Assert.True(detail.activeSelf);
			Assert.False(info.activeSelf);
			// Two sub-missions fill two labels; the third stays empty.
			Assert.Equal(new[] { "Clear within 60 s", "Take no damage", "" }, area.m_DeckInfo.m_LabelSubMissions.Select(l => l.text));
			Touch(detail.transform.Find("DeckSelect QuestInfo Detail").gameObject);
			Assert.True(info.activeSelf);

			// Back from the Deck, then from the helper list, to the location.
			Tap(area, "OnButton", "Button (btn_back) Deck");
			Tap(area, "OnButton", "Button (btn_back) Friend");
			Wait(() => area.CurrentPlace == UI_Area.Place.Location ? area : null);
			UI_QuestListItem slime = Wait(() => area.m_LocationInfo.m_QuestListItems.FirstOrDefault(q => q.m_Quest.name == "Slime Hunt"));
			Tap(slime, "OnButton", "m_ButtonBG");
			Tap(Wait(() => Object.FindObjectOfType<UI_FriendListItem>()), "OnButton", "Button");
			Wait(() => area.CurrentPlace == UI_Area.Place.Deck && area.m_DeckInfo.m_QuestTitle.text == "Slime Hunt" ? area : null);
			// The info's collider is disabled, so a touch opens nothing.
			Assert.False(info.transform.Find("DeckSelect QuestInfo").GetComponent<Collider>().enabled);	// no sub-missions: nothing to open
		});
	}
}
