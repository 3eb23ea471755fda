/*
 * Drives the out-game's event, dungeon, vote, travel, world-map and monster-book screens end to
 * end against a GameServer started by Run. Run boots the game against that server. On the Title
 * path the test logs in itself; otherwise Run fills GlobalDataManager's player from a
 * register-check request, loads the startup assets and then changes scene. Each test's steps poke
 * screens through Tap and Answer and wait on probes through Wait, which pumps engine frames until
 * a probe gives a non-null result. Sent reads the POST lines the server's callback adds to the
 * static s_Log, and Shown reads the active labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The Area's event and dungeon screens (dungeons, bid game, votes, jet travel, world map, monster book) opened the way the
// game opens them, against the server's stand-in (stubs/GameServer) on a free port with the account of its data file.
public class EventScreenTests
{
	[Fact]
	public void EventListLeadsToTheInfinitePortalWhichAsksForTheFloor()
	{
		Run(OutGameManager.Scene.Title, null, () =>
		{
			Login();
			// Several UI_AreaMenu objects can be in the scene; the filter keeps the first whose
			// private m_OnCallback, read through TitleScreenTests.Get, is set.
			UI_AreaMenu menu = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_AreaMenu>().FirstOrDefault(m => TitleScreenTests.Get<object>(m, "m_OnCallback") != null));	// the menu the Area made
			Tap(menu, "OnClickEvent", "eventButton");
			UI_EventLocationListItem tower = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_EventLocationListItem>().FirstOrDefault(i => i.EventLocation.name == "Endless Tower"));
			Tap(tower, "OnButton", "x");
			// The portal is taken only once its floor label reads "Floor 1", so the wait also
			// covers the screen having filled its labels.
			UI_InfinitePortal portal = Wait(() => UnityEngine.Object.FindObjectOfType<UI_InfinitePortal>() is UI_InfinitePortal p && Label(p, "m_QuestFloorLabel") == "Floor 1" ? p : null);
			Assert.Equal(90011, GlobalDataManager.I.m_CurrentQuest.questId);	// the event's quest of the location
			Tap(portal, "OnButton", "Button (btn_challenge)");
			// The challenge tap is judged by the request it causes: a logged POST to
			// ajax/dungeon/generate whose text carries the quest id checked above.
			Wait(() => Sent("ajax/dungeon/generate", "\"qid\":90011"));
		});
	}

	[Fact]
	public void EventButtonOpensTheListAgainAfterTheSummonersRewardInfo()
	{
		Run(OutGameManager.Scene.Title, null, () =>
		{
			Login();
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_AreaMenu>());
			EveryEventButton(1);
			// The match on "-> 200" relies on the log line of that request carrying its answer's
			// status.
			Wait(() => Sent("ajax/quest/eventactionlog", "-> 200"));	// the list's log taken
			UI_EventLocationListItem arena = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_EventLocationListItem>().FirstOrDefault(i => i.EventLocation.name == "Summoner's Arena"));
			Tap(arena, "OnButton", "x");
			UI_SummonBattle battle = Wait(() => UnityEngine.Object.FindObjectOfType<UI_SummonBattle>() is UI_SummonBattle b && Label(b, "m_QuestFloorLabel") == "Summon Arena 1" ? b : null);
			Tap(battle, "OnButton", "Button (btn_info)");
			UI_SummonBattleReward reward = Wait(() => UnityEngine.Object.FindObjectOfType<UI_SummonBattleReward>() is UI_SummonBattleReward r && Label(r, "m_FloorLabel") == "Summon Arena 1" ? r : null);	// its floors' rewards read first
			Tap(reward, "OnButton", "Button Back");
			Tap(battle, "OnButton", "Button (btn_back)");
			// Wait accepts only a non-null result, so the condition is turned into a marker or
			// null; it passes once the battle screen is gone and an Area menu is back.
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_SummonBattle>() == null && UnityEngine.Object.FindObjectOfType<UI_AreaMenu>() != null ? "" : null);
			// The count starts at 2 because s_Log is cleared only at the start of Run, so the
			// first visit's eventlist request is still counted.
			EveryEventButton(2);	// the Area's second visit
		});
	}

	// each event button the Area shows, tapped, asks for the event list (the count-th time)
	static void EveryEventButton(int count)
	{
		// With n menus the k-th tap waits for at least count + k - 1 eventlist requests; for
		// example, count 2 and two menus wait for 2 and then 3.
		foreach (UI_AreaMenu menu in UnityEngine.Object.FindObjectsOfType<UI_AreaMenu>())
		{
			Tap(menu, "OnClickEvent", "eventButton");
			Wait(() => { lock (s_Log) return s_Log.Count(l => l.StartsWith("POST ajax/quest/eventlist")) >= count ? "" : null; });
			count++;
		}
	}

	[Fact]
	public void FixedPartiesAreDecidedBeforeTheDungeon()
	{
		// Dungeon stores the location and quest in GlobalDataManager; Run calls it only after the
		// account data and assets are in, just before the scene change.
		Run(OutGameManager.Scene.PartyFixDungeon, () => Dungeon(9002, 90021, l => l.isChallengeDungeon = 1), () =>
		{
			UI_PartyFixDungeon dungeon = Wait(() => UnityEngine.Object.FindObjectOfType<UI_PartyFixDungeon>());
			Wait(() => Shown("Vanguard Floor 1-5") && Shown("Rearguard Floor 6-10"));
			Tap(dungeon, "OnButton", "Button (deck_ok)");
			Answer("Button Yes");
			// The second half reads the screen's m_CurrentDungeonData and needs IsPartyDecision,
			// so the wait covers the screen having taken the server's answer, not only the request
			// having gone out.
			Wait(() => Sent("ajax/dungeon/decision-event-deck", "90021") && TitleScreenTests.Get<InfiniteTopModel.Param>(dungeon, "m_CurrentDungeonData") is InfiniteTopModel.Param top && top.IsPartyDecision);
			Tap(dungeon, "OnButton", "Button (challenge)");
			Wait(() => Sent("ajax/dungeon/generate", "\"qid\":90021"));
		});
	}

	[Fact]
	public void SummonBattleTakesItsSummonerCard()
	{
		Run(OutGameManager.Scene.SummonBattle, () => Dungeon(9003, 90031, l => l.isSummonBattle = 1), () =>
		{
			UI_SummonBattle battle = Wait(() => UnityEngine.Object.FindObjectOfType<UI_SummonBattle>() is UI_SummonBattle b && Label(b, "m_QuestFloorLabel") == "Summon Arena 1" ? b : null);
			// The screen's m_SummonerCard must carry this card id from the account's data.
			Assert.Equal(10600000, TitleScreenTests.Get<CardModel.Param>(battle, "m_SummonerCard").cId);
			Tap(battle, "OnButton", "Button (btn_challenge)");
			Wait(() => Sent("ajax/dungeon/generate", "\"qid\":90031"));
		});
	}

	[Fact]
	public void BidGameRetirePaysAndStartsTheBoardAgain()
	{
		Run(OutGameManager.Scene.BidGame, () =>
		{
			// The location is flagged as a bid game and the quest tied to it before the BidGame
			// scene opens.
			GlobalDataManager.I.m_CurrentLocation = new LocationModel.Param { locationId = 202, isBidGame = 1 };
			GlobalDataManager.I.m_CurrentQuest = new QuestModel.Param { questId = 9501, locationId = 202 };
		}, () =>
		{
			UI_BidGame game = Wait(() => UnityEngine.Object.FindObjectOfType<UI_BidGame>() is UI_BidGame g && Label(g, "m_challengeName") == "Second Bid" ? g : null);
			Tap(game, "OnButtonReset", "Button Reset");
			Answer("Button Yes");
			// The wait needs a UI_BidGame instance different from the first, whose m_topParam
			// shows a challengeCount of 1, so the board must have been built again rather than the
			// old screen updated.
			Wait(() => Sent("ajax/gamble-board/retire", "9501") && UnityEngine.Object.FindObjectOfType<UI_BidGame>() is UI_BidGame again && again != game
				&& TitleScreenTests.Get<GambleQuestModel.Top.Param>(again, "m_topParam") is GambleQuestModel.Top.Param top && top.gambleInfo.challengeCount == 1);
		});
	}

	[Fact]
	public void VoteShowsTheTopThreeOfTheCountAndTakesABallot()
	{
		Run(OutGameManager.Scene.Vote, () => GlobalDataManager.I.m_CurrentLocation = new LocationModel.Param { locationId = 9101, status = 1 }, () =>
		{
			// The view must be active and its m_CurrentData set, and a candidate's name must be on
			// screen, before the top three are compared.
			UI_VoteTopView top = Wait(() => UnityEngine.Object.FindObjectOfType<UI_VoteTopView>() is UI_VoteTopView v && v.gameObject.activeInHierarchy && v.m_CurrentData != null && Shown("Mira") ? v : null);
			Assert.Equal(new[] { 5001, 5002, 5003 }, top.m_CurrentData.topNpcIds);	// the most votes first
			Tap(top, "OnButton", "Button");
			Wait(() => Shown("Mira") && Shown("Kaito") && Shown("Luna") && Shown("Rex"));	// the candidates' list
			// The row is picked by the user name in its m_CandicateInfo; the object named "Kaito"
			// only stands for the tapped button.
			Tap(UnityEngine.Object.FindObjectsOfType<UI_VoteListItem>().First(i => TitleScreenTests.Get<VoteTopModel.VoteCandicateInfo>(i, "m_CandicateInfo").userInfo.name == "Kaito"), "OnButton", "Kaito");
			UI_VoteBallotView ballot = Wait(() => UnityEngine.Object.FindObjectOfType<UI_VoteBallotView>() is UI_VoteBallotView v && TitleScreenTests.Get<UITexture>(v, "m_CharaTexture").gameObject.activeSelf ? v : null);	// its motions and picture loaded
			Tap(ballot, "OnButton", "Button Num +");
			Tap(ballot, "OnButton", "Button Ballot");
			Answer("Button Yes");
			// The ballot request's body must hold "hasTicketNum":4 after one tap on the plus
			// button.
			Wait(() => Sent("ajax/ranking/ballot", "\"hasTicketNum\":4"));
		});
	}

	[Fact]
	public void TournamentVoteCountsOnceAMatch()
	{
		Run(OutGameManager.Scene.VoteMatchUp, () => GlobalDataManager.I.m_CurrentLocation = new LocationModel.Param { locationId = 9102, status = 1 }, () =>
		{
			UI_VoteMatchUpTopView top = Wait(() => UnityEngine.Object.FindObjectOfType<UI_VoteMatchUpTopView>() is UI_VoteMatchUpTopView v && v.gameObject.activeInHierarchy && Shown("Heroines(Null)2")
				&& (Shown("Mira") && Shown("Kaito") || Shown("Luna") && Shown("Rex")) ? v : null);	// the game shows one of the round's matches at random
			Tap(top, "OnButton", "ButtonVoteLeft");
			Answer("Button Yes");
			// After the first vote the counter label changes, and the dialog that follows is
			// closed with OK before the second try.
			Wait(() => Shown("Heroines(Null)1"));	// one vote of two cast
			Answer("Button OK");
			Tap(top, "OnButton", "ButtonVoteLeft");
			Answer("Button Yes");
			Wait(() => Sent("ajax/ranking-tournament/ticket-exe-vote", "\"error\":29006"));	// that entry has the player's vote already
		});
	}

	[Fact]
	public void JetTravelTripIsBoughtWithGoldWhenThereIsEnough()
	{
		Run(OutGameManager.Scene.JetTravel, null, () =>
		{
			UI_JetTravelEventListItem spring = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_JetTravelEventListItem>().FirstOrDefault(i => TitleScreenTests.Get<JetTravelTopModel.JetTravelEventInfo>(i, "eventInfo").name == "Spring Festival"));
			spring.OnButton();
			// The expensive trip comes first, so its refusal is checked before any gold is spent.
			Trip(302);
			UI_JetTravelLocationDetailView detail = Wait(() => UnityEngine.Object.FindObjectOfType<UI_JetTravelLocationDetailView>() is UI_JetTravelLocationDetailView d && Shown("99,000") ? d : null);
			Tap(detail, "OnButton", "Purchase Button");
			Answer("Button OK");	// not enough gold: the game says so and buys nothing
			Tap(UnityEngine.Object.FindObjectOfType<UI_JetTravel>(), "OnButton", "Back Button");
			Trip(301);
			detail = Wait(() => UnityEngine.Object.FindObjectOfType<UI_JetTravelLocationDetailView>() is UI_JetTravelLocationDetailView d && Shown("1,000") ? d : null);
			Tap(detail, "OnButton", "Purchase Button");
			Answer("Button Yes");
			// The wait passes only after the buy answer has updated the player's gold in
			// GlobalDataManager.
			Wait(() => GlobalDataManager.I.m_Player.status.gold == 11000);
			Assert.DoesNotContain(s_Log, l => l.Contains("jet-travel/buy {\"eid\":302"));
		});
	}

	[Fact]
	public void JetTravelEventTappedTwiceOpensOneLocationList()
	{
		Run(OutGameManager.Scene.JetTravel, null, () =>
		{
			UI_JetTravelEventListItem spring = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_JetTravelEventListItem>().FirstOrDefault(i => TitleScreenTests.Get<JetTravelTopModel.JetTravelEventInfo>(i, "eventInfo").name == "Spring Festival"));
			spring.OnButton();
			spring.OnButton();	// the row touched again while the event list fades out
			// The location list is looked for only once the event list has left the scene.
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_JetTravelEventSelectView>() == null ? UnityEngine.Object.FindObjectOfType<UI_JetTravelLocationSelectView>() : null);
			// Extra frames let a second list, if one were built late, appear before the count.
			EngineLoop.RunFrames(30);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_JetTravelLocationSelectView>());	// no second list left behind on the screen
		});
	}

	[Fact]
	public void JetTravelShowsNothingToAnAccountWithNoTrips()
	{
		Run(OutGameManager.Scene.MonsterBook, null, () =>	// player2: no "jetTravel" (and no monsters in its book)
		{
			// Waiting for the monster-list request makes sure the MonsterBook screen has started
			// before the switch to jet travel, the same start Run uses for the JetTravel scene.
			Wait(() => Sent("ajax/picture-book/monster-list", ""));
			OutGameManager.I.ChangeSceneToJetTravel();
			UI_JetTravelEventSelectView list = Wait(() => UnityEngine.Object.FindObjectOfType<UI_JetTravelEventSelectView>());
			Assert.True(TitleScreenTests.Get<Transform>(list, "m_NothingRoot").gameObject.activeSelf);	// the list's "nothing", no error dialog
			Assert.Null(AccountLoginTests.OpenDialog());
		}, "standin-token-0002");
	}

	[Fact]
	public void WorldMapOpensThePickedArea()
	{
		Run(OutGameManager.Scene.RuneDriver, null, () =>
		{
			// Looks a world-map item up by the areaId in its m_areaInfo; the second call needs no
			// Wait because the list is already shown.
			Func<int, UI_RuneDriverAreaSelectItem> item = id => UnityEngine.Object.FindObjectsOfType<UI_RuneDriverAreaSelectItem>().FirstOrDefault(i => TitleScreenTests.Get<AreaModel.Param>(i, "m_areaInfo").areaId == id);
			Tap(Wait(() => item(3)), "OnButton", "BG");
			Answer("Button Yes");	// not open yet
			Tap(item(2), "OnButton", "BG");
			UI_RuneDriverAreaInfoView info = Wait(() => UnityEngine.Object.FindObjectOfType<UI_RuneDriverAreaInfoView>() is UI_RuneDriverAreaInfoView v && Shown("Stone Valley") ? v : null);
			Tap(info, "OnButton", "Button Go");
			Wait(() => Sent("ajax/quest/list", "\"aid\":2"));
		});
	}

	[Fact]
	public void MonsterBookRewardGoesToThePresents()
	{
		Run(OutGameManager.Scene.MonsterBook, null, () =>
		{
			int presents = GlobalDataManager.I.m_Player.status.presentNum;	// the account's presents before
			// GetMonsterInfo's result is cast to MonsterBook.MonsterInfo to read the monster's
			// name.
			UI_MonsterIcon goblin = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_MonsterIcon>().FirstOrDefault(i => ((MonsterBook.MonsterInfo)i.GetMonsterInfo()).name == "Goblin"));
			Tap(goblin, "OnButton", "m_Button");
			Wait(() => Sent("ajax/picture-book/monster-detail", "1002") && Shown("A small raider with a club."));
			Tap(UnityEngine.Object.FindObjectOfType<UI_MonsterBook>(), "OnButtonMission", "ButtonMission");
			UI_TownMissionListItem done = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_TownMissionListItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Defeat 10 Slimes")));
			Tap(done, "OnButton", "Sprite BG (Clear)");
			Wait(() => Shown("1 reward(s) sent to the present box"));
			Answer("Button OK");
			// Both conditions must hold: one more present on the account and the cleared mission's
			// label gone from the list.
			Wait(() => GlobalDataManager.I.m_Player.status.presentNum == presents + 1 && !Shown("Defeat 10 Slimes"));
		});
	}

	// The event location and its quest as the Area's event list hands them on (UI_Area.OnSelectEventLocation)
	static void Dungeon(int locationId, int questId, Action<LocationModel.Param> kind)
	{
		LocationModel.Param location = new LocationModel.Param { locationId = locationId };
		// kind sets the location's flag (challenge dungeon or summon battle) before the location
		// is stored.
		kind(location);
		GlobalDataManager.I.m_CurrentLocation = location;
		// The quest's locationId matches the location, as the screens read both.
		GlobalDataManager.I.m_CurrentQuest = new QuestModel.Param { questId = questId, locationId = locationId };
	}

	// the take-over login of the account, as a player taps and types it
	internal static void Login()
	{
		// More than one UI_Title can exist; the one whose m_ButtonAdvanced is active is the one on
		// screen.
		UI_Title title = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_Title>().FirstOrDefault(t => TitleScreenTests.Get<UIButton>(t, "m_ButtonAdvanced").gameObject.activeSelf));	// the Title that shows its button
		Tap(title, "OnClick", "Button (btn_advanced)");
		UI_AccountLogin login = Wait(() => UnityEngine.Object.FindObjectOfType<UI_AccountLogin>());
		Tap(login, "OnButton", "Button Menu Wcat");
		// The email and password are written into the inputs' values directly, as typing would
		// leave them.
		TitleScreenTests.Get<UIInput>(login, "m_InputWcatEmail").value = "player1@example.com";
		TitleScreenTests.Get<UIInput>(login, "m_InputWcatPassword").value = "wcat-pass-1";
		Tap(login, "OnButton", "Button Wcat OK");
		Answer("Button OK");	// the account's terms agreed already: the Area next
	}

	static void Trip(int id)
	{
		// Finds the trip row by the id in its jetTravelLocation, waiting until the location list
		// has been built.
		UI_JetTravelLocationListItem trip = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_JetTravelLocationListItem>().FirstOrDefault(i => TitleScreenTests.Get<JetTravelTopModel.JetTravelLocationInfo>(i, "jetTravelLocation").id == id));
		Tap(trip, "OnButton", "Button");
	}

	/// <summary>
	/// Shared by every test in the class; cleared at each Run and locked where the server's
	/// callback writes to it while the test thread reads it.
	/// </summary>
	static readonly List<string> s_Log = new List<string>();

	// The server's stand-in on a free port; the device holds the account's token (player1's unless given) and the register check's answer as
	// RegisterManager keeps it, the startup list and its sound bundle as the start downloads them; then the scene
	static void Run(OutGameManager.Scene scene, Action setup, Action steps, string token = "standin-token-0001")
	{
		TitleScreenTests.ClearScene();
		s_Log.Clear();
		// Two ports are taken, one for the HTTP host and one for the server's RelayPort.
		int port = CoopRelayTests.FreePort();
		string host = "http://127.0.0.1:" + port + "/";
		using GameServer server = new GameServer(host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		try
		{
			Program.StartCommon(host);
			// One frame lets the common start settle before any scene change.
			EngineLoop.RunFrame();
			if (scene == OutGameManager.Scene.Title)	// the whole start: the title, the take-over login, the Area
			{
				SceneManager.ChangeOutGame(scene);
				steps();
				return;
			}
			// Every path other than Title skips the login: the token is put on the account so the
			// register check answers for that account.
			GlobalDataManager.I.m_Account.token = token;
			CheckRegisterModel register = null;
			NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, r => register = r);
			Wait(() => register);
			PlayerModel.Param player = GlobalDataManager.I.m_Player;
			// The register answer is copied into the player model; decks are set and then
			// refreshed.
			player.info = register.result.userInfo;
			player.status = register.result.userStatus;
			player.addParameter = register.result.addParameter;
			player.SetStockCards(register.result.cards);
			player.stockWeapons = register.result.weapons;
			player.SetDecks(register.result.decks);
			player.RefreshDecks();
			GlobalDataManager.I.monsterBookData = register.result.monsterBook;
			bool loaded = false;
			// Both the startup list and the sound bundle are loaded in one request; the callback
			// only flips the flag Wait polls.
			ResourceManager.I.LoadAsyncRequest(new List<string> { AssetModel.List.BulkDownload.GetStartupAssetPath(), AssetModel.Sound.GetUnionAssetPath() },
				GlobalDataManager.I, a => loaded = true);
			Wait(() => loaded);
			bool weapons = false;
			NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, r => { GlobalDataManager.I.m_Environment.defaultWeapons = r.result; weapons = true; });
			Wait(() => weapons);
			// Setup runs after the account data and assets and before the scene change, so the
			// screen reads what it sets.
			setup?.Invoke();
			if (scene == OutGameManager.Scene.JetTravel)
			{
				// JetTravel is entered by way of MonsterBook; the wait for a monster icon makes
				// sure that screen is up before the switch.
				SceneManager.ChangeOutGame(OutGameManager.Scene.MonsterBook);	// from a screen of the out-game, as the footer's MEMORY
				Wait(() => UnityEngine.Object.FindObjectOfType<UI_MonsterIcon>());
				OutGameManager.I.ChangeSceneToJetTravel();
			}
			else SceneManager.ChangeOutGame(scene);
			steps();
		}
		finally
		{
			// Cleanup removes the cache directory, the saved account and the prefs, clears the
			// scene and unhooks the loaders, so the next test starts from nothing saved.
			Directory(NetworkManager.CacheDirectory);
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	/// <summary>
	/// Deletes recursively, only when the directory exists; the full System.IO name is needed
	/// because this method is also named Directory.
	/// </summary>
	static void Directory(string path) { if (System.IO.Directory.Exists(path)) System.IO.Directory.Delete(path, true); }

	static T Wait<T>(Func<T> found) where T : class
	{
		T t = null;
		// The probe is checked before each frame, so a result already present returns without
		// running a frame; otherwise each pass runs a frame and sleeps 2 ms, up to 60 seconds.
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && (t = found()) == null; )	// by real time: the answers come on other threads
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		if (t == null)
		{
			// On a timeout the active non-empty labels and the logged requests, each cut to 200
			// characters, are printed before the assertion fails.
			Console.WriteLine("shown: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.isActiveAndEnabled && !string.IsNullOrEmpty(l.text)).Select(l => l.text)));
			lock (s_Log) Console.WriteLine("sent: " + string.Join("\n", s_Log.Select(l => l.Length > 200 ? l.Substring(0, 200) : l)));
		}
		Assert.NotNull(t);
		return t;
	}

	/// <summary>
	/// Adapts a bool probe to the generic Wait by returning a non-null marker or null.
	/// </summary>
	static void Wait(Func<bool> done) { Wait(() => done() ? "" : null); }

	static bool Sent(string api, string text)
	{
		// The line must start with "POST " and the api and contain text anywhere; an empty text
		// matches any such request.
		lock (s_Log) return s_Log.Any(l => l.StartsWith("POST " + api) && l.Contains(text));
	}

	static bool Shown(string text)
	{
		// Only active, enabled labels count, and the text must match exactly.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.isActiveAndEnabled && l.text == text);
	}

	static string Label(object screen, string field) { return TitleScreenTests.Get<UILabel>(screen, field).text; }

	// what the prefab's UIButtonMessage sends on a tap: the handler gets the tapped object
	static void Tap(Component screen, string method, string button)
	{
		// The tapped object is made a child of the screen and named as the prefab's button, since
		// the handlers switch on that name.
		GameObject tapped = new GameObject(button);
		tapped.transform.parent = screen.transform;
		screen.SendMessage(method, tapped);
		// Thirty frames let the handler's tweens and requests move on before the next step.
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}

	static void Answer(string button)
	{
		UI_Dialog dialog = Wait(() => UIManager.I.CommonUI.IsOpenDialog() ? UIManager.I.CommonUI.CurrentDialog : null);
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();	// opened
		// Pressing before the open finishes could be lost, hence the frames above.
		Tap(dialog, "OnButton", button);
		// Done once the dialog's object is inactive or the common UI no longer reports an open
		// dialog.
		Wait(() => !dialog.gameObject.activeSelf || !UIManager.I.CommonUI.IsOpenDialog());
	}
}
