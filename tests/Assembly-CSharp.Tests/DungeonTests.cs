using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The dungeons' own buttons (their talk and its diary, a fixed party edited, a summon battle's trading cards) and the explore
// offers drawn again, as the Area hands them on, against the server's stand-in: one server and one device for the class
// (player1, logged in as the Title leaves it); each test uses a dungeon of its own, and what the server keeps is read back
// as the screen opened again reads it.
public class DungeonTests : IClassFixture<DungeonTests.Start>
{
	/// <summary>
	/// xUnit builds this once for the class before the first test and disposes it after the last.
	/// The scene and the log are cleared first so nothing left by another class shows up here.
	/// </summary>
	public sealed class Start : IDisposable
	{
		readonly GameServer m_Server;

		public Start()
		{
			TitleScreenTests.ClearScene();
			// s_Log is static. Clearing it makes every count start from this server's requests.
			lock (s_Log) s_Log.Clear();
			// Two free ports are needed: one for HTTP and one for the relay.
			string host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
			m_Server = new GameServer(host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
			m_Server.Start();
			PlayerPrefs.DeleteAll();	// no talk seen on this device
			Program.StartCommon(host);
			EngineLoop.RunFrame();
			// Set before the register check, so that check answers for this account.
			GlobalDataManager.I.m_Account.token = "standin-token-0001";
			CheckRegisterModel register = null;
			NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, r => register = r);
			Wait(() => register);
			// The register check's answer is copied into the player as RegisterManager keeps it.
			// RefreshDecks runs last, after the cards and decks it works on are set.
			PlayerModel.Param player = GlobalDataManager.I.m_Player;
			player.info = register.result.userInfo;
			player.status = register.result.userStatus;
			player.addParameter = register.result.addParameter;
			player.SetStockCards(register.result.cards);
			player.stockWeapons = register.result.weapons;
			player.stockItems = register.result.items;
			player.SetDecks(register.result.decks);
			player.RefreshDecks();
			bool loaded = false;	// the startup list and the sound bundle, as the start downloads them
			ResourceManager.I.LoadAsyncRequest(new List<string> { AssetModel.List.BulkDownload.GetStartupAssetPath(), AssetModel.Sound.GetUnionAssetPath() },
				GlobalDataManager.I, a => loaded = true);
			Wait(() => loaded);
			bool weapons = false;
			// The last of the start's loads. Every test opens its screen only after it.
			NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, r => { GlobalDataManager.I.m_Environment.defaultWeapons = r.result; weapons = true; });
			Wait(() => weapons);
		}

		public void Dispose()
		{
			// Cleared so the next class starts with an empty cache.
			if (System.IO.Directory.Exists(NetworkManager.CacheDirectory)) System.IO.Directory.Delete(NetworkManager.CacheDirectory, true);
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			// Reset to null so the next class starts without these hooks.
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
			m_Server.Dispose();
		}
	}

	/// <summary>
	/// Takes the fixture only so xUnit builds it. The tests reach the shared state through statics.
	/// </summary>
	public DungeonTests(Start start) { }

	/// <summary>
	/// Each request is logged as a line beginning "POST path". The server adds lines from its own
	/// threads, so every read and write takes the lock.
	/// </summary>
	static readonly List<string> s_Log = new List<string>();

	[Fact]
	public void DungeonTalkIsPlayedOnceAndKeptInTheDiary()
	{
		// PlayerPrefs were cleared, so this device has seen no talk and it plays.
		UI_InfinitePortal portal = Open<UI_InfinitePortal>(9001, 90011, l => { });
		foreach (string line in new[] { "The tower has no top.", "Climb it floor by floor Player1." })	// each line tapped once shown whole
			Tap(Wait(() => Shown(line) ? UnityEngine.Object.FindObjectsOfType<UI_Talk>().FirstOrDefault(t => t.gameObject.activeInHierarchy) : null), "OnButton", "Sprite Window BG");
		// Sent twice: to the diary log with skipFlg 0 (tapped through, not skipped) and as
		// talkread. Contains matches raw text, so the field order counts.
		Wait(() => Sent("ajax/dungeon/logtalkread", "\"scriptCd\":\"9001_01\",\"skipFlg\":0") && Sent("ajax/dungeon/talkread", "\"talkScripts\":[]"));

		portal = Open<UI_InfinitePortal>(9001, 90011, l => { });	// the dungeon again: the talk read is in the diary, not played
		Wait(() => TitleScreenTests.Get<UILabel>(portal, "m_QuestFloorLabel").text == "Floor 1" && TitleScreenTests.Get<GameObject>(portal, "m_DiaryButton").activeInHierarchy);
		Tap(portal, "OnButton", "Button (btn_story)");
		Wait(() => UnityEngine.Object.FindObjectsOfType<UI_QuestListTalkItem>().FirstOrDefault(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == "Floor 1")));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UI_Talk>(), t => t.gameObject.activeInHierarchy);
		// One talkread across both opens: the second open sends none.
		Assert.Equal(1, Count("POST ajax/dungeon/talkread"));
	}

	[Fact]
	public void FixedPartyEditedIsKeptForTheDungeon()
	{
		UI_PartyFixDungeon dungeon = Open<UI_PartyFixDungeon>(9002, 90021, l => l.isChallengeDungeon = 1);
		UI_PartyFixDungeonDeckListItem vanguard = Wait(() => UnityEngine.Object.FindObjectsOfType<UI_PartyFixDungeonDeckListItem>().FirstOrDefault(i => Party(i) == "Vanguard"));
		Tap(vanguard, "OnButton", "Button (party_edit)");
		UI_PartyFixDungeonUnitSelectList edit = Loaded(Wait(() => UnityEngine.Object.FindObjectOfType<UI_PartyFixDungeonUnitSelectList>()));
		UI_UnitListItem swordsman = edit.StockUnitListItems.First(i => i.m_Unit != null && i.m_Unit.Card.name == "Swordsman");
		Assert.NotEqual("None", Select(edit, 1, swordsman));	// already the party's leader: refused
		UI_UnitListItem axe = edit.StockUnitListItems.First(i => i.m_Unit != null && i.m_Unit.Card.name == "Axe Fighter");
		Assert.Equal("None", Select(edit, 1, axe));
		Tap(edit, "OnButton", "Button Decide");
		// Matched as raw text, so the field order and the units' order must stay as sent.
		Wait(() => Sent("ajax/dungeon/update-event-deck", "\"dn\":0,\"gt\":-1,\"ueid0\":\"3000011\",\"ueid1\":\"3000012\""));

		dungeon = Open<UI_PartyFixDungeon>(9002, 90021, l => l.isChallengeDungeon = 1);	// the parties as the server keeps them
		// Read from the reopened screen's field, so this checks what the server kept, not the edit
		// list.
		Wait(() => TitleScreenTests.Get<DungeonDeckListModel.Param>(dungeon, "m_dungeonDecksInfo") is DungeonDeckListModel.Param parties
			&& parties.dungeonInfo.Single(p => p.deckNameList == "Vanguard").Deck.HandUnits.Select(u => u.Card.name).SequenceEqual(new[] { "Swordsman", "Axe Fighter" }));
	}

	[Fact]
	public void SummonBattlesTradingCardChangedOnceAllThreeAreSet()
	{
		UI_SummonBattle battle = Open<UI_SummonBattle>(9003, 90031, l => l.isSummonBattle = 1);
		UI_Talk talk = Wait(() => Shown("Here your cards fight for you.") ? UnityEngine.Object.FindObjectsOfType<UI_Talk>().FirstOrDefault(t => t.gameObject.activeInHierarchy) : null);
		// Skipping sends skipFlg 1. Tapping through, as in the first test, sends 0.
		Tap(talk, "OnButton", "Button Skip Talk");
		Wait(() => Sent("ajax/dungeon/logtalkread", "\"skipFlg\":1") && battle.GetComponentsInChildren<UILabel>().Any(l => l.name == "m_QuestFloorLabel" && l.text == "Summon Arena 1"));
		Tap(battle, "OnButton", "Button (btn_cardedit)");
		UI_RentalUnitSelectList edit = Loaded(Wait(() => UnityEngine.Object.FindObjectOfType<UI_RentalUnitSelectList>()));
		UI_UnitListItem archer = edit.SelectUnitListItems.First(i => i.m_Unit != null && i.m_Unit.Card.name == "Archer");
		// RemoveSelectUnit is private. It is called the way a drag off the slot calls it, and its
		// callback asserts the removal took.
		typeof(UI_UnitSelectList).GetMethod("RemoveSelectUnit", Private).Invoke(edit, new object[] { archer, (Action<bool>)(removed => Assert.True(removed)) });
		Frames(30);
		// The emptied slot's index, taken before Decide and filled below.
		int slot = Array.FindIndex(edit.SelectUnitListItems, i => i.m_Unit == null);
		Tap(edit, "OnButton", "Button Decide");	// two cards: the game asks for all three
		Answer("Button OK");
		// The refused Decide sent nothing.
		Assert.Equal(0, Count("POST ajax/dungeon/update-trading-deck"));
		UI_UnitListItem axe = edit.StockUnitListItems.First(i => i.m_Unit != null && i.m_Unit.Card.name == "Axe Knight");
		Assert.Equal("None", Select(edit, slot, axe));
		Tap(edit, "OnButton", "Button Decide");
		// Only the new card's id is matched here. The full set is checked on reopening.
		Wait(() => Sent("ajax/dungeon/update-trading-deck", "\"9003004\""));

		battle = Open<UI_SummonBattle>(9003, 90031, l => l.isSummonBattle = 1);	// the deck as the server keeps it
		// odrNo > 0 keeps only placed cards. The ids are sorted so the check ignores slot order.
		Wait(() => TitleScreenTests.Get<InfiniteTopModel.Param>(battle, "m_CurrentDungeonData") is InfiniteTopModel.Param top && top.decks != null
			&& top.decks[0].units.Where(u => u.odrNo > 0).Select(u => u.ucId).OrderBy(u => u).SequenceEqual(new[] { "9003001", "9003002", "9003004" }));
	}

	[Fact]
	public void ExploreOffersDrawnAgainForGoldUntilTooLittleIsLeft()
	{
		// Each draw costs 5,000 gold: 12,000 → 7,000 → 2,000, after which a third draw is refused.
		UI_ExploreMenu menu = OpenExplore();
		Reset(menu);
		// The new offers replace the old: one named offer shown, the other gone.
		Wait(() => Sent("ajax/explore/resetseed", "\"eventId\":1") && GlobalDataManager.I.m_Player.status.gold == 7000 && Shown("鉱石集め") && !Shown("薬草探し"));
		Answer("Button OK");

		menu = OpenExplore();	// the offers as the server keeps them
		Wait(() => Shown("鉱石集め") && !Shown("薬草探し"));
		Reset(menu);
		Wait(() => GlobalDataManager.I.m_Player.status.gold == 2000 && Shown("薬草探し"));
		Answer("Button OK");
		Tap(menu, "OnButton", "ButtonReset");	// 2,000 gold for a 5,000 draw: only the disabled OK
		UI_ExploreResetMenu reset = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ExploreResetMenu>());
		Assert.False(TitleScreenTests.Get<GameObject>(reset, "m_ButtonOkNormal").activeSelf);
		Tap(reset, "OnButton", "Button OK Disable");
		Answer("Button OK");
		// Two draws only: the disabled button sent none.
		Assert.Equal(2, Count("POST ajax/explore/resetseed"));
	}

	static UI_ExploreMenu OpenExplore()
	{
		// Counted first, so the wait below takes only buttons made after this open's list2
		// request.
		int lists = Count("POST ajax/explore/list2");
		SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);	// as the Area menu's offer button opens it
		UI_ExploreTopButton top = Wait(() => Count("POST ajax/explore/list2") > lists ? UnityEngine.Object.FindObjectsOfType<UI_ExploreTopButton>().LastOrDefault(b => b.m_ListData != null) : null);
		UI_ExploreMenu menu = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ExploreMenu>());
		// Sent to the menu with the button's own object, as its tap sends it.
		menu.gameObject.SendMessage("OnButton", top.gameObject);
		Wait(() => UnityEngine.Object.FindObjectOfType<UI_ExploreListItem>());
		return menu;
	}

	static void Reset(UI_ExploreMenu menu)
	{
		Tap(menu, "OnButton", "ButtonReset");
		UI_ExploreResetMenu reset = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ExploreResetMenu>());
		Tap(reset, "OnButton", "Button OK");
	}

	static string Party(UI_PartyFixDungeonDeckListItem item)
	{
		// Null until the item holds its info, so a Wait on it keeps polling.
		return TitleScreenTests.Get<DungeonDeckListModel.DungeonPartyInfo>(item, "m_dungeonInfo")?.deckNameList;
	}

	const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

	// the edit list once its characters are loaded
	static T Loaded<T>(T edit) where T : UI_UnitSelectList
	{
		// Ready once both lists hold units and m_IsLoading is false.
		return Wait(() => edit.SelectUnitListItems.Length > 0 && edit.StockUnitListItems.Any(i => i.m_Unit != null)
			&& !(bool)typeof(UI_UnitSelectList).GetField("m_IsLoading", Private).GetValue(edit) ? edit : null);
	}

	// the drop's own step (UI_UnitSelectList.SetSelectUnit): a stock unit dragged onto a slot; its error, "None" when taken
	static string Select(UI_UnitSelectList edit, int slot, UI_UnitListItem stock)
	{
		// The result is compared by its text, so "None" means the drop was taken.
		string error = typeof(UI_UnitSelectList).GetMethod("SetSelectUnit", Private).Invoke(edit, new object[] { slot, stock }).ToString();
		Frames(30);
		// A refusal can show a dialog. It is closed so the next step starts with none open.
		if (UIManager.I.CommonUI.IsOpenDialog()) Answer("Button OK");
		return error;
	}

	// The event location and its quest as the Area's event list hands them on (UI_Area.OnSelectEventLocation), its screen opened
	static T Open<T>(int locationId, int questId, Action<LocationModel.Param> kind) where T : Component
	{
		// The screen found before is remembered, so the wait returns only a newly opened one.
		T before = UnityEngine.Object.FindObjectOfType<T>();
		LocationModel.Param location = new LocationModel.Param { locationId = locationId };
		kind(location);
		GlobalDataManager.I.m_CurrentLocation = location;
		GlobalDataManager.I.m_CurrentQuest = new QuestModel.Param { questId = questId, locationId = locationId };
		// Counted before the change, so the wait also needs this open's own infinite/top request.
		int tops = Count("POST ajax/infinite/top");
		// Any T other than the first two opens SummonBattle.
		SceneManager.ChangeOutGame(typeof(T) == typeof(UI_InfinitePortal) ? OutGameManager.Scene.InfinitePortal
			: typeof(T) == typeof(UI_PartyFixDungeon) ? OutGameManager.Scene.PartyFixDungeon : OutGameManager.Scene.SummonBattle);
		return Wait(() => Count("POST ajax/infinite/top") > tops && UnityEngine.Object.FindObjectOfType<T>() is T t && t != before ? t : null);
	}

	static T Wait<T>(Func<T> found) where T : class
	{
		T t = null;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while ((t = found()) == null && clock.Elapsed.TotalSeconds < 90)	// bounded by real time: a loaded machine opens a dungeon in some 10-20 s
		{
			EngineLoop.RunFrame();
			// The server answers on its own threads. The sleep gives them time between frames.
			System.Threading.Thread.Sleep(2);
		}
		if (t == null)
		{
			// On a timeout, the shown labels and the log (each line cut to 300 characters) are
			// printed before the assert fails.
			Console.WriteLine("shown: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.isActiveAndEnabled && !string.IsNullOrEmpty(l.text)).Select(l => l.text)));
			lock (s_Log) Console.WriteLine("sent: " + string.Join("\n", s_Log.Select(l => l.Length > 300 ? l.Substring(0, 300) : l)));
		}
		Assert.NotNull(t);
		return t;
	}

	/// <summary>
	/// true is mapped to a non-null value so the generic Wait can stop on it.
	/// </summary>
	static void Wait(Func<bool> done) { Wait(() => done() ? "" : null); }

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

	/// <summary>
	/// A prefix match: "POST ajax/dungeon/talkread" does not count the logtalkread lines.
	/// </summary>
	static int Count(string start) { lock (s_Log) return s_Log.Count(l => l.StartsWith(start)); }

	static bool Sent(string api, string text)
	{
		// The path is matched as a prefix; the text may be anywhere in the line.
		lock (s_Log) return s_Log.Any(l => l.StartsWith("POST " + api) && l.Contains(text));
	}

	static bool Shown(string text)
	{
		// EndsWith, unlike EventScreenTests' exact match, so coloured talk lines still match.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.isActiveAndEnabled && l.text.EndsWith(text));	// a talk's line after its colour
	}

	// what the prefab's UIButtonMessage sends on a tap: the handler gets the tapped object
	static void Tap(Component screen, string method, string button)
	{
		GameObject pressed = new GameObject(button);
		// Parented under the screen as a prefab button is. The handlers switch on its name.
		pressed.transform.parent = screen.transform;
		screen.gameObject.SendMessage(method, pressed);
		// Five frames so the handler's effects are in place before the next step.
		Frames(5);
	}

	// the dialog's answer, handed on once it has closed
	static void Answer(string button)
	{
		Wait(() => UIManager.I.CommonUI.IsOpenDialog());
		// An unparented object serves here; only its name is given.
		UIManager.I.CommonUI.CurrentDialog.OnButton(new GameObject(button));
		Wait(() => !UIManager.I.CommonUI.IsOpenDialog());
	}
}
