/*
 * Drives the menu's screens, the friend screen, chat and options through the running game, using
 * AccountLoginTests' Run, Tap, Wait and OpenDialog, which are imported statically. Every test
 * enters through OnArea: it sets a token and the device-save fields, adds a RegisterManager that
 * carries the start through to the Area, accepts the terms if they appear, hands the menu to the
 * test's steps, and restores the save fields afterwards. The private fields of screens are read
 * and written by name through TitleScreenTests.Get. Each action is followed by a Wait on the label
 * or list it should change, and Answer taps a dialog button and waits until that dialog is gone.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// The menu's screens (UI_Menu) and the friend screen as player 1 reaches them on the Area, a returning player, against the
// server stand-in: each shows what the server answers for the account, and each action's change comes back on the next screen.
public class MenuScreenTests
{
	// the start with player 1's token (or another's) saved, the Title and the graphics settings seen: the register check, the
	// terms agreed if the account's are asked, the Area; then the steps from its menu. What the device saved is put back after
	internal static void OnArea(System.Action<UI_Menu> steps, string token = "standin-token-0001")
	{
		Run(() =>
		{
			// The two save fields are captured before they are changed so that the finally block
			// can put back what the device held.
			GlobalDataManager.CommonSaveData save = GlobalDataManager.I.m_CommonSaveData;
			string titleSkip = save.read.titleSkipVersionName;
			bool graphics = save.isGraphicsRecommended;
			try
			{
				GlobalDataManager.I.m_Account.token = token;
				// The saved skip version is made equal to the running native version, and the
				// graphics recommendation is marked as done.
				save.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
				save.isGraphicsRecommended = true;
				// Adding the component to a fresh object is what starts the register check on this
				// run.
				new GameObject("RegisterManager").AddComponent<RegisterManager>();
				bool agreed = false;
				Wait(() =>
				{
					// The agreed flag makes sure the terms are tapped only once, even if the
					// dialog is still found on later polls while it closes.
					if (!agreed && Object.FindObjectOfType<UI_AgreementPlay>() is UI_AgreementPlay terms)
					{
						Tap(terms, "OnButton", "Toggle Agreement");
						Tap(terms, "OnButton", "Button OK");
						agreed = true;
					}
					// Only an Area whose location list is filled counts as arrived; an empty list
					// keeps Wait running frames.
					return Object.FindObjectOfType<UI_Area>() is UI_Area area && TitleScreenTests.Get<System.Collections.IList>(area, "m_AreaLocations").Count > 0 ? area : null;
				});
				steps(OutGameManager.I.Menu);
			}
			finally
			{
				save.read.titleSkipVersionName = titleSkip;
				save.isGraphicsRecommended = graphics;
				// Writes the restored values back so that the next start reads the device's own
				// settings.
				GlobalDataManager.I.SaveApplicationData();
			}
		});
	}

	/// <summary>
	/// Reads the text of a private UILabel field by its name; a wrong name fails inside
	/// TitleScreenTests.Get.
	/// </summary>
	static string Text(Component screen, string label) { return TitleScreenTests.Get<UILabel>(screen, label).text; }

	static void Type(Component screen, string input, string text) { TitleScreenTests.Get<UIInput>(screen, input).value = text; }

	// the open dialog's button, then the dialog closed
	static void Answer(string button)
	{
		// Waiting until no dialog is open keeps the next Wait(OpenDialog) from finding the one
		// just answered.
		Tap(Wait(OpenDialog), "OnButton", button);
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

	/// <summary>
	/// A dialog whose m_ButtonOK child is active is a one-button notice; the tests use this to tell
	/// it from the Yes/No confirmation.
	/// </summary>
	static bool IsOK(UI_Dialog dialog) { return dialog.transform.Find("m_ButtonOK").gameObject.activeSelf; }

	[Fact]
	public void ProfileTakesANameOfOneToTenCharactersAndAComment()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonUserStatus", "Button Status");
			UI_UserStatus status = Wait(() => Object.FindObjectOfType<UI_UserStatus>());
			Assert.Equal("Player1", Text(status, "m_LabelName"));
			Assert.Equal("Hello", Text(status, "m_LabelComment"));
			Assert.False(CoopManager.I.IsInLobby());	// in no room: the profile's emblem edit stays (UI_UserStatus.Open reads the empty room)

			Tap(status, "OnButton", "Button Name Edit");
			UI_UpdateName name = Wait(() => Object.FindObjectOfType<UI_UpdateName>());
			// 17 characters, more than the ten allowed, so this name is refused.
			Type(name, "m_InputName", "Hero Of The Realm");
			Tap(name, "OnButton", "Button OK");
			Assert.True(IsOK(Wait(OpenDialog)));	// the game's warning, not the confirmation: nothing is sent
			Answer("Button OK");
			// Four characters, so this name passes to the Yes/No confirmation.
			Type(name, "m_InputName", "Aria");
			Tap(name, "OnButton", "Button OK");
			Answer("Button Yes");
			Wait(() => Text(status, "m_LabelName") == "Aria" ? status : null);

			Tap(status, "OnButton", "Button Comment Edit");
			UI_UpdateComment comment = Wait(() => Object.FindObjectOfType<UI_UpdateComment>());
			Type(comment, "m_InputComment", "Looking for friends");
			Tap(comment, "OnButton", "Button OK");
			Answer("Button OK");
			// The profile is closed and opened again so that its labels come from the stored
			// account and not from the edit.
			Tap(status, "OnButton", "Button Back");
			Tap(OutGameManager.I.Menu, "OnButtonUserStatus", "Button Status");
			status = Wait(() => Object.FindObjectOfType<UI_UserStatus>());
			Assert.Equal("Aria", Text(status, "m_LabelName"));
			Assert.Equal("Looking for friends", Text(status, "m_LabelComment"));
		});
	}

	/// <summary>
	/// The field may hold a GameObject or a Component; activeInHierarchy makes a part under a
	/// hidden parent count as hidden.
	/// </summary>
	static bool Shown(Component screen, string part)
	{
		object shown = TitleScreenTests.Get<object>(screen, part);
		return (shown as GameObject ?? ((Component)shown).gameObject).activeInHierarchy;
	}

	/// <summary>
	/// Returns the name of the emblem texture, or null while the texture is hidden or has no
	/// texture yet, so it can serve as Wait's condition.
	/// </summary>
	static string Emblem(UI_UserStatus status)
	{
		UITexture emblem = TitleScreenTests.Get<UITexture>(status, "m_TextureEmblem");
		return emblem.gameObject.activeInHierarchy && emblem.mainTexture != null ? emblem.mainTexture.name : null;
	}

	[Fact]
	public void ProfileEmblemPickedFromTheListIsSetAndReadBack()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonUserStatus", "Button Status");
			UI_UserStatus status = Wait(() => Object.FindObjectOfType<UI_UserStatus>());
			Assert.True(Shown(status, "m_LabelNoEmblem"));	// the emblems are open (openEmblemFlag 1) and none is set

			Tap(status, "OnButton", "Button Emblem Edit");
			UI_EmblemList list = Wait(() => Object.FindObjectOfType<UI_EmblemList>());
			// Wait only returns once all three emblem rows are built.
			UI_EmblemListItem[] rows = Wait(() => list.GetComponentsInChildren<UI_EmblemListItem>() is var items && items.Length == 3 ? items : null);
			Assert.Equal(new[] { "emblem_0001", "emblem_0002", "emblem_0003" }, rows.Select(r => Text(r, "m_LabelText")));
			// The row is chosen by its EmblemId and not by its position in the list.
			Tap(rows.Single(r => r.EmblemId == 2), "OnButton", "row");
			Tap(list, "OnButton", "Button OK");
			Wait(() => Emblem(status) is string name && name.EndsWith("emblem_0002_l") ? name : null);
			Assert.False(Shown(status, "m_LabelNoEmblem"));
			Assert.Equal("emblem_0002", GlobalDataManager.I.m_Player.info.emblemAsset);

			// the profile opened again reads it; in the list it is the one picked, and picked again it is taken off: none is set
			Tap(status, "OnButton", "Button Back");
			Tap(OutGameManager.I.Menu, "OnButtonUserStatus", "Button Status");
			status = Wait(() => Object.FindObjectOfType<UI_UserStatus>());
			Wait(() => Emblem(status) is string name && name.EndsWith("emblem_0002_l") ? name : null);
			Tap(status, "OnButton", "Button Emblem Edit");
			list = Wait(() => Object.FindObjectOfType<UI_EmblemList>());
			// SingleOrDefault yields null until row 2 exists, so Wait keeps polling instead of
			// failing early.
			UI_EmblemListItem picked = Wait(() => list.GetComponentsInChildren<UI_EmblemListItem>().SingleOrDefault(r => r.EmblemId == 2));
			Assert.True(Shown(picked, "m_SelectObject"));
			// Tapping the selected row again clears the selection, so the OK that follows sets an
			// empty emblem.
			Tap(picked, "OnButton", "row");
			Tap(list, "OnButton", "Button OK");
			UI_UserStatus shown = status;
			Wait(() => Shown(shown, "m_LabelNoEmblem") ? shown : null);
			Assert.Equal("", GlobalDataManager.I.m_Player.info.emblemAsset);
		});
	}

	// the emblem's picture set again with the one already shown (none reloaded) stays shown
	[Fact]
	public void ProfileEmblemSetAgainWithTheSamePictureStaysShown()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonUserStatus", "Button Status");
			UI_UserStatus status = Wait(() => Object.FindObjectOfType<UI_UserStatus>());
			// SetEmblemImage is a private instance method, so it is reached through reflection.
			System.Reflection.MethodInfo set = typeof(UI_UserStatus).GetMethod("SetEmblemImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			string path = EmblemModel.Info.GetLargeImagePath("emblem_0002");
			set.Invoke(status, new object[] { path });
			Wait(() => Emblem(status) is string name && name.EndsWith("emblem_0002_l") ? name : null);
			// The second call uses the same path; the 30 frames that follow give any reload time
			// to hide the picture before the check.
			set.Invoke(status, new object[] { path });
			EngineLoop.RunFrames(30);
			Assert.EndsWith("emblem_0002_l", Emblem(status));
			Assert.False(Shown(status, "m_LabelNoEmblem"));
		});
	}

	[Fact]
	public void PresentsReceivedMoveIntoTheAccount()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonPresent", "Button Present");
			UI_Present box = Wait(() => Object.FindObjectOfType<UI_Present>());
			// Waits for all three presents; their titles are sorted below because the order of the
			// children is not part of the check.
			UI_PresentListItem[] presents = Wait(() => box.GetComponentsInChildren<UI_PresentListItem>() is var items && items.Length == 3 ? items : null);
			Assert.Equal(new[] { "Crystal x50", "Fire Rune x2", "Iron Sword" }, presents.Select(p => Text(p, "m_LabelTitle")).OrderBy(n => n));

			// The present is chosen by its server id, p1.
			Tap(presents.First(p => p.m_PresentData.id == "p1"), "OnButton", "Button Get");
			Answer("Button OK");
			// One row fewer shows that the server's answer has reached the list.
			Wait(() => box.GetComponentsInChildren<UI_PresentListItem>().Length == 2 ? box : null);
			Assert.Equal(200, GlobalDataManager.I.m_Player.status.crystal);
			// Receive-all asks for confirmation (Yes) and then reports the result (OK).
			Tap(box, "OnButton_ReceiveAll", "Button ReceiveAll");
			Answer("Button Yes");
			Answer("Button OK");
			Wait(() => Text(box, "m_LabelCount") == "0" ? box : null);
			Assert.Equal(6, GlobalDataManager.I.m_Player.GetStockItemNum(3));	// 4 Fire Runes and 2
			Assert.Contains(GlobalDataManager.I.m_Player.stockWeapons, w => w.name == "Iron Sword");
		});
	}

	[Fact]
	public void SerialCodeWrongIsRefusedAndRightSendsItsPresent()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Serial) CommonMenu");
			UI_SerialCodeListItem serial = Wait(() => Object.FindObjectOfType<UI_SerialCodeListItem>());
			Assert.Equal("Launch campaign", Text(serial, "m_TitleLabel"));
			// A wrong code must bring up a one-button error and nothing more.
			Type(serial, "m_SerialInput", "WRONG123");
			Tap(serial, "OnButton", "Button (Send) Serial");
			Assert.True(IsOK(Wait(OpenDialog)));	// the game's error for a wrong code
			Answer("Button OK");
			Type(serial, "m_SerialInput", "WCAT2026");
			Tap(serial, "OnButton", "Button (Send) Serial");
			Assert.Equal("Launch campaign: Crystal x100 -> present box", Text(Wait(OpenDialog), "m_LabelBody"));
			Answer("Button OK");

			Tap(menu, "OnButtonPresent", "Button Present");
			UI_Present box = Wait(() => Object.FindObjectOfType<UI_Present>());
			// The code's present only needs to be among the box's rows; the other rows are not
			// checked.
			Wait(() => box.GetComponentsInChildren<UI_PresentListItem>().Any(p => Text(p, "m_LabelTitle") == "Crystal x100") ? box : null);
		});
	}

	[Fact]
	public void FriendFollowedFromTheSearchAndUnfollowedFromItsDetail()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Friend) CommonMenu");
			// The follow count label stays empty until the server's counts are shown, so a
			// non-empty label marks the screen as loaded.
			UI_Friend friend = Wait(() => Object.FindObjectOfType<UI_Friend>() is UI_Friend f && Text(f, "m_LabelFollowNum") != "" ? f : null);
			Assert.Equal("0", Text(friend, "m_LabelFollowNum"));
			Assert.Equal("1", Text(friend, "m_LabelFollowerNum"));	// player 2 follows player 1

			Tap(friend, "SearchByLevel", "Button Near");
			UI_FriendListItem found = Wait(() => Object.FindObjectOfType<UI_FriendListItem>());
			Assert.Equal("Player2", Text(found, "m_LabelName"));
			// Following from the search row raises the follow count from 0 to 1, and the Wait
			// below checks for that.
			Tap(found, "OnButton", "Button");
			Wait(() => Text(friend, "m_LabelFollowNum") == "1" ? friend : null);

			Tap(friend, "OpenFollowPage", "Button Follow");
			// i != found skips the search row that may still exist, so only the follow page's row
			// is taken.
			UI_FriendListItem followed = Wait(() => Object.FindObjectOfType<UI_FriendListItem>() is UI_FriendListItem i && i != found ? i : null);
			Assert.Equal("Player2", Text(followed, "m_LabelName"));
			Tap(followed, "OnButton", "Root");
			Tap(Wait(() => Object.FindObjectOfType<UI_FriendDetail>()), "OnButton", "UnFollow Button");
			Wait(() => Text(friend, "m_LabelFollowNum") == "0" ? friend : null);
			Tap(friend, "OpenFollowPage", "Button Follow");
			// The list must be the FOLLOW page and must show its no-friend label before its items
			// are checked.
			UI_FriendList list = Wait(() => Object.FindObjectOfType<UI_FriendList>() is UI_FriendList l && l.m_DispType == UI_FriendList.DispType.FOLLOW
				&& TitleScreenTests.Get<UILabel>(l, "m_LabelNoFriend").gameObject.activeSelf ? l : null);
			Assert.Empty(list.m_ItemList);
		});
	}

	[Fact]
	public void FriendSearchedByNameListsThoseWhoseNameHoldsIt()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Friend) CommonMenu");
			UI_Friend friend = Wait(() => Object.FindObjectOfType<UI_Friend>() is UI_Friend f && Text(f, "m_LabelFollowNum") != "" ? f : null);
			Tap(friend, "OpenSearchPage", "Button Search");
			Tap(friend, "OpenSearchDialog", "Button Search Name");
			UIInput input = TitleScreenTests.Get<UILabel>(friend, "m_SearchInput").GetComponent<UIInput>();	// the name's field holds the label the search reads
			input.value = "Player2";
			Tap(friend, "SearchByName", "Button Search Name OK");
			UI_FriendListItem found = Wait(() => Object.FindObjectOfType<UI_FriendListItem>());
			Assert.Equal("Player2", Text(found, "m_LabelName"));

			Tap(friend, "OpenSearchDialog", "Button Search Name");
			input.value = "Nobody Here";
			Tap(friend, "SearchByName", "Button Search Name OK");
			// An empty item list together with the visible no-friend label means that the search
			// answered with no match.
			Wait(() => Object.FindObjectOfType<UI_FriendList>() is UI_FriendList l && l.m_ItemList.Count == 0
				&& TitleScreenTests.Get<UILabel>(l, "m_LabelNoFriend").gameObject.activeSelf ? l : null);
			Assert.Null(Object.FindObjectOfType<UI_FriendListItem>());
		});
	}

	[Fact]
	public void ItemSoldFromThePouchPaysItsPrice()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonPouch", "Button Pouch");
			// FirstOrDefault gives null until the pouch's item 3 row exists.
			UI_ItemListItemButton rune = Wait(() => Object.FindObjectsOfType<UI_ItemListItemButton>().FirstOrDefault(b => b.GetItem().iId == 3));
			Tap(rune, "OnButton", "Button Item");
			UI_ItemSale sale = Wait(() => Object.FindObjectOfType<UI_ItemSale>());
			Assert.Equal("Fire Rune", Text(sale, "m_LabelItemName"));
			// After two + taps the price label must read 1,000.
			Tap(sale, "OnButton", "Button Sell Num +");
			Tap(sale, "OnButton", "Button Sell Num +");
			Assert.Equal("1,000", Text(sale, "m_LabelSalePrice"));
			Tap(sale, "OnButton", "Button Sell OK");
			Answer("Button Yes");
			Answer("Button OK");
			// The stock and gold labels update on the same sale screen after the result dialog
			// closes.
			Assert.Equal("2", Text(sale, "m_LabelStockNum"));
			Assert.Equal("13,000", Text(sale, "m_LabelStockGold"));
		});
	}

	[Fact]
	public void FollowLinkShowsTheServersNoticeAndPostingGoesNoFurther()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonMutualFollow", "Button MutualFollow");
			// The detail label is empty until the server's notice arrives.
			UI_MutualFollow link = Wait(() => Object.FindObjectOfType<UI_MutualFollow>() is UI_MutualFollow m && Text(m, "m_DetailLabel") != "" ? m : null);
			Assert.Equal("Follow each other with this link.", Text(link, "m_DetailLabel"));
			Tap(link, "OnButtonLine", "Button Line");
			Assert.True(IsOK(Wait(OpenDialog)));	// no other app on this device
		});
	}

	[Fact]
	public void AchievementsOpenTheNotSignedInDialog()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Achievement) CommonMenu");
			UI_GoogleAchievementDialog dialog = Wait(() => Object.FindObjectOfType<UI_GoogleAchievementDialog>());
			Tap(dialog, "OnButton", "Button Back");
			Assert.Null(Object.FindObjectOfType<UI_GoogleAchievementDialog>());
		});
	}

	[Fact]
	public void OptionChangedIsKeptInTheDeviceSave()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonOption", "Button Option");
			UI_Option option = Wait(() => Object.FindObjectOfType<UI_Option>());
			ConfigModel.Param.HandednessType was = GlobalDataManager.I.m_Config.handednessType;
			// Flips between the two handedness values: with was = 0, other is 1, and the reverse.
			ConfigModel.Param.HandednessType other = 1 - was;
			// The buttons are indexed by the enum's value, so this taps the button for the other
			// hand.
			option.SendMessage("OnButton", TitleScreenTests.Get<UISprite[]>(option, "handednessButtons")[(int)other].gameObject);
			Tap(option, "OnButtonClose", "Button Close");
			Assert.Null(Object.FindObjectOfType<UI_Option>());
			try
			{
				// Reads the saved config directly instead of the in-memory setting.
				Assert.Equal(other, SaveData.GetData<ConfigModel.Param>(SaveData.Key.Config).handednessType);	// as the next start reads it
			}
			finally
			{
				// Puts the handedness back and saves it, even if the assertion failed.
				GlobalDataManager.I.m_Config.handednessType = was;
				GlobalDataManager.I.SaveApplicationData();
			}
		});
	}

	[Fact]
	public void TitleFromTheMenuGoesBackToTheTitleAndATapThereToTheArea()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Title) CommonMenu");
			Answer("Button No");	// stays on the Area
			Tap(menu, "OnButton", "Button (Title) CommonMenu");
			Answer("Button Yes");
			// the Register scene again: its register check, then the Title alone (the Area went with its scene)
			UI_Title title = Wait(() => Object.FindObjectOfType<UI_Title>() is UI_Title t && TitleScreenTests.Get<bool>(t, "m_IsAlreadyRegister") ? t : null);
			Assert.Null(Object.FindObjectOfType<UI_Area>());
			Tap(title, "OnClick", "m_SpriteButtonStart");
			Wait(() => Object.FindObjectOfType<UI_Area>() is UI_Area area && TitleScreenTests.Get<System.Collections.IList>(area, "m_AreaLocations").Count > 0 ? area : null);
			// Exactly one Area must exist, so none is left over from before the return to the
			// title.
			Assert.Single(Object.FindObjectsOfType<UI_Area>());
			Assert.Equal("Player1", GlobalDataManager.I.m_Player.info.name);
		});
	}

	/// <summary>
	/// Returns the texts of the board's balloons in the order of its children.
	/// </summary>
	static string[] Balloons(UI_Board board)
	{
		return board.GetComponentsInChildren<UI_BoardTextBalloon>().Select(b => TitleScreenTests.Get<UI_FlexibleTextField>(b, "m_MessageTextField").text).ToArray();
	}

	/// <summary>
	/// Sends OnClickTab with the tab button's object as the tapped one, the same way a tap would.
	/// </summary>
	static void ChangeTab(UI_Board board, string tab) { board.SendMessage("OnClickTab", TitleScreenTests.Get<UIButton>(board, tab).gameObject); }

	[Fact]
	public void ChatMessagesPostedAreReadBackInTheirOwnTab()
	{
		// Runs with player2's token, passed as OnArea's second argument, because the guild tab
		// needs a guild.
		OnArea(menu =>
		{
			Object.FindObjectOfType<UI_FunctionBarMenu_TW>().SendMessage("OnButtonChat");
			UI_Board board = Wait(() => Object.FindObjectOfType<UI_Board>());
			UIInput input = TitleScreenTests.Get<UIInput>(board, "m_MessageInput");
			Tap(board, "OnClickSend", "m_SendButton");	// nothing typed: nothing posted
			input.value = "Hello everyone";
			Tap(board, "OnClickSend", "m_SendButton");
			Wait(() => Balloons(board).SequenceEqual(new[] { "Hello everyone" }) ? board : null);

			ChangeTab(board, "m_GuildTabButton");	// player2's guild, Dawn Knights: none yet
			Wait(() => Balloons(board).Length == 0 && TitleScreenTests.Get<UILabel>(board, "m_LabelNoMessage").gameObject.activeSelf ? board : null);
			input.value = "Guild meeting tonight";
			Tap(board, "OnClickSend", "m_SendButton");
			Wait(() => Balloons(board).SequenceEqual(new[] { "Guild meeting tonight" }) ? board : null);
			ChangeTab(board, "m_GlobalTabButton");
			// Back on the global tab only the first message shows, so each tab lists only its own
			// posts.
			Wait(() => Balloons(board).SequenceEqual(new[] { "Hello everyone" }) ? board : null);
		}, "standin-token-0002");
	}

	[Fact]
	public void FollowerRemovedFromItsDetailFollowsNoMore()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButton", "Button (Friend) CommonMenu");
			UI_Friend friend = Wait(() => Object.FindObjectOfType<UI_Friend>() is UI_Friend f && Text(f, "m_LabelFollowNum") != "" ? f : null);
			Assert.Equal("1", Text(friend, "m_LabelFollowerNum"));	// player 2 follows player 1
			Tap(friend, "OpenFollowerPage", "Button Follower");
			UI_FriendListItem follower = Wait(() => Object.FindObjectOfType<UI_FriendListItem>());
			Assert.Equal("Player2", Text(follower, "m_LabelName"));
			Tap(follower, "OnButton", "Root");
			Tap(Wait(() => Object.FindObjectOfType<UI_FriendDetail>()), "OnButton", "DeleteFollow Button");
			// Both the detail and the follower row must be gone before the screen is left.
			Wait(() => Object.FindObjectOfType<UI_FriendDetail>() == null && Object.FindObjectOfType<UI_FriendListItem>() == null ? friend : null);

			Tap(friend, "OnButton", "Button Top Back");	// the friend screen opened again reads the server's count
			Wait(() => Object.FindObjectOfType<UI_Friend>() == null ? menu : null);
			Tap(menu, "OnButton", "Button (Friend) CommonMenu");
			friend = Wait(() => Object.FindObjectOfType<UI_Friend>() is UI_Friend f && Text(f, "m_LabelFollowNum") != "" ? f : null);
			Assert.Equal("0", Text(friend, "m_LabelFollowerNum"));
		});
	}

	[Fact]
	public void PotionUsedFromTheConsumptionTabIsOneLess()
	{
		OnArea(menu =>
		{
			Tap(menu, "OnButtonPouch", "Button Pouch");
			UI_ItemList pouch = Wait(() => Object.FindObjectOfType<UI_ItemList>());
			Tap(pouch, "OnButton", "Button Consumption");
			// The ?. operator gives null until the consumption tab exists, so Wait keeps running
			// frames.
			UI_ItemListItemButton potion = Wait(() => Object.FindObjectOfType<UI_ConsumptionItemTab>()?.GetComponentInChildren<UI_ItemListItemButton>());
			Assert.Equal("Potion", potion.GetItem().name);	// the tab's one consumption item
			Tap(potion, "OnButton", "Button Item");
			UI_ItemUse use = Wait(() => Object.FindObjectOfType<UI_ItemUse>());
			Tap(use, "OnButton", "Button Use");
			Answer("Button No");	// not used
			Assert.Equal(5, GlobalDataManager.I.m_Player.GetStockItemNum(1));
			Tap(use, "OnButton", "Button Use");
			Answer("Button Yes");
			Answer("Button OK");
			// Only the confirmed use lowers the count, from 5 to 4.
			Assert.Equal(4, GlobalDataManager.I.m_Player.GetStockItemNum(1));
		});
	}
}
