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
		m_Game.Data.m_Player = JSONSerializer.Deserialize<PlayerModel.Param>("{\"status\":{\"crystal\":500}}");
	}

	public void Dispose()
	{
		GuildInfoHelper.m_CountryInfoList = null;
		GuildInfoHelper.m_CountryDefaultValue = 1;
		m_Game.Dispose();
	}

	static T Get<T>(object o, string field)
	{
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	// a button of the page, as NGUI calls it
	static void Press(object page, string handler)
	{
		page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null });
	}

	UI_GuildCreate OpenCreatePage()
	{
		GuildShowMyGuildModel my = JSONSerializer.Deserialize<GuildShowMyGuildModel>("{\"result\":{\"jewelNumForCreate\":300,"
			+ "\"countryDefaultValue\":81,\"countryInfoList\":[{\"id\":1,\"name\":\"USA\"},{\"id\":81,\"name\":\"日本\"}]}}");
		GuildInfoHelper.m_CountryInfoList = my.result.countryInfoList;	// as UI_Guild keeps them from the answer
		GuildInfoHelper.m_CountryDefaultValue = my.result.countryDefaultValue;
		UI_GuildCreate page = m_Game.Screen<UI_GuildCreate>();
		OutGameFixture.Set(page, "m_GuildFlag", m_Game.Screen<UI_GuildFlag>());
		page.Open(my.result);
		return page;
	}

	[Fact]
	public void CreatePageOpensWithDefaultsAndSendsOnConfirm()
	{
		UI_GuildCreate page = OpenCreatePage();
		Assert.Equal("300", Get<UILabel>(page, "m_CostValueLabel").text);
		Assert.Equal("GUILD_ACCEPTTYPE_PUBLIC", Get<UILabel>(page, "m_AcceptTypeLabel").text);
		Assert.Equal("1", Get<UILabel>(page, "m_NeedRankLabel").text);
		Assert.Equal("日本", Get<UILabel>(page, "m_CountryLabel").text);
		UI_GuildFlag flag = Get<UI_GuildFlag>(page, "m_GuildFlag");
		Assert.Equal("flag_design_1", Get<UISprite>(flag, "m_DesignImage").spriteName);
		Assert.Equal(GuildInfoHelper.GetFlagColor(1), Get<UISprite>(flag, "m_DesignImage").color);

		Get<UILabel>(page, "m_CreateNameLabel").text = " 猫の集会所 ";
		Press(page, "OnCreateButton");
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);
		Assert.Equal("GUILD_CREATE_CONFIRM", m_Game.Shown.body);

		m_Game.Shown.onComplete(Dialog.Result.Yes);	// the request goes out; no server answers
		EngineLoop.RunFrames(2);
		Assert.Equal(2, m_Game.Shown.count);
		Assert.StartsWith("ERR_COMUNICATION", m_Game.Shown.body);
		Assert.False(m_Game.Common.FrontalCollider);
	}

	[Fact]
	public void CreateButtonChecksTheInputsFirst()
	{
		UI_GuildCreate page = OpenCreatePage();
		UILabel name = Get<UILabel>(page, "m_CreateNameLabel");
		UILabel description = Get<UILabel>(page, "m_CreateDescriptionLabel");

		name.text = "   ";
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_NAME_INPUT_ERROR_EMPTY", m_Game.Shown.body);
		Assert.Equal(Dialog.Type.OK, m_Game.Shown.type);

		name.text = new string('a', 16);
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_NAME_INPUT_ERROR", m_Game.Shown.body);

		name.text = new string('a', 15);
		description.text = new string('b', 101);
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_DESCRIPTION_INPUT_ERROR", m_Game.Shown.body);

		description.text = new string('b', 100);
		Get<UILabel>(page, "m_NeedRankLabel").text = "x";
		Press(page, "OnCreateButton");
		Assert.Equal("GUILD_NEED_RANK_INPUT_ERROR", m_Game.Shown.body);

		// the accept type goes round: Public < Approve < Private
		Press(page, "OnAcceptTypePrevButton");
		Assert.Equal("GUILD_ACCEPTTYPE_PRIVATE", Get<UILabel>(page, "m_AcceptTypeLabel").text);
		Press(page, "OnAcceptTypeNextButton");
		Press(page, "OnAcceptTypeNextButton");
		Assert.Equal("GUILD_ACCEPTTYPE_APPROVE", Get<UILabel>(page, "m_AcceptTypeLabel").text);
	}

	[Fact]
	public void GuildScreenThatCannotReachTheServerOffersRetry()
	{
		UI_Guild guild = m_Game.Screen<UI_Guild>();
		guild.transform.parent = m_Game.Make<UIPanel>().transform;	// not on a board: it asks for the player's guild
		EngineLoop.RunFrames(3);
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);
		Assert.StartsWith("ERR_COMUNICATION", m_Game.Shown.body);
		Assert.False(m_Game.Common.FrontalCollider);

		m_Game.Shown.onComplete(Dialog.Result.Yes);
		EngineLoop.RunFrames(3);
		Assert.Equal(2, m_Game.Shown.count);
	}
}

// The guild button of the Area's function bar as player 1 (in no guild) uses it against the server stand-in: the guild list,
// a search the game refuses and one it sends, a guild joined, and the button again showing that guild as the player's.
public class GuildJoinTests
{
	static void Answer()
	{
		Tap(Wait(OpenDialog), "OnButton", "Button OK");
		Wait(() => OpenDialog() == null ? "closed" : null);
	}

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
			Assert.Equal(1, GlobalDataManager.I.m_Player.status.guildId);

			bar.SendMessage("OnButtonGuild");
			UI_MyGuild mine = Wait(() => UnityEngine.Object.FindObjectOfType<UI_MyGuild>());
			info = mine.GetComponentInChildren<UI_GuildShowInfo>();
			Assert.Equal("Dawn Knights", TitleScreenTests.Get<UILabel>(info, "m_GuildNameLabel").text);
			Assert.Equal("4/30", TitleScreenTests.Get<UILabel>(info, "m_GuildMemberLabel").text);
			Assert.Contains(info.GetComponentsInChildren<UI_UserGuildListItem>(), m => m.m_userGuildInfo.userInfo.name == "Player1");
		});
	}
}
