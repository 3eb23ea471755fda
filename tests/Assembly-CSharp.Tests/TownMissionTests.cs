using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TownActionTests;

// The Town's mission board, jukebox, album and illustration houses and jewel generator (player2's town) from the start's
// Common managers against the server stand-in, the Town set up once for the class: each test uses a building of its own and
// leaves the Town idle. What the server keeps is read back as the screens read it again.
public class TownMissionTests : IClassFixture<TownMissionTests.Town>
{
	/// <summary>
	/// The shared fixture on player2. It also waits for the Idle state, at least 8 buildings and
	/// the jewel generator's info.
	/// </summary>
	public sealed class Town : TownActionTests.Town
	{
		public Town() : base("standin-token-0002", "town-mission-",	// player2, idle, all its buildings and the jewel generator's info in
			() => TownManager.I.Buildings.Count >= 8 && TownManager.I.State.CurrentState?.GetID() == (int)TownManager.StateID.Idle
				&& TownManager.I.JewelGeneratorParam != null) { }
	}

	public TownMissionTests(Town town) { }

	static bool Shows(Component c, string text) { return c.GetComponentsInChildren<UILabel>().Any(l => l.text == text); }

	/// <summary>
	/// By the master's bId, unlike TownActionTests.Built, which goes by ubId. Exactly one building
	/// of each bId must stand.
	/// </summary>
	static Building Built(int bId) { return TownManager.I.Buildings.Single(b => b.Data.bId == bId); }

	// the balloon over a building, touched
	static void Balloon(int bId)
	{
		// The private targetBuilding is read by reflection and compared with the building found
		// again on each try.
		TownBalloonBase balloon = Open<TownBalloonBase>(b => (Building)typeof(TownBalloonBase).GetField("targetBuilding",
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(b) == Built(bId));
		Tap(balloon, "OnButton");
	}

	/// <summary>
	/// Single: exactly one stock entry of the item must exist.
	/// </summary>
	static int Num(int iId) { return GlobalDataManager.I.m_Player.stockItems.Single(i => i.iId == iId).num; }

	[Fact]
	public void MissionBoardsClearedMissionIsReceivedAndLogged()
	{
		int crystal = GlobalDataManager.I.m_Player.status.crystal;
		Balloon(42);	// the board's balloon: the missions of the day (citymission/list)
		UI_TownMission missions = Open<UI_TownMission>();
		UI_TownMissionListItem login = Open<UI_TownMissionListItem>(i => Shows(i, "Log in today"));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<UI_TownMissionListItem>(), i => Shows(i, "Clear 3 quests"));
		Tap(login, "OnButton", "Sprite BG (Clear)");
		Answer("Button OK");	// the daily reward's notice, then citymission/complete
		Answer("Button OK");
		// 20 crystals for the login mission.
		Until(() => GlobalDataManager.I.m_Player.status.crystal == crystal + 20);
		Until(() => UnityEngine.Object.FindObjectsOfType<UI_TownMissionListItem>().Length == 1);	// the one left to do

		Tap(missions, "OnButton", "ButtonLog");	// the log reads the one received
		Until(() => UnityEngine.Object.FindObjectsOfType<UI_TownMissionListItem>().Any(i => Shows(i, "Log in today")));
		Tap(missions, "OnButton", "ButtonClose");
	}

	[Fact]
	public void JukeboxMusicBoughtWithItemsIsSetForTheTown()
	{
		Balloon(126);	// jukebox/albumlist
		Tap(Open<AlbumListItem>(i => i.GetComponentsInChildren<UITexture>().Any(t => t.mainTexture != null && t.mainTexture.name.EndsWith("jacket_001"))), "OnSelect");	// the first album: jukebox/musiclist
		MusicListItem cave = Open<MusicListItem>(i => Shows(i, "Deep Cave"));
		Tap(cave, "OnClick");	// locked: the purchase's 2 Rune Stones, 3 held
		UI_PurchaseWithResources purchase = Open<UI_PurchaseWithResources>();
		Until(() => purchase.GetComponentsInChildren<UIButton>().Any(b => b.name == "m_ButtonPurchase"));
		Tap(purchase, "OnPurchase");	// jukebox/buymusic
		Answer("Button OK");
		// 3 held less the 2 spent.
		Assert.Equal(1, Num(2));
		Assert.Equal(JukeBoxMusicListModel.eStatus.New, cave.Music.Status);

		Tap(Open<MusicListItem>(i => Shows(i, "Mountain Wind")), "OnClick");	// 2 Fire Runes, 1 held: only the disabled button
		Until(() => purchase.GetComponentsInChildren<UIButton>().Any(b => b.name == "m_ButtonPurchaseDisable"));
		Assert.DoesNotContain(purchase.GetComponentsInChildren<UIButton>(), b => b.name == "m_ButtonPurchase");
		Tap(purchase, "OnPurchaseDisable");	// the game's warning, nothing sent
		Answer("Button OK");
		Tap(purchase, "OnReturn");

		Tap(cave, "OnClick");	// bought: heard, then set as the Town's music
		MusicList list = Open<MusicList>();
		Tap(list, "OnMusicSelect");
		Answer("Button OK");
		Assert.Equal(SoundManager.BGM.Stg_Cave_D, GlobalDataManager.I.m_CommonSaveData.jukeBox.MusicId);
		Tap(list, "OnClose");
		Tap(Open<UI_JukeBox>(), "OnClose");

		JukeBoxMusicListModel music = null;	// the server keeps it bought
		NetworkManager.I.Request<JukeBoxMusicListModel.SendParam, JukeBoxMusicListModel>(JukeBoxMusicListModel.path, new JukeBoxMusicListModel.SendParam { albumId = 1 }, ret => music = ret);
		Until(() => music != null);
		// The statuses in the list's order.
		Assert.Equal(new[] { 2, 0, 1 }, music.result.musicList.Select(m => m.status));
	}

	[Fact]
	public void AlbumHouseShowsItsStillsAndMarksOneSeen()
	{
		Balloon(142);	// sharehouse/albumlist of the building
		UI_ShareHouseAlbumMain main = Open<UI_ShareHouseAlbumMain>();
		// Three stills shown.
		Until(() => UnityEngine.Object.FindObjectsOfType<UI_ShareHouseAlbumMainListItem>().Count(i => i.gameObject.activeInHierarchy) == 3);
		// One of them locked.
		Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<UI_ShareHouseAlbumMainListItem>().Count(i => i.GetComponentsInChildren<UISprite>().Any(sp => sp.name == "m_LockIcon")));
		Tap(UnityEngine.Object.FindObjectsOfType<UI_ShareHouseAlbumMainListItem>().First(i => i.gameObject.activeInHierarchy), "OnClick");
		UI_ShareHouseAlbumDetail detail = Open<UI_ShareHouseAlbumDetail>();
		Until(() => Shows(detail, "Our first picnic"));
		Assert.True(GlobalDataManager.I.m_CommonSaveData.IsShowAlbumId(1));
		Tap(detail, "OnClickClose");
		Tap(main, "OnClickBack");
	}

	[Fact]
	public void IllustrationHouseShowsItsPictures()
	{
		TownManager.I.SelectBuilding(Built(2114));	// touched: its menu
		EngineLoop.RunFrames(60);
		Tap(TownManager.I.BuildingMenu, "OnClickCharaAlbum");	// illust/list
		IllustrationGallery.UI_DivaGallery gallery = Open<IllustrationGallery.UI_DivaGallery>();
		Until(() => Shows(gallery, "Morning on the island"));
		Tap(gallery, "OnClickNext");
		Assert.True(Shows(gallery, "A quiet harbour"));
		Tap(gallery, "OnClickClose");
		TownManager.I.SelectBuilding(null);
		EngineLoop.RunFrames(30);
	}

	[Fact]
	public void JewelGeneratorsJewelsGoToThePresentBoxThenItCoolsDown()
	{
		int presents = GlobalDataManager.I.m_Player.status.presentNum;
		Balloon(158);	// ready: town/jewelgenerator/generate, then its info again
		Answer("Button OK");
		Assert.Equal(presents + 1, GlobalDataManager.I.m_Player.status.presentNum);
		Assert.Equal(3, TownManager.I.JewelGeneratorParam.userStatus);	// cooling down for 12 hours
		PresentListModel box = null;	// the box holds the 5 crystals
		NetworkManager.I.Request<PresentListModel>(PresentListModel.URL, ret => box = ret);
		Until(() => box != null);
		Assert.Contains(box.result.presents, p => p.type == 5 && p.num == 5);

		JewelGenerator generator = (JewelGenerator)Built(158);	// touched again: not ready, nothing sent
		// Not ready: the tap is refused and no dialog opens.
		Assert.False(generator.TrySpecialActionTapped());
		EngineLoop.RunFrames(30);
		Assert.False(UIManager.I.CommonUI.IsOpenDialog());
	}
}
