using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The Area map's opening sequence and the Area's own requests, as player 3 (the account with a login bonus, the Event Square
// and the rewards the register check hands over) reaches them from the start, against the server's stand-in on a free port:
// the daily bonus's roulette, the event board and tower, the series events, the random drop rewards and the weapon enhancement.
// Player 3 logs in once for the class (the day's roulette spun there); each test starts from the Area map and checks what it
// changes against the value before it (the tests share the account).
public class AreaSequenceTests : IClassFixture<AreaSequenceTests.Player3>
{
	// the server's stand-in on a free port, its requests logged; player 3 logged in through the Title, the day's roulette spun
	// to its hit and its reward dialog closed; the device's saves and downloads removed after
	public sealed class Player3 : IDisposable
	{
		/// <summary>
		/// The server runs for the whole class; Dispose stops it.
		/// </summary>
		readonly GameServer m_Server;
		public readonly string Reward;	// the roulette's reward, as its dialog showed it

		public Player3()
		{
			TitleScreenTests.ClearScene();
			SaveData.DeleteKey(SaveData.Key.Account);	// a device of no account: the saves an earlier test left (its bonus clock) gone
			PlayerPrefs.DeleteAll();
			// Two separate free ports are taken, one for the API host and one for the relay.
			string host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
			// Sent and Count read the request log under the same lock.
			m_Server = new GameServer(host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
			m_Server.Start();
			try
			{
				Program.StartCommon(host);
				EngineLoop.RunFrame();
				Login();
				UI_RouletteRewardDialog reward = CloseRoulette();
				Reward = TitleScreenTests.Get<UILabel>(reward, "m_RewardLabel").text;
			}
			catch
			{
				Dispose();	// xunit disposes no fixture whose constructor threw
				throw;
			}
		}

		public void Dispose()
		{
			// Directory.Delete throws on a missing directory, so the delete only runs when one is
			// there.
			if (System.IO.Directory.Exists(NetworkManager.CacheDirectory)) System.IO.Directory.Delete(NetworkManager.CacheDirectory, true);
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			// These hooks are static; left set, they would carry into the next test class.
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
			m_Server.Dispose();
		}
	}

	readonly Player3 m_Player;

	public AreaSequenceTests(Player3 player) { m_Player = player; }

	[Fact]
	public void DailyBonusRouletteShowsTheDaysRewardWhichWaitsInThePresentsAndComesOnceADay()
	{
		// The fixture read this once when it logged in, before any test ran.
		Assert.Equal("Crystal x20", m_Player.Reward);	// the section the server hit
		Map();
		Tap(OutGameManager.I.Menu, "OnButtonPresent", "Button Present");
		UI_Present box = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Present>());
		Wait(() => box.GetComponentsInChildren<UI_PresentListItem>().Any(p => TitleScreenTests.Get<UILabel>(p, "m_LabelTitle").text == "Crystal x20") ? box : null);

		// the Area opened again after the device's hour: asked again, the day's bonus is given already
		GlobalDataManager.I.m_CommonSaveData.ResetLoginBonusClock();
		// The request count is taken first so the wait below sees this opening's request and not
		// an earlier one.
		int asked = Count("ajax/user/loginbonus");
		Map();
		Wait(() => Count("ajax/user/loginbonus") > asked);
		// The roulette gets 120 frames to show before the check that none is active.
		for (int i = 0; i < 120; i++) EngineLoop.RunFrame();
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UI_Roulette>(), r => r.m_Root.activeInHierarchy);
	}

	[Fact]
	public void EventBoardPostsItsNextQuestsForTheirGoldUntilTheGoldRunsShort()
	{
		UI_Area area = EventSquare();
		// The gold is read first because the tests share the account and its gold depends on
		// earlier tests.
		int gold = GlobalDataManager.I.m_Player.status.gold;
		Tap(Location(area, "Bounty Board"), "OnButton", "m_UITexture");
		Wait(() => Quests(area).SequenceEqual(new[] { "Bounty: Slimes", "Bounty: Bridge" }));

		GameObject update = Wait(() => GameObject.Find("UI_EventBoardQuestListUpdateButton(Clone)"));	// made once the location is shown
		area.SendMessage("OnButton", update);
		UI_EventBoardQuestMenu reset = Wait(() => UnityEngine.Object.FindObjectOfType<UI_EventBoardQuestMenu>());
		Assert.Equal("1,500", Base<UILabel>(reset, "m_ResetCostText").text);
		Tap(reset, "OnButton", "Button OK");
		Answer("Button OK");	// the board's "posted" text
		// Gold drops by exactly the 1,500 the menu showed.
		Wait(() => Quests(area).SequenceEqual(new[] { "Bounty: Wolf" }) && GlobalDataManager.I.m_Player.status.gold == gold - 1500);

		// less than 1,500 gold left: the game's own check refuses the next reset, nothing is sent
		area.SendMessage("OnButton", update);
		// The menu from the first reset may still be there but inactive, so only an active one is
		// taken.
		reset = Wait(() => UnityEngine.Object.FindObjectOfType<UI_EventBoardQuestMenu>() is UI_EventBoardQuestMenu m && m.gameObject.activeSelf ? m : null);
		Assert.False(Base<GameObject>(reset, "m_ButtonOkNormal").activeSelf);
		Tap(reset, "OnButton", "Button OK Disable");
		Answer("Button OK");
		Tap(reset, "OnButton", "Button NO");
		// Only the first reset reached the server.
		Assert.Equal(1, Count("ajax/event-board/reset-seed"));
	}

	[Fact]
	public void EventTowerListsItsFloorsOnTheTower()
	{
		UI_Area area = EventSquare();
		Tap(Location(area, "Trial Tower"), "OnButton", "m_UITexture");
		UI_EventTower tower = Wait(() => UnityEngine.Object.FindObjectOfType<UI_EventTower>());
		Wait(() => tower.GetComponentsInChildren<UI_QuestListItem>().Select(q => q.m_Quest.name).SequenceEqual(new[] { "Tower Floor 1", "Tower Floor 2" }));
	}

	// the tower's Multi (its help dialog) after a floor was picked: the co-op deck with its buttons (the Area stays: the deck hides
	// only its location name's panel), a room of the floor made (room/create), shown with its number and its member, and left
	[Fact]
	public void EventTowersMultiMakesARoomOfTheFloorShownWithItsMemberAndLeavesIt()
	{
		UI_Area area = EventSquare();
		Tap(Location(area, "Trial Tower"), "OnButton", "m_UITexture");
		UI_EventTower tower = Wait(() => UnityEngine.Object.FindObjectOfType<UI_EventTower>());
		// The floor is tapped only once its assets are loaded.
		UI_QuestListItem floor = Wait(() => tower.GetComponentsInChildren<UI_QuestListItem>().FirstOrDefault(q => q.m_Quest.name == "Tower Floor 1" && TitleScreenTests.Get<bool>(q, "m_IsAssetLoadCompleted")));
		Tap(floor, "OnButton", "m_ButtonBG");
		Tap(area, "OnButton", "Button (btn_back) Friend");
		Tap(tower, "OnButtonHelp", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_EventTowerDialog>()), "OnButtonMulti", "x");
		UI_EventTowerCoopButtons coop = Wait(() => UnityEngine.Object.FindObjectOfType<UI_EventTowerCoopButtons>() is UI_EventTowerCoopButtons b && b.gameObject.activeInHierarchy ? b : null);

		Tap(coop, "OnButtonCreateRoom", "x");
		UI_Area.CoopInfo room = area.m_CoopInfo;
		// The room's number on the deck must match the lobby the server returned.
		Wait(() => Sent("ajax/room/create", "\"questId\":1001") && CoopManager.I.RoomInfo?.userLobby is RoomModel.UserLobby lobby
			&& room.partyNumberLabel.text == lobby.partyNumber && room.decideButton.gameObject.activeInHierarchy);
		Assert.Contains(room.partySlotObjects[0].GetComponentsInChildren<UILabel>(), l => l.text == "Player3" && l.gameObject.activeInHierarchy);

		Tap(area, "OnButton", "Button (btn_coop_no)");
		// Exactly one leave request goes out, and the deck's buttons come back.
		Wait(() => Count("ajax/room/leave") == 1 && !room.decideButton.gameObject.activeInHierarchy && coop.gameObject.activeInHierarchy);
	}

	[Fact]
	public void SeriesEventsPageLeadsToTheAreaItNames()
	{
		EventSquare();
		UI_SeriesEventButton entry = Wait(() => UnityEngine.Object.FindObjectOfType<UI_SeriesEventButton>());
		// The count is taken before the tap so that only the page's own quest list request
		// satisfies the wait.
		int listed = Count("ajax/quest/list");
		Tap(entry, "OnButton", "x");
		UI_SeriesEventMenuItemEvent[] pages = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_SeriesEventMenuItemEvent>() is var p && p.Length == 2 ? p : null);
		Tap(pages[0], "OnButton", "x");
		Wait(() => Count("ajax/quest/list") > listed && Sent("ajax/quest/list", "\"aid\":1"));
		// Area 1 shows 3 locations, the same count Map waits for.
		UI_Area area = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Area>() is UI_Area a && TitleScreenTests.Get<List<UI_AreaLocation>>(a, "m_AreaLocations").Count == 3 ? a : null);
		Assert.Equal(1, GlobalDataManager.I.m_CurrentArea.areaId);
	}

	[Fact]
	public void AreaStoriesAreListedFromTheWorldMapsAreaInfo()
	{
		Map();
		OutGameManager.I.ChangeScene(OutGameManager.Scene.RuneDriver);	// the Area menu's world button
		UI_RuneDriverAreaSelectItem flowers = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_RuneDriverAreaSelectItem>().FirstOrDefault(i => TitleScreenTests.Get<AreaModel.Param>(i, "m_areaInfo").areaId == 1));
		Tap(flowers, "OnButton", "BG");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_RuneDriverAreaInfoView>()), "OnButton", "Button Story");
		Wait(() => Sent("ajax/area/talklist", "\"aid\":1"));
		UI_RuneDriverStoryListView stories = Wait(() => UnityEngine.Object.FindObjectOfType<UI_RuneDriverStoryListView>());
		Wait(() => stories.GetComponentsInChildren<UI_QuestListTalkItem>().Select(t => TitleScreenTests.Get<UILabel>(t, "m_LabelName").text).SequenceEqual(new[] { "Arrival", "The Old Bridge" }));
	}

	[Fact]
	public void TripsCompletionRewardGoesToThePresentsOnce()
	{
		Map();
		// The present count is read first because the account is shared.
		int presents = GlobalDataManager.I.m_Player.status.presentNum;
		OutGameManager.I.ChangeSceneToJetTravel();	// the Area's rune memory button
		Wait(() => UnityEngine.Object.FindObjectOfType<UI_JetTravelEventListItem>()).OnButton();
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_JetTravelLocationListItem>()), "OnButton", "Button");
		UI_JetTravelDifficultyInfo normal = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_JetTravelDifficultyInfo>().FirstOrDefault(i => TitleScreenTests.Get<UILabel>(i, "m_RewardNameLabel").text == "Crystal x30"));
		Tap(normal, "OnButton", "x");
		Answer("Button OK");
		Assert.Equal(presents + 1, GlobalDataManager.I.m_Player.status.presentNum);	// the trip's reward
		Tap(normal, "OnButton", "x");	// received: the game asks no more
		Assert.Equal(1, Count("ajax/jet-travel/get-complete-reward"));
	}

	[Fact]
	public void RandomDropsReceivedAndSoldAndTheWeaponsNewValuesTakenAreTheAccountsOnItsNextStart()
	{
		Map();
		int gold = GlobalDataManager.I.m_Player.status.gold;
		// the device started again: the register check hands them over (the day's bonus is given: no roulette before them)
		GlobalDataManager.I.m_CommonSaveData.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
		new GameObject("RegisterManager").AddComponent<RegisterManager>();

		UI_SelectRandomAccessory drops = Wait(() => UnityEngine.Object.FindObjectOfType<UI_SelectRandomAccessory>());
		Wait(() => !TitleScreenTests.Get<bool>(drops, "disableButton"));
		Tap(drops, "OnButton", "Button (Receive)");
		Tap(drops, "OnConfirmButton", "Button Yes");	// the stone in the middle: Red Stone, a Ruby Ring
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_SelectRandomAccessoryResultDialog>()), "OnButton", "Button Own");
		// A different drop dialog is picked, not the one just received, and only once its buttons
		// are enabled.
		drops = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_SelectRandomAccessory>().FirstOrDefault(d => d != drops && !TitleScreenTests.Get<bool>(d, "disableButton")));
		Tap(drops, "OnButton", "Button (Sell)");
		Answer("Button Yes");
		Wait(() => GlobalDataManager.I.m_Player.status.gold == gold + 400);	// 150 + 250

		UI_SelectWeaponEnhanceDialog enhance = Wait(() => UnityEngine.Object.FindObjectOfType<UI_SelectWeaponEnhanceDialog>());
		Tap(enhance, "OnButton", "R Button");	// the new values
		enhance.SendMessage("OnButton", enhance.transform.Find("m_decideWindow/Decide Button").gameObject);
		// The stock weapon now carries the value chosen with the R button.
		Wait(() => GlobalDataManager.I.m_Player.stockWeapons.Single(w => w.uwId == "2000031").atk == 100);

		// the next start against the same server: the accessory and the weapon as decided, nothing handed over again
		CheckRegisterModel next = null;
		// The register check is requested directly, as the next start would, without restarting
		// the device.
		NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, r => next = r);
		Wait(() => next);
		Assert.Equal(new[] { "Ruby Ring" }, next.result.accessories.Select(a => a.name));
		Assert.Equal(100, next.result.weapons.Single(w => w.uwId == "2000031").atk);
		// Both handovers were used up, so nothing is given a second time.
		Assert.Empty(next.result.randomDropRewards.accessory);
		Assert.Null(next.result.weaponEnhance);
	}

	// the Title's take-over login as player 3 (the register check hands it nothing), up to the Area
	static void Login()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
		UI_Title title = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Title>() is UI_Title t && TitleScreenTests.Get<UIButton>(t, "m_ButtonAdvanced").gameObject.activeSelf ? t : null);
		Tap(title, "OnClick", "Button (btn_advanced)");
		UI_AccountLogin login = Wait(() => UnityEngine.Object.FindObjectOfType<UI_AccountLogin>());
		Tap(login, "OnButton", "Button Menu Wcat");
		TitleScreenTests.Get<UIInput>(login, "m_InputWcatEmail").value = "player3@example.com";
		TitleScreenTests.Get<UIInput>(login, "m_InputWcatPassword").value = "wcat-pass-3";
		Tap(login, "OnButton", "Button Wcat OK");
		Answer("Button OK");
	}

	// the day's roulette spun to its hit, its reward dialog closed; the dialog
	static UI_RouletteRewardDialog CloseRoulette()
	{
		UI_RouletteRewardDialog reward = Wait(() => UnityEngine.Object.FindObjectOfType<UI_RouletteRewardDialog>() is UI_RouletteRewardDialog d && d.gameObject.activeInHierarchy ? d : null);
		Tap(reward, "OnButton", "Button Close");
		return reward;
	}

	// an area opened as the world map's Go opens it, its locations shown and the Area's menu up: Flower Field (area 1), the
	// Event Square (area 4)
	static UI_Area Map() { return OpenArea(1, 3); }

	static UI_Area EventSquare() { return OpenArea(4, 2); }

	static UI_Area OpenArea(int areaId, int locations)
	{
		// The count is taken first so the wait needs a quest list request made after this scene
		// change.
		int listed = Count("ajax/quest/list");
		GlobalDataManager.I.m_CurrentArea = new AreaModel.Param { areaId = areaId };
		OutGameManager.I.ChangeScene(OutGameManager.Scene.Area);
		return Wait(() => Count("ajax/quest/list") > listed && UnityEngine.Object.FindObjectOfType<UI_AreaMenu>() != null && UnityEngine.Object.FindObjectOfType<UI_Area>() is UI_Area a
			&& TitleScreenTests.Get<List<UI_AreaLocation>>(a, "m_AreaLocations").Count == locations ? a : null);
	}

	// a field of the screen's base class (the board's reset menu is the exploration's)
	static T Base<T>(object screen, string field)
	{
		// GetField on the derived type does not return the base class's private fields, so the
		// lookup goes through BaseType.
		return (T)screen.GetType().BaseType.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);
	}

	static UI_AreaLocation Location(UI_Area area, string name)
	{
		return TitleScreenTests.Get<List<UI_AreaLocation>>(area, "m_AreaLocations").Single(l => l.LocationParam.name == name);
	}

	/// <summary>
	/// The list is copied so each check compares one snapshot. Its empty slots are left out.
	/// </summary>
	static IEnumerable<string> Quests(UI_Area area) { return area.m_LocationInfo.m_QuestListItems.Where(q => q != null).Select(q => q.m_Quest.name).ToList(); }

	static readonly List<string> s_Log = new List<string>();

	/// <summary>
	/// Log lines begin with "POST " and the API path; the text is searched anywhere in the line.
	/// </summary>
	static bool Sent(string api, string text) { lock (s_Log) return s_Log.Any(l => l.StartsWith("POST " + api) && l.Contains(text)); }

	static int Count(string api) { lock (s_Log) return s_Log.Count(l => l.StartsWith("POST " + api)); }

	// bounded by real time: 40 s at most (the machine is shared)
	static T Wait<T>(Func<T> found) where T : class
	{
		T t = null;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		// The loop runs engine frames until the probe returns something or 40 s of real time have
		// passed.
		while ((t = found()) == null && clock.ElapsedMilliseconds < 40000)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		// On a timeout this prints the labels on screen and the requests sent (each cut to 200
		// characters) before the assert fails.
		if (t == null)
		{
			Console.WriteLine("shown: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.isActiveAndEnabled && !string.IsNullOrEmpty(l.text)).Select(l => l.text)));
			lock (s_Log) Console.WriteLine("sent: " + string.Join("\n", s_Log.Select(l => l.Length > 200 ? l.Substring(0, 200) : l)));
		}
		Assert.NotNull(t);
		return t;
	}

	/// <summary>
	/// True is mapped to a non-null string so the class-constrained Wait can be reused.
	/// </summary>
	static void Wait(Func<bool> done) { Wait(() => done() ? "" : null); }

	// what the prefab's UIButtonMessage sends on a tap: the handler gets the tapped object
	static void Tap(Component screen, string method, string button)
	{
		// The object is named after the prefab's button, because that name is what the handler
		// receives.
		GameObject tapped = new GameObject(button);
		// It is placed under the screen so it is destroyed along with it.
		tapped.transform.parent = screen.transform;
		screen.SendMessage(method, tapped);
		// The screen gets 30 frames to react before the next step.
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}

	static void Answer(string button)
	{
		UI_Dialog dialog = Wait(() => UIManager.I.CommonUI.IsOpenDialog() ? UIManager.I.CommonUI.CurrentDialog : null);
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();	// opened
		Tap(dialog, "OnButton", button);
		// The dialog counts as answered once it is hidden or no common dialog is open.
		Wait(() => !dialog.gameObject.activeSelf || !UIManager.I.CommonUI.IsOpenDialog());
	}
}
