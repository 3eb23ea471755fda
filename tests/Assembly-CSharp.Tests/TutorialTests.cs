using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// A new player's tutorial (Tutorual.Step) as the game plays it against the server's stand-in (stubs/GameServer) on a free
// port: a new account (regist/create) on a device that starts with its token, as a second start of a new device does. The
// name entry of the first quest's talk (UI_Area.InputUserName, UI_InputUserName); the steps moved on by the answers to the
// requests their guides wait for, and the footer's screens the game unlocks by them.
public class TutorialTests
{
	[Fact]
	public void TheFirstQuestsTalkOpensTheNameEntryWhichWarnsAnEmptyNameThenSendsTheName()
	{
		Run(null, area =>
		{
			Assert.Equal(Tutorual.Step.UpdateUserName, GlobalDataManager.I.m_Tutorial.CurrentStep);	// from the register check
			Wait(() => TopMenuName() == "???");	// unnamed yet
			UI_AreaLocation location = TitleScreenTests.Get<List<UI_AreaLocation>>(area, "m_AreaLocations").Last();
			Wait(() => Fingers().Contains(location.gameObject));	// the map's finger: the last location
			location.SendMessage("OnButton", location.gameObject);
			UI_QuestListItem talkRow = Wait(() => area.m_LocationInfo.m_QuestListItems.FirstOrDefault());
			Assert.IsType<UI_QuestListTalkItem>(talkRow);	// its first quest's talk before it
			Wait(() => Fingers().Contains(talkRow.gameObject));
			AccountLoginTests.Tap(talkRow, "OnButton", "m_ButtonBG");
			UI_Talk talk = TapThrough("Welcome to the island.", "Tell me your name.");	// then EVENT,InputUserName

			UI_InputUserName entry = Wait(() => UnityEngine.Object.FindObjectOfType<UI_InputUserName>());
			AccountLoginTests.Tap(entry, "OnButton", "Toggle Agreement");
			TitleScreenTests.Get<UIInput>(entry, "m_InputName").value = "  ";
			AccountLoginTests.Tap(entry, "OnButton", "Button OK");
			AccountLoginTests.Tap(Wait(AccountLoginTests.OpenDialog), "OnButton", "Button OK");	// the empty name's warning
			Wait(() => AccountLoginTests.OpenDialog() == null);
			Assert.False(Sent("ajax/user/updatename", ""));

			TitleScreenTests.Get<UIInput>(entry, "m_InputName").value = "Hana";
			AccountLoginTests.Tap(entry, "OnButton", "Button OK");
			Wait(() => TopMenuName() == "Hana" && UnityEngine.Object.FindObjectOfType<UI_InputUserName>() == null);
			Assert.True(Sent("ajax/user/updatename", "{\"name\":\"Hana\"}"));
			Assert.Equal(Tutorual.Step.LocationSelect, GlobalDataManager.I.m_Tutorial.CurrentStep);	// the name's answer moved it on
			TapThrough("Nice to meet you Hana!");	// the talk goes on with the name
			Wait(() => !talk.gameObject.activeInHierarchy);
			Wait(() => Sent("ajax/quest/talkread", "{\"qid\":1,\"baType\":0"));
			Wait(() => area.m_LocationInfo.m_QuestListItems.FirstOrDefault() is UI_QuestListItem row && !(row is UI_QuestListTalkItem) && row.m_Quest.questId == 1);
		});
	}

	[Fact]
	public void AfterTheFirstQuestTheFingersLeadThroughKylesTalkToTheSecondQuestsRow()
	{
		Run(step: 30, posts: new[] { ("ajax/quest/talkread", "{\"qid\":1,\"baType\":0}"), ("ajax/quest/generate", "{\"qid\":1,\"qt\":\"q1\"}"),
			("ajax/quest/complete", "{\"qt\":\"q1\"}") }, steps: area =>	// quest 1 played
		{
			UI_QuestListItem row = FingeredRow(area);
			Assert.True(row is UI_QuestListTalkItem && row.m_Quest.questId == 1);	// Kyle's talk after it, the list's first
			AccountLoginTests.Tap(row, "OnButton", "m_ButtonBG");
			TapThrough("Pick the next place on the map.");
			Wait(() => { lock (s_Log) return s_Log.Count(l => l.StartsWith("POST ajax/quest/list")) >= 2; });	// its read opens quest 2: the Area again
			area = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Area>() is UI_Area a && a.CurrentPlace == UI_Area.Place.Map
				&& TitleScreenTests.Get<List<UI_AreaLocation>>(a, "m_AreaLocations").Count > 0 ? a : null);
			Assert.Equal(2, FingeredRow(area).m_Quest.questId);	// quest 2's row (Helena's talk before it), not quest 1's
		});
	}

	[Fact]
	public void TheCharacterGachaAndThePartyEditMoveTheStepOnAndThePortalOpensAfterThem()
	{
		Run(step: 155, steps: area =>	// GachaChara: the step the register check carries
		{
			Assert.Equal(Tutorual.Step.GachaChara, GlobalDataManager.I.m_Tutorial.CurrentStep);
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>() != null);	// the map's guide to the character gacha
			Assert.True(Footer<UI_FooterMainButtonGacha>().IsNeedTutorialFinger());
			Assert.False(FooterOn<UI_FooterMainButtonPortal>());	// the Portal from 165

			Footer<UI_FooterMainButtonGacha>().SendMessage("OnMainButton");	// the tutorial's footer goes straight to the Gacha
			UI_Gacha gacha = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Gacha>());
			UI_GachaCharaCrystal offer = Wait(() => Fingers().Select(f => f.GetComponentInParent<UI_GachaCharaCrystal>()).FirstOrDefault(c => c != null));	// the gacha its finger is on
			AccountLoginTests.Tap(offer, "OnButton", "Gacha Single Button");
			AccountLoginTests.Tap(Wait(AccountLoginTests.OpenDialog), "OnButton", "Button Yes");
			Wait(() => GlobalDataManager.I.m_Tutorial.CurrentStep == Tutorual.Step.DeckEdit);	// the draw's answer
			Assert.True(Footer<UI_FooterMainButtonParty>().IsNeedTutorialFinger());	// on to the Inn's party edit

			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			UI_InnTopMenu top = Wait(() => UnityEngine.Object.FindObjectOfType<UI_InnTopMenu>());
			int frame = 0;
			UI_UnitEditList edit = Wait(() =>
			{
				if (frame++ % 60 == 59) top.SendMessage("OnButton", top.ButtonDeckEdit.gameObject);
				return UnityEngine.Object.FindObjectOfType<UI_UnitEditList>() is UI_UnitEditList e && e.StockUnitListItems.Count(i => i.m_Unit != null) == 2 ? e : null;
			});
			UI_UnitListItem drawn = edit.StockUnitListItems.First(i => i.m_Unit != null && i.m_Unit.Card.name == "Knight");
			typeof(UI_UnitSelectList).GetMethod("SetSelectUnit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(edit, new object[] { 1, drawn });
			AccountLoginTests.Tap(edit, "OnButton", "Button Decide");
			Wait(() => GlobalDataManager.I.m_Tutorial.CurrentStep == Tutorual.Step.Portal);	// the party's answer
			Assert.Equal(new[] { "Swordsman", "Knight" }, GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Where(u => u != null).Select(u => u.Card.name));
			Assert.True(GlobalDataManager.I.m_Tutorial.IsEnablePortal());
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>() != null);
		});
	}

	[Fact]
	public void TheInnsWeaponChangeAndEnhanceMoveTheStepOnWithTheGachasSword()
	{
		Run(step: 120, posts: new[] { ("ajax/gacha/weaponexe", "{\"gId\":201}") }, steps: area =>	// the weapon gacha's Steel Sword drawn: WeaponEquip
		{
			Assert.Equal(Tutorual.Step.WeaponEquip, GlobalDataManager.I.m_Tutorial.CurrentStep);
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			UI_Inn inn = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Inn>() is UI_Inn i && i.gameObject.activeInHierarchy
				&& TitleScreenTests.Get<UI_UnitBar>(i, "m_InnUnitBar").m_Unit != null ? i : null);
			UI_UnitBar bar = TitleScreenTests.Get<UI_UnitBar>(inn, "m_InnUnitBar");
			Wait(() => Fingers().Contains(bar.m_ButtonChangeWeapon.gameObject));
			AccountLoginTests.Tap(bar, "OnButton", "Button Weapon Change");	// the new player's card read by the list's unit info
			UI_WeaponEditList list = TitleScreenTests.Get<UI_WeaponEditList>(inn, "m_InnWeaponEditList");
			Pick(list, "Steel Sword");
			AccountLoginTests.Tap(list, "OnButton", "Button Decide");
			Wait(() => GlobalDataManager.I.m_Tutorial.CurrentStep == Tutorual.Step.WeaponEnhance && bar.m_Unit.Weapon.name == "Steel Sword");

			Wait(() => Fingers().Contains(inn.MenuInnTop.ButtonWeapon.gameObject));	// the guide to the weapon shop's enhance
			inn.MenuInnTop.SendMessage("OnButton", inn.MenuInnTop.ButtonWeapon.gameObject);
			Wait(() => Fingers().Contains(inn.MenuWeaponTop.ButtonEnhance.gameObject));
			inn.MenuWeaponTop.SendMessage("OnButton", inn.MenuWeaponTop.ButtonEnhance.gameObject);
			list = TitleScreenTests.Get<UI_WeaponEditList>(inn, "m_WeaponEnhanceList");
			Pick(list, "Steel Sword");
			AccountLoginTests.Tap(list, "OnButton", "Button Decide");
			UI_WeaponEnhanceDetail detail = Wait(() => UnityEngine.Object.FindObjectOfType<UI_WeaponEnhanceDetail>());
			Assert.Equal("0", TitleScreenTests.Get<UILabel>(detail, "m_LabelCostGold").text);	// the tutorial's enhance is free
			AccountLoginTests.Tap(detail, "OnButton", "Button OK");
			AccountLoginTests.Tap(Wait(AccountLoginTests.OpenDialog), "OnButton", "Button Yes");
			Wait(() => GlobalDataManager.I.m_Tutorial.CurrentStep == Tutorual.Step.Quest5th);
			Assert.Equal(2, GlobalDataManager.I.m_Player.stockWeapons.Single(w => w.name == "Steel Sword").level);
		});
	}

	[Fact]
	public void TheQuestFootersWorldOpensTheWorldMapAndEndsTheTutorial()
	{
		Run(step: 220, steps: area =>	// World: the gold mine built; the step the register check carries
		{
			Assert.Equal(Tutorual.Step.World, GlobalDataManager.I.m_Tutorial.CurrentStep);
			UI_FooterMainButtonQuest quest = Footer<UI_FooterMainButtonQuest>();
			Wait(() => Fingers().Contains(quest.gameObject));
			quest.SendMessage("OnMainButton");	// its sub-menu shows the World alone, the finger on it
			UI_FooterSubButton world = Wait(() => SubButtons(quest).SingleOrDefault());
			Assert.Equal((int)UI_FooterMainButtonQuest.SubCategory.WORLD, world.Subcategory);
			Wait(() => Fingers().Contains(world.gameObject));

			world.SendMessage("OnButton");
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_RuneDriver>() != null && !GlobalDataManager.I.m_Tutorial.IsTutorial());	// world/list's answer: 230
			Assert.True(Sent("ajax/world/list", ""));
			Assert.Equal(Tutorual.Step.Complete, (Tutorual.Step)GlobalDataManager.I.m_Tutorial.step);
			Wait(() => UnityEngine.Object.FindObjectOfType<UI_SimpleTalk>() != null);	// Helena on the world map
			Footer<UI_FooterMainButtonParty>().SendMessage("OnMainButton");	// the footer's sub-menus open, no longer the tutorial's way
			Wait(() => SubButtons(Footer<UI_FooterMainButtonParty>()).Any());
			quest.SendMessage("OnMainButton");
			Wait(() => SubButtons(quest).Count() == 4);	// Home, Event, World, Memory
		});
	}

	// the map's finger on the location, the location tapped: the list's row the finger is on
	static UI_QuestListItem FingeredRow(UI_Area area)
	{
		UI_AreaLocation location = TitleScreenTests.Get<List<UI_AreaLocation>>(area, "m_AreaLocations").Last();
		Wait(() => Fingers().Contains(location.gameObject));
		location.SendMessage("OnButton", location.gameObject);
		return Wait(() => area.m_LocationInfo.m_QuestListItems.FirstOrDefault(r => Fingers().Contains(r.gameObject)));
	}

	// the footer button's sub-buttons shown
	static IEnumerable<UI_FooterSubButton> SubButtons(UI_FooterMainButton main)
	{
		return main.GetComponentsInChildren<UI_FooterSubButton>(true).Where(b => b.gameObject.activeInHierarchy);
	}

	// a weapon's row of the list tapped, once the list shows it
	static void Pick(UI_WeaponEditList list, string weapon)
	{
		UI_WeaponEditListItem row = Wait(() => list.GetComponentsInChildren<UI_WeaponEditListItem>().FirstOrDefault(i => i.m_Weapon != null && i.m_Weapon.name == weapon));
		EngineLoop.RunFrames(60);
		row.SendMessage("OnButton", row.gameObject);
		EngineLoop.RunFrames(60);
	}

	static T Footer<T>() where T : UI_FooterMainButton { return Wait(() => UnityEngine.Object.FindObjectOfType<T>()); }

	// the footer's button is on (UI_FooterMainButton.SetupMainButton: the tutorial's unlock)
	static bool FooterOn<T>() where T : UI_FooterMainButton
	{
		return ((UIButton)typeof(UI_FooterMainButton).GetField("m_button", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Footer<T>())).isEnabled;
	}

	// the player's name on the top menu (null while it is closed)
	static string TopMenuName()
	{
		return OutGameManager.I.Menu.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.name == "m_LabelName")?.text;
	}

	// what the tutorial's fingers point at (a finger made by a prefab's hand holds its place's object)
	static List<GameObject> Fingers()
	{
		return UnityEngine.Object.FindObjectsOfType<UI_Finger>().Where(f => f.isActiveAndEnabled)
			.Select(f => f.m_ConstTarget != null && f.m_ConstTarget.transform.parent != f.transform ? f.m_ConstTarget : f.transform.parent.gameObject).ToList();
	}

	// the talk's lines, each tapped on once it is shown whole; the talk
	static UI_Talk TapThrough(params string[] lines)
	{
		UI_Talk talk = null;
		foreach (string line in lines)
		{
			talk = Wait(() => UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.isActiveAndEnabled && l.text.EndsWith(line))
				? UnityEngine.Object.FindObjectsOfType<UI_Talk>().FirstOrDefault(t => t.gameObject.activeInHierarchy) : null);
			AccountLoginTests.Tap(talk, "OnButton", "Sprite Window BG");
		}
		return talk;
	}

	static readonly List<string> s_Log = new List<string>();

	static bool Sent(string api, string text)
	{
		lock (s_Log) return s_Log.Any(l => l.StartsWith("POST " + api) && l.Contains(text));
	}

	// The server's stand-in on a free port; a new account made (regist/create, named Hana and put at `step` on the server when
	// one is given, then the requests `posts` made for it: a weapon gacha drawn, a quest played); a device that starts with its token; the
	// steps on the Area's map. The device's save removed before (an earlier test's last area is not the island) and, with its
	// downloads, after
	static void Run(int? step, Action<UI_Area> steps, (string Api, string Body)[] posts = null)
	{
		TitleScreenTests.ClearScene();
		PlayerPrefs.DeleteAll();
		s_Log.Clear();
		string host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
		using GameServer server = new GameServer(host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		try
		{
			using HttpClient client = new HttpClient();
			HttpResponseMessage made = client.PostAsync(host + "ajax/regist/create", new StringContent("{}")).Result;
			string token = made.Headers.GetValues("Set-Cookie").First().Split(';')[0].Substring("token=".Length);
			if (step != null)
			{
				HttpRequestMessage name = new HttpRequestMessage(HttpMethod.Post, host + "ajax/user/updatename") { Content = new StringContent("{\"name\":\"Hana\"}") };
				name.Headers.Add("Cookie", "token=" + token);
				client.Send(name);
				JsonObject data = (JsonObject)typeof(GameServer).GetField("m_Data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(server);
				data["accounts"].AsArray().Single(a => (string)a["token"] == token)["tutorial"] = step;	// the account's step, set on the server
				foreach (var (api, body) in posts ?? new (string, string)[0])
				{
					HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Post, host + api) { Content = new StringContent(body) };
					post.Headers.Add("Cookie", "token=" + token);
					client.Send(post);
				}
			}
			Program.StartCommon(host);
			EngineLoop.RunFrame();
			GlobalDataManager.I.m_Account.token = token;	// what the device saved at its first start: the token, the Title seen
			GlobalDataManager.I.m_CommonSaveData.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
			GlobalDataManager.I.m_CommonSaveData.isGraphicsRecommended = true;	// the Area's graphics offer answered then
			new GameObject("RegisterManager").AddComponent<RegisterManager>();	// the register check of the start
			steps(Wait(() => UnityEngine.Object.FindObjectOfType<UI_Area>() is UI_Area a && a.CurrentPlace == UI_Area.Place.Map
				&& TitleScreenTests.Get<List<UI_AreaLocation>>(a, "m_AreaLocations").Count > 0 ? a : null));
		}
		finally
		{
			if (System.IO.Directory.Exists(NetworkManager.CacheDirectory)) System.IO.Directory.Delete(NetworkManager.CacheDirectory, true);
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	static T Wait<T>(Func<T> until) where T : class
	{
		T found = null;
		Wait(() => (found = until()) != null);
		return found;
	}

	static void Wait(Func<bool> until)
	{
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 90 && !until(); )	// at most 90 s of a busy machine
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(until());
	}
}
