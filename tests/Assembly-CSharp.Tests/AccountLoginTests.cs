/*
 * Drives the game's login flows end to end through its own screens. Each test runs inside Run,
 * which starts a GameServer on a free local port, boots the game's common start against it, runs
 * the steps, then removes the saved account, clears the scene and deletes only the cache files the
 * run added. Steps move the engine by hand: Tap sends a screen its button handler and runs one
 * frame, while Wait polls a lambda, running frames, until it yields non-null or 60 seconds pass.
 * Assertions depend on the server's fixed accounts, tokens, decks, locations and quests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The take-over login and the returning player, through the game's own screens and its NetworkManager against the server's
// stand-in (stubs/GameServer) on a free port of this machine, up to the Area's locations and a location's quests.
public class AccountLoginTests
{
	/// <summary>
	/// A wrong password ("wcat-pass-2") must leave the token empty once its error dialog is closed;
	/// the right one then reaches the Area with the server's token, player name and two hand units.
	/// </summary>
	[Fact]
	public void TakeOverLoginRefusesAWrongPasswordThenReachesTheAreaWithTheAccount()
	{
		Run(() =>
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			// The Title counts as ready only once m_ButtonAdvanced is active; until then the
			// lambda yields null and Wait keeps running frames.
			UI_Title title = Wait(() => Object.FindObjectOfType<UI_Title>() is UI_Title t && TitleScreenTests.Get<UIButton>(t, "m_ButtonAdvanced").gameObject.activeSelf ? t : null);
			Tap(title, "OnClick", "Button (btn_advanced)");
			UI_AccountLogin login = Wait(() => Object.FindObjectOfType<UI_AccountLogin>());
			Tap(login, "OnButton", "Button Menu Wcat");
			TitleScreenTests.Get<UIInput>(login, "m_InputWcatEmail").value = "player1@example.com";
			TitleScreenTests.Get<UIInput>(login, "m_InputWcatPassword").value = "wcat-pass-2";
			Tap(login, "OnButton", "Button Wcat OK");
			Tap(Wait(OpenDialog), "OnButton", "Button OK");	// the error of a wrong email or password
			// Waiting for the dialog to close makes the token check run after the failed attempt
			// has finished.
			Wait(() => OpenDialog() == null ? login : null);
			Assert.True(string.IsNullOrEmpty(GlobalDataManager.I.m_Account.token));

			TitleScreenTests.Get<UIInput>(login, "m_InputWcatPassword").value = "wcat-pass-1";
			Tap(login, "OnButton", "Button Wcat OK");
			Tap(Wait(OpenDialog), "OnButton", "Button OK");
			// Reaching the Area is detected by a UI_Area holding at least one location, not by a
			// scene name.
			Wait(() => Locations().Count > 0 ? Locations() : null);
			Assert.Equal("standin-token-0001", GlobalDataManager.I.m_Account.token);
			Assert.Equal("Player1", GlobalDataManager.I.m_Player.info.name);
			Assert.Equal(new[] { "1000011", "1000012" }, GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Select(u => u.Card.ucId));
		});
	}

	[Fact]
	public void ReturningPlayerReachesTheAreaWhereALocationListsItsOwnQuests()
	{
		Run(() =>
		{
			// Setting the token and titleSkipVersionName to the native version gives the state a
			// returning device has before the start's register check runs.
			GlobalDataManager.I.m_Account.token = "standin-token-0002";	// what the device saved: the token, the Title seen
			GlobalDataManager.I.m_CommonSaveData.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
			new GameObject("RegisterManager").AddComponent<RegisterManager>();	// the register check of the start
			Tap(Wait(() => Object.FindObjectOfType<UI_AgreementPlay>()), "OnButton", "Toggle Agreement");	// this account's terms ask
			// Registration is checked between the toggle and OK, while the terms screen is still
			// open.
			Assert.True(GlobalDataManager.I.m_AlreadyRegistered);
			Tap(Object.FindObjectOfType<UI_AgreementPlay>(), "OnButton", "Button OK");
			List<UI_AreaLocation> locations = Wait(() => Locations().Count > 0 ? Locations() : null);
			Assert.Equal(new[] { "Green Field", "Old Bridge", "Quiet Forest" }, locations.Select(l => l.LocationParam.name));

			// The location's own GameObject is passed as the message argument, selecting the first
			// location, "Green Field".
			locations[0].SendMessage("OnButton", locations[0].gameObject);
			UI_Area area = Object.FindObjectOfType<UI_Area>();
			// The quest list fills later, so Wait polls until m_QuestListItems is non-empty.
			List<UI_QuestListItem> quests = Wait(() => area.m_LocationInfo.m_QuestListItems.Count > 0 ? area.m_LocationInfo.m_QuestListItems : null);
			Assert.Equal(new[] { "Slime Hunt", "Wolf Pack" }, quests.Select(q => q.m_Quest.name));
			Assert.Equal(new[] { "Player1", "Player3" }, area.m_FriendInfo.m_HelperInfos.Select(h => h.userInfo.name));	// the list's other accounts
		});
	}

	// the Title's take-over button: the take-over dialog
	static UI_AccountLogin OpenTakeOver()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
		UI_Title title = Wait(() => Object.FindObjectOfType<UI_Title>() is UI_Title t && TitleScreenTests.Get<UIButton>(t, "m_ButtonAdvanced").gameObject.activeSelf ? t : null);
		Tap(title, "OnClick", "Button (btn_advanced)");
		return Wait(() => Object.FindObjectOfType<UI_AccountLogin>());
	}

	/// <summary>
	/// The mail hand-off is caught from log lines starting "Application.OpenURL: "; none may appear
	/// before the form is filled and exactly one after.
	/// </summary>
	[Fact]
	public void RemindOpensItsScreenWhoseOKHandsTheFilledMailToTheDevice()
	{
		Run(() =>
		{
			UI_AccountLogin login = OpenTakeOver();
			Tap(login, "OnButton", "Button Menu Remind");
			UI_AccountReminder remind = Wait(() => Object.FindObjectOfType<UI_AccountReminder>());
			List<string> opened = new List<string>();
			// The callback is removed in finally so no later test keeps adding to this list.
			Application.RegisterLogCallback((text, stack, type) => { if (text.StartsWith("Application.OpenURL: ")) opened.Add(text); });
			try
			{
				Tap(remind, "OnButton", "Button Reminder OK");	// no account type chosen: the game's notice, no mail
				Tap(Wait(OpenDialog), "OnButton", "Button OK");
				Wait(() => OpenDialog() == null ? remind : null);
				UIPopupList type = TitleScreenTests.Get<UIPopupList>(remind, "mPopupListAccountType");
				// Picking items[0] supplies the account type whose absence caused the first
				// notice.
				type.value = type.items[0];
				foreach (var (input, text) in new[] { ("mInputMail", "player1@example.com"), ("mInputSecretAnswer", "Blue"), ("mInputCharacterName", "Player1"), ("mInputTownRank", "12") })
					TitleScreenTests.Get<UIInput>(remind, input).value = text;
				Assert.Empty(opened);
				Tap(remind, "OnButton", "Button Reminder OK");
				Assert.StartsWith("Application.OpenURL: mailto:", Assert.Single(opened));
				Assert.False(remind.gameObject.activeSelf);	// back to the take-over's menu
				Assert.True(TitleScreenTests.Get<GameObject>(login, "m_PlaceMenu").activeSelf);
			}
			finally { Application.RegisterLogCallback(null); }
		});
	}

	[Fact]
	public void GoogleLoginOfAnAccountTheServerDoesNotKnowGetsTheGamesDialog()
	{
		Run(() =>
		{
			UI_AccountLogin login = OpenTakeOver();
			Tap(login, "OnButton", "Button Menu Google");
			TitleScreenTests.Get<UIInput>(login, "m_InputGoogle_iOSEmail").value = "player1@gmail.example";
			Tap(login, "OnButton", "Button Google iOS OK");	// no password: the game's own notice
			Tap(Wait(OpenDialog), "OnButton", "Button OK");
			Wait(() => OpenDialog() == null ? login : null);
			TitleScreenTests.Get<UIInput>(login, "m_InputGoogle_iOSPassword").value = "google-pass";
			Tap(login, "OnButton", "Button Google iOS OK");
			UI_Dialog refused = Wait(OpenDialog);	// ERR_REGISTER_GOOGLE_VALIDATION_FALSE: an OK, not the retry's Yes/No
			// The refusal is told apart by its active m_ButtonOK child.
			Assert.True(refused.transform.Find("m_ButtonOK").gameObject.activeSelf);
			Tap(refused, "OnButton", "Button OK");
			Wait(() => OpenDialog() == null ? login : null);
			Assert.True(string.IsNullOrEmpty(GlobalDataManager.I.m_Account.token));
			Assert.NotNull(Object.FindObjectOfType<UI_AccountLogin>());
		});
	}

	/// <summary>
	/// Yields an empty list while no UI_Area exists, so callers can test Count without a null
	/// check; otherwise the area's own m_AreaLocations, read through TitleScreenTests.Get.
	/// </summary>
	static List<UI_AreaLocation> Locations()
	{
		UI_Area area = Object.FindObjectOfType<UI_Area>();
		return area == null ? new List<UI_AreaLocation>() : TitleScreenTests.Get<List<UI_AreaLocation>>(area, "m_AreaLocations");
	}

	/// <summary>
	/// Null when no dialog is open, which fits both Wait(OpenDialog) and the == null waits for a
	/// dialog to close.
	/// </summary>
	internal static UI_Dialog OpenDialog() { return UIManager.I.CommonUI.IsOpenDialog() ? UIManager.I.CommonUI.CurrentDialog : null; }

	// the start's resident managers against a server stand-in on a free port; the device's saved account and downloads removed after
	internal static void Run(System.Action steps)
	{
		TitleScreenTests.ClearScene();
		// The relay gets its own free port, separate from the HTTP one.
		int port = CoopRelayTests.FreePort();
		string host = "http://127.0.0.1:" + port + "/";
		using GameServer server = new GameServer(host, s => { }) { RelayPort = CoopRelayTests.FreePort() };
		server.Start();
		// A snapshot of the cache taken before the run, so cleanup deletes only files added during
		// it.
		string[] cached = System.IO.Directory.Exists(NetworkManager.CacheDirectory) ? System.IO.Directory.GetFiles(NetworkManager.CacheDirectory) : new string[0];
		try
		{
			Program.StartCommon(host);
			// One frame lets the started managers update once before the steps begin.
			EngineLoop.RunFrame();
			steps();
		}
		finally
		{
			// Removing and saving the account key keeps the next test from starting as a logged-in
			// device.
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.Save();
			TitleScreenTests.ClearScene();
			foreach (string file in System.IO.Directory.GetFiles(NetworkManager.CacheDirectory).Except(cached)) System.IO.File.Delete(file);
			// Both static hooks are reset to null so they do not carry over into the next test.
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	internal static T Wait<T>(System.Func<T> until) where T : class
	{
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60; )	// by real time: the answers come on other threads
		{
			// Each pass checks first, then runs one frame and sleeps 2 ms before checking again.
			T found = until();
			if (found != null) return found;
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		// The timeout's message is only the name of the type waited for.
		throw new System.TimeoutException(typeof(T).Name);
	}

	// a tap on the button NAME of the screen, as its UIButtonMessage sends it
	internal static void Tap(Component screen, string method, string name)
	{
		// The handler receives a new GameObject carrying the button's name, parented under the
		// screen; it stays in the scene until ClearScene.
		GameObject button = new GameObject(name);
		button.transform.parent = screen.transform;
		screen.gameObject.SendMessage(method, button);
		// One frame after the message lets the screen react before the next step.
		EngineLoop.RunFrame();
	}
}
