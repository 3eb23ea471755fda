using System.Linq;
using UnityEngine;
using Xunit;

// The battle's controls as the start plays them against the server's stand-in: a finger held (the start's hold step)
// charges and its release makes the charge attack, a release over a skill icon of the charge (Skill1, as UICamera.lastHit
// names it) uses the card's action skill, the helper fights by its own AI, a stage's treasure box and the warp to the
// quest's next stage, the pause's retry.
public class BattleControlTests
{
	// The held finger's charge: its release hits (a release not charged makes no attack); then a charge released over
	// Skill1 uses the leader card's action skill (Sonic Edge, asId1), its SP taken and counted for quest/complete.
	[Fact]
	public void AHeldFingerMakesTheChargeAttackAndOneReleasedOverSkill1TheCardsActionSkill()
	{
		Battle(() =>
		{
			Character wolf = Play(1003, false).Single();	// Bridge Guard: a wolf leader of 5000 HP
			Player me = (Player)CharacterManager.I.myChara;
			Assert.True(Program.Hold("360 640 60"));	// 1 s: charged (0.18 s) to its first level (0.5 s more)
			Assert.True(wolf.Hp < 5000);
			int sp = (int)me.Sp;
			Assert.Equal(0, (int)InGameManager.I.result.TotalUseActionSkillNum);
			Assert.True(Program.Hold("360 640 60 Skill1"));
			Assert.Equal(1, (int)InGameManager.I.result.TotalUseActionSkillNum);
			Assert.True((int)me.Sp < sp);	// its 20 SP taken (its hits give some back)
		});
	}

	// With no touch the helper's AI (FriendAI_001001) takes its leader's target, goes to it and attacks until the stage's
	// monsters are defeated and the stage is cleared.
	[Fact]
	public void WithNoTouchTheHelperMovesToSlimeHuntsMonstersAndDefeatsThem()
	{
		Battle(() =>
		{
			Character[] enemies = Play(1001, true);
			Character helper = CharacterManager.I.GetPlayers().Single(p => p.controller is FriendAIController);
			Vector3 from = helper.transform.position;
			QuestTests.Wait(() => StageManager.I.StateContext.CurrentState is StageManagerStateStageClear);
			Assert.All(enemies, e => Assert.True(e.IsDead()));
			Assert.NotEqual(from, helper.transform.position);
		});
	}

	// Wolf Pack: the first stage's treasure box opened by the player's attacks, its warp walked into (the next stage's
	// ping), the pack leader's stage cleared: the complete lists the box and the account gets its gold with the enemies'.
	[Fact]
	public void WolfPacksTreasureBoxAndWarpToTheLeadersStageAreInTheComplete()
	{
		Battle(() =>
		{
			int money = GlobalDataManager.I.m_Player.status.money;
			Play(1002, false);
			for (int i = 0; i < 10 && !(InGameManager.I.result.openTreasureIds.Count > 0 && CharacterManager.I.GetEnemies().All(e => e.IsDead())); i++)
				Program.Touch("touch", "360 640");	// the box in front first, then the wolf behind it
			Assert.Equal(new[] { 1 }, InGameManager.I.result.openTreasureIds.Select(id => (int)id));
			for (int i = 0; i < 4 && InGameManager.I.currentStageId == 1; i++)
				Program.Touch("drag", "360 640 360 300");	// walked into the warp
			QuestTests.Wait(() => InGameManager.I.currentStageId == 2 && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Assert.True((float)typeof(InGameManager).GetField("currentRequestPing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.GetValue(InGameManager.I) > 0f);	// the stage change's ping (regist/ping) sent
			QuestTests.AttackUntilCleared();
			QuestTests.Wait(() => GlobalDataManager.I.m_Player.status.money == money + 100 + 200 + 200);	// the wolf, the leader, the box
		});
	}

	// A stage's block set (its variable) to show its dialog and to break: the player walking into it sees the dialog,
	// and the block breaks and is kept broken (hp -1).
	[Fact]
	public void ABlockThatShowsItsDialogAndBreaksBreaksWhenThePlayerWalksIntoIt()
	{
		Battle(() =>
		{
			Play(1001, false);
			QuestGenerateModel.Stage.PlacementObject data = new QuestGenerateModel.Stage.PlacementObject { hp = 1, te = "A dark aura blocks the way.", variable = "dialogText:1|break:1" };
			GameObject go = new GameObject("obj_block");
			go.SetActive(false);
			go.AddComponent<BoxCollider>().isTrigger = true;
			DialogBlockObject block = go.AddComponent<DialogBlockObject>();
			block.SetupQuestData(new InGameManager.PlacementObject(new PlacementObject.SaveData(), data, true));
			go.transform.position = CharacterManager.I.myChara.transform.position;
			go.SetActive(true);
			QuestTests.Wait(() => UIManager.I.CommonUI.IsOpenDialog());
			Assert.False(go.activeSelf);
			Assert.Equal(-1, data.hp);
		});
	}

	// The pause's retry (retryInfo in the generate answer): asked, confirmed, the quest generated again and played anew.
	[Fact]
	public void ThePausesRetryGeneratesTheQuestAgainAndPlaysItAnew()
	{
		Battle(() =>
		{
			Play(1001, false);
			string qt = GlobalDataManager.I.m_CurrentGeneratedQuest.qt;
			StageManager first = StageManager.I;
			Assert.True(InGameManager.I.IsValidQuestRetry());
			InGameManager.I.InGameUI.OpenPauseDialog();
			UI_InGamePauseMenu pause = QuestTests.Wait(() => Object.FindObjectOfType<UI_InGamePauseMenu>());
			pause.SendMessage("OnClickRetry", new GameObject("retryButton"));
			QuestTests.Wait(() => UIManager.I.CommonUI.IsOpenDialog());
			EngineLoop.RunFrames(30);
			UIManager.I.CommonUI.CurrentDialog.SendMessage("OnButton", new GameObject("Button Yes"));
			QuestTests.Wait(() => GlobalDataManager.I.m_CurrentGeneratedQuest.qt != qt && StageManager.IsValid() && StageManager.I != first
				&& StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
			Assert.Equal(new[] { 300, 400 }, CharacterManager.I.GetEnemies().Select(e => e.Hp));
		});
	}

	// the take-over login from the Title to the Area (the start-up download, the out-game effects), then the steps
	static void Battle(System.Action steps)
	{
		AccountLoginTests.Run(() =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			EventScreenTests.Login();
			QuestTests.Wait(() => Object.FindObjectOfType<UI_Area>() is UI_Area a && a.CurrentPlace == UI_Area.Place.Map && OutGameManager.I.Menu != null
				&& OutGameManager.I.Menu.IsActiveBottomMenu());	// opened, with its menus
			steps();
		});
	}

	// the quest generated as the Deck's challenge generates it (the Area's quest, with its listed helper or alone), the
	// InGame scene up to its play; its monsters
	static Character[] Play(int questId, bool withHelper)
	{
		QuestListModel list = QuestTests.Request<QuestListSendParam, QuestListModel>(QuestListModel.URL, new QuestListSendParam());
		QuestModel.Param quest = list.result.quests.Single(q => q.questId == questId);
		GlobalDataManager.I.m_CurrentQuest = quest;
		GlobalDataManager.I.m_HelperInfo = withHelper ? quest.Npc[0] : null;
		GlobalDataManager.I.m_CurrentGeneratedQuest = QuestTests.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres,
			new QuestGenerateModel.RequestSendForm { qt = QuestGenerateModel.CreateQuestToken(), qid = questId }).result;
		OutGameManager.I.ChangeScene(OutGameManager.Scene.GoToInGame);	// as the Deck's challenge goes (UI_Area.GotoInGame)
		QuestTests.Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying or StageManagerStateTalking);
		while (StageManager.I.StateContext.CurrentState is StageManagerStateTalking)	// a stage's start talk (Wolf Pack's) tapped through
		{
			if (Object.FindObjectOfType<UI_Talk>() is UI_Talk talk && talk.gameObject.activeInHierarchy) AccountLoginTests.Tap(talk, "OnButton", "Sprite Window BG");
			EngineLoop.RunFrames(30);
		}
		QuestTests.Wait(() => StageManager.I.StateContext.CurrentState is StageManagerStatePlaying);
		return CharacterManager.I.GetEnemies().ToArray();
	}
}
