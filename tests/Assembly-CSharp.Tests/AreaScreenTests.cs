using UnityEngine;
using Xunit;

// Area (quest map) screen: opened the way the game opens it (up to its quest list request), map locations the server's quest list opens, the saved difficulty, world-map pages and BGM, helper refresh errors.
public class AreaScreenTests : System.IDisposable
{
	readonly GameObject m_System = new GameObject("System");
	readonly GlobalDataManager m_Global;
	readonly GameObject m_OutGame = new GameObject("OutGame");
	readonly OutGameManager m_Manager;

	/// <summary>
	/// The managers sit on two objects as the game's System and OutGame hold them, so each test
	/// gets a fresh pair.
	/// </summary>
	public AreaScreenTests()
	{
		m_System.AddComponent<NetworkManager>();	// no API host: a request fails without leaving the machine
		m_Global = m_System.AddComponent<GlobalDataManager>();
		m_OutGame.AddComponent<Camera>();
		m_Manager = m_OutGame.AddComponent<OutGameManager>();
		m_Manager.enabled = false;	// no scene flow: its methods are called directly
	}

	/// <summary>
	/// Object.Destroy only takes effect at the end of a frame, so the frame run here removes both
	/// objects before the next test builds its own.
	/// </summary>
	public void Dispose()
	{
		Object.Destroy(m_OutGame);
		Object.Destroy(m_System);
		EngineLoop.RunFrame();
	}

	[Fact]
	public void AreaOpensThroughTheOutGameManagerAndAsksToRetryItsQuestList()
	{
		// The start makes its own System and OutGame managers, so this test's pair is removed
		// first.
		Dispose();	// the start builds its own managers
		UI_Common common = TitleScreenTests.OpenOutGame(OutGameManager.Scene.Area, () => UIManager.I.CommonUI.IsOpenDialog());
		try
		{
			UI_Area area = Object.FindObjectOfType<UI_Area>();
			Assert.NotNull(area);
			Assert.Same(area, OutGameManager.I.CurrentGroup);
			Assert.Equal(OutGameManager.Scene.Area, OutGameManager.I.GetCurrentScene());
			// This is the retry dialog of the failed quest list request; its Yes button is what
			// the next check looks for.
			Assert.True(common.IsOpenDialog());		// no server: the quest list request fails and the game asks to retry
			Assert.True(common.CurrentDialog.transform.Find("m_ButtonYes").gameObject.activeSelf);
		}
		finally { TitleScreenTests.CloseOutGame(); }
	}

	[Fact]
	public void LocationIsOpenOnceTheQuestThatMakesItAppearIsComplete()
	{
		QuestListModel answer = JSONSerializer.Deserialize<QuestListModel>(@"{""result"":{""quests"":[
			{""questId"":1,""locationId"":1,""questStatus"":4},
			{""questId"":2,""locationId"":2,""questStatus"":1,""appear"":1},
			{""questId"":3,""locationId"":3,""questStatus"":1,""appear"":2},
			{""questId"":4,""locationId"":4,""questStatus"":1,""appear"":99},
			{""questId"":5,""locationId"":5,""questStatus"":3,""afterTalkEventName"":""talk"",""afterRead"":0},
			{""questId"":6,""locationId"":6,""questStatus"":1,""appear"":5},
			{""questId"":7,""locationId"":6,""questStatus"":2}]}}");
		m_Global.m_CurrentArea = new AreaModel.Param { areaId = 3, questList = answer.result };

		Assert.True(UI_Area.IsOpenLocation(1));
		Assert.True(UI_Area.IsOpenLocation(2));		// its new quest appears after quest 1, cleared
		Assert.False(UI_Area.IsOpenLocation(3));	// quest 2 is still new
		Assert.True(UI_Area.IsOpenLocation(4));		// the quest it waits for is not in the list
		Assert.False(UI_Area.IsOpenLocation(9));	// no quest there
		Assert.True(UI_Area.IsOpenLocation(6));		// not all of its quests are new
		// Index 6 is quest 7, the only quest of location 6 that is not new, so location 6 is left
		// with quest 6, which waits for quest 5.
		answer.result.quests.RemoveAt(6);
		Assert.False(UI_Area.IsOpenLocation(6));	// quest 5 cleared but its talk unread
	}

	[Fact]
	public void LastQuestDifficultyIsKeptForTheNextStart()
	{
		m_Global.m_CommonSaveData.LastQuestDifficulty = AreaModel.Param.Difficulty.Hard;
		m_Global.SaveApplicationData();	// as UI_Area.Open does first
		Object.DestroyImmediate(m_Global);
		GlobalDataManager next = m_System.AddComponent<GlobalDataManager>();
		Assert.Equal(AreaModel.Param.Difficulty.Hard, next.m_CommonSaveData.LastQuestDifficulty);
	}

	[Fact]
	public void WorldMapPageAndMapBgmFollowTheAreaId()
	{
		// Area 0 maps to no page. Areas 8 and 9 sit on either side of the break between page 1 and
		// page 2.
		Assert.Equal(OutGameManager.WorldMapPage.PageMax, m_Manager.getWorldMapPageFromAreaID(0));
		Assert.Equal(OutGameManager.WorldMapPage.Page1, m_Manager.getWorldMapPageFromAreaID(8));
		Assert.Equal(OutGameManager.WorldMapPage.Page2, m_Manager.getWorldMapPageFromAreaID(9));

		m_Global.m_CurrentArea = new AreaModel.Param { areaId = 9 };
		Assert.Equal(SoundManager.BGM.World02, m_Manager.getSoundMngIdxMapBGM());
		Assert.True(m_Manager.isAreaInCurrentWorldMapPage(12));
		Assert.False(m_Manager.isAreaInCurrentWorldMapPage(8));
		m_Global.m_CurrentArea.areaId = 8;
		Assert.Equal(SoundManager.BGM.Area, m_Manager.getSoundMngIdxMapBGM());
		Assert.False(m_Manager.isAreaInCurrentWorldMapPage(0));
	}

	[Fact]
	public void HelperRefreshPassesTheNetworkErrorOnAndKeepsTheHelpers()
	{
		m_Global.m_CurrentWorld = new WorldModel.Param();
		m_Global.m_CurrentArea = new AreaModel.Param { areaId = 3 };
		bool updated = false;
		// This is set only to see whether the handler is called; a failed refresh must leave it
		// false.
		m_Manager.OnHelperInfoUpdated = list => updated = true;
		App.Network.Error? result = null;
		m_Manager.RequestUpdateHelperInfos(e => result = e);
		// The loop is capped at 100 frames. With no API host the callback normally comes well
		// before that, and a missing callback fails the NotNull check below.
		for (int i = 0; i < 100 && result == null; i++)
		{
			EngineLoop.RunFrame();
		}
		Assert.NotNull(result);
		Assert.NotEqual(App.Network.Error.None, result.Value);
		Assert.False(updated);
	}
}
