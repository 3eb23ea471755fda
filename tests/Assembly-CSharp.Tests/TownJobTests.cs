using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// Town from the start's Common managers against the server stand-in: TownManager built from Town/Prefabs/TownManager reads the
// masters and city/info; a level-up through the game's own request changes the account, read back by the next city/info; the
// screens the Town opens: the museum overlay buys a story, the trading card album shows a card, seen from then on.
public class TownJobTests : IDisposable
{
	readonly GameServer m_Server;
	readonly string m_Device = Path.Combine(Path.GetTempPath(), "town-job-" + Guid.NewGuid().ToString("N"));
	readonly string m_OldDevice = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");

	public TownJobTests()
	{
		int port = CoopRelayTests.FreePort();
		string host = "http://127.0.0.1:" + port + "/";
		m_Server = new GameServer(host, s => { }) { RelayPort = CoopRelayTests.FreePort() };
		m_Server.Start();
		Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", m_Device);	// a device of its own: no asset cache of another run

		TitleScreenTests.ClearScene();
		Program.StartCommon();
		foreach (string name in new[] { "APP_HOST", "IMG_HOST" }) typeof(NetworkManager).GetProperty(name).SetValue(null, host);
		EngineLoop.RunFrame();
		GlobalDataManager.I.m_PassiveSkillGroupMaster.initilaized = true;
		GlobalDataManager.I.m_RaceNameMaster.initilaized = true;
		Cookie.setCookieToken("standin-token-0001");	// the account of Accounts.json, as the login leaves it
		CheckRegisterModel login = null;
		NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, ret => login = ret);
		Until(() => login != null);
		GlobalDataManager.I.m_Player.info = login.result.userInfo;
		GlobalDataManager.I.m_Player.status = login.result.userStatus;
		GlobalDataManager.I.m_Player.SetStockCards(login.result.cards);
		GlobalDataManager.I.m_Player.stockWeapons = login.result.weapons;
		GlobalDataManager.I.m_Player.stockItems = login.result.items;
		DefaultWeaponModel weapons = null;
		NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, ret => weapons = ret);
		Until(() => weapons != null);
		GlobalDataManager.I.m_Environment.defaultWeapons = weapons.result;
		GlobalDataManager.I.m_Player.SetDecks(login.result.decks);
		GlobalDataManager.I.m_Player.RefreshDecks();	// as the Title does with the default weapons
		bool loaded = false;	// the sound effects' bundle, as the startup download keeps it
		ResourceManager.I.LoadAsyncRequest(new System.Collections.Generic.List<string> { AssetModel.Sound.GetUnionAssetPath() }, GlobalDataManager.I, a => loaded = true);
		Until(() => loaded);
	}

	public void Dispose()
	{
		TitleScreenTests.ClearScene();
		Application.sceneLoader = null;
		Resources.prefabBuilder = null;
		Cookie.setCookieToken(null);
		m_Server.Dispose();
		Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", m_OldDevice);
		if (Directory.Exists(m_Device)) Directory.Delete(m_Device, true);
	}

	// frames until `done` (the requests answer on other threads), at most 90 s of a busy machine (the Town sets itself up in some 20 s)
	static void Until(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 90)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(done());
	}

	static bool TownUp()
	{
		return TownManager.IsValid() && TownManager.I.Data != null && TownManager.I.Buildings.Count > 0 && TownManager.I.State.CurrentState != null
			&& !TownManager.I.IsSetupASync;	// its buildings and citizens all set up
	}

	[Fact]
	public void TownOpensWithTheAccountsTownAndALevelUpIsReadBack()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
		Until(TownUp);
		Assert.Equal(40, GlobalDataManager.I.townMaster.fieldXMax);	// Data/TownMaster_v2.bytes
		Assert.NotNull(GlobalDataManager.I.m_TribeMaster);			// Data/TribeMaster.json
		Building inn = TownManager.I.Buildings.Single(b => b.Info.ubId == 2);
		Assert.Equal("宿屋", inn.Data.name);
		Assert.Equal(1, inn.Level);
		int money = GlobalDataManager.I.m_Player.status.money;

		TownManager.I.RequestServerLevelupBuilding(inn.Info, null);	// level 2 has no build time: city/levelupandcomplete
		Until(() => GlobalDataManager.I.m_Player.status.money == money - 300 && inn.Level == 2);

		TownManager.I.UpdateTownInfo();	// city/info again: the account keeps the level
		Until(() => TownManager.I.Data.userCityBuildingArr.Single(b => b.ubId == 2).bLevel == 2 && !ReferenceEquals(TownManager.I.Data.userCityBuildingArr.Single(b => b.ubId == 2), inn.Info));
	}

	[Fact]
	public void InnLevelledUpAtOnceStandsBuiltAndOffersItsNextLevel()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
		Until(TownUp);
		Building inn = TownManager.I.Buildings.Single(b => b.Info.ubId == 2);
		TownManager.I.RequestServerLevelupBuilding(inn.Info, null);	// city/levelupandcomplete, its effect, then the new level
		Until(() => inn.Level == 2);
		Assert.False(inn.IsConstruction());	// built: not left "under construction"

		TownManager.I.SelectBuilding(inn);	// the player's touch on it: its menu
		GameObject[] buttons = (GameObject[])typeof(BuildingMenu).GetField("allButtonArray", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TownManager.I.BuildingMenu);
		Assert.True(buttons[(int)BuildingMenu.BUTTON_INDEX.LEVEL_UP].activeSelf);	// level 3 offered
		Assert.False(buttons[(int)BuildingMenu.BUTTON_INDEX.COMPLETE].activeSelf);
		Assert.False(buttons[(int)BuildingMenu.BUTTON_INDEX.CANCEL].activeSelf);
	}

	// what a player's tap on an object of the screen sends (the prefab's UIButtonMessage)
	static void Tap(Component screen, string method, string button = "x")
	{
		GameObject pressed = new GameObject(button);
		pressed.transform.parent = screen.transform;
		screen.gameObject.SendMessage(method, pressed);
		EngineLoop.RunFrames(5);
	}

	static T Open<T>(Func<T, bool> which = null) where T : Component
	{
		T found = null;
		Until(() => (found = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => which == null || which(c))) != null);
		return found;
	}

	[Fact]
	public void MuseumOverlayBuysAStoryWithTheAccountsMoney()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
		Until(TownUp);
		int money = GlobalDataManager.I.m_Player.status.money;
		TownManager.I.OpenMuseumUI();
		Tap(Open<UI_MuseumStoryViewerCategoryListItem>(), "OnButton");	// the last category: the areas' stories
		Tap(Open<UI_MuseumStoryViewerEventListItem>(), "OnButton");
		Tap(Open<UI_MuseumStoryViewerTalkListItem>(i => i.LabelQuestTitle.text == "第1話"), "OnButton");
		Tap(Open<UI_MuseumStoryViewerTalkBuy>(), "OnClickAction");
		UI_Dialog confirm = UIManager.I.CommonUI.CurrentDialog;
		confirm.OnButton(new GameObject("Button Yes"));	// the purchase confirmed
		Until(() => !UIManager.I.CommonUI.IsOpenDialog());
		Until(() => UIManager.I.CommonUI.IsOpenDialog());	// the purchase's end
		UIManager.I.CommonUI.CurrentDialog.OnButton(new GameObject("Button OK"));	// bought
		Until(() => GlobalDataManager.I.m_Player.status.money == money - 200);
		Until(() => UnityEngine.Object.FindObjectsOfType<UI_MuseumStoryViewerTalkListItem>().Any(i => i.LabelQuestTitle.text == "第2話"));	// the next one to buy
	}

	[Fact]
	public void TradingCardAlbumShowsACardAndMarksItSeen()
	{
		UI_TradingCardAlbum.isFromTown = true;	// as TownManager.OpenTradingCardAlbumUI opens it
		SceneManager.ChangeOutGame(OutGameManager.Scene.TradingCardAlbum);
		UI_TradingCardAlbumIcon icon = Open<UI_TradingCardAlbumIcon>(i => i.GetInfo() != null && i.GetInfo().id == 1);
		Assert.False(icon.GetInfo().IsLock());
		Assert.True(icon.GetInfo().IsNew());
		Until(() => UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.name == "m_PageLabel" && !string.IsNullOrEmpty(l.text)));	// set up to its end
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<UI_TradingCardAlbumIcon>().Length);	// the first opening: all three (the new card's icon too)
		Tap(icon, "OnButton");	// the card's detail
		Until(() => !UIManager.I.CommonUI.FrontalCollider);
		OutGameManager.I.ChangeScene(OutGameManager.Scene.TradingCardAlbum);	// the album again: the card is seen now
		Until(() => UnityEngine.Object.FindObjectsOfType<UI_TradingCardAlbumIcon>().Any(i => i.GetInfo() != null && i.GetInfo().id == 1 && !i.GetInfo().IsNew()));
	}

	[Fact]
	public void CitizenAwakensForItsItemsAndTheEvolutionScreenShowsIt()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
		Until(TownUp);
		TownManager.I.OpenTownEvolMenu();	// the heart tree's balloon: city/evolveidlist
		Tap(Open<TownEvolMenuItem>(), "OnClickAwake");	// city/evolvecost
		Tap(Open<UI_GiftMenu>(), "OnButtonOK");	// city/evolution, then the CharaEvolu screen (deck/usercarddetail)
		Open<UI_CharaEvolu>();
		Assert.Equal(1, (int)GlobalDataManager.I.m_Player.stockCards.Single(c => c.ucId == "1000012").evolveStep);
		Assert.Equal(2, GlobalDataManager.I.m_Player.stockItems.Single(i => i.iId == 1).num);	// 5 potions less the 3 it cost
		OutGameManager.I.ChangeScene(OutGameManager.Scene.Town);	// the screen's tap: the Town again, the card's talk, then its end dialog
		Tap(Open<UI_Talk>(t => t.GetComponentsInChildren<UILabel>().Any(l => l.text.EndsWith("I feel a new strength."))), "OnButton", "Sprite Window BG");
		Until(() => TownManager.IsValid() && UIManager.I.CommonUI.IsOpenDialog());
		UIManager.I.CommonUI.CurrentDialog.OnButton(new GameObject("Button OK"));
		Until(() => !TownManager.I.IsEvolu);
	}

	[Fact]
	public void ExploreListsTheOffersAndOpensThePartyForOne()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);	// as the Area menu's offer button opens it
		UI_ExploreTopButton top = Open<UI_ExploreTopButton>(b => b.m_ListData != null);	// explore/list2
		UI_ExploreMenu menu = Open<UI_ExploreMenu>();
		menu.gameObject.SendMessage("OnButton", top.gameObject);
		UI_ExploreListItem herbs = Open<UI_ExploreListItem>(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "薬草探し"));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UI_ExploreListItem>().Length);
		herbs.OnButton();	// the party for it: the offer's requester shown
		Until(() => menu.GetComponentsInChildren<UILabel>().Any(l => l.text == "by村の薬師"));
		Assert.False(menu.GetComponentsInChildren<UIButton>(true).Single(b => b.name == "Button (btn_challenge) Deck").isEnabled);	// an empty party: no challenge
	}

	[Fact]
	public void ExploreCalledBackFreesTheParty()
	{
		ExploreStartModel started = null;	// a party out on the herbs, as the challenge sends it
		NetworkManager.I.Request<ExploreStartSendParam, ExploreStartModel>(ExploreStartModel.URL, new ExploreStartSendParam { dn = 100, exId = 101, ueid0 = "3000011" }, ret => started = ret);
		Until(() => started != null);
		SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
		UI_ExploreTopButton top = Open<UI_ExploreTopButton>(b => b.m_ListData != null);
		UI_ExploreMenu menu = Open<UI_ExploreMenu>();
		menu.gameObject.SendMessage("OnButton", top.gameObject);
		Open<UI_ExploreListItem>(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "薬草探し")).OnButton();
		UILabel progress = menu.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "m_LabelProgressNum");
		Until(() => progress.text == "1/3");
		Tap(menu, "OnButton", "Button (btn_retire) Deck");	// the confirm's Yes: explore/cancel, then its end dialog
		Until(() => UIManager.I.CommonUI.IsOpenDialog());
		UIManager.I.CommonUI.CurrentDialog.OnButton(new GameObject("Button Yes"));
		Until(() => progress.text == "0/3" && UIManager.I.CommonUI.IsOpenDialog());
		Assert.False(menu.GetComponentsInChildren<UIButton>(true).Single(b => b.name == "m_ButtonRetire").gameObject.activeSelf);
	}
}
