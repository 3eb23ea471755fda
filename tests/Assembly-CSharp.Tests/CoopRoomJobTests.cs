using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Error = App.Network.Error;
using static CoopRelayTests;

// A co-op room's jobs against the server stand-in (its Accounts.json) and its relay: player 1 is the game (the start's
// resident managers: its NetworkManager, CoopManager and StampManager), player 2 posts as its own device would. The
// followers' room list, the quest changed in a room, the stamp decks a room hands on, a fallen member's continue, the
// random join of a location's difficulty, a fallen member raised by a rod wielder, a talk row of the co-op quest list, the
// battle's stamp buttons, a published room's tag, the owner left alone while its frames lag, the room's quest detail, the
// host's leave, the quest list's random match that finds no room.
public class CoopRoomJobTests : IDisposable
{
	const string Token1 = "standin-token-0001", Token2 = "standin-token-0002";
	readonly GameServer m_Server;
	readonly string m_Host;
	string m_StartupList;

	public CoopRoomJobTests()
	{
		m_Host = "http://127.0.0.1:" + FreePort() + "/";
		m_Server = new GameServer(m_Host, s => { }) { RelayPort = FreePort() };
		m_Server.Start();
		TitleScreenTests.ClearScene();
		Program.StartCommon(m_Host);
		EngineLoop.RunFrame();
		NetworkManager.I.m_Token = Token1;
		GlobalDataManager.I.m_Player.info.id = 100001;
		string list = AssetModel.List.BulkDownload.GetStartupAssetPath();	// the startup bundles downloaded before (CoopRelayTests)
		NetworkManager.IsVersionCached(NetworkManager.GetRequestURL(list), NetworkManager.GetAssetVersion(list), out m_StartupList);
		Directory.CreateDirectory(NetworkManager.CacheDirectory);
		File.WriteAllBytes(m_StartupList, new byte[0]);
	}

	public void Dispose()
	{
		if (ValnetixWebSocket.I != null && ValnetixWebSocket.I.IsConnected()) ValnetixWebSocket.I.Close();
		EngineLoop.RunFrames(2);
		TitleScreenTests.ClearScene();
		Application.sceneLoader = null;
		Resources.prefabBuilder = null;
		m_Server.Dispose();
		if (m_StartupList != null) File.Delete(m_StartupList);
	}

	// the game's own request and model, answered
	static TModel Request<TSend, TModel>(string url, TSend send) where TModel : BaseModel
	{
		TModel answer = null;
		NetworkManager.I.Request<TSend, TModel>(url, send, m => answer = m);
		Assert.True(RunUntil(() => answer != null));
		return answer;
	}

	// player 2's room of the quest, its id
	string Player2sRoom(int questId, bool published)
	{
		JsonObject room = Post(m_Host + "ajax/room/create", Token2, "{\"questId\":" + questId + ",\"gameType\":0,\"isPublished\":" + (published ? "true" : "false") + "}");
		return (string)room["result"]["userLobby"]["id"];
	}

	static void CreateRoom(int questId)
	{
		bool? created = null;
		CoopManager.I.CreateRoom(questId, ok => created = ok);
		Assert.True(RunUntil(() => created.HasValue));
		Assert.True(created.Value);
	}

	[Fact]
	public void FollowersRoomListHoldsTheOpenRoomsOfMutualFollowersOnly()
	{
		string id = Player2sRoom(9001, false);
		Post(m_Host + "ajax/coop2/publish", Token2, "{\"lobbyId\":\"" + id + "\",\"isMutualFollow\":true}");	// to its followers only
		Assert.Empty(Request<string, MutualFollowerRoomListModel>(MutualFollowerRoomListModel.URL, string.Empty).result.lobbies);	// player 2 follows player 1, not back

		Post(m_Host + "ajax/friend/follow", Token1, "{\"friendUserId\":100002}");
		MutualFollowerRoomListModel.Param followers = Request<string, MutualFollowerRoomListModel>(MutualFollowerRoomListModel.URL, string.Empty).result;
		LobbyInfo lobby = Assert.Single(followers.lobbies);
		Assert.Equal(100002, lobby.hostUserId);
		Assert.Equal("Forest Hunt", lobby.questInfo.name);
		Assert.Equal("Player2", Assert.Single(followers.friends).userInfo.name);
		Assert.Empty(Request<PublicRoomListModel.SendData, PublicRoomListModel>(PublicRoomListModel.URL, new PublicRoomListModel.SendData()).result.lobbies);	// not in the public list
	}

	[Fact]
	public void RoomsQuestChangesToOneEveryMemberHasAndTheRoomReadsItBack()
	{
		CreateRoom(9001);
		string id = CoopManager.I.GetRoomId();
		Post(m_Host + "ajax/room/joindirect", Token2, "{\"partyNumber\":\"" + CoopManager.I.RoomInfo.userLobby.partyNumber + "\"}");
		CoopQuestModel.Param choices = Request<CoopChangeQuestListModel.SendParam, CoopChangeQuestListModel>(CoopChangeQuestListModel.Path,
			new CoopChangeQuestListModel.SendParam { lobbyId = id }).result;
		Assert.Equal(new[] { "Forest Hunt", "Forest Boss", "Forest Wolf" }, choices.coopQuests.Select(q => q.name));

		Assert.Equal(Error.ERR_COOP_EXIST_CANNOT_PLAY_USER, Request<CoopChangeQuestModel.SendParam, CoopChangeQuestModel>(CoopChangeQuestModel.Path,
			new CoopChangeQuestModel.SendParam { lobbyId = id, questId = 9009 }).Error);	// no member has it
		Assert.Equal(Error.None, Request<CoopChangeQuestModel.SendParam, CoopChangeQuestModel>(CoopChangeQuestModel.Path,
			new CoopChangeQuestModel.SendParam { lobbyId = id, questId = 9002 }).Error);
		bool? updated = null;
		CoopManager.I.UpdateRoomInfo(ok => updated = ok);
		Assert.True(RunUntil(() => updated.HasValue));
		Assert.Equal(9002, CoopManager.I.RoomInfo.userLobby.questId);
		Assert.Equal("Forest Boss", CoopManager.I.RoomInfo.coopQuestInfo.coopQuest.name);
	}

	// The room's quest changed from the portal's quest changer (RoomQuestChangerView's UpdateRoomQuestChangeViewEvent, handled by
	// RoomController) by the owner alone in its room: the change done, the view is told it succeeded
	[Fact]
	public void RoomControllersQuestChangeTellsTheViewItSucceeded()
	{
		GameObject outGame = new GameObject("OutGame", typeof(Camera));
		outGame.AddComponent<OutGameManager>().enabled = false;	// its change-scene hook only (PortalScreenTests)
		GlobalDataManager.I.m_Player.decks.Add(new DeckModel.Param());	// the portal's user model reads the party
		CoopPortal.ModelManager portal = new GameObject("CoopModelManager").AddComponent<CoopPortal.ModelManager>();
		portal.StartPortal(CoopPortal.SceneChangeListener.Create(new GameObject("UI_Portal").transform));
		Assert.True(RunUntil(() => portal.Portal.CurrentStateId == CoopPortal.CoopStateId.SelectLocation));
		portal.SetSelectLocation(1);
		portal.SetSelectDifficultyFromQuestId(9001);
		portal.SetSelectQuest(9001);
		CreateRoom(9001);
		CoopManager.I.IsCoop = true;	// in the portal: the room's packets are sent
		portal.CreateRoom(CoopPortal.OnlineMode.None);	// the room's model, as the portal's join state makes it
		CoopPortal.RoomController controller = new GameObject("RoomController").AddComponent<CoopPortal.RoomController>();
		controller.SetManager(null, portal);

		Error told = Error.Unknown;
		controller.OnRecvViewEvent(new CoopPortal.UpdateRoomQuestChangeViewEvent(1, 0, 9002, e => told = e));
		Assert.True(RunUntil(() => told != Error.Unknown));
		Assert.Equal(Error.None, told);
		Assert.Equal(9002, portal.CurrentQuest.QuestId);
	}

	[Fact]
	public void RoomHandsOnTheStampDecksAndTheDeckSetIsTheNextRoomsDeck()
	{
		CreateRoom(9001);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, StampManager.I.GetMyStampDeckIds(StampData.DeckType.Lobby));
		Assert.NotNull(StampManager.I.GetStampTexture(3));	// its picture loaded: the emotion menu's stamp buttons show it

		StampManager.I.SetStampDeck(StampManager.I.GetStampDeck(StampData.DeckType.Lobby).Reverse().ToArray(), StampData.DeckType.Ingame);
		bool set = false;
		StampManager.I.StartCoroutine(StampManager.I.RequestSetStampDeck(() => set = true));
		Assert.True(RunUntil(() => set));
		StampManager.I.SetStampDeck(StampManager.I.GetStampDeck(StampData.DeckType.Lobby), StampData.DeckType.Ingame);	// the device forgets
		CoopManager.I.CreateStampData(CoopManager.I.RoomInfo.userLobby.slotInfos);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, StampManager.I.GetMyStampDeckIds(StampData.DeckType.Ingame));	// the old answer's
		bool? updated = null;
		CoopManager.I.UpdateRoomInfo(ok => updated = ok);
		Assert.True(RunUntil(() => updated.HasValue));
		CoopManager.I.CreateStampData(CoopManager.I.RoomInfo.userLobby.slotInfos);
		Assert.Equal(new[] { 6, 5, 4, 3, 2, 1 }, StampManager.I.GetMyStampDeckIds(StampData.DeckType.Ingame));
	}

	// The stamp deck menu (the Portal's stamp edit) opened: the stamps held that are in the deck shown are covered
	[Fact]
	public void StampDeckMenuCoversTheStampsInTheDeck()
	{
		UI_StampDeckMenu menu = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_StampDeckMenu"))).GetComponent<UI_StampDeckMenu>();
		UI_StampListItem[] slots = TitleScreenTests.Get<UI_StampListItem[]>(menu, "equipStampItems");
		for (int i = 0; i < slots.Length; i++)	// the deck's six slots, numbered as the prefab holds them
			typeof(UI_StampListItem).GetField("m_SlotNo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(slots[i], i);
		menu.Open();
		List<UI_StampListItem> items = TitleScreenTests.Get<List<UI_StampListItem>>(menu, "m_StampListItems");
		Assert.True(RunUntil(() => items.Count > 0 && TitleScreenTests.Get<GameObject>(menu, "root").activeSelf));	// stamp/alllist answered, the stock shown
		List<UI_StampListItem> held = items.Where(i => i.GetStampId() > 0).ToList();
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, held.Select(i => i.GetStampId()));	// player 1 holds six, all in the room's deck
		Assert.All(held, i => Assert.True(TitleScreenTests.Get<GameObject>(i, "m_Cover").activeSelf));
		menu.Close();
	}

	// The battle's stamp buttons (UI_InGame's emotion menu) hold the battle's deck: its UI is made before the stage-in
	// sets the co-op status to PLAY_INGAME, so the menu's Awake alone took the room's
	[Fact]
	public void TheBattlesStampButtonsHoldTheBattlesDeck()
	{
		Post(m_Host + "ajax/stamp/updatedeck", Token1, "{\"stIds\":[1,2,3,4,5,6],\"igStIds\":[6,5,4,3,2,1]}");
		QuestTests.LoadPlayer();	// its party
		CreateRoom(9001);
		bool? started = null;
		CoopManager.I.StartMatch(new QuestGenerateModel.RequestCoop { id = CoopManager.I.GetRoomId(), questToken = QuestGenerateModel.CreateQuestToken() }, ok => started = ok);
		Assert.True(RunUntil(() => started.HasValue) && started.Value);
		CoopManager.I.IsCoop = true;
		GlobalDataManager.I.m_CurrentGeneratedQuest = CoopManager.I.QuestData;
		SceneManager.ChangeScene(SceneManager.Scene.InGame);
		QuestTests.Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
		Assert.Equal(new[] { 6, 5, 4, 3, 2, 1 }, InGameManager.I.InGameUI.emotionMenu.stampButtons.Select(b => b.stampId));
	}

	[Fact]
	public void FallenMemberContinuesForTheQuestsCrystalsWhileTheyLast()
	{
		CreateRoom(9003);	// Forest Wolf: 50 crystals a continue
		QuestGenerateModel generated = Request<QuestGenerateModel.RequestCoop, QuestGenerateModel>(QuestGenerateModel.RequestCoop.path,
			new QuestGenerateModel.RequestCoop { id = CoopManager.I.GetRoomId(), questToken = QuestGenerateModel.CreateQuestToken() });
		Assert.Equal(50, generated.result.continueCostList.one);
		CoopManager.I.IsCoop = true;
		Assert.Equal("ajax/coop2/continueone", QuestContinueModel.URL_ONE);
		foreach (int left in new[] { 100, 50, 0 })
		{
			QuestContinueModel continued = Request<QuestContinueSendParam, QuestContinueModel>(QuestContinueModel.URL_ONE,
				new QuestContinueSendParam { qt = generated.result.qt, targetUserId = 100001 });
			Assert.Equal(left, continued.result.crystal);
			Assert.Equal(100001, Assert.Single(continued.result.userContinueTokens).userId);
		}
		Assert.Equal(Error.ERR_CRYSTAL_NOT_ENOUGH, Request<QuestContinueSendParam, QuestContinueModel>(QuestContinueModel.URL_ONE,
			new QuestContinueSendParam { qt = generated.result.qt, targetUserId = 100001 }).Error);
	}

	// A rod wielder's field raises a fallen member as its end sends it (InGameManager.RequestQuestContinueRod, coop2/raise):
	// the member's continue token of the room's generate is taken for a new one, for no crystals; the spent token sent
	// again (raised already) raises no one, ERR_COOP_RAISE_FAILED, which the game takes as done
	[Fact]
	public void AFallenMemberIsRaisedForItsContinueTokenOnceAndForNoCrystals()
	{
		CreateRoom(9003);
		Post(m_Host + "ajax/room/joindirect", Token2, "{\"partyNumber\":\"" + CoopManager.I.RoomInfo.userLobby.partyNumber + "\"}");
		bool? started = null;
		CoopManager.I.StartMatch(new QuestGenerateModel.RequestCoop { id = CoopManager.I.GetRoomId(), questToken = QuestGenerateModel.CreateQuestToken() }, ok => started = ok);
		Assert.True(RunUntil(() => started.HasValue) && started.Value);
		CoopManager.I.IsCoop = true;
		GlobalDataManager.I.m_CurrentGeneratedQuest = CoopManager.I.QuestData;
		new GameObject("InGameManager").AddComponent<InGameManager>();
		string fallen = CoopManager.I.SlotList[1].continueToken;	// player 2, in the second slot

		List<QuestGenerateModel.UserContinueToken> raised = null;
		InGameManager.I.RequestQuestContinueRod(new List<int> { 1 }, (ok, tokens) => raised = tokens);
		Assert.True(RunUntil(() => raised != null));
		QuestGenerateModel.UserContinueToken token = Assert.Single(raised);
		Assert.Equal(100002, token.userId);
		Assert.NotEqual(fallen, token.continueToken);
		Assert.Equal(150, Request<QuestContinueSendParam, QuestContinueModel>(QuestContinueModel.URL_ONE,
			new QuestContinueSendParam { targetUserId = 100001 }).result.crystal + 50);	// none taken by the raise: a continue takes the first 50

		raised = null;
		InGameManager.I.RequestQuestContinueRod(new List<int> { 1 }, (ok, tokens) => raised = tokens);	// the slot still holds the spent token
		Assert.True(RunUntil(() => raised != null));
		Assert.Empty(raised);
		Assert.False(UIManager.I.CommonUI.IsOpenDialog());
	}

	// A talk row of the co-op quest list (talk 1, its talkEventName), as the portal's TalkEventView ends it: its log
	// (coop/logtalkread) and, read the first time, coop/talkread: the portal shows its quest list again and the next quest
	// list reads the talk as no longer new; read again it is refused (ERR_QUEST_READED)
	[Fact]
	public void ACoopTalkRowReadIsNoLongerNewAndNotReadTwice()
	{
		CoopQuestModel.Quest Talk() => Request<CoopQuestModelSendParam, CoopQuestModel>("ajax/coop2/questlist", new CoopQuestModelSendParam())
			.result.coopQuests.Single(q => q.IsTalk);
		Assert.Equal("talk_coop_9004", Talk().talkEventName);
		Assert.True(Talk().IsNew);
		Assert.Equal(Error.None, Request<CoopTalkReadLogModel.CoopTalkReadLogPostParameter, CoopTalkReadModel>(CoopTalkReadLogModel.URL,
			new CoopTalkReadLogModel.CoopTalkReadLogPostParameter { qid = 9004 }).Error);
		CoopTalkReadModel read = Request<CoopTalkReadModel.CoopTalkReadPostParameter, CoopTalkReadModel>(CoopTalkReadModel.URL,
			new CoopTalkReadModel.CoopTalkReadPostParameter { qid = 9004 });
		Assert.Equal(CoopTalkReadModel.ResultViewMode.SelectQuest, read.result.ResultViewMode);
		Assert.NotNull(read.result.reward);	// the reward dialog reads it
		Assert.False(Talk().IsNew);
		Assert.Equal(Error.ERR_QUEST_READED, Request<CoopTalkReadModel.CoopTalkReadPostParameter, CoopTalkReadModel>(CoopTalkReadModel.URL,
			new CoopTalkReadModel.CoopTalkReadPostParameter { qid = 9004 }).Error);
	}

	[Fact]
	public void RandomJoinOfADifficultyFindsAnOpenRoomOfTheLocationAndItsQuest()
	{
		Error joined = Error.Unknown;
		CoopManager.I.JoinRoomRandomDifficulty(1, 0, RoomModel.SlotInfo.Status.WAITING, e => joined = e);
		Assert.True(RunUntil(() => UIManager.I.CommonUI.IsOpenDialog()));	// none open: the game's message
		EngineLoop.RunFrames(30);
		UIManager.I.CommonUI.CurrentDialog.SendMessage("OnButton", new GameObject("Button OK"));
		Assert.True(RunUntil(() => joined == Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY));

		Player2sRoom(9002, true);
		joined = Error.Unknown;
		CoopManager.I.JoinRoomRandomDifficulty(1, 0, RoomModel.SlotInfo.Status.WAITING, e => joined = e);
		Assert.True(RunUntil(() => joined != Error.Unknown));
		Assert.Equal(Error.None, joined);
		Assert.Equal(100002, CoopManager.I.RoomInfo.userLobby.hostUserId);
		Assert.Equal(9002, GlobalDataManager.I.m_CurrentQuest.questId);
	}

	// The old portal's random match (UI_PortalSelectMenu's ButtonRandom) when no published room of the quest is open: the
	// join's error (TRY_CREATE, for which the join itself shows nothing) gets the game's failed-join message, in no room
	[Fact]
	public void OldPortalsRandomMatchThatFindsNoRoomShowsTheFailedJoin()
	{
		UI_Portal_Old portal = new GameObject("UI_Portal").AddComponent<UI_Portal_Old>();
		typeof(UI_Portal_Old).GetProperty("SelectQuest").SetValue(portal, new CoopQuestModel.Quest { questId = 9001 });
		UI_PortalSelectMenu menu = new GameObject("UI_PortalSelectMenu").AddComponent<UI_PortalSelectMenu>();
		menu.Owner = portal;
		menu.SendMessage("OnButton", new GameObject("ButtonRandom"));
		Assert.True(RunUntil(() => UIManager.I.CommonUI.IsOpenDialog()));
		Assert.Equal(MessageManager.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN), UIManager.I.CommonUI.CurrentDialog.LabelBody.text);
		Assert.True(string.IsNullOrEmpty(CoopManager.I.GetRoomId()));
	}

	// The new portal's random match from its quest list (QuestSelectorView's m_BtnRandomMatch: a room of the location's
	// difficulty) when no room is open: after the join's own message the quest list shows the portal's failed search
	[Fact]
	public void QuestListsRandomMatchThatFindsNoRoomShowsTheFailedSearch()
	{
		QuestTests.LoadPlayer();	// the portal's user model reads the party
		GlobalDataManager.I.m_CurrentArea = new AreaModel.Param { areaId = 2 };	// past the tutorial
		SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
		CoopPortal.ModelManager portal = QuestTests.Wait(() => UnityEngine.Object.FindObjectOfType<CoopPortal.ModelManager>());
		Assert.True(RunUntil(() => portal.Portal.CurrentStateId == CoopPortal.CoopStateId.SelectLocation));
		CoopPortal.ViewManager views = UnityEngine.Object.FindObjectOfType<CoopPortal.ViewManager>();
		views.SendViewEvent(new CoopPortal.SelectLocationViewEvent(1));	// the Forest's row, its first difficulty
		Assert.True(RunUntil(() => portal.Portal.CurrentStateId == CoopPortal.CoopStateId.SelectDifficulty));
		views.SendViewEvent(new CoopPortal.SelectDifficultViewEvent(0));
		CoopPortal.QuestSelectorView quests = null;
		Assert.True(RunUntil(() => (quests = UnityEngine.Object.FindObjectOfType<CoopPortal.QuestSelectorView>()) != null));
		EngineLoop.RunFrames(60);
		AccountLoginTests.Tap(quests, "OnButtonRandomMatch", "x");
		Assert.True(RunUntil(() => UIManager.I.CommonUI.IsOpenDialog()));	// the join's ERR_COOP_SEARCH_NOT_FOUND_LOBBY
		EngineLoop.RunFrames(30);
		UI_Dialog dialog = UIManager.I.CommonUI.CurrentDialog;
		dialog.SendMessage("OnButton", new GameObject("Button OK"));
		Assert.True(RunUntil(() => TitleScreenTests.Get<Action<Dialog.Result>>(dialog, "m_CompleteHandle") == null));	// closed, its answer handed on
		Assert.True(RunUntil(() => UIManager.I.CommonUI.IsOpenDialog()));
		Assert.Equal(MessageManager.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH), dialog.LabelBody.text);
	}

	// A published room as the random match opens it (filterTag 1), joined from its row of the room list (its invite code,
	// StateSelectInviteRoom): the row reads the room's tag, and the room shows it (RoomView.OnRefreshRoomInfo, every frame) in
	// the tag slots of its prefab as the start builds it
	[Fact]
	public void PublishedRoomJoinedFromTheListShowsItsTag()
	{
		Post(m_Host + "ajax/room/create", Token2, "{\"questId\":9001,\"gameType\":0,\"isPublished\":true,\"filterTag\":1}");
		PublicRoomListModel.Param list = Request<PublicRoomListModel.SendData, PublicRoomListModel>(PublicRoomListModel.URL, new PublicRoomListModel.SendData { filterTag = 1 }).result;
		CoopPortal.PublicRoomModel row = new CoopPortal.PublicRoomModel(null, Assert.Single(list.lobbies), list.friends.ToArray());
		Assert.Equal(new[] { CoopPortal.RoomTag.Free }, row.RoomTagList);

		Error joined = Error.Unknown;
		CoopManager.I.JoinRoomWithCode(row.InviteCode, true, false, false, RoomModel.SlotInfo.Status.WAITING, e => joined = e);
		Assert.True(RunUntil(() => joined != Error.Unknown));
		Assert.Equal(Error.None, joined);
		Assert.Equal(100002, CoopManager.I.RoomInfo.userLobby.hostUserId);
		CoopPortal.RoomQuestInfo info = TitleScreenTests.Get<CoopPortal.RoomQuestInfo>(
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Coop/RoomView"))).GetComponent<CoopPortal.RoomView>(), "m_QuestInfo");
		info.SetupTag(CoopPortal.RoomFilterModel.IntToArray(CoopManager.I.RoomInfo.userLobby.filterTag));	// RoomModel.RoomTagList
		Assert.Equal(new[] { CoopPortal.RoomTag.Free }, TitleScreenTests.Get<CoopPortal.RoomQuestInfo.Tag[]>(info, "m_TagList")
			.Where(t => t.IsActive).Select(t => t.CurrentTag));
	}

	// The Area's co-op room made with its publish setting on (UI_Area.CoopInfo.CreateRoom, CoopManager's eight-argument
	// CreateRoom): the room is published, so the room list shows it with the random match's tag
	[Fact]
	public void AreasRoomCreatedPublishedShowsInTheRoomList()
	{
		bool? created = null;
		CoopManager.I.CreateRoom(9001, string.Empty, RoomModel.SlotInfo.Status.WAITING, false, false, 0, ok => created = ok, true);
		Assert.True(RunUntil(() => created.HasValue));
		Assert.True(created.Value);
		PublicRoomListModel.Param list = Request<PublicRoomListModel.SendData, PublicRoomListModel>(PublicRoomListModel.URL, new PublicRoomListModel.SendData()).result;
		LobbyInfo lobby = Assert.Single(list.lobbies);
		Assert.Equal(100001, lobby.hostUserId);
		Assert.Equal("Forest Hunt", lobby.questInfo.name);
		Assert.Equal(new[] { CoopPortal.RoomTag.Free }, CoopPortal.RoomFilterModel.IntToArray(lobby.filterTag));
	}

	// The room's owner alone once its member has left, the quest changed: its frames lag (a frame a second: its 5-s status
	// requests count its game time), the socket's answers to its pings (every 3 s) keep the game's 10-s watch from taking
	// the socket as lost and the room as dissolved (ERR_COOP_CANCEL_ALREADY: the owner left, its room read as none)
	[Fact]
	public void OwnerLeftAloneKeepsItsRoomOfTheNewQuestWhileItsFramesLag()
	{
		CreateRoom(9001);
		string id = CoopManager.I.GetRoomId();
		Post(m_Host + "ajax/room/joindirect", Token2, "{\"partyNumber\":\"" + CoopManager.I.RoomInfo.userLobby.partyNumber + "\"}");
		Assert.Equal(Error.None, Request<CoopChangeQuestModel.SendParam, CoopChangeQuestModel>(CoopChangeQuestModel.Path,
			new CoopChangeQuestModel.SendParam { lobbyId = id, questId = 9002 }).Error);
		Post(m_Host + "ajax/room/leave", Token2, "{\"id\":\"" + id + "\"}");
		List<Error> told = new List<Error>();
		CoopManager.I.IsCoop = true;
		CoopManager.I.StartRefreshRoomInfo(told.Add);
		for (int i = 0; i < 12; i++) { System.Threading.Thread.Sleep(1000); EngineLoop.RunFrame(); }
		EngineLoop.RunFrames(10);
		Assert.Equal(new[] { Error.None }, told);
		Assert.Equal(9002, CoopManager.I.RoomInfo.userLobby.questId);
		Assert.Null(CoopManager.I.RoomInfo.userLobby.slotInfos[1].userInfo);	// the member gone
		CoopManager.I.StopRefreshRoomInfo();
	}

	// The room's quest detail on the member who joined a published room from the portal's room list: the portal's own states
	// join it (StateSelectPublicRoom, StateSelectInviteRoom: the room's location and quest from its answer), its quest info is
	// set up as RoomView.Setup does, and its tap (RoomQuestInfo.OnChangePage) opens QuestDetailDialog with the quest, the host
	// and the room's tag, in the tag slots of the dialog as the start builds it; its close takes it away
	[Fact]
	public void RoomsQuestDetailOpensOnTheMemberWhoJoinedWithItsTag()
	{
		Post(m_Host + "ajax/room/create", Token2, "{\"questId\":9001,\"gameType\":0,\"isPublished\":true,\"filterTag\":1}");
		GameObject outGame = new GameObject("OutGame", typeof(Camera));
		outGame.AddComponent<OutGameManager>().enabled = false;	// its change-scene hook only (PortalScreenTests)
		GlobalDataManager.I.m_Player.decks.Add(new DeckModel.Param());	// the portal's user model reads the party
		CoopPortal.ModelManager portal = new GameObject("CoopModelManager").AddComponent<CoopPortal.ModelManager>();
		portal.StartPortal(CoopPortal.SceneChangeListener.Create(new GameObject("UI_Portal").transform));
		Assert.True(RunUntil(() => portal.Portal.CurrentStateId == CoopPortal.CoopStateId.SelectLocation));
		portal.Portal.SelectJoinMode(CoopPortal.PortalModel.JoinMode.PublicRoomNoQuest);	// the room list (PortalController.OnSelectJoinMode)
		portal.SetPublicRoomList(null);	// its refresh as it opens (RoomController.OnRequestRefreshPublicRoomList)
		Assert.True(RunUntil(() => portal.HasPublicRoomList));
		portal.Portal.SetInviteCode(Assert.Single(portal.PublicRoomList).InviteCode);	// its row (OnSelectJoinRoom)
		Assert.True(RunUntil(() => portal.HasRoom));

		CoopPortal.RoomModel room = portal.Room;
		CoopPortal.RoomQuestInfo info = TitleScreenTests.Get<CoopPortal.RoomQuestInfo>(
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Coop/RoomView"))).GetComponent<CoopPortal.RoomView>(), "m_QuestInfo");
		info.Setup(room.Location, room.Quest, room.RoomTagList, room.GetLeaderSlot(), room.CampaignStampPath);	// RoomView.Setup
		info.SendMessage("OnChangePage", info.gameObject);
		CoopPortal.QuestDetailDialog detail = UIManager.I.SystemGUIParent.GetComponentInChildren<CoopPortal.QuestDetailDialog>();
		Assert.Equal("Forest Hunt", TitleScreenTests.Get<UILabel>(detail, "m_QuestName").text);
		Assert.Equal("Player2", TitleScreenTests.Get<UILabel>(detail, "m_UserName").text);
		Assert.Equal(new[] { CoopPortal.RoomTag.Free }, TitleScreenTests.Get<CoopPortal.RoomQuestInfo.Tag[]>(detail, "m_RoomTagList")
			.Where(t => t.IsActive).Select(t => t.CurrentTag));
		detail.SendMessage("OnClickClose", detail.gameObject);
		EngineLoop.RunFrame();
		Assert.True(detail == null);
	}

	// The host's leave dissolves its room (the room's leader is slot 0, RoomSlotModel.IsLeader): the member's refresh reads it as
	// cancelled (ERR_COOP_CANCEL_ALREADY: the portal's dissolution dialog, RoomModel.OnAutoRefreshedRoomInfo), not as a room
	// whose slot 0 is empty (RoomPlayerInfoList.SetupLeaderSkill threw on it)
	[Fact]
	public void HostsLeaveDissolvesTheRoomOfTheMemberLeftInIt()
	{
		string number = (string)Post(m_Host + "ajax/room/create", Token2, "{\"questId\":9001,\"gameType\":0}")["result"]["userLobby"]["partyNumber"];
		Error joined = Error.Unknown;
		CoopManager.I.JoinRoomDirect(number, RoomModel.SlotInfo.Status.WAITING, e => joined = e);
		Assert.True(RunUntil(() => joined != Error.Unknown));
		Assert.Equal(Error.None, joined);
		Post(m_Host + "ajax/room/leave", Token2, "{\"id\":\"" + CoopManager.I.GetRoomId() + "\"}");
		List<Error> told = new List<Error>();
		CoopManager.I.IsCoop = true;
		CoopManager.I.StartRefreshRoomInfo(told.Add);
		Assert.True(RunUntil(() => told.Count > 0));
		CoopManager.I.StopRefreshRoomInfo();
		Assert.Equal(Error.ERR_COOP_CANCEL_ALREADY, told[0]);
	}
}
