using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The guild skill tree (the guild's perks), opened the way the game opens it: the Area's function bar, the player's guild,
// its perks button; against the server's stand-in (stubs/GameServer) on a free port with player2, who is in a guild.
public class GuildSkillTreeTests
{
	[Fact]
	public void PerksTreeLearnsANodeForItsRunesAndClosesToTheArea()
	{
		TitleScreenTests.ClearScene();
		int port = CoopRelayTests.FreePort();
		string host = "http://127.0.0.1:" + port + "/";
		using GameServer server = new GameServer(host, s => { }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		try
		{
			Program.StartCommon(host);
			EngineLoop.RunFrame();
			// the device holds player2's token; the register check's answer and the start's downloads as the start keeps them
			GlobalDataManager.I.m_Account.token = "standin-token-0002";
			CheckRegisterModel register = null;
			NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, r => register = r);
			Wait(() => register);
			PlayerModel.Param player = GlobalDataManager.I.m_Player;
			player.info = register.result.userInfo;
			player.status = register.result.userStatus;
			player.stockItems = register.result.items;
			player.SetStockCards(register.result.cards);
			player.stockWeapons = register.result.weapons;
			player.SetDecks(register.result.decks);
			player.RefreshDecks();
			bool loaded = false;
			ResourceManager.I.LoadAsyncRequest(new List<string> { AssetModel.List.BulkDownload.GetStartupAssetPath(), AssetModel.Sound.GetUnionAssetPath() },
				GlobalDataManager.I, a => loaded = true);
			Wait(() => loaded);
			bool weapons = false;
			NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, r => { GlobalDataManager.I.m_Environment.defaultWeapons = r.result; weapons = true; });
			Wait(() => weapons);
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);

			Wait(() => UnityEngine.Object.FindObjectOfType<UI_FunctionBarMenu_TW>()).SendMessage("OnButtonGuild");	// the bar's guild button
			UI_GuildShowInfo info = Wait(() => UnityEngine.Object.FindObjectOfType<UI_GuildShowInfo>() is UI_GuildShowInfo i && TitleScreenTests.Get<UIButton>(i, "m_GuildPerksButton").isEnabled ? i : null);
			Tap(info, "OnClickGuildPerksButton");
			UI_GuildSkillTree tree = Wait(() => OutGameManager.I.m_GuildSkillTree is UI_GuildSkillTree t && t.m_GuildSkillTreeItems.Count == 5 ? t : null);
			Assert.Equal("Dawn Knights", TitleScreenTests.Get<UILabel>(tree.m_Menu, "m_GuildNameLabel").text);
			Func<int, UI_GuildSkillTreeItem> node = no => tree.m_GuildSkillTreeItems.First(i => i.m_Skill.no == no);
			UIButton learn = TitleScreenTests.Get<UIButton>(tree.m_Menu, "m_LearnButton");

			Tap(node(5), "OnButton");	// Gold Bonus: the Soul Bonus before it not learned
			Assert.Equal("Rune Stone x1\nFire Rune x1\n", TitleScreenTests.Get<UILabel>(tree.m_Menu, "m_CostLabel").text);
			Assert.False(learn.isEnabled);
			Tap(node(1), "OnButton");	// ATK Up for a Rune Stone
			Assert.True(learn.isEnabled);
			Tap(tree.m_Menu, "OnClickLearn");
			Wait(() => node(1).m_Skill.IsLearned());
			EngineLoop.RunFrame();	// the gems read it in their Update, the frame after the answer
			Assert.Equal(2, player.stockItems.First(i => i.iId == 2).num);	// of 3
			Assert.Equal(3f, player.guildAddParam.atk);
			Assert.False(learn.isEnabled);
			Assert.True(node(1).openLight.activeSelf);	// the learned gem lights up
			Assert.False(node(5).openLight.activeSelf);

			Tap(tree.m_Menu, "OnClickClose");
			Wait(() => OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area && OutGameManager.I.CurrentGroup is UI_Area);
			Assert.True(OutGameManager.I.m_GuildSkillTree == null);	// destroyed
			Assert.True(info.gameObject.activeInHierarchy);	// the guild's page back over the Area

			Tap(info, "OnClickGuildPerksButton");	// opened again: the guild keeps what it learned
			tree = Wait(() => OutGameManager.I.m_GuildSkillTree is UI_GuildSkillTree t && t.m_GuildSkillTreeItems.Count == 5 ? t : null);
			Assert.True(tree.m_GuildSkillTreeItems.First(i => i.m_Skill.no == 1).m_Skill.IsLearned());
		}
		finally
		{
			GuildInfoHelper.m_CountryInfoList = null;
			GuildInfoHelper.m_CountryDefaultValue = 1;
			if (System.IO.Directory.Exists(NetworkManager.CacheDirectory)) System.IO.Directory.Delete(NetworkManager.CacheDirectory, true);
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	static T Wait<T>(Func<T> found) where T : class
	{
		T t = null;
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && (t = found()) == null; )	// at most 60 s of a busy machine
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		Assert.NotNull(t);
		return t;
	}

	static void Wait(Func<bool> done) { Wait(() => done() ? "" : null); }

	// what the prefab's UIButtonMessage sends on a tap: the handler gets the tapped object
	static void Tap(Component screen, string method)
	{
		GameObject tapped = new GameObject("x");
		tapped.transform.parent = screen.transform;
		screen.SendMessage(method, tapped);
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}
}
