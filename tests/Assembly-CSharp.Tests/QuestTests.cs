using System.Linq;
using UnityEngine;
using Xunit;

// A solo quest: the server's generate answer taken as the Deck's challenge button takes it, the InGame scene as the start
// builds it (InGameManager's setup, the stage's progress), the player's touches attacking until the quest's enemies are
// defeated, the complete request and the Result, back to the Area with the rewards in the account.
public class QuestTests
{
	[Fact]
	public void AQuestFromItsGenerateToTheResultAddsTheDefeatedEnemiesRewards()
	{
		Run(() =>
		{
			int money = GlobalDataManager.I.m_Player.status.money, soul = GlobalDataManager.I.m_Player.status.soul;
			QuestGenerateModel generated = Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres,
				new QuestGenerateModel.RequestSendForm { qt = QuestGenerateModel.CreateQuestToken(), qid = 1001 });
			GlobalDataManager.I.m_CurrentGeneratedQuest = generated.result;	// as UI_Area.GotoInGame, then OutGameManager's GoToInGame
			SceneManager.ChangeScene(SceneManager.Scene.InGame);

			Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Character[] enemies = CharacterManager.I.GetEnemies().ToArray();
			Assert.Equal(new[] { 300, 400 }, enemies.Select(e => e.Hp));
			for (int i = 0; i < 60 && !(StageManager.I.StateContext.CurrentState is StageManagerStateStageClear); i++)
			{
				Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Began);	// a tap on the field: a normal attack
				EngineLoop.RunFrame();
				Input.SetTouch(0, new Vector2(360, 640), TouchPhase.Ended);
				EngineLoop.RunFrames(30);
			}
			Assert.All(enemies, e => Assert.True(e.IsDead()));
			Assert.IsType<StageManagerStateStageClear>(StageManager.I.StateContext.CurrentState);

			UI_ResultRewardDialog result = Wait(() => Object.FindObjectOfType<UI_ResultRewardDialog>());
			Assert.Equal(money + 250, GlobalDataManager.I.m_Player.status.money);	// the account's, from the complete answer
			Assert.Equal(soul + 50, GlobalDataManager.I.m_Player.status.soul);
			Wait(() => result.GetComponentsInChildren<UILabel>().Any(l => l.text == "250 gold, 50 soul"));
			Wait(() => ((UIButton)typeof(UI_ResultRewardDialog).GetField("m_ButtonOK", System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.NonPublic).GetValue(result)).isEnabled);
			GameObject ok = new GameObject("Button OK");
			ok.transform.parent = result.transform;
			result.SendMessage("OnButton", ok);
			Wait(() => OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area);
		});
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

	// the start's resident managers against a server stand-in on a free port, the player of its first account
	static void Run(System.Action steps)
	{
		TitleScreenTests.ClearScene();
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		using GameServer server = new GameServer("http://127.0.0.1:" + port + "/", s => { }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		string[] cached = System.IO.Directory.Exists(NetworkManager.CacheDirectory) ? System.IO.Directory.GetFiles(NetworkManager.CacheDirectory) : new string[0];
		try
		{
			Program.StartCommon("http://127.0.0.1:" + port + "/");
			EngineLoop.RunFrame();
			NetworkManager.I.m_Token = "standin-token-0001";
			CheckRegisterModel account = Request<object, CheckRegisterModel>(CheckRegisterModel.URL, null);	// as RegisterManager keeps it
			PlayerModel.Param player = GlobalDataManager.I.m_Player;
			player.info = account.result.userInfo;
			player.status = account.result.userStatus;
			player.addParameter = account.result.addParameter;	// not left to the start's own register check, sent before the token
			player.SetStockCards(account.result.cards);
			player.stockWeapons = account.result.weapons;
			player.SetDecks(account.result.decks);
			player.RefreshDecks();
			GlobalDataManager.I.ResetHelperInfo();	// played alone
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

	static TModel Request<TSend, TModel>(string url, TSend send) where TModel : BaseModel
	{
		TModel answer = null;
		NetworkManager.I.Request<TSend, TModel>(url, send, m => answer = m);
		Wait(() => answer != null);
		Assert.Equal(App.Network.Error.None, answer.Error);
		return answer;
	}

	static T Wait<T>(System.Func<T> until) where T : class
	{
		T found = null;
		Wait(() => (found = until()) != null);
		return found;
	}

	static void Wait(System.Func<bool> until)
	{
		for (int i = 0; i < 3000 && !until(); i++)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(until());
	}
}
