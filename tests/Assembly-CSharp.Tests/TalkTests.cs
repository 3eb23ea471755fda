using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The story talks (UI_Talk's scripts, Event/<name>.txt; UI_LocationTalk's route talks, Location/Talk/<name>.txt) as the
// game opens them, against the server's stand-in (stubs/GameServer) on a free port with player1 of its data file: a
// quest's talk before it on the Area, the talk after the area's last quest and the area-clear talk, the battle's start
// talk, the event location's route talk with its choice, a location opened after its last talk.
public class TalkTests
{
	[Fact]
	public void AQuestsTalkBeforeItShowsItsLinesThenTheQuestTakesItsPlace()
	{
		Run(null, area =>
		{
			Assert.Equal(new[] { "UI_QuestListItem Slime Hunt", "UI_QuestListTalkItem Wolf Pack" }, Rows(OpenLocation(area, 0)));	// Green Field
			AccountLoginTests.Tap(area.m_LocationInfo.m_QuestListItems[1], "OnButton", "m_ButtonBG");
			TapThrough("Wolves are near.", "Be ready Player1.");	// the player's name in its line
			Wait(() => Sent("ajax/quest/talkread", "{\"qid\":1002,\"baType\":0") && Sent("ajax/quest/logtalkread", "\"qid\":1002"));
			Wait(() => Rows(area.m_LocationInfo.m_QuestListItems).SequenceEqual(new[] { "UI_QuestListItem Slime Hunt", "UI_QuestListItem Wolf Pack" }));
		});
	}

	[Fact]
	public void TheAreasLastQuestsTalkAfterItPlaysTheAreaClearTalkOnceThenTheWorld()
	{
		Run(() => Play(2001), area =>	// Stone Valley's Rock Golem cleared
		{
			OutGameManager.I.ChangeScene(OutGameManager.Scene.RuneDriver);	// the World's second area
			Func<int, UI_RuneDriverAreaSelectItem> item = id => UnityEngine.Object.FindObjectsOfType<UI_RuneDriverAreaSelectItem>().FirstOrDefault(i => TitleScreenTests.Get<AreaModel.Param>(i, "m_areaInfo").areaId == id);
			AccountLoginTests.Tap(Wait(() => item(2)), "OnButton", "BG");
			AccountLoginTests.Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_RuneDriverAreaInfoView>()), "OnButton", "Button Go");
			area = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Area>() is UI_Area a && GlobalDataManager.I.m_CurrentArea.areaId == 2 && a.CurrentPlace == UI_Area.Place.Map
				&& TitleScreenTests.Get<List<UI_AreaLocation>>(a, "m_AreaLocations").Count > 0 ? a : null);
			Assert.Equal(new[] { "UI_QuestListTalkItem Rock Golem", "UI_QuestListItem Rock Golem" }, Rows(OpenLocation(area, 0)));	// Stone Gate: the talk after it, above it
			AccountLoginTests.Tap(area.m_LocationInfo.m_QuestListItems[0], "OnButton", "m_ButtonBG");
			TapThrough("The golem has fallen.");
			TapThrough("The valley is free.");	// back on the map: the area-clear talk, then UI_AreaClear
			Wait(() => OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.RuneDriver);
			Assert.True(GlobalDataManager.I.m_CommonSaveData.read.IsLocationTalk("talk_area_02_clear"));	// seen: not played again
		});
	}

	[Fact]
	public void AnAreaClearedByItsLastQuestShowsClearedOnTheWorld()
	{
		Run(() => Play(2001), area =>	// Stone Valley's Rock Golem (areaEndFlag) cleared before the start
		{
			OutGameManager.I.ChangeScene(OutGameManager.Scene.RuneDriver);
			Func<int, UISprite> mark = id => UnityEngine.Object.FindObjectsOfType<UI_RuneDriverAreaSelectItem>().Where(i => TitleScreenTests.Get<AreaModel.Param>(i, "m_areaInfo")?.areaId == id)
				.Select(i => TitleScreenTests.Get<UISprite>(i, "m_SpriteClear")).FirstOrDefault();
			Wait(() => mark(2)?.gameObject.activeSelf == true);	// area/list reads it cleared (AreaModel.Param.Status.Cleared)
			Assert.False(mark(4).gameObject.activeSelf);	// Event Square: not cleared
		});
	}

	[Fact]
	public void TheBattleWaitsForItsStartTalkAndGoesOnAfterIt()
	{
		Run(() => Post("ajax/quest/talkread", "{\"qid\":1002,\"baType\":0}"), area =>	// Wolf Pack's talk before it read
		{
			AccountLoginTests.Tap(OpenLocation(area, 0)[1], "OnButton", "m_ButtonBG");	// its row, the helper, the Deck's challenge
			AccountLoginTests.Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_FriendListItem>()), "OnButton", "Button");
			Wait(() => area.CurrentPlace == UI_Area.Place.Deck);
			AccountLoginTests.Tap(area, "OnButton", "Button (btn_challenge) Deck");
			Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStateTalking && Shown("Here they come!"));
			EngineLoop.RunFrames(120);
			Assert.IsType<StageManagerStateTalking>(StageManager.I.StateContext.CurrentState);	// the battle waits for the talk
			TapThrough("Here they come!");
			Wait(() => StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Wait(() => Sent("ajax/quest/logstagetalk", "{\"qid\":1002,\"sid\":1,\"seType\":0"));
		});
	}

	[Fact]
	public void TheEventLocationsRouteTalkTakesTheRouteChosen()
	{
		Run(null, area =>
		{
			AccountLoginTests.Tap(Wait(() => UnityEngine.Object.FindObjectsOfType<UI_AreaMenu>().FirstOrDefault(m => TitleScreenTests.Get<object>(m, "m_OnCallback") != null)), "OnClickEvent", "eventButton");
			AccountLoginTests.Tap(Wait(() => UnityEngine.Object.FindObjectsOfType<UI_EventLocationListItem>().FirstOrDefault(i => i.EventLocation.name == "Crossroads")), "OnButton", "x");
			UI_LocationTalk talk = Wait(() => Shown("Two roads lead on. Which one?") ? UnityEngine.Object.FindObjectOfType<UI_LocationTalk>() : null);
			AccountLoginTests.Tap(talk, "OnButton", "Sprite Window BG");
			Wait(() => Shown("West road"));	// the choice
			AccountLoginTests.Tap(talk, "OnButton", "west");
			Wait(() => Shown("The west road it is."));
			AccountLoginTests.Tap(talk, "OnButton", "Sprite Window BG");
			Wait(() => Sent("ajax/route-talk/read-route-talk", "{\"talkId\":1,\"route\":2}"));
			Wait(() => GlobalDataManager.I.m_CurrentEvent.routeTalkDataList.Count == 0 && Rows(area.m_LocationInfo.m_QuestListItems).SequenceEqual(new[] { "UI_QuestListItem Crossroad Watch" }));	// read: the next list has none
		});
	}

	[Fact]
	public void ALocationsLastTalkOpensItsMessageOnceThenTheAreaAgain()
	{
		Run(() => { Play(1001); Post("ajax/quest/talkread", "{\"qid\":1002,\"baType\":0}"); Play(1002); }, area =>	// Green Field all cleared
		{
			List<UI_QuestListItem> rows = OpenLocation(area, 0);
			Wait(() => Sent("ajax/quest/open-location", "\"modeOpenMsg\":\"\""));	// on the way in: nothing opens yet
			Assert.Equal(new[] { "UI_QuestListItem Slime Hunt", "UI_QuestListTalkItem Wolf Pack", "UI_QuestListItem Wolf Pack" }, Rows(rows));	// the talk after it above it
			AccountLoginTests.Tap(rows[1], "OnButton", "m_ButtonBG");
			TapThrough("The field is safe again.");
			Wait(() => UIManager.I.CommonUI.IsOpenDialog() && Shown("Green Field is cleared"));	// the location's last talk read: it opens
			EngineLoop.RunFrames(30);
			AccountLoginTests.Tap(UIManager.I.CommonUI.CurrentDialog, "OnButton", "Button OK");
			int lists = 0;
			lock (s_Log) lists = s_Log.Count(l => l.StartsWith("POST ajax/quest/list"));
			Wait(() => { lock (s_Log) return s_Log.Count(l => l.StartsWith("POST ajax/quest/list")) > lists; });	// the Area again
			Wait(() => GlobalDataManager.I.m_CurrentArea.questList.locations.Single(l => l.locationId == 101).hasModeOpenMsgFlg == 0);	// once
		});
	}

	// the talk's lines, each tapped on once it is shown whole, then the talk closed
	static void TapThrough(params string[] lines)
	{
		UI_Talk talk = null;
		foreach (string line in lines)
		{
			talk = Wait(() => Shown(line) ? UnityEngine.Object.FindObjectsOfType<UI_Talk>().FirstOrDefault(t => t.gameObject.activeInHierarchy) : null);
			AccountLoginTests.Tap(talk, "OnButton", "Sprite Window BG");
		}
		Wait(() => !talk.gameObject.activeInHierarchy);
	}

	// the location's rows once it is open
	static List<UI_QuestListItem> OpenLocation(UI_Area area, int location)
	{
		UI_AreaLocation at = TitleScreenTests.Get<List<UI_AreaLocation>>(area, "m_AreaLocations")[location];
		at.SendMessage("OnButton", at.gameObject);
		return Wait(() => area.m_LocationInfo.m_QuestListItems.Count > 0 ? area.m_LocationInfo.m_QuestListItems : null);
	}

	static IEnumerable<string> Rows(List<UI_QuestListItem> rows) { return rows.Select(r => r.GetType().Name + " " + r.m_Quest.name).ToList(); }

	static bool Shown(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.isActiveAndEnabled && l.text.EndsWith(text));	// a talk's line after its colour
	}

	static readonly List<string> s_Log = new List<string>();
	static string s_Host;

	static bool Sent(string api, string text)
	{
		lock (s_Log) return s_Log.Any(l => l.StartsWith("POST " + api) && l.Contains(text));
	}

	// the account's request, as the game sends it with its token
	static string Post(string api, string json)
	{
		using HttpClient client = new HttpClient();
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, s_Host + api) { Content = new StringContent(json) };
		request.Headers.Add("Cookie", "token=standin-token-0001");
		return client.Send(request).Content.ReadAsStringAsync().Result;
	}

	// a quest played and won before the start (its generate and complete)
	static void Play(int qid)
	{
		Post("ajax/quest/generate", "{\"qid\":" + qid + ",\"qt\":\"t" + qid + "\"}");
		Assert.Contains("\"after\"", Post("ajax/quest/complete", "{\"qt\":\"t" + qid + "\"}"));
	}

	// The server's stand-in on a free port (`before`: requests of the account before the start), the start's take-over login
	// of player1, then the steps on its Area; the device's save and downloads removed after
	static void Run(Action before, Action<UI_Area> steps)
	{
		TitleScreenTests.ClearScene();
		s_Log.Clear();
		s_Host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
		using GameServer server = new GameServer(s_Host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		try
		{
			before?.Invoke();
			Program.StartCommon(s_Host);
			EngineLoop.RunFrame();
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			EventScreenTests.Login();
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
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 90 && !until(); )	// at most 90 s of a busy machine (others share the cores)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(until());
	}
}
