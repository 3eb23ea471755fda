using System.Linq;
using UnityEngine;
using Xunit;

// A solo quest: the server's generate answer taken as the Deck's challenge button takes it, the InGame scene as the start
// builds it (InGameManager's setup, the stage's progress), the player's touches attacking until the quest's enemies are
// defeated, the complete request and the Result, back to the Area with the rewards in the account.
public class QuestTests
{
	[Fact]
	public void AQuestFromTheAreaToTheResultAddsTheDefeatedEnemiesRewardsThatTheAreaShowsOnItsReturnTwice()
	{
		AccountLoginTests.Run(() =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			EventScreenTests.Login();	// the whole start: the take-over login, its start-up download, the Area
			Wait(() => TopMenuGold() == "12,000");	// the top menu, opened with the map
			for (int round = 1; round <= 2; round++)	// a second quest in the same run takes the first one's answer
			{
				Challenge(0, 0);	// Green Field's Slime Hunt
				Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
				Character[] enemies = CharacterManager.I.GetEnemies().ToArray();
				Assert.Equal(new[] { 300, 400 }, enemies.Select(e => e.Hp));
				AttackUntilCleared();
				Assert.All(enemies, e => Assert.True(e.IsDead()));
				Assert.IsType<StageManagerStateStageClear>(StageManager.I.StateContext.CurrentState);

				UI_ResultRewardDialog result = Wait(() => Object.FindObjectOfType<UI_ResultRewardDialog>());
				Assert.Equal(12000 + 250 * round, GlobalDataManager.I.m_Player.status.money);	// the account's, from the complete answer
				Assert.Equal(300 + 50 * round, GlobalDataManager.I.m_Player.status.soul);
				Wait(() => result.GetComponentsInChildren<UILabel>().Any(l => l.text == "250 gold, 50 soul"));
				Wait(() => ((UIButton)typeof(UI_ResultRewardDialog).GetField("m_ButtonOK", System.Reflection.BindingFlags.Instance
					| System.Reflection.BindingFlags.NonPublic).GetValue(result)).isEnabled);
				GameObject ok = new GameObject("Button OK");
				ok.transform.parent = result.transform;
				result.SendMessage("OnButton", ok);
				string gold = (12000 + 250 * round).ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
				Wait(() => OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area && TopMenuGold() == gold);
				Assert.True(OutGameManager.I.Menu.IsActiveBottomMenu());	// the footer too
			}
		});
	}

	// The co-op result's praise of a member (UI_ResultCoopPraiseNode.Init, the battle's player in its slot) who is another user the
	// player follows: its follow button shows the member followed and answers with the result's follow and unfollow
	[Fact]
	public void PraiseOfAFollowedMemberShowsItFollowedAndHoldsTheResultsFollowAnswers()
	{
		AccountLoginTests.Run(() =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			EventScreenTests.Login();
			Wait(() => TopMenuGold() == "12,000");
			Challenge(0, 0);	// Green Field's Slime Hunt: the battle's player
			Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			CoopManager.I.SlotList[0].clientInfo = new CoopManager.ClientInfo { userId = 100002, level = 7 };	// the member in its slot
			UI_ResultCoopPraiseNode node = ((GameObject)Object.Instantiate(Resources.Load("UI_ResultCoopPraiseNode"))).GetComponent<UI_ResultCoopPraiseNode>();
			System.Action onFollow = () => { }, onUnFollow = () => { };
			node.Init(UI_ResultCoopPraise.PraiseGenre.BestAttacker, 0, "100", new System.Collections.Generic.List<QuestCompleteModel.PartyInfo>
				{ new QuestCompleteModel.PartyInfo { following = true, userInfo = new UserInfoModel.Param { id = 100002 } } }, onFollow, onUnFollow);
			UI_FollowButtonCtrl follow = TitleScreenTests.Get<UI_FollowButtonCtrl>(node, "followCtrl");
			Assert.True(follow.gameObject.activeSelf);
			Assert.True(TitleScreenTests.Get<UISprite>(follow, "followedSprite").gameObject.activeSelf);
			Assert.False(TitleScreenTests.Get<UIButton>(follow, "followButton").gameObject.activeSelf);
			Assert.Same(onFollow, follow.OnFollow);
			Assert.Same(onUnFollow, follow.OnUnFollow);
		});
	}

	// a quest's special box (UI_SpBoxNormalAnimation): its crystals shown with the crystal's icon and their number
	[Fact]
	public void ASpecialBoxsCrystalsShowTheCrystalsIcon()
	{
		using (OutGameFixture game = new OutGameFixture())
		{
			UI_SpBoxNormalAnimation box = game.Screen<UI_SpBoxNormalAnimation>();
			UI_InfiniteRewardItem icon = game.Screen<UI_InfiniteRewardItem>();	// the prefab's icon, in its frame
			icon.transform.parent = game.Make<UIWidget>().transform;
			OutGameFixture.Set(box, "m_Icon", icon);
			System.Collections.IEnumerator adding = box.AddListItemData(null, new QuestCompleteModel.RewardInfo { getCrystal = 30 });
			while (adding.MoveNext()) { }

			UI_InfiniteRewardItem shown = TitleScreenTests.Get<Transform>(box, "m_IconRoot").GetComponentInChildren<UI_InfiniteRewardItem>(true);
			Assert.Equal("icn_crystal_reward", TitleScreenTests.Get<UISprite>(shown, "m_SpriteIcon").spriteName);
			Assert.Equal("×30", shown.m_NumLabel.text);
		}
	}

	[Fact]
	public void AQuestLostWhenItsTimeIsUpIsRetiredWithNothingAddedAndShowsTheFailureThenTheArea()
	{
		Run(() =>
		{
			int money = GlobalDataManager.I.m_Player.status.money;
			QuestGenerateModel generated = Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres,
				new QuestGenerateModel.RequestSendForm { qt = QuestGenerateModel.CreateQuestToken(), qid = 1003 });	// 20 s to defeat it
			GlobalDataManager.I.m_CurrentGeneratedQuest = generated.result;
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
			Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Assert.True(InGameManager.I.IsTimeAttack);

			EngineLoop.RunFrames(19 * 60);
			Assert.False(StageManager.I.IsFailed);
			EngineLoop.RunFrames(2 * 60);	// the time runs out: the mission fails, the retire request
			Assert.True(StageManager.I.IsFailed);
			Assert.IsType<StageManagerStateStageFail>(StageManager.I.StateContext.CurrentState);
			Wait(() => UIManager.I.CommonUI.IsOpenDialog());	// the failure's hint, once the retire is answered
			Assert.Equal(money, GlobalDataManager.I.m_Player.status.money);
			UIManager.I.CommonUI.CurrentDialog.SendMessage("OnButton", new GameObject("Button OK"));
			Wait(() => OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area);
		});
	}

	// The clear waits for the defeated enemies' drops: a co-op guest, which handles no hits once in StageClear, gets the
	// host's last hits before the host's clear (sent in the frame of the last kill, it could come with them: the guest's
	// enemies never fell, its complete sent gold 0).
	[Fact]
	public void TheClearComesOnceTheDefeatedEnemiesDropsAreCaught()
	{
		Run(() =>
		{
			GlobalDataManager.I.m_CurrentGeneratedQuest = Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres,
				new QuestGenerateModel.RequestSendForm { qt = QuestGenerateModel.CreateQuestToken(), qid = 1001 }).result;	// Slime Hunt
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
			Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Character[] enemies = CharacterManager.I.GetEnemies().ToArray();
			for (int i = 0; i < 60 && !enemies.All(e => e.IsDead()); i++)
			{
				Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Began);
				EngineLoop.RunFrame();
				Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Ended);
				for (int f = 0; f < 30 && !enemies.All(e => e.IsDead()); f++) EngineLoop.RunFrame();
			}
			Assert.All(enemies, e => Assert.True(e.IsDead()));
			EngineLoop.RunFrames(2);
			Assert.NotEmpty(StageManager.I.dropItems);	// their gold and soul on the way
			Assert.IsType<StageManagerStatePlaying>(StageManager.I.StateContext.CurrentState);
			Wait(() => StageManager.I.StateContext.CurrentState is StageManagerStateStageClear);
			Assert.Equal(250, (int)InGameManager.I.result.gold);
		});
	}

	[Fact]
	public void APartyFelledContinuesForItsCrystalsWhileTheyLastThenTheGameSaysTheyAreTooFew()
	{
		AccountLoginTests.Run(() =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			EventScreenTests.Login();
			Challenge(2, 0);	// Quiet Forest's Forest Path: a wolf that fells the party
			Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Assert.Equal(50, GlobalDataManager.I.m_CurrentGeneratedQuest.continueCostList.one);
			foreach (int left in new[] { 100, 50, 0 })	// 150 crystals: three continues
			{
				Continue();
				Wait(() => GlobalDataManager.I.m_Player.status.crystal == left && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);	// the party back
			}
			Continue();
			Wait(() => UIManager.I.CommonUI.IsOpenDialog());	// too few: the game's own answer, to buy crystals or not
			Assert.Equal(0, GlobalDataManager.I.m_Player.status.crystal);
			EngineLoop.RunFrames(30);
			UIManager.I.CommonUI.CurrentDialog.SendMessage("OnButton", new GameObject("Button No"));
			Wait(() => UIManager.I.CommonUI.ContinueDialog.IsEnable());	// not bought: the continue asked again
			Assert.IsType<StageManagerStateContinue>(StageManager.I.StateContext.CurrentState);
		});
	}

	// taps on the field (normal attacks) until the stage is cleared, a minute of play at the most
	internal static void AttackUntilCleared()
	{
		for (int i = 0; i < 60 && !(StageManager.I.StateContext.CurrentState is StageManagerStateStageClear); i++)
		{
			Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Began);	// a tap on the field: a normal attack
			EngineLoop.RunFrame();
			Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Ended);
			EngineLoop.RunFrames(30);
		}
	}

	// the continue dialog's Yes, then Yes to its cost
	static void Continue()
	{
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60
			&& !(StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStateContinue); )
		{
			Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Began);	// attacking the wolf, which fells the party
			EngineLoop.RunFrame();
			Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Ended);
			EngineLoop.RunFrames(30);
		}
		Wait(() => StageManager.I.StateContext.CurrentState is StageManagerStateContinue && UIManager.I.CommonUI.ContinueDialog.IsEnable());
		EngineLoop.RunFrames(30);
		UIManager.I.CommonUI.ContinueDialog.SendMessage("OnButton", new GameObject("Button Yes"));
		Wait(() => UIManager.I.CommonUI.IsOpenDialog());
		EngineLoop.RunFrames(30);
		UIManager.I.CommonUI.CurrentDialog.SendMessage("OnButton", new GameObject("Button Yes"));
		Wait(() => !UIManager.I.CommonUI.IsOpenDialog());
	}

	// the Area's location, one of its quests, the helper listed first and the Deck's challenge, as the player taps them
	static void Challenge(int location, int quest)
	{
		UI_Area area = Wait(() => Object.FindObjectOfType<UI_Area>() is UI_Area a && a.CurrentPlace == UI_Area.Place.Map
			&& TitleScreenTests.Get<System.Collections.Generic.List<UI_AreaLocation>>(a, "m_AreaLocations").Count > location ? a : null);
		UI_AreaLocation at = TitleScreenTests.Get<System.Collections.Generic.List<UI_AreaLocation>>(area, "m_AreaLocations")[location];
		at.SendMessage("OnButton", at.gameObject);
		UI_QuestListItem row = Wait(() => area.m_LocationInfo.m_QuestListItems.Count > quest ? area.m_LocationInfo.m_QuestListItems[quest] : null);
		AccountLoginTests.Tap(row, "OnButton", "m_ButtonBG");
		AccountLoginTests.Tap(Wait(() => Object.FindObjectOfType<UI_FriendListItem>()), "OnButton", "Button");
		Wait(() => area.CurrentPlace == UI_Area.Place.Deck);
		AccountLoginTests.Tap(area, "OnButton", "Button (btn_challenge) Deck");
	}

	// the gold the top menu shows (null while the menu is closed)
	static string TopMenuGold()
	{
		UILabel gold = OutGameManager.IsValid() && OutGameManager.I.Menu != null
			? OutGameManager.I.Menu.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.name == "m_LabelGold") : null;
		return gold != null ? gold.text : null;
	}

	// the start's resident managers against a server stand-in on a free port, the player of its first account
	internal static void Run(System.Action steps)
	{
		TitleScreenTests.ClearScene();
		int port = CoopRelayTests.FreePort();
		using GameServer server = new GameServer("http://127.0.0.1:" + port + "/", s => { }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		string[] cached = System.IO.Directory.Exists(NetworkManager.CacheDirectory) ? System.IO.Directory.GetFiles(NetworkManager.CacheDirectory) : new string[0];
		try
		{
			Program.StartCommon("http://127.0.0.1:" + port + "/");
			EngineLoop.RunFrame();
			NetworkManager.I.m_Token = "standin-token-0001";
			LoadPlayer();
			steps();
		}
		finally
		{
			TitleScreenTests.ClearScene();
			foreach (string file in System.IO.Directory.GetFiles(NetworkManager.CacheDirectory).Except(cached)) System.IO.File.Delete(file);
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	// the token's account as the player, as RegisterManager keeps it, played alone
	internal static void LoadPlayer()
	{
		CheckRegisterModel account = Request<object, CheckRegisterModel>(CheckRegisterModel.URL, null);
		PlayerModel.Param player = GlobalDataManager.I.m_Player;
		player.info = account.result.userInfo;
		player.status = account.result.userStatus;
		player.addParameter = account.result.addParameter;	// not left to the start's own register check, sent before the token
		player.SetStockCards(account.result.cards);
		player.stockWeapons = account.result.weapons;
		player.SetDecks(account.result.decks);
		player.RefreshDecks();
		GlobalDataManager.I.ResetHelperInfo();	// played alone
	}

	internal static TModel Request<TSend, TModel>(string url, TSend send) where TModel : BaseModel
	{
		TModel answer = null;
		NetworkManager.I.Request<TSend, TModel>(url, send, m => answer = m);
		Wait(() => answer != null);
		Assert.Equal(App.Network.Error.None, answer.Error);
		return answer;
	}

	internal static T Wait<T>(System.Func<T> until) where T : class
	{
		T found = null;
		Wait(() => (found = until()) != null);
		return found;
	}

	internal static void Wait(System.Func<bool> until)
	{
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && !until(); )	// at most 60 s of a busy machine
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(until());
	}
}
