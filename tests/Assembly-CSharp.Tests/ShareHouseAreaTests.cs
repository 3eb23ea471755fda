using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The share house on an Area map (Stone Valley, area 2: quest/list's modelPositions stand its status board and its building,
// shareHouseStatus carries player 1's share house there), from the start's managers against the server's stand-in on a free
// port: the status screen from its balloon (sharehouse/getstatus), the building's level-up and boost for the house's event
// money. Player 1 logs in once for the class; the tests share the account.
public class ShareHouseAreaTests : IClassFixture<ShareHouseAreaTests.Player1>
{
	public sealed class Player1 : IDisposable
	{
		readonly GameServer m_Server;

		public Player1()
		{
			TitleScreenTests.ClearScene();
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			string host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
			m_Server = new GameServer(host, s => { lock (s_Log) s_Log.Add(s); }) { RelayPort = CoopRelayTests.FreePort() };
			m_Server.Start();
			try
			{
				Program.StartCommon(host);
				EngineLoop.RunFrame();
				SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
				UI_Title title = Wait(() => UnityEngine.Object.FindObjectOfType<UI_Title>() is UI_Title t && TitleScreenTests.Get<UIButton>(t, "m_ButtonAdvanced").gameObject.activeSelf ? t : null);
				Tap(title, "OnClick", "Button (btn_advanced)");
				UI_AccountLogin login = Wait(() => UnityEngine.Object.FindObjectOfType<UI_AccountLogin>());
				Tap(login, "OnButton", "Button Menu Wcat");
				TitleScreenTests.Get<UIInput>(login, "m_InputWcatEmail").value = "player1@example.com";
				TitleScreenTests.Get<UIInput>(login, "m_InputWcatPassword").value = "wcat-pass-1";
				Tap(login, "OnButton", "Button Wcat OK");
				Answer("Button OK");
				Wait(() => UnityEngine.Object.FindObjectOfType<UI_AreaMenu>());
			}
			catch
			{
				Dispose();	// xunit disposes no fixture whose constructor threw
				throw;
			}
		}

		public void Dispose()
		{
			if (System.IO.Directory.Exists(NetworkManager.CacheDirectory)) System.IO.Directory.Delete(NetworkManager.CacheDirectory, true);
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.DeleteAll();
			TitleScreenTests.ClearScene();
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
			m_Server.Dispose();
		}
	}

	public ShareHouseAreaTests(Player1 player) { }

	[Fact]
	public void MissionTalksAreReadOnceAndTheSnsOpenedAgainReadsThemReadFromTheServer()
	{
		StoneValley();
		Balloon(4);	// the SNS post (ShareHouse_Sns): its prefab from the area's extended data (share_house_param.snsPrefab)
		UI_ShareHouseSns sns = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseSns>());
		Wait(() => Talks().Length == 3);
		Assert.True(Sent("ajax/citymission/list", "\"areaId\":2"));
		UILabel unread = Unread(sns);
		int cleared = Talks().Count(t => t.Data.IsCleared && !t.Data.IsAchieved);	// the Scout's, unless its test has received it
		Assert.Equal((2 + cleared).ToString(), unread.text);
		int read = Count("ajax/sharehouse/talkread");

		// each unread talk played to its end: sent read once, its row no longer new, the footer's unread count down
		foreach (var (chara, id, left) in new[] { ("Gatekeeper", "2001", 1), ("Miner", "2002", 0) })
		{
			Tap(TalkOf(chara), "OnClick", chara);
			Wait(() => Sent("ajax/sharehouse/talkread", "\"id\":\"" + id + "\",\"abType\":0,\"areaId\":2") && TitleScreenTests.Get<GameObject>(TalkOf(chara), "m_StatusNonRead").activeSelf == false);
			Assert.Equal(++read, Count("ajax/sharehouse/talkread"));
			Assert.Equal((left + cleared).ToString(), unread.text);
			Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionMsg>(), "OnClickBack", "x");
		}

		// a talk read already plays again and sends nothing
		Tap(TalkOf("Gatekeeper"), "OnClick", "Gatekeeper");
		Wait(() => UnityEngine.Object.FindObjectsOfType<UI_ShareHouseMissionMsgItem>().Count(i => TitleScreenTests.Get<UILabel>(i, "m_Message").text == "Can you clear Stone Gate?") == 1);
		for (int i = 0; i < 120; i++) EngineLoop.RunFrame();
		Assert.Equal(read, Count("ajax/sharehouse/talkread"));
		Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionMsg>(), "OnClickBack", "x");

		// closed and opened again: the list as the server keeps it, both talks read
		int listed = Count("ajax/citymission/list");
		Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionList>(), "OnClickClose", "x");
		Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseSns>() == null);
		Balloon(4);
		Wait(() => Count("ajax/citymission/list") > listed && Talks().Length == 3);
		Assert.All(Talks(), t => Assert.True(t.Data.sharehouseData.IsBeforeRead && !TitleScreenTests.Get<GameObject>(t, "m_StatusNonRead").activeSelf));
		Assert.Equal(cleared > 0, Unread(UnityEngine.Object.FindObjectOfType<UI_ShareHouseSns>()).gameObject.activeSelf);
		Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionList>(), "OnClickClose", "x");
	}

	[Fact]
	public void ClearedMissionsAfterTalkReceivesItsRewardForTheAreaAndItsRowReadsAchieved()
	{
		StoneValley();
		Balloon(4);
		Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseSns>() != null && Talks().Length == 3);
		int crystal = GlobalDataManager.I.m_Player.status.crystal;
		int completed = Count("ajax/citymission/complete");

		// its after-talk played to its end: read (abType 1), then received with the area: the reward's dialog, the crystals, the row achieved
		Tap(TalkOf("Scout"), "OnClick", "Scout");
		Wait(() => Sent("ajax/sharehouse/talkread", "\"id\":\"2003\",\"abType\":1,\"areaId\":2") && Count("ajax/citymission/complete") > completed);
		Assert.True(Sent("ajax/citymission/complete", "{\"ids\":[\"2003\"],\"page\":0,\"category\":2,\"questChallengeId\":0,\"areaId\":2}"));
		Answer("Button OK");
		Wait(() => TalkOf("Scout").Data.IsAchieved && TitleScreenTests.Get<UI_ShareHouseMissionListItemStatus>(TalkOf("Scout"), "m_ArchivedStatus").gameObject.activeSelf);
		Assert.Equal(crystal + 30, GlobalDataManager.I.m_Player.status.crystal);

		// received once: its talk plays again and sends nothing
		Tap(TalkOf("Scout"), "OnClick", "Scout");
		Wait(() => UnityEngine.Object.FindObjectsOfType<UI_ShareHouseMissionMsgItem>().Any(i => TitleScreenTests.Get<UILabel>(i, "m_Message").text == "The valley is safe. Thank you."));
		for (int i = 0; i < 120; i++) EngineLoop.RunFrame();
		Assert.Equal(completed + 1, Count("ajax/citymission/complete"));
		Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionMsg>(), "OnClickBack", "x");
		Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionList>(), "OnClickClose", "x");
	}

	// a row's picture given another while its own downloads: the old download's hold let go, the new one runs at once;
	// given none: the picture shown cleared (UI_ShareHouseTextureLoader.Setup)
	[Fact]
	public void MissionRowsPictureChangedLetsTheOldDownloadGoAndNoPictureClearsIt()
	{
		StoneValley();
		Balloon(4);
		Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseSns>() != null && Talks().Length == 3);
		UI_ShareHouseTextureLoader icon = TitleScreenTests.Get<UI_ShareHouseTextureLoader>(TalkOf("Gatekeeper"), "m_CharaTex");
		Wait(() => icon.Texture != null && !ResourceManager.I.m_IsExec);
		icon.Setup(UI_ShareHouseUtil.CreateCharacterIconPath("icn_face_90000001"), false);	// not loaded yet: its download runs
		string next = UI_ShareHouseUtil.CreateCharacterIconPath("icn_face_90000002");
		icon.Setup(next, false);
		Assert.Equal(ResourceManager.CalculateDownloadHash(next), ResourceManager.I.CurrentDownloadHash);
		Wait(() => icon.Texture != null && !NetworkManager.I.IsLoading() && !ResourceManager.I.m_IsExec);
		EngineLoop.RunFrames(10);
		icon.Setup("", false);
		Assert.Null(icon.Texture);
		Tap(UnityEngine.Object.FindObjectOfType<UI_ShareHouseMissionList>(), "OnClickClose", "x");
	}

	static UI_ShareHouseMissionListItem[] Talks() { return UnityEngine.Object.FindObjectsOfType<UI_ShareHouseMissionListItem>().Where(t => t.Data != null).ToArray(); }

	static UILabel Unread(UI_ShareHouseSns sns) { return TitleScreenTests.Get<UILabel>(TitleScreenTests.Get<UI_ShareHouseSnsFooterButton[]>(sns, "m_Buttons")[0], "m_NewCountLabel"); }

	static UI_ShareHouseMissionListItem TalkOf(string chara) { return Talks().Single(t => t.Data.sharehouseData.charaName == chara); }

	[Fact]
	public void StatusBoardsBalloonOpensTheShareHousesStatusAsTheServerKeepsIt()
	{
		StoneValley();
		int asked = Count("ajax/sharehouse/getstatus");
		Balloon(1);
		UI_ShareHouseStatus status = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseStatus>() is UI_ShareHouseStatus s
			&& TitleScreenTests.Get<UILabel[]>(s, "m_status")[1].text == "60" ? s : null);
		Assert.Equal(asked + 1, Count("ajax/sharehouse/getstatus"));
		Assert.True(Sent("ajax/sharehouse/getstatus", "\"areaId\":2"));
		Assert.Equal("/100", TitleScreenTests.Get<UILabel[]>(status, "m_statusMax")[0].text);
	}

	[Fact]
	public void BuildingLevelsUpForItsMoneyIsBoostedAndIsRefusedWhenTheMoneyRunsShort()
	{
		StoneValley();
		ShareHouseStatusModel.Param house = GlobalDataManager.I.ShareHouseStatus;
		int money = house.eventMoney;	// 300, less the invite's boost when that test ran first
		Assert.Equal(1, house.building.level);
		int listed = Count("ajax/quest/list");
		Balloon(2);
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseBuild>()), "OnButtonOK", "x");
		Wait(() => Sent("ajax/sharehouse/buildinglevelup", "\"nextLevel\":2") && Count("ajax/quest/list") > listed);
		Answer("Button OK");	// the level-up's message, on the Area opened again
		Wait(() => GlobalDataManager.I.ShareHouseStatus is var s && s.building.level == 2 && s.eventMoney == money - 200 && s.building.GetRemainingTime().TotalSeconds > 0 ? s : null);

		// the build under way finished at once for 50 an hour left
		Balloon(2);
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseBuild>()), "OnButtonOK", "x");
		Wait(() => GlobalDataManager.I.ShareHouseStatus is var s && s.eventMoney == money - 250 && s.building.GetRemainingTime().TotalSeconds <= 0 ? s : null);

		// level 3 costs 200: the game's own check refuses it and sends nothing
		Balloon(2);
		UI_ShareHouseBuild build = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseBuild>());
		Assert.Equal("Lv 3", TitleScreenTests.Get<UILabel>(build, "nextLevel").text);
		Tap(build, "OnButtonOK", "x");
		Answer("Button OK");
		Assert.Equal(1, Count("ajax/sharehouse/buildinglevelup"));
		Assert.Equal(1, Count("ajax/sharehouse/buildingboost"));
		Tap(build, "OnButtonCancel", "x");
	}

	[Fact]
	public void InvitesPremiumIsRefusedWithoutItsLayoutAndItsWaitIsBoostedForTheHousesMoney()
	{
		StoneValley();
		int money = GlobalDataManager.I.ShareHouseStatus.eventMoney;
		Balloon(3);
		UI_ShareHouse2Invite invite = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Invite>() is UI_ShareHouse2Invite i
			&& TitleScreenTests.Get<GameObject>(i, "m_premiumBoostButton").activeSelf ? i : null);
		Assert.True(Sent("ajax/sharehouse/inviteinfo", "\"areaId\":2"));

		// the premium invite asks for a layout the player has not: only the game's message box, nothing sent
		int invited = Count("ajax/sharehouse/invite ");
		Tap(invite, "OnButtonInvitePremium", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Assert.Equal(invited, Count("ajax/sharehouse/invite "));	// (not inviteinfo)

		// its two hours' wait skipped for 20 an hour: the invite screen reads the money left, the premium invite is open
		Tap(invite, "OnButtonBoost", "x");
		UI_ShareHouseMessageBox boost = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>());
		Assert.Equal("40", TitleScreenTests.Get<UILabel[]>(boost, "m_costText")[0].text);
		Tap(boost, "OnButtonOK", "x");
		Wait(() => TitleScreenTests.Get<UILabel>(invite, "m_eventMoney").text == (money - 40).ToString("#,0") && TitleScreenTests.Get<GameObject>(invite, "m_premiumInviteButton").activeSelf);
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Tap(invite, "OnButtonCancel", "x");
	}

	// Stone Valley as the world map's Go opens it, its three locations shown and its four models standing
	static void StoneValley()
	{
		int listed = Count("ajax/quest/list");
		GlobalDataManager.I.m_CurrentArea = new AreaModel.Param { areaId = 2 };
		OutGameManager.I.ChangeScene(OutGameManager.Scene.Area);
		Wait(() => Count("ajax/quest/list") > listed && UnityEngine.Object.FindObjectOfType<UI_AreaMenu>() != null && UnityEngine.Object.FindObjectOfType<UI_Area>() is UI_Area a
			&& TitleScreenTests.Get<List<UI_AreaLocation>>(a, "m_AreaLocations").Count == 3 && a.m_modelObjects.Count == 4 ? a : null);
	}

	// a model's balloon on the map touched (UI_AreaObject.OnTap, as the balloon's button; a balloon takes one touch a second)
	static void Balloon(int modelId)
	{
		for (int i = 0; i < 70; i++) EngineLoop.RunFrame();
		UnityEngine.Object.FindObjectOfType<UI_Area>().m_modelObjects[modelId].OnTap();
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}

	static readonly List<string> s_Log = new List<string>();

	static bool Sent(string api, string text) { lock (s_Log) return s_Log.Any(l => l.StartsWith("POST " + api) && l.Contains(text)); }

	static int Count(string api) { lock (s_Log) return s_Log.Count(l => l.StartsWith("POST " + api)); }

	// bounded by real time: 40 s at most (the machine is shared)
	static T Wait<T>(Func<T> found) where T : class
	{
		T t = null;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while ((t = found()) == null && clock.ElapsedMilliseconds < 40000)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		if (t == null) lock (s_Log) Console.WriteLine("sent: " + string.Join("\n", s_Log.Select(l => l.Length > 200 ? l.Substring(0, 200) : l)));
		Assert.NotNull(t);
		return t;
	}

	static void Wait(Func<bool> done) { Wait(() => done() ? "" : null); }

	// what the prefab's UIButtonMessage sends on a tap: the handler gets the tapped object
	static void Tap(Component screen, string method, string button)
	{
		GameObject tapped = new GameObject(button);
		tapped.transform.parent = screen.transform;
		screen.SendMessage(method, tapped);
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
	}

	static void Answer(string button)
	{
		UI_Dialog dialog = Wait(() => UIManager.I.CommonUI.IsOpenDialog() ? UIManager.I.CommonUI.CurrentDialog : null);
		for (int i = 0; i < 30; i++) EngineLoop.RunFrame();	// opened
		Tap(dialog, "OnButton", button);
		Wait(() => !dialog.gameObject.activeSelf || !UIManager.I.CommonUI.IsOpenDialog());
	}

	// the visitor list's sort by a favorite reads the slot its filters read (a visitor's favorites: wall, furniture, floor)
	[Fact]
	public void VisitorListSortsByTheFavoriteFloorAndFurniture()
	{
		var list = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Area/ShareHouse2/UI_ShareHouse2VisitorList"))).GetComponent<UI_ShareHouse2VisitorList>();
		PeopleItemModel a = new PeopleItemModel { id = 1, favorites = new[] { "wall", "furniture-b", "floor-a" } };
		PeopleItemModel b = new PeopleItemModel { id = 2, favorites = new[] { "wall", "furniture-a", "floor-b" } };
		typeof(UI_ShareHouse2VisitorList).GetField("m_orgItems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(list, new[] { b, a });
		try
		{
			list.Sort(new UI_ShareHouse2VisitorList.SortData { sortType = UI_ShareHouse2VisitorList.SortData.SortType.FavoriteFloor });
			Assert.Equal(new[] { 1, 2 }, TitleScreenTests.Get<PeopleItemModel[]>(list, "m_items").Select(p => p.id));
			list.Sort(new UI_ShareHouse2VisitorList.SortData { sortType = UI_ShareHouse2VisitorList.SortData.SortType.FavoriteFurniture });
			Assert.Equal(new[] { 2, 1 }, TitleScreenTests.Get<PeopleItemModel[]>(list, "m_items").Select(p => p.id));
		}
		finally { UnityEngine.Object.Destroy(list.gameObject); }
	}

	[Fact]
	public void RandomInviteBringsAVisitorWhoseResultShowsAndTheHouseKeepsThemForItsMoney()
	{
		StoneValley();
		int money = GlobalDataManager.I.ShareHouseStatus.eventMoney, people = GlobalDataManager.I.ShareHouseStatus.eventPeople;
		Balloon(3);
		UI_ShareHouse2Invite invite = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Invite>() is UI_ShareHouse2Invite i
			&& TitleScreenTests.Get<GameObject>(i, "m_randomInviteButton").activeSelf ? i : null);
		int asked = Count("ajax/sharehouse/inviteinfo");
		Tap(invite, "OnButtonInviteRandom", "x");
		UI_ShareHouseMessageBox box = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>());
		Assert.Equal("30", TitleScreenTests.Get<UILabel[]>(box, "m_costText")[0].text);
		Tap(box, "OnButtonOK", "x");

		// the result: the visitor's scene, its people before and after, closed when its animations end; the invites opened again
		UI_ShareHouse2InviteResult result = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2InviteResult>());
		Assert.Equal(people.ToString(), result.m_peopleOldText.text);
		Assert.Equal((people + 1).ToString(), result.m_peopleNewText.text);
		Assert.True(Sent("ajax/sharehouse/invite ", "\"useMoney\":30"));
		invite = Wait(() => result == null && UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Invite>() is UI_ShareHouse2Invite i
			&& TitleScreenTests.Get<ShareHouseInviteInfoModel.Param>(i, "m_param") != null ? i : null);
		Assert.Equal(asked + 1, Count("ajax/sharehouse/inviteinfo"));
		Assert.Equal((money - 30).ToString("#,0"), TitleScreenTests.Get<UILabel>(invite, "m_eventMoney").text);
		Assert.True(TitleScreenTests.Get<ShareHouseInviteInfoModel.Param>(invite, "m_param").people.items[0].have);	// the visitor met, kept
		Tap(invite, "OnButtonCancel", "x");

		// the status read again: the house's people and money as the server keeps them
		GlobalDataManager.I.ShareHouseStatus.eventPeople = -1;
		Balloon(1);
		UI_ShareHouseStatus status = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseStatus>());
		Wait(() => GlobalDataManager.I.ShareHouseStatus.eventPeople == people + 1 && GlobalDataManager.I.ShareHouseStatus.eventMoney == money - 30);
		Tap(status, "OnClose", "x");
	}

	[Fact]
	public void RenovationRefusesAnItemTooDearBuysOneAndShowsTheChosenRowsAsTheServerKeepsThem()
	{
		StoneValley();
		int money = GlobalDataManager.I.ShareHouseStatus.eventMoney;
		Balloon(3);
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Invite>()), "OnButtonRenovation", "x");
		UI_ShareHouse2Renovation renovation = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Renovation>() is UI_ShareHouse2Renovation r && Item(r, "Wall 5") != null ? r : null);

		// Wall 5 costs 800, more than the house has: the game's own box, nothing bought
		Tap(Item(renovation, "Wall 5"), "OnButtonSelect", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Assert.Equal(0, Count("ajax/sharehouse/buyrenovationitem"));

		// Wall 3 bought for 50, then it and Floor 2 chosen and set (Furniture 1 stays)
		Tap(Item(renovation, "Wall 3"), "OnButtonSelect", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Wait(() => TitleScreenTests.Get<UILabel>(renovation, "m_eventMoney").text == (money - 50).ToString("#,0") && Item(renovation, "Wall 3").Model.have);
		Assert.True(Sent("ajax/sharehouse/buyrenovationitem", "\"itemId\":3"));
		foreach (string name in new[] { "Wall 3", "Floor 2" })
		{
			Tap(Item(renovation, name), "OnButtonSelect", "x");
			Wait(() => !TitleScreenTests.Get<bool>(renovation, "m_loading"));
		}
		Tap(renovation, "OnButtonSet", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouseMessageBox>()), "OnButtonOK", "x");
		Assert.True(Sent("ajax/sharehouse/renovation", "\"items\":[3,7,11]"));

		// opened again from the invites (asked again): the rows show what the server keeps
		int asked = Count("ajax/sharehouse/inviteinfo");
		Tap(renovation, "OnButtonCancel", "x");
		UI_ShareHouse2Invite invite = Wait(() => Count("ajax/sharehouse/inviteinfo") > asked && UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Invite>() is UI_ShareHouse2Invite i
			&& TitleScreenTests.Get<ShareHouseInviteInfoModel.Param>(i, "m_param") != null ? i : null);
		Tap(invite, "OnButtonRenovation", "x");
		renovation = Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Renovation>() is UI_ShareHouse2Renovation r && Item(r, "Wall 3") != null ? r : null);
		Assert.Equal(new[] { "Wall 3", "Floor 2", "Furniture 1" }, TitleScreenTests.Get<List<UI_ShareHouse2RenovationItem>>(renovation, "m_items")
			.Where(i => TitleScreenTests.Get<GameObject>(i, "m_usingFramge").activeSelf).Select(i => i.Model.name));
		Tap(renovation, "OnButtonCancel", "x");
		Tap(Wait(() => UnityEngine.Object.FindObjectOfType<UI_ShareHouse2Invite>()), "OnButtonCancel", "x");
	}

	// a renovation item's row by its name (null while the rows are made)
	static UI_ShareHouse2RenovationItem Item(UI_ShareHouse2Renovation renovation, string name)
	{
		return TitleScreenTests.Get<List<UI_ShareHouse2RenovationItem>>(renovation, "m_items").FirstOrDefault(i => i != null && i.Model?.name == name);
	}
}
