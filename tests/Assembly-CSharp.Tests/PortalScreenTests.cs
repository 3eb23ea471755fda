using System.Collections.Generic;
using CoopPortal;
using UnityEngine;
using Xunit;

// Co-op portal screen: opened the way the game opens it (up to its quest list request), its locations from the server's co-op quest list, the hold on a scene change, one top menu when the out-game scene comes back, its "new" badge, the invite code.
public class PortalScreenTests : System.IDisposable
{
	/// <summary>
	/// every test gets a fresh "System" object with its own NetworkManager and GlobalDataManager.
	/// </summary>
	readonly GameObject m_System = new GameObject("System");
	readonly GlobalDataManager m_Global;

	public PortalScreenTests()
	{
		m_System.AddComponent<NetworkManager>();
		m_Global = m_System.AddComponent<GlobalDataManager>();
		m_Global.m_CurrentArea = new AreaModel.Param { areaId = 2 };	// past the tutorial
	}

	public void Dispose()
	{
		// the invite test's pref is dropped even when its asserts fail.
		PlayerPrefs.DeleteKey("invite");
		Object.Destroy(m_System);
		// a destroy takes effect at the frame's end, so the next test starts without these
		// managers.
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// location 10 has child 11; each location's questCountMap counts quests per difficulty, and
	/// quest 4 carries campaignIconId 0.
	/// </summary>
	const string QuestList = @"{""result"":{""campaignIconNames"":[""boost""],
		""coopLists"":[{""locationId"":10,""childLocationIdList"":[11],""questCountMap"":{""0"":1,""1"":3}},
			{""locationId"":11,""questCountMap"":{""0"":2}},{""locationId"":12,""questCountMap"":{""0"":1}}],
		""coopQuests"":[{""questId"":1,""listId"":10,""difficulty"":0,""questStatus"":4},
			{""questId"":2,""listId"":10,""difficulty"":1,""questStatus"":2},
			{""questId"":3,""listId"":11,""difficulty"":0,""questStatus"":4},
			{""questId"":4,""listId"":11,""difficulty"":0,""questStatus"":1,""campaignIconId"":0},
			{""questId"":5,""listId"":12,""difficulty"":0,""questStatus"":3}]}}";

	[Fact]
	public void CoopQuestListBecomesLocationsWithDifficulties()
	{
		CoopQuestModel answer = JSONSerializer.Deserialize<CoopQuestModel>(QuestList);
		ModelManager portal = new GameObject("CoopModelManager").AddComponent<ModelManager>();
		portal.ParseCoopQuestList(answer.result, out List<CoopPortal.LocationModel> locations, out List<CoopPortal.QuestModel> quests, out List<DifficultModel> difficulties);

		Assert.Equal(new[] { 10, 11, 12 }, locations.ConvertAll(l => l.LocationData.locationId).ToArray());
		// 10 has difficulties 0 and 1, 11 and 12 have one each: 2 + 1 + 1 = 4.
		Assert.Equal(4, difficulties.Count);
		CoopPortal.LocationModel hill = locations[0];
		Assert.Equal(new[] { 1, 0 }, System.Array.ConvertAll(hill.DifficultList, d => d.Difficulty));	// hardest first
		Assert.Equal(3, hill.DifficultList[0].IncludeLockQuestCount);	// the server's count, locked quests too
		// only quest 2 is listed at difficulty 1, against the map's 3.
		Assert.Single(hill.DifficultList[0].QuestList);
		Assert.Same(hill, locations[1].Parent);
		// quests[3] is quest 4: its campaignIconId 0 picks "boost" from campaignIconNames.
		Assert.Equal("boost", quests[3].CampaignIconName);

		Assert.Equal(global::QuestModel.Param.Status.New, hill.GetStatus());	// a new quest in its child
		Assert.Equal(global::QuestModel.Param.Status.ClearedComplete, locations[2].GetStatus());
		Assert.Equal(global::QuestModel.Param.Status.Normal, hill.DifficultList[0].GetStatus());	// 0 of 3 cleared
		// quest 4 marked as shown, the only new quest in the list.
		m_Global.m_CommonSaveData.AddUserDidDispNewCoopQuestList(quests[3].Param);
		Assert.Equal(global::QuestModel.Param.Status.Normal, hill.GetStatus());	// new no more once shown
		Object.Destroy(portal.gameObject);
	}

	[Fact]
	public void PortalOpensThroughTheOutGameManagerAndAsksToRetryItsQuestList()
	{
		Dispose();	// the start builds its own managers
		// the helper returns once the common UI shows a dialog, the retry question.
		UI_Common common = TitleScreenTests.OpenOutGame(OutGameManager.Scene.Portal, () => UIManager.I.CommonUI.IsOpenDialog());
		try
		{
			UI_Portal portal = Object.FindObjectOfType<UI_Portal>();
			Assert.NotNull(portal);
			Assert.Same(portal, OutGameManager.I.CurrentGroup);
			Assert.Equal(OutGameManager.Scene.Portal, OutGameManager.I.GetCurrentScene());
			Assert.NotNull(portal.GetComponentInChildren<ModelManager>());	// its model, view and controller built by Open
			Assert.True(common.IsOpenDialog());		// no server: the request fails and the game asks to retry
			Assert.True(common.CurrentDialog.transform.Find("m_ButtonYes").gameObject.activeSelf);
		}
		finally { TitleScreenTests.CloseOutGame(); }
	}

	[Fact]
	public void OutGameSceneLoadedAgainShowsOneTopMenu()
	{
		Dispose();	// the start builds its own managers
		TitleScreenTests.OpenOutGame(OutGameManager.Scene.Title, () => OutGameManager.IsValid() && OutGameManager.I.Menu != null);
		try
		{
			OutGameManager first = OutGameManager.I;
			UI_Menu menu = first.Menu;
			Assert.Same(UIManager.I.SystemGUIParent.transform, menu.transform.parent);	// under the resident UIManager

			// the out-game scene left (for the battle) and loaded again (back at the Portal): its manager makes a menu again
			SceneManager.ChangeScene(SceneManager.Scene.OutGame);
			// at most 600 frames, until a different manager than the first one has made its menu.
			for (int i = 0; i < 600 && !(OutGameManager.IsValid() && OutGameManager.I != first && OutGameManager.I.Menu != null); i++)
			{
				EngineLoop.RunFrame();
			}
			Assert.NotSame(menu, OutGameManager.I.Menu);
			// Unity's == reads a destroyed object as null, which Assert.Null, comparing the
			// reference, would not.
			Assert.True(menu == null);	// the old menu went with its scene
			Assert.Single(Object.FindObjectsOfType<UI_Menu>());
		}
		finally { TitleScreenTests.CloseOutGame(); }
	}

	[Fact]
	public void PortalHoldsTheSceneChangeUntilItsRequestsEnd()
	{
		GameObject outGame = new GameObject("OutGame");
		outGame.AddComponent<Camera>();
		OutGameManager manager = outGame.AddComponent<OutGameManager>();
		// disabled before its Start runs, so the bare manager loads no scene.
		manager.enabled = false;	// no scene of its own: only its change-scene hook is used
		SceneChangeListener listener = SceneChangeListener.Create(new GameObject("UI_Portal").transform);
		// the listener set the manager's hook when it was created.
		Assert.NotNull(manager.m_OnChangeScene);

		SceneChangeListener.OnComplete finishSave = null;
		listener.Add(done => finishSave = done);
		bool changed = false;
		manager.m_OnChangeScene(() => changed = true);	// as OutGameManager.ChangeScene does
		EngineLoop.RunFrame();
		Assert.NotNull(finishSave);
		// the hook holds the change while a listener's callback is not yet called.
		Assert.False(changed);
		finishSave();
		// the change goes on within two frames of the callback.
		EngineLoop.RunFrames(2);
		Assert.True(changed);

		// destroying the listener's screen clears the hook (checked below).
		Object.Destroy(listener.transform.parent.gameObject);
		EngineLoop.RunFrame();
		Assert.Null(manager.m_OnChangeScene);
		Object.Destroy(outGame);
	}

	[Fact]
	public void PortalButtonShowsNoNewBadgeWhileThePortalIsShown()
	{
		// quest 4 of list 11 kept as not yet shown.
		m_Global.m_CommonSaveData.AppendNotDisplayedNewCoopQuest(new CoopQuestModel.Quest { questId = 4, listId = 11 });
		Assert.True(m_Global.IsDispNewOnPortalButton);
		GameObject screen = new GameObject("UI_Portal");
		screen.AddComponent<UI_Portal>();
		// the badge is off while a UI_Portal is active and back once it is hidden.
		Assert.False(m_Global.IsDispNewOnPortalButton);
		screen.SetActive(false);
		Assert.True(m_Global.IsDispNewOnPortalButton);
		Object.Destroy(screen);
	}

	[Fact]
	public void InviteCodeNamesTheGameTypeOnlyAfterThePortalTutorial()
	{
		// the app argument names the pref that holds the code.
		m_Global.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI] = "invite";
		PlayerPrefs.SetString("invite", "2AB12");
		// both the step and the area must be past the portal's; neither is here.
		m_Global.m_Tutorial.step = (int)Tutorual.Step.DeckEdit;
		m_Global.m_CurrentArea.areaId = 1;
		Assert.False(m_Global.IsValidInviteToMulti());	// the portal is not open yet

		m_Global.m_Tutorial.step = (int)Tutorual.Step.Portal;
		Assert.True(m_Global.IsValidInviteToMulti());
		// the game type comes from the code itself: "2AB12" and "X1" below give two types.
		Assert.Equal(CoopManager.GameType.Single2p, m_Global.GetInviteToMultiType());
		Assert.Equal("2AB12", m_Global.GetInviteToMultiCode());

		PlayerPrefs.SetString("invite", "X1");
		Assert.Equal(CoopManager.GameType.Coop4, m_Global.GetInviteToMultiType());
		Assert.Equal("X1", m_Global.GetInviteToMultiCode());
		PlayerPrefs.DeleteKey("invite");
		// no code under the key: no invite.
		Assert.False(m_Global.IsValidInviteToMulti());
	}
}
