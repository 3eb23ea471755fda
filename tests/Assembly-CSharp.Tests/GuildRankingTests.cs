/*
 * Starts a local GameServer on a free port, points the game's managers at it with player2's token,
 * and copies that account's register answer and the default weapons into GlobalDataManager before
 * any screen opens. The guild prefab is then instantiated by hand, and its ranking tab, a guild
 * row and the back button are driven through Tap, which imitates a UIButtonMessage and then runs
 * 30 frames. Every step that waits on the server goes through Wait, which pumps frames for up to
 * 60 seconds and prints the server's log from s_Log if it times out. The finally block removes the
 * network cache and resets the static hooks so that later tests start clean.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The guild ranking (UI_GuildRanking) opened from the player's guild (UI_Guild -> UI_MyGuild's Ranking tab) against the
// server's stand-in on a free port: the guilds ranked by their members' points, one of them shown and back.
public class GuildRankingTests
{
	[Fact]
	public void RankingTabRanksTheGuildsByPointsAndShowsAPickedOne()
	{
		TitleScreenTests.ClearScene();
		// s_Log is static, so it is emptied first; otherwise a timeout would print lines left by
		// an earlier run.
		s_Log.Clear();
		string host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
		using GameServer server = new GameServer(host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		try
		{
			Program.StartCommon(host);
			EngineLoop.RunFrame();
			GlobalDataManager.I.m_Account.token = "standin-token-0002";	// player2, in Dawn Knights
			CheckRegisterModel register = null;
			// The request answers asynchronously and the callback only stores the model; the Wait
			// two lines down pumps frames until it arrives, after which register is read directly.
			NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, r => register = r);
			PlayerModel.Param player = GlobalDataManager.I.m_Player;	// the account as the start keeps it (the icons take its deck)
			player.info = Wait(() => register).result.userInfo;
			player.status = register.result.userStatus;
			player.addParameter = register.result.addParameter;
			player.SetStockCards(register.result.cards);
			player.stockWeapons = register.result.weapons;
			player.SetDecks(register.result.decks);
			player.RefreshDecks();
			DefaultWeaponModel weapons = null;
			NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, r => weapons = r);
			GlobalDataManager.I.m_Environment.defaultWeapons = Wait(() => weapons).result;
			// the Area's function bar's guild button (UI_FunctionBarMenu_TW.OnButtonGuild)
			GameObject guild = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Guild")) as GameObject;
			guild.transform.parent = UIManager.I.SystemGUICamera.transform;
			Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_MyGuild>()), "OnClickTabRankingButton");
			// Returns null until exactly three member rows exist, so Wait keeps running frames;
			// only then is the ranking screen taken.
			UI_GuildRanking ranking = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_UserGuildListItem>().Length == 3 ? UnityEngine.Object.FindObjectOfType<UI_GuildRanking>() : null);
			UI_UserGuildListItem me = UnityEngine.Object.FindObjectsOfType<UI_UserGuildListItem>().Single(i => i.m_userGuildInfo.userInfo.id == 100002);
			Assert.Equal("1", Label(me, "m_RankingLabel"));	// the guild's members by their points: player2 first
			Assert.Equal("pl_nquest_green", TitleScreenTests.Get<UISprite>(me, "m_ButtonBg").spriteName);
			Assert.Equal("3200/5000", Label(ranking, "m_NextTotalPointLabel"));

			Tap(ranking, "OnClickGuildButton");
			// Rows are ordered by the rank label's text, a string order that matches numeric order
			// for the single-digit ranks 1 to 3 here.
			string[] rows = UnityEngine.Object.FindObjectsOfType<UI_GuildRankingListItem>().OrderBy(i => Label(i, "m_RankingLabel"))
				.Select(i => Label(i, "m_RankingLabel") + " " + Label(i, "m_NameLabel") + " " + Label(i, "m_BpLabel")).ToArray();
			Assert.Equal(new[] { "1 Silver Wolves 9,800", "2 Dawn Knights 5,400", "3 Moon Garden 600" }, rows);

			Tap(UnityEngine.Object.FindObjectsOfType<UI_GuildRankingListItem>().Single(i => i.m_guildInfo.name == "Silver Wolves"), "OnButton");
			UI_GuildShowInfo shown = Wait(() => TitleScreenTests.Get<UI_GuildShowInfo>(ranking, "m_GuildShowInfo"));
			Assert.Equal("Silver Wolves", Label(shown, "m_GuildNameLabel"));
			Assert.False(TitleScreenTests.Get<GameObject>(ranking, "m_RankingObj").activeSelf);
			Tap(shown, "OnBackButton");
			Assert.True(TitleScreenTests.Get<GameObject>(ranking, "m_RankingObj").activeSelf);
		}
		finally
		{
			if (System.IO.Directory.Exists(NetworkManager.CacheDirectory)) System.IO.Directory.Delete(NetworkManager.CacheDirectory, true);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	/// <summary>
	/// Every access locks the list, since the server's callback adds to it while Wait may read it.
	/// </summary>
	static readonly System.Collections.Generic.List<string> s_Log = new System.Collections.Generic.List<string>();
	static string Label(object screen, string field) { return TitleScreenTests.Get<UILabel>(screen, field).text; }

	static T Wait<T>(Func<T> found) where T : class
	{
		T t = null;
		// found() runs in the loop condition, so a result that is already present returns before
		// any frame; otherwise each pass runs one frame and sleeps 2 ms.
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && (t = found()) == null; )
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		// Each logged line is cut to its first 150 characters before printing.
		if (t == null) lock (s_Log) Console.WriteLine("sent: " + string.Join("\n", s_Log.Select(l => l.Length > 150 ? l.Substring(0, 150) : l)));
		Assert.NotNull(t);
		return t;
	}

	// what the prefab's UIButtonMessage sends on a tap: the handler gets the tapped object
	static void Tap(Component screen, string method)
	{
		// The handler receives this new child object as the tapped one, named after the method.
		GameObject tapped = new GameObject(method);
		tapped.transform.parent = screen.transform;
		screen.SendMessage(method, tapped);
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}
}
