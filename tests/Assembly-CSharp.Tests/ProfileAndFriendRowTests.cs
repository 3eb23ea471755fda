using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// Player 1 on the Area (MenuScreenTests.OnArea), against the server stand-in: a friend row shows the other player's party
// leader (its card and level), the profile the BP left to the next rank from the account's status.
public class ProfileAndFriendRowTests
{
	[Fact]
	public void FriendRowShowsTheOtherPlayersLeader()
	{
		MenuScreenTests.OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Friend) CommonMenu");
			// the follow count is filled once the friend list has been answered.
			UI_Friend friend = Wait(() => Object.FindObjectOfType<UI_Friend>() is UI_Friend f && TitleScreenTests.Get<UILabel>(f, "m_LabelFollowNum").text != "" ? f : null);
			Tap(friend, "SearchByLevel", "Button Near");
			UI_FriendListItem row = Wait(() => Object.FindObjectOfType<UI_FriendListItem>());
			Assert.Equal("Player2", TitleScreenTests.Get<UILabel>(row, "m_LabelName").text);
			Assert.Equal("Lv15", TitleScreenTests.Get<UILabel>(row, "m_LabelLevel").text);	// Player2's Archer, level 15
			// the leader's card, as the row's icon shows it.
			Assert.Equal(10500030, row.Icon.m_Unit.Card.cId);
		});
	}

	[Fact]
	public void ProfileReadsTheBpLeftToTheNextRank()
	{
		MenuScreenTests.OnArea(menu =>
		{
			Tap(menu, "OnButtonUserStatus", "Button Status");
			UI_UserStatus status = Wait(() => Object.FindObjectOfType<UI_UserStatus>());
			// 3,000 held with the next rank at 5,000: 5,000 − 3,000 = 2,000 left.
			Assert.Equal("3,000", TitleScreenTests.Get<UILabel>(status, "m_LabelBpTotal").text);
			Assert.Equal("2,000", TitleScreenTests.Get<UILabel>(status, "m_LabelBpAt").text);	// 5,000 for the next rank
			// (3,000 − 2,500) / (5,000 − 2,500) = 0.2.
			Assert.Equal(0.2f, TitleScreenTests.Get<UISlider>(status, "m_SliderBP").value, 3);	// 500 of the rank's 2,500
		});
	}
}
