using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The account screens as a returning player reaches them from the Area against the server stand-in: the birthday asked before
// the friend messages (UI_InputBirthday), the invite code of the serial screen (UI_InputSerial), the friend messages
// (UI_Friend's message pages) and the elite ranking's rewards of the guild screen (UI_EliteInfo).
public class AccountScreenTests
{
	// the start with the account's token saved, the Title and the graphics settings seen: the register check, the terms when
	// the account is asked them (player 2), the Area; then the steps from its menu. What the device saved is put back after
	static void OnAreaAs(string token, System.Action<UI_Menu> steps)
	{
		Run(() =>
		{
			GlobalDataManager.CommonSaveData save = GlobalDataManager.I.m_CommonSaveData;
			string titleSkip = save.read.titleSkipVersionName;
			bool graphics = save.isGraphicsRecommended;
			try
			{
				save.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
				save.isGraphicsRecommended = true;
				ToArea(token);
				steps(OutGameManager.I.Menu);
			}
			finally
			{
				save.read.titleSkipVersionName = titleSkip;
				save.isGraphicsRecommended = graphics;
				GlobalDataManager.I.SaveApplicationData();
			}
		});
	}

	// the register check of the device's token to the Area's locations (the terms agreed when asked); from an Area, to a new one
	static void ToArea(string token)
	{
		UI_Area before = Object.FindObjectOfType<UI_Area>();
		System.Func<UI_Area> area = () => Object.FindObjectOfType<UI_Area>() is UI_Area a && a != before
			&& TitleScreenTests.Get<System.Collections.IList>(a, "m_AreaLocations").Count > 0 ? a : null;
		GlobalDataManager.I.m_Account.token = token;
		Singleton<NetworkManager>.I.m_Token = null;	// as a new start, it sends the token saved
		new GameObject("RegisterManager").AddComponent<RegisterManager>();
		if (Wait(() => (Component)Object.FindObjectOfType<UI_AgreementPlay>() ?? area()) is UI_AgreementPlay terms)
		{
			Tap(terms, "OnButton", "Toggle Agreement");
			Tap(terms, "OnButton", "Button OK");
			Wait(area);
		}
	}

	static string Text(Component screen, string label) { return TitleScreenTests.Get<UILabel>(screen, label).text; }

	// the open dialog's button, then the dialog closed
	static void Answer(string button)
	{
		Tap(Wait(OpenDialog), "OnButton", button);
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

	static bool IsOK(UI_Dialog dialog) { return dialog.transform.Find("m_ButtonOK").gameObject.activeSelf; }

	static UI_Friend OpenFriend(UI_Menu menu)
	{
		Tap(menu, "OnButton", "Button (Friend) CommonMenu");
		return Wait(() => Object.FindObjectOfType<UI_Friend>() is UI_Friend f && Text(f, "m_LabelFollowNum") != "" ? f : null);
	}

	[Fact]
	public void BirthdayIsAskedBeforeTheMessagesOnceAndKept()
	{
		OnAreaAs("standin-token-0002", menu =>	// player 2 has told no birthday
		{
			UI_Friend friend = OpenFriend(menu);
			Tap(friend, "OpenMessagePage", "m_TopMessageButton");
			UI_InputBirthday birthday = Wait(() => Object.FindObjectOfType<UI_InputBirthday>());
			Assert.Equal("1900", Text(birthday, "m_LabelYear"));
			Assert.Equal("1", Text(birthday, "m_LabelMonth"));
			Tap(birthday, "OnButton", "Button Back");	// none told: no messages, the game's warning
			Assert.True(IsOK(Wait(OpenDialog)));
			Answer("Button OK");
			Assert.Equal("", GlobalDataManager.I.m_Player.info.birthday);

			Tap(friend, "OpenMessagePage", "m_TopMessageButton");
			birthday = Wait(() => Object.FindObjectOfType<UI_InputBirthday>());
			UI_NumSelector year = TitleScreenTests.Get<UI_NumSelector>(birthday, "m_YearSelector"), month = TitleScreenTests.Get<UI_NumSelector>(birthday, "m_MonthSelector");
			foreach (string step in new[] { "Plus 10", "Plus 10", "Plus 10", "Minus 1" }) Tap(year, "OnButton", step);
			foreach (string step in new[] { "Minus 1", "Plus 1", "Plus 1" }) Tap(month, "OnButton", step);	// not under 1
			Assert.Equal("1929", Text(birthday, "m_LabelYear"));
			Assert.Equal("3", Text(birthday, "m_LabelMonth"));
			Tap(birthday, "OnButton", "Button OK");
			Answer("Button Yes");	// the confirmation
			Tap(Wait(() => OpenDialog() is UI_Dialog d && IsOK(d) ? d : null), "OnButton", "Button OK");	// told
			Wait(() => OpenDialog() is UI_Dialog d && !IsOK(d) ? d : null);	// on to the messages: their privacy caution
			Assert.Equal("1929-03-01", GlobalDataManager.I.m_Player.info.birthday);
			Answer("Button No");
			Wait(() => Object.FindObjectOfType<UI_InputBirthday>() == null ? "gone" : null);

			Tap(friend, "OpenMessagePage", "m_TopMessageButton");	// told: not asked again
			Assert.False(IsOK(Wait(OpenDialog)));
			Assert.Null(Object.FindObjectOfType<UI_InputBirthday>());
		});
	}

	static UI_SerialCodeListItem[] SerialRows() { return Object.FindObjectsOfType<UI_SerialCodeListItem>().Where(r => r.gameObject.activeInHierarchy).ToArray(); }

	[Fact]
	public void InviteCodeOfAnotherPlayerIsTakenOnceAndAWrongOneRefused()
	{
		OnAreaAs("standin-token-0002", menu =>	// player 2 has put in no invite code
		{
			Tap(menu, "OnButton", "Button (Serial) CommonMenu");
			UI_SerialCodeListItem invite = Wait(() => SerialRows().Length == 2 ? SerialRows().First(r => Text(r, "m_TitleLabel") != "Launch campaign") : null);
			TitleScreenTests.Get<UIInput>(invite, "m_SerialInput").value = "ZZ99ZZ99";
			Tap(invite, "OnButton", "Button (Send) Serial");
			Assert.True(IsOK(Wait(OpenDialog)));	// the game's error: no player's code
			Answer("Button OK");
			Assert.False(GlobalDataManager.I.m_Player.info.inputInviteFlag);

			TitleScreenTests.Get<UIInput>(invite, "m_SerialInput").value = "AB12CD34";	// player 1's
			Tap(invite, "OnButton", "Button (Send) Serial");
			Answer("Button OK");
			Assert.True(GlobalDataManager.I.m_Player.info.inputInviteFlag);
			Assert.Equal("Player2", GlobalDataManager.I.m_Player.info.name);	// the answer is the whole userInfo

			Tap(menu, "OnButton", "Button (Serial) CommonMenu");	// the invite row is gone
			UI_SerialCodeListItem only = Wait(() => SerialRows().Length == 1 ? SerialRows()[0] : null);
			Assert.Equal("Launch campaign", Text(only, "m_TitleLabel"));
		});
	}

	static UI_FriendMessageListItem[] Messages() { return Object.FindObjectsOfType<UI_FriendMessageListItem>().Where(m => m.gameObject.activeInHierarchy).ToArray(); }

	// the message page (after the birthday when none is told, and the privacy caution) and its row of NAME
	static UI_FriendListItem MessageRow(UI_Friend friend, string name)
	{
		Tap(friend, "OpenMessagePage", "m_TopMessageButton");
		if (Wait(() => (Component)Object.FindObjectOfType<UI_InputBirthday>() ?? OpenDialog()) is UI_InputBirthday birthday)
		{
			Tap(birthday, "OnButton", "Button OK");
			Answer("Button Yes");
			Tap(Wait(() => OpenDialog() is UI_Dialog d && IsOK(d) ? d : null), "OnButton", "Button OK");
			Wait(() => OpenDialog() is UI_Dialog d && !IsOK(d) ? d : null);
		}
		Answer("Button Yes");
		return Wait(() => Object.FindObjectsOfType<UI_FriendListItem>().FirstOrDefault(r => r.gameObject.activeInHierarchy && Text(r, "m_LabelName") == name));
	}

	// the row's history of messages opened
	static void OpenHistory(UI_Friend friend, UI_FriendListItem row)
	{
		Tap(row, "OnButton", "Root");
		Wait(() => TitleScreenTests.Get<GameObject>(friend, "m_MessageDetailPage").activeSelf ? friend : null);
	}

	[Fact]
	public void FriendMessageSentIsReadBackAndUnreadByTheOtherUntilOpened()
	{
		OnAreaAs("standin-token-0001", menu =>
		{
			UI_Friend friend = OpenFriend(menu);
			OpenHistory(friend, MessageRow(friend, "Player2"));	// player 2 follows player 1
			Assert.Empty(Messages());
			UILabel text = TitleScreenTests.Get<UILabel>(friend, "m_MessageDetailInputLabel");
			Tap(friend, "ExeSendMessage", "m_MessageDetailSendButton");	// nothing typed: the game's warning, nothing sent
			Assert.True(IsOK(Wait(OpenDialog)));
			Answer("Button OK");
			text.GetComponent<UIInput>().value = "See you at the bridge";
			Tap(friend, "ExeSendMessage", "m_MessageDetailSendButton");
			UI_FriendMessageListItem sent = Wait(() => Messages().SingleOrDefault());
			Assert.Equal("See you at the bridge", Text(sent, "m_MessageLabel"));
			Assert.Equal("Player1", Text(sent, "m_NameLabel"));

			// player 2 on the same server: the message unread on the menu's badge and its row, read once opened
			ToArea("standin-token-0002");
			Assert.Equal(1, GlobalDataManager.I.m_Player.status.noReadNum);
			friend = OpenFriend(OutGameManager.I.Menu);
			UI_FriendListItem row = MessageRow(friend, "Player1");
			Assert.Equal(1, row.m_FriendInfo.noReadNum);
			OpenHistory(friend, row);
			UI_FriendMessageListItem got = Wait(() => Messages().SingleOrDefault());
			Assert.Equal("See you at the bridge", Text(got, "m_MessageLabel"));
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.noReadNum);
		});
	}

	[Fact]
	public void EliteInfosRewardsShowTheirKindAndNumber()
	{
		OnAreaAs("standin-token-0001", menu =>
		{
			Wait(() => Object.FindObjectOfType<UI_FunctionBarMenu_TW>()).SendMessage("OnButtonGuild");
			UI_GuildListItem dawn = Wait(() => Object.FindObjectsOfType<UI_GuildListItem>().FirstOrDefault(r => r.gameObject.activeInHierarchy && r.m_guildInfo.name == "Dawn Knights"));
			Tap(dawn, "OnClickButton", "Dawn Knights");
			Tap(Wait(() => Object.FindObjectOfType<UI_GuildShowInfo>()), "OnClickEliteButton", "Button Elite");
			UI_EliteInfo elite = Wait(() => Object.FindObjectOfType<UI_EliteInfo>() is UI_EliteInfo e && !UIManager.I.CommonUI.FrontalCollider ? e : null);
			UI_TownMissionIcon[] icons = TitleScreenTests.Get<UI_EliteInfo.RewardInfoLocator[]>(elite, "rankLocators").Single()
				.iconLocators.Select(at => at.GetComponentInChildren<UI_TownMissionIcon>()).ToArray();
			Assert.Equal(new[] { "icn_crystal_large", "icn_money" }, icons.Select(i => TitleScreenTests.Get<UISprite>(i, "m_SpriteIcon").spriteName));	// Crystal x100, Gold x10000
			Assert.Equal(new[] { "×100", "×10000" }, icons.Select(i => Text(i, "m_LabelValue")));
		});
	}

	[Fact]
	public void EliteInfoOfAGuildShowsTheRanksThresholds()
	{
		OnAreaAs("standin-token-0001", menu =>
		{
			UI_FunctionBarMenu_TW bar = Wait(() => Object.FindObjectOfType<UI_FunctionBarMenu_TW>());
			bar.SendMessage("OnButtonGuild");
			UI_GuildListItem dawn = Wait(() => Object.FindObjectsOfType<UI_GuildListItem>().FirstOrDefault(r => r.gameObject.activeInHierarchy && r.m_guildInfo.name == "Dawn Knights"));
			Tap(dawn, "OnClickButton", "Dawn Knights");
			UI_GuildShowInfo info = Wait(() => Object.FindObjectOfType<UI_GuildShowInfo>());
			Tap(info, "OnClickEliteButton", "Button Elite");
			UI_EliteInfo elite = Wait(() => Object.FindObjectOfType<UI_EliteInfo>() is UI_EliteInfo e && !UIManager.I.CommonUI.FrontalCollider ? e : null);
			UI_EliteInfo.RewardInfoLocator rank = TitleScreenTests.Get<UI_EliteInfo.RewardInfoLocator[]>(elite, "rankLocators").Single();
			Assert.Equal("5000", rank.thresholdLabel.text);
			Assert.All(rank.iconLocators, at => Assert.NotNull(at.GetComponentInChildren<UI_TownMissionIcon>()));	// the two rewards
			Tap(elite, "OnCloseButton", "Button Close");
			Wait(() => Object.FindObjectOfType<UI_EliteInfo>() == null ? info : null);
		});
	}
}
