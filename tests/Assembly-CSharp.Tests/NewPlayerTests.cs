using System.Linq;
using UnityEngine;
using Xunit;

// A new device (no token) from the start-up download's scene change: UI_Dream's dream quest (quest/getdream, its generate)
// played in the InGame scene until cleared, the Result, then UI_Intro's register (regist/create) and the Area as the new
// player, against the server's stand-in on a free port.
public class NewPlayerTests
{
	[Fact]
	public void ANewDevicePlaysTheDreamQuestThenIsRegisteredInTheIntroAndReachesTheArea()
	{
		AccountLoginTests.Run(() =>
		{
			// A new device starts with the tutorial at the dream quest.
			Assert.True(GlobalDataManager.I.m_Tutorial.IsQuestDream());
			SceneManager.ChangeOutGame(OutGameManager.Scene.Dream);	// as UI_StartupDownload.ChangeScene with no token
			AccountLoginTests.Wait(() => StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying ? StageManager.I : null);
			Assert.Equal(1000, GlobalDataManager.I.m_CurrentQuest.questId);
			Assert.Equal("Swordsman", ((Player)CharacterManager.I.myChara).unit.Card.name);	// the dream's unit
			// The enemies are taken before the fight, so the check covers every enemy the quest
			// began with.
			Character[] enemies = CharacterManager.I.GetEnemies().ToArray();
			QuestTests.AttackUntilCleared();
			Assert.All(enemies, e => Assert.True(e.IsDead()));
			Assert.True(string.IsNullOrEmpty(GlobalDataManager.I.m_Account.token));	// not registered yet

			UI_ResultRewardDialog result = AccountLoginTests.Wait(() => Object.FindObjectOfType<UI_ResultRewardDialog>());
			// OK is tapped only once the button is enabled. The private field is read through
			// reflection.
			AccountLoginTests.Wait(() => ((UIButton)typeof(UI_ResultRewardDialog).GetField("m_ButtonOK", System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.NonPublic).GetValue(result)).isEnabled ? result : null);
			AccountLoginTests.Tap(result, "OnButton", "Button OK");	// to the Area, which the dream step turns into the Intro
			UI_Area area = AccountLoginTests.Wait(() => Object.FindObjectOfType<UI_Area>() is UI_Area a
				&& TitleScreenTests.Get<System.Collections.Generic.List<UI_AreaLocation>>(a, "m_AreaLocations").Count > 0 ? a : null);

			string token = GlobalDataManager.I.m_Account.token;
			Assert.StartsWith("standin-token-", token);	// the Intro's register: the new account's token, saved on the device
			// The token must be both in memory and in the device's save, where the next start
			// reads it.
			Assert.Equal(token, SaveData.GetData<GlobalDataManager.Account>(SaveData.Key.Account).token);
			Assert.Equal(Tutorual.Step.UpdateUserName, GlobalDataManager.I.m_Tutorial.CurrentStep);
			Assert.False(GlobalDataManager.I.m_Tutorial.IsQuestDream());
			Assert.False(GlobalDataManager.I.m_Player.info.IsModiedName);	// unnamed: the name entry comes in the tutorial
			Assert.Equal(new[] { "Swordsman" }, GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Select(u => u.Card.name));
			Assert.Equal(OutGameManager.Scene.Area, OutGameManager.I.GetCurrentScene());
		});
	}
}
