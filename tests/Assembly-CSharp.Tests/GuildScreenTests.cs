using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static AccountLoginTests;

// Guild screens: creating a guild from the my-guild answer (UI_GuildCreate), its input checks, and UI_Guild's failed start.
public class GuildScreenTests : IDisposable
{
	readonly OutGameFixture m_Game = new OutGameFixture();

	public GuildScreenTests()
	{
		// The player starts with 500 crystals, more than the 300 that the create answer below asks
		// as its cost.
		m_Game.Data.m_Player = JSONSerializer.Deserialize<PlayerModel.Param>("{\"status\":{\"crystal\":500}}");
	}

	public void Dispose()
	{
		// GuildInfoHelper's country list and default are static, so they are put back after each
		// test. Otherwise the next test would see this one's countries.
		GuildInfoHelper.m_CountryInfoList = null;
		GuildInfoHelper.m_CountryDefaultValue = 1;
		m_Game.Dispose();
	}

	/// <summary>
	/// Private fields are found only on the runtime type itself, not on its base classes. A wrong
	/// or inherited name makes GetField return null and throws here.
	/// </summary>
	static T Get<T>(object o, string field)
	{
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	// a button of the page, as NGUI calls it
	static void Press(object page, string handler)
	{
		// The handler is called with one null argument, in place of the button NGUI would pass. An
		// exception inside it comes out wrapped in a TargetInvocationException.
		page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null });
	}

	UI_GuildCreate OpenCreatePage()
	{
		// countryDefaultValue 81 picks "日本", not the list's first entry, so the label below shows
		// that the default is looked up by id.
		GuildShowMyGuildModel my = JSONSerializer.Deserialize<GuildShowMyGuildModel>("{\"result\":{\"jewelNumForCreate\":300,"
			+ "\"countryDefaultValue\":81,\"countryInfoList\":[{\"id\":1,\"name\":\"USA\"},{\"id\":81,\"name\":\"日本\"}]}}");
		GuildInfoHelper.m_CountryInfoList = my.result.countryInfoList;	// as UI_Guild keeps them from the answer
		GuildInfoHelper.m_CountryDefaultValue = my.result.countryDefaultValue;
		// The page needs its UI_GuildFlag before Open, because Open draws the default flag on it.
		UI_GuildCreate page = m_Game.Screen<UI_GuildCreate>();
		OutGameFixture.Set(page, "m_GuildFlag", m_Game.Screen<UI_GuildFlag>());
		page.Open(my.result);
		return page;
	}

	[Fact]
	public void CreatePageOpensWithDefaultsAndSendsOnConfirm()
	{
		UI_GuildCreate page = OpenCreatePage();
		// The cost label comes from jewelNumForCreate, 300.
		Assert.Equal("300", Get<UILabel>(page, "m_CostValueLabel").text);
		Assert.Equal("GUILD_ACCEPTTYPE_PUBLIC", Get<UILabel>(page, "m_AcceptTypeLabel").text);
		// The need rank starts at 1, and flag design 1 with colour 1 is the default flag.
		Assert.Equal("1", Get<UILabel>(page, "m_NeedRankLabel").text);
		Assert.Equal("日本", Get<UILabel>(page, "m_CountryLabel").text);
		UI_GuildFlag flag = Get<UI_GuildFlag>(page, "m_GuildFlag");
		Assert.Equal("flag_design_1", Get<UISprite>(flag, "m_DesignImage").spriteName);
		Assert.Equal(GuildInfoHelper.GetFlagColor(1), Get<UISprite>(flag, "m_DesignImage").color);

		// Spaces around a name do not stop the confirm; a name of spaces only does, as the next
		// test shows.
		Get<UILabel>(page, "m_CreateNameLabel").text = " 猫の集会所 ";
		Press(page, "OnCreateButton");
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);
		Assert.Equal("GUILD_CREATE_CONFIRM", m_Game.Shown.body);

		// Yes sends the create request. With no server it fails within two frames, and a second
		// dialog shows the communication error.
		m_Game.Shown.onComplete(Dialog.Result.Yes);	// the request goes out; no server answers
		EngineLoop.RunFrames(2);
		Assert.Equal(2, m_Game.Shown.count);
		Assert.StartsWith("ERR_COMUNICATION", m_Game.Shown.body);
		// The frontal collider is off again after the failure, so the screen is not left blocked.
		Assert.False(m_Game.Common.FrontalCollider);
	}

	[Fact]
	public void CreateButtonChecksTheInputsFirst()
	{
		UI_GuildCreate page = OpenCreatePage();
		UILabel name = Get<UILabel>(page, "m_CreateNameLabel");
		UILabel description = Get<UILabel>(page, "m_CreateDescriptionLabel");

		// The checks run in order: name, then description, then need rank. Each step makes the
		// earlier input valid so that the next check is reached.
		name.text = "   ";
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_NAME_INPUT_ERROR_EMPTY", m_Game.Shown.body);
		Assert.Equal(Dialog.Type.OK, m_Game.Shown.type);

		// Names may be at most 15 characters: 16 is refused and 15 passes.
		name.text = new string('a', 16);
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_NAME_INPUT_ERROR", m_Game.Shown.body);

		// Descriptions may be at most 100 characters: 101 is refused and 100 passes.
		name.text = new string('a', 15);
		description.text = new string('b', 101);
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_DESCRIPTION_INPUT_ERROR", m_Game.Shown.body);

		description.text = new string('b', 100);
		// A need rank that is not a number is refused.
		Get<UILabel>(page, "m_NeedRankLabel").text = "x";
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_NEED_RANK_INPUT_ERROR", m_Game.Shown.body);

		// the accept type goes round: Public < Approve < Private
		Press(page, "OnAcceptTypePrevButton");
		Assert.Equal("GUILD_ACCEPTTYPE_PRIVATE", Get<UILabel>(page, "m_AcceptTypeLabel").text);
		// From Private, Next goes to Public and then to Approve.
		Press(page, "OnAcceptTypeNextButton");
		Press(page, "OnAcceptTypeNextButton");
		Assert.Equal("GUILD_ACCEPTTYPE_APPROVE", Get<UILabel>(page, "m_AcceptTypeLabel").text);
	}

	[Fact]
	public void GuildScreenThatCannotReachTheServerOffersRetry()
	{
		UI_Guild guild = m_Game.Screen<UI_Guild>();
		guild.transform.parent = m_Game.Make<UIPanel>().transform;	// not on a board: it asks for the player's guild
		// Three frames let the request fail and the retry dialog open.
		EngineLoop.RunFrames(3);
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);
		Assert.StartsWith("ERR_COMUNICATION", m_Game.Shown.body);
		Assert.False(m_Game.Common.FrontalCollider);

		// Yes sends the request again. It fails again and opens a second dialog.
		m_Game.Shown.onComplete(Dialog.Result.Yes);
		EngineLoop.RunFrames(3);
		Assert.Equal(2, m_Game.Shown.count);
	}
}

// The guild button of the Area's function bar as player 1 (in no guild) uses it against the server stand-in: the guild list,
// a search the game refuses and one it sends, a guild joined, and the button again showing that guild as the player's, then
// left; a guild made and disbanded. As player 2, Dawn Knights' master: its text edited, its members' places changed.
public class GuildJoinTests
{
	/// <summary>
	/// Taps OK on the open dialog, then waits for it to close, so that the next step cannot find
	/// the old dialog.
	/// </summary>
	static void Answer()
	{
		Tap(Wait(OpenDialog), "OnButton", "Button OK");
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

	/// <summary>
	/// Only rows in the active hierarchy are counted; hidden rows are left out.
	/// </summary>
	static UI_GuildListItem[] Rows() { return UnityEngine.Object.FindObjectsOfType<UI_GuildListItem>().Where(r => r.gameObject.activeInHierarchy).ToArray(); }

	[Fact]
	public void PlayerInNoGuildSearchesOneJoinsItAndSeesItAsTheirs()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_FunctionBarMenu_TW bar = Wait(() => UnityEngine.Object.FindObjectOfType<UI_FunctionBarMenu_TW>());
			bar.SendMessage("OnButtonGuild");
			UI_GuildSearch search = Wait(() => Rows().Length == 3 ? UnityEngine.Object.FindObjectOfType<UI_GuildSearch>() : null);	// the join tab: every guild
			UILabel text = TitleScreenTests.Get<UILabel>(search, "m_SearchInputLabel");
			// A one-letter search is refused by the game. The list keeps its three rows.
			text.text = "d";
			Tap(search, "OnClickSearchButton", "m_SearchButton");
			Answer();	// too short to search
			Assert.Equal(3, Rows().Length);

			text.text = "dawn";
			Tap(search, "OnClickSearchButton", "m_SearchButton");
			UI_GuildListItem dawn = Wait(() => Rows().Length == 1 ? Rows()[0] : null);
			Assert.Equal("Dawn Knights", dawn.m_guildInfo.name);
			Tap(dawn, "OnClickButton", "Dawn Knights");
			UI_GuildShowInfo info = Wait(() => UnityEngine.Object.FindObjectOfType<UI_GuildShowInfo>());
			Tap(info, "OnClickJoinButton", "m_GuildJoinButton");
			Answer();	// joined: the guild screen closes
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_Guild>() == null ? "closed" : null);
			// Dawn Knights has id 1 on the GameServer, and the player's status is updated from the
			// join.
			Assert.Equal(1, GlobalDataManager.I.m_Player.status.guildId);

			bar.SendMessage("OnButtonGuild");
			UI_MyGuild mine = Wait(() => UnityEngine.Object.FindObjectOfType<UI_MyGuild>());
			info = mine.GetComponentInChildren<UI_GuildShowInfo>();
			Assert.Equal("Dawn Knights", TitleScreenTests.Get<UILabel>(info, "m_GuildNameLabel").text);
			// The guild had three members before the join, and Player1 makes four.
			Assert.Equal("4/30", TitleScreenTests.Get<UILabel>(info, "m_GuildMemberLabel").text);
			Assert.Contains(info.GetComponentsInChildren<UI_UserGuildListItem>(), m => m.m_userGuildInfo.userInfo.name == "Player1");

			// and leaves it from the edit hub: the guild button again offers to join or make one
			Tap(info, "OnClickGuildEditButton", "m_GuildEditButton");
			// Done answers the leave's confirmation and its completion.
			Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_EditGuild>()), "OnClickLeaveButton", "x");
			Done();
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.guildId);
			bar.SendMessage("OnButtonGuild");
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_NewGuild>());
		});
	}

	/// <summary>
	/// Like Answer(), but for any button of the open dialog.
	/// </summary>
	static void Answer(string button)
	{
		Tap(Wait(OpenDialog), "OnButton", button);
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

	// the confirmation's Yes, the completion's OK: the guild screen closes
	static void Done()
	{
		// Yes on the confirmation sends the request, and OK closes the completion report.
		Answer("Button Yes");
		Answer("Button OK");
		Wait(() => UnityEngine.Object.FindObjectOfType<UI_Guild>() == null ? "closed" : null);
	}

	// the guild button, the player's own guild, its edit hub
	static UI_GuildShowInfo OpenMine(UI_FunctionBarMenu_TW bar)
	{
		bar.SendMessage("OnButtonGuild");
		// The pattern gives null until UI_MyGuild exists, so Wait keeps running frames.
		return Wait(() => UnityEngine.Object.FindObjectOfType<UI_MyGuild>() is UI_MyGuild mine ? mine.GetComponentInChildren<UI_GuildShowInfo>() : null);
	}

	static UI_EditGuild OpenEdit(UI_FunctionBarMenu_TW bar)
	{
		Tap(OpenMine(bar), "OnClickGuildEditButton", "m_GuildEditButton");
		return Wait(() => UnityEngine.Object.FindObjectOfType<UI_EditGuild>());
	}

	static UI_FunctionBarMenu_TW Bar() { return Wait(() => UnityEngine.Object.FindObjectOfType<UI_FunctionBarMenu_TW>()); }

	static string Label(Component owner, string label) { return TitleScreenTests.Get<UILabel>(owner, label).text; }

	[Fact]
	public void PlayerMakesAGuildForItsCostSeesItAsTheirsAndDisbandsIt()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_FunctionBarMenu_TW bar = Bar();
			bar.SendMessage("OnButtonGuild");
			// With no guild, the guild button opens UI_NewGuild, and its create tab shows the
			// form.
			Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_NewGuild>()), "OnClickTabCreateButton", "m_TabCreateButton");
			UI_GuildCreate create = Wait(() => UnityEngine.Object.FindObjectOfType<UI_GuildCreate>());
			Assert.Equal("50", Label(create, "m_CostValueLabel"));
			Tap(create, "OnCreateButton", "x");
			Answer("Button OK");	// no name: refused, nothing sent
			// The name is set through the UIInput, as typing would set it, not on the label.
			TitleScreenTests.Get<UILabel>(create, "m_CreateNameLabel").GetComponent<UIInput>().value = "Cat Club";
			Tap(create, "OnCreateButton", "x");
			Done();
			Assert.Equal(100, GlobalDataManager.I.m_Player.status.crystal);	// 150 less its cost

			UI_GuildShowInfo info = OpenMine(bar);
			Assert.Equal("Cat Club", Label(info, "m_GuildNameLabel"));
			// A new guild has its master as its only member.
			Assert.Equal("1/30", Label(info, "m_GuildMemberLabel"));
			Tap(info, "OnClickGuildEditButton", "m_GuildEditButton");
			Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_EditGuild>()), "OnClickDisbandButton", "x");	// its master disbands it
			Done();
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.guildId);
			bar.SendMessage("OnButtonGuild");
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_NewGuild>());
		});
	}

	[Fact]
	public void MasterEditsTheGuildsTextAndCannotLeaveIt()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_FunctionBarMenu_TW bar = Bar();
			UI_EditGuild edit = OpenEdit(bar);
			Tap(edit, "OnClickLeaveButton", "x");
			Answer("Button OK");	// the master cannot leave: nothing sent
			// The master stays in guild 1.
			Assert.Equal(1, GlobalDataManager.I.m_Player.status.guildId);
			TitleScreenTests.Get<UILabel>(edit, "m_DescriptionLabel").GetComponent<UIInput>().value = "Weekly quests and a chat on Fridays.";
			Tap(edit, "OnEditButton", "x");
			Done();
			Assert.Equal("Weekly quests and a chat on Fridays.", Label(OpenMine(bar), "m_GuildDescriptionLabel"));
		}, "standin-token-0002");
	}

	// the member of that name picked from the edit hub's member list for the action of the button
	static void PickMember(UI_FunctionBarMenu_TW bar, string button, string name)
	{
		UI_EditGuild edit = OpenEdit(bar);
		Tap(edit, button, "x");
		// FirstOrDefault gives null until the member list holds that name, so Wait runs frames
		// until it does.
		UI_UserGuildListItem row = Wait(() => TitleScreenTests.Get<UI_EditGuildMember>(edit, "m_EditMember").GetComponentsInChildren<UI_UserGuildListItem>()
			.FirstOrDefault(r => r.m_userGuildInfo.userInfo.name == name));
		Tap(row, "OnButton", "ButtonBg");
		Done();
	}

	static int RoleOf(UI_GuildShowInfo info, string name)
	{
		// Single fails the test if the name is missing or appears twice.
		return info.GetComponentsInChildren<UI_UserGuildListItem>().Single(r => r.m_userGuildInfo.userInfo.name == name).m_userGuildInfo.guildInfo.role;
	}

	[Fact]
	public void MasterRemovesASubmasterDismissesAMemberAndHandsOnItsPlace()
	{
		MenuScreenTests.OnArea(menu =>
		{
			UI_FunctionBarMenu_TW bar = Bar();
			PickMember(bar, "OnClickAppointSubMasterButton", "Aria");	// Aria, a submaster: removed
			PickMember(bar, "OnClickDismissMembersButton", "Bram");
			UI_GuildShowInfo info = OpenMine(bar);
			Assert.Equal("2/30", Label(info, "m_GuildMemberLabel"));
			Assert.Equal((int)UserGuildInfoModel.UserGuildRole.Member, RoleOf(info, "Aria"));
			// The guild screen is closed so that the next PickMember opens it again from the bar.
			Tap(UnityEngine.Object.FindObjectOfType<UI_Guild>(), "OnButton", "Button Close");

			// Handing on the master's place makes Aria the master and Player2 a plain member.
			PickMember(bar, "OnClickAppointMasterButton", "Aria");
			info = OpenMine(bar);
			Assert.Equal((int)UserGuildInfoModel.UserGuildRole.Master, RoleOf(info, "Aria"));
			Assert.Equal((int)UserGuildInfoModel.UserGuildRole.Member, RoleOf(info, "Player2"));
		}, "standin-token-0002");
	}
}
