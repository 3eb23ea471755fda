using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The Town's other actions from the start's Common managers against the server stand-in, player1's town set up once for the
// class (some 10-20 s): each test uses buildings of its own (the flower beds 3, 4, 5, the inn, the gold mine, a new one) and
// leaves the Town idle. What the server keeps is read back as the Town opened again reads it (city/info).
public class TownActionTests : IClassFixture<TownActionTests.Town>
{
	public class Town : IDisposable
	{
		readonly GameServer m_Server;
		readonly string m_Device;
		readonly string m_OldDevice = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");

		public Town() : this("standin-token-0001", "town-action-",	// player1, as the login leaves it; set up, its menu in (a tap on it waits for that)
			() => TownManager.I.Buildings.Count > 0 && TownManager.I.State.CurrentState != null) { }

		// the account of the token, its town set up once `ready` holds too
		protected Town(string token, string device, Func<bool> ready)
		{
			m_Device = Path.Combine(Path.GetTempPath(), device + Guid.NewGuid().ToString("N"));
			string host = "http://127.0.0.1:" + CoopRelayTests.FreePort() + "/";
			m_Server = new GameServer(host, s => { }) { RelayPort = CoopRelayTests.FreePort() };
			m_Server.Start();
			Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", m_Device);	// a device of its own: no asset cache of another run

			TitleScreenTests.ClearScene();
			Program.StartCommon();
			foreach (string name in new[] { "APP_HOST", "IMG_HOST" }) typeof(NetworkManager).GetProperty(name).SetValue(null, host);
			EngineLoop.RunFrame();
			GlobalDataManager.I.m_PassiveSkillGroupMaster.initilaized = true;
			GlobalDataManager.I.m_RaceNameMaster.initilaized = true;
			Cookie.setCookieToken(token);
			CheckRegisterModel login = null;
			NetworkManager.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, ret => login = ret);
			Until(() => login != null);
			GlobalDataManager.I.m_Player.info = login.result.userInfo;
			GlobalDataManager.I.m_Player.status = login.result.userStatus;
			GlobalDataManager.I.m_Player.SetStockCards(login.result.cards);
			GlobalDataManager.I.m_Player.stockItems = login.result.items;
			DefaultWeaponModel weapons = null;	// the default weapons, as the Title reads them (a friend's unit shows its leader's)
			NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, ret => weapons = ret);
			Until(() => weapons != null);
			GlobalDataManager.I.m_Environment.defaultWeapons = weapons.result;
			GlobalDataManager.I.m_Player.stockWeapons = login.result.weapons;
			GlobalDataManager.I.m_Player.SetDecks(login.result.decks);
			GlobalDataManager.I.m_Player.RefreshDecks();
			bool loaded = false;	// the sound effects' bundle, as the startup download keeps it
			ResourceManager.I.LoadAsyncRequest(new System.Collections.Generic.List<string> { AssetModel.Sound.GetUnionAssetPath() }, GlobalDataManager.I, a => loaded = true);
			Until(() => loaded);
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			Until(() => TownManager.IsValid() && TownManager.I.Data != null && ready() && !TownManager.I.IsSetupASync && !TownManager.I.MainMenu.SliderMenu.IsMoving);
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
	}

	public TownActionTests(Town town) { }

	// frames until `done` (the requests answer on other threads), at most 90 s of a busy machine (the Town sets itself up in some 10-20 s)
	internal static void Until(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 90)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(done());
	}

	// what a player's tap on an object of the screen sends (the prefab's UIButtonMessage)
	internal static void Tap(Component screen, string method, string button = "x")
	{
		GameObject pressed = new GameObject(button);
		pressed.transform.parent = screen.transform;
		screen.gameObject.SendMessage(method, pressed);
		EngineLoop.RunFrames(5);
	}

	internal static T Open<T>(Func<T, bool> which = null) where T : Component
	{
		T found = null;
		Until(() => (found = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => which == null || which(c))) != null);
		return found;
	}

	// the dialog's answer, handed on once it has closed
	internal static void Answer(string button)
	{
		Until(() => UIManager.I.CommonUI.IsOpenDialog());
		UIManager.I.CommonUI.CurrentDialog.OnButton(new GameObject(button));
		Until(() => !UIManager.I.CommonUI.IsOpenDialog());
	}

	// the screen point of a place of the field (grid units, as the buildings' posX / posZ)
	static Vector2 Screen(float x, float z)
	{
		Vector3 p = CameraManager.I.root3D.camera.WorldToScreenPoint(new Vector3(x * 2 - 42, 0, z * 2 - 42));
		return new Vector2(p.x, p.y);
	}

	// a finger put down, moved over some frames and lifted, as the start's `drag`
	static void Drag(Vector2 from, Vector2 to)
	{
		Input.SetTouch(0, from, TouchPhase.Began);
		EngineLoop.RunFrame();
		for (int i = 1; i <= 10; i++)
		{
			Input.SetTouch(0, Vector2.Lerp(from, to, i / 10f), TouchPhase.Moved);
			EngineLoop.RunFrame();
		}
		Input.SetTouch(0, to, TouchPhase.Ended);
		EngineLoop.RunFrames(10);
	}

	// the town as the server keeps it (what city/info gives the Town opened again)
	static TownModel.Param ServerTown()
	{
		TownModel town = null;
		NetworkManager.I.Request<TownModel>(TownModel.path, ret => town = ret);
		Until(() => town != null);
		return town.result;
	}

	// the player's touch on a building: its menu (a second later, as the start's steps: its select bounce over)
	static void Select(Building building)
	{
		TownManager.I.SelectBuilding(building);
		EngineLoop.RunFrames(60);
	}

	static Building Built(int ubId) { return TownManager.I.Buildings.Single(b => b.Info.ubId == ubId); }

	static int Money { get { return GlobalDataManager.I.m_Player.status.money; } }

	[Fact]
	public void FlowerBedBuiltFromTheShopWhereItWasDragged()
	{
		int money = Money;
		TownMainMenu menu = TownManager.I.MainMenu;
		Until(() => !menu.SliderMenu.IsMoving);	// a tap while the menu slides is refused (TownMainMenu.IsValidClick)
		Tap(menu, "OnClickShop");
		Tap(Open<UI_ShopCategory>(), "OnButtonTraining");
		Tap(Open<ShopBuildingListItem>(i => i.BuildingId == 2), "OnButtonBuild");
		Tap(Open<UI_BuildingConfirm>(), "OnButtonOK");
		Building bed = null;
		Until(() => (bed = TownManager.I.Buildings.FirstOrDefault(b => b.MoveStateMode == Building.MoveMode.ConstructMove)) != null);
		EngineLoop.RunFrames(30);
		(int, int) centre = (bed.PosX, bed.PosZ);	// where the screen's centre is
		Drag(Screen(bed.PosX + 0.5f, bed.PosZ + 0.5f), Screen(17.5f, 18.5f));
		Tap(TownManager.I.MoveMenu, "OnClickDecide");	// city/build: the flower bed's 50 gold
		Until(() => Money == money - 50 && bed.Info.ubId > 0 && bed.StateContext.CurrentState.GetID() == (int)Building.State.ConstructionComplete);
		Select(bed);	// touched: built (city/complete), its dialog
		Answer("Button OK");
		TownModel.BuiltBuildingInfo built = ServerTown().userCityBuildingArr.Single(b => b.ubId == bed.Info.ubId);
		Assert.NotEqual(centre, (bed.PosX, bed.PosZ));	// placed where it was dragged to
		Assert.Equal((2, 1, bed.PosX, bed.PosZ, 1), (built.bId, built.bLevel, built.posX, built.posZ, built.status));
	}

	[Fact]
	public void FlowerBedRotatedAndMovedIsReadBack()
	{
		Building bed = Built(3);
		Select(bed);
		Tap(TownManager.I.BuildingMenu, "OnClickRotate");
		TownManager.I.SelectBuilding(null);	// a touch elsewhere closes the menu: city/setrotation
		Until(() => ServerTown().userCityBuildingArr.Single(b => b.ubId == 3).rotation == 1);

		Select(bed);
		Tap(TownManager.I.BuildingMenu, "OnClickMove");
		EngineLoop.RunFrames(5);
		Drag(Screen(14.5f, 16.5f), Screen(16.5f, 12.5f));	// dropped where it fits: city/move
		Until(() => bed.MoveStateMode == Building.MoveMode.None && !TownManager.I.IsRegulateUI);
		TownModel.BuiltBuildingInfo moved = ServerTown().userCityBuildingArr.Single(b => b.ubId == 3);
		Assert.NotEqual((14, 16), (moved.posX, moved.posZ));
		Assert.Equal((bed.PosX, bed.PosZ, 1), (moved.posX, moved.posZ, moved.rotation));
	}

	[Fact]
	public void FlowerBedStoredPlacedBackThenBulkStoredWithTheInn()
	{
		Building bed = Built(4);	// a flower bed at level 2
		Select(bed);
		Tap(TownManager.I.BuildingMenu, "OnClickInfo");
		Tap(TownManager.I.BuildingInfoMenu, "OnClickStorage");
		Answer("Button Yes");	// city/keep
		Until(() => !TownManager.I.Buildings.Contains(bed) && GlobalDataManager.I.m_Player.town.keepList.Any(k => k.bId == 2 && k.bLevel == 2 && k.num == 1));
		TownModel.Param town = ServerTown();
		Assert.DoesNotContain(town.userCityBuildingArr, b => b.ubId == 4);
		Assert.Equal((2, 2, 1), (town.keepList.Single().bId, town.keepList.Single().bLevel, town.keepList.Single().num));

		TownMainMenu menu = TownManager.I.MainMenu;	// the shop's storage: the bed placed again
		Until(() => !menu.SliderMenu.IsMoving);
		Tap(menu, "OnClickShop");
		Tap(Open<UI_ShopCategory>(), "OnButtonStorage");
		Tap(Open<ShopBuildingListItem>(i => i.Category == ShopMenu.Category.Storage && i.BuildingId == 2), "OnButtonBuild");
		Building placed = null;
		Until(() => (placed = TownManager.I.Buildings.FirstOrDefault(b => b.MoveStateMode == Building.MoveMode.StorageMove)) != null);
		EngineLoop.RunFrames(30);
		Drag(Screen(placed.PosX + 0.5f, placed.PosZ + 0.5f), Screen(18.5f, 16.5f));
		Tap(TownManager.I.MoveMenu, "OnClickDecide");	// city/move out of the keep list
		Until(() => GlobalDataManager.I.m_Player.town.keepList.Count == 0 && placed.Info.ubId > 0);
		town = ServerTown();
		Assert.Empty(town.keepList);
		TownModel.BuiltBuildingInfo back = town.userCityBuildingArr.Single(b => b.ubId == placed.Info.ubId);
		Assert.Equal((2, 2, 18, 16, 1), (back.bId, back.bLevel, back.posX, back.posZ, back.status));

		Tap(menu, "OnClickUIStorage");	// the bulk storage: the inn and the bed touched, stored at once
		TownManager.I.SelectBuildingMultiStorage(Built(2));
		TownManager.I.SelectBuildingMultiStorage(placed);
		Tap(menu, "OnClickStorageRequest");
		Answer("Button Yes");	// city/multiplekeep
		Answer("Button OK");
		town = ServerTown();
		Assert.DoesNotContain(town.userCityBuildingArr, b => b.ubId == 2 || b.ubId == placed.Info.ubId);
		Assert.Equal(new[] { (1, 1, 1), (2, 2, 1) }, town.keepList.Select(k => (k.bId, k.bLevel, k.num)).OrderBy(k => k));
		Tap(menu, "OnClickStorageEnd");	// done: the shop's storage tab (city/storablelist), closed
		Open<UI_TownStorageListItem>();
		Tap(menu.ShopMenu, "OnShopClose");
	}

	[Fact]
	public void CarpenterAddedForCrystalsThenRefusedWithTooFew()
	{
		CarpenterMenu carpenters = Open<CarpenterMenu>();
		Tap(carpenters, "OnButtonCarpenter");
		CarpenterAddMenu add = Open<CarpenterAddMenu>();
		Tap(add, "OnClickAction");
		Answer("Button Yes");	// city/carpenter for 100 crystals
		Answer("Button OK");
		Assert.Equal((3, 50), (GlobalDataManager.I.m_Player.town.carpenterNum, GlobalDataManager.I.m_Player.status.crystal));

		Tap(carpenters, "OnButtonCarpenter");	// 50 crystals left: the game offers to buy more, sends nothing
		Tap(add, "OnClickAction");
		Answer("Button No");
		Assert.Equal(3, ServerTown().carpenterNum);
		Assert.Equal(50, GlobalDataManager.I.m_Player.status.crystal);
	}

	[Fact]
	public void LevelUpCancelledAfterANoGivesTheMoneyBack()
	{
		Building bed = Built(5);	// level 1; level 2 takes 100 gold and 30 s
		int money = Money;
		Select(bed);
		Tap(TownManager.I.BuildingMenu, "OnClickLevelUp");
		Tap(Open<UI_BuildingConfirm>(), "OnButtonOK");	// city/levelup
		Until(() => Money == money - 100 && bed.Level == 2 && bed.IsConstruction());

		Select(bed);
		Tap(TownManager.I.BuildingMenu, "OnClickCancel");
		Answer("Button No");	// nothing sent
		EngineLoop.RunFrames(30);
		Assert.Equal((money - 100, 2), (Money, ServerTown().userCityBuildingArr.Single(b => b.ubId == 5).bLevel));

		Select(bed);
		Tap(TownManager.I.BuildingMenu, "OnClickCancel");
		Answer("Button Yes");	// city/cancel
		Until(() => Money == money && bed.Level == 1);
		TownModel.BuiltBuildingInfo back = ServerTown().userCityBuildingArr.Single(b => b.ubId == 5);
		Assert.Equal((1, 1), (back.bLevel, back.status));
	}

	sealed class FollowParam { public int friendUserId; }

	[Fact]
	public void OutingListsTheFriendsFollowed()
	{
		TownMainMenu menu = TownManager.I.MainMenu;
		Tap(menu, "OnClickOdekake");	// city/friendlist: player1 follows no one
		TravelListMenu list = Open<TravelListMenu>();
		Until(() => list.GetComponentsInChildren<UILabel>().Any(l => l.name == "m_LabelNoFriend" && !string.IsNullOrEmpty(l.text)));	// the answer's (closed sooner, the menu's request is left unfinished)
		Assert.Empty(list.m_ItemList);
		Tap(list, "OnClickClose");

		FriendFollowModel followed = null;	// player2 followed, as the friend screen's search does
		NetworkManager.I.Request<FollowParam, FriendFollowModel>(FriendFollowModel.URL, new FollowParam { friendUserId = 100002 }, ret => followed = ret);
		Until(() => followed != null);
		Tap(menu, "OnClickOdekake");
		TravelListItem player2 = Open<TravelListItem>();
		Assert.Contains(player2.GetComponentsInChildren<UILabel>(), l => l.name == "m_LabelName" && l.text == "Player2");
		Tap(Open<TravelListMenu>(), "OnClickClose");
	}

	[Fact]
	public void WalkEndedStartsTheCameraWhereTheWalkerStood()
	{
		TownMainMenu menu = TownManager.I.MainMenu;
		Until(() => !menu.SliderMenu.IsMoving && TownManager.I.State.CurrentState.GetID() != (int)TownManager.StateID.Setup);	// the opening zoom over
		Tap(menu, "OnClickWalk");	// the walker stands at the town's front
		Character walker = CharacterManager.I.myChara;
		Assert.NotNull(walker);
		Vector3 stood = walker.transform.position;
		Assert.NotEqual(Vector3.zero, stood);
		GameObject pressed = new GameObject("x");
		pressed.transform.parent = menu.transform;
		menu.gameObject.SendMessage("OnClickWalk", pressed);	// the walk ended: the walker gone, the camera set where it stood (not at the field's origin)
		TownCamera camera = CameraManager.I.root3D.GetComponent<TownCamera>();
		Assert.Null(CharacterManager.I.myChara);
		Assert.Equal((stood, stood), (camera.lookPosition, camera.lookPositionEnd));
		EngineLoop.RunFrames(5);
	}

	[Fact]
	public void CollectAllTakesTheGoldMinesMoney()
	{
		int money = Money;	// the mine has made a gold a second for 5 minutes and more
		Tap(TownManager.I.MainMenu, "OnClickAllPickingProductionValue");	// city/bulk-moneys-all
		Until(() => Money >= money + 300);
		Assert.True(TimeSpan.Parse(ServerTown().userCityBuildingArr.Single(b => b.ubId == 10).spendTime) < TimeSpan.FromSeconds(30));	// collected: making again
	}
}
