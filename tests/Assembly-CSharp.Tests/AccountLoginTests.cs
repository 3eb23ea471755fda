using System.Linq;
using UnityEngine;
using Xunit;

// The take-over login and the Area it leads to, through the game's own screens and its NetworkManager against the server's
// stand-in (stubs/GameServer) on a free port of this machine.
public class AccountLoginTests
{
	[Fact]
	public void TakeOverLoginReachesTheAreaWithTheAccountsLocations()
	{
		Run(() =>
		{
			UI_Title title = Wait(() => Object.FindObjectOfType<UI_Title>() is UI_Title t && TitleScreenTests.Get<UIButton>(t, "m_ButtonAdvanced").gameObject.activeSelf ? t : null);
			Tap(title, "OnClick", "Button (btn_advanced)");
			UI_AccountLogin login = Wait(() => Object.FindObjectOfType<UI_AccountLogin>());
			Tap(login, "OnButton", "Button Menu Wcat");
			TitleScreenTests.Get<UIInput>(login, "m_InputWcatEmail").value = "player1@example.com";
			TitleScreenTests.Get<UIInput>(login, "m_InputWcatPassword").value = "wcat-pass-1";
			Tap(login, "OnButton", "Button Wcat OK");
			UI_Dialog ok = Wait(() => UIManager.I.CommonUI.IsOpenDialog() ? UIManager.I.CommonUI.CurrentDialog : null);
			Tap(ok, "OnButton", "Button OK");
			UI_AgreementPlay terms = Wait(() => Object.FindObjectOfType<UI_AgreementPlay>());
			Tap(terms, "OnButton", "Toggle Agreement");
			Tap(terms, "OnButton", "Button OK");
			UI_Area area = Wait(() => Object.FindObjectOfType<UI_Area>() is UI_Area a && TitleScreenTests.Get<System.Collections.Generic.List<UI_AreaLocation>>(a, "m_AreaLocations").Count > 0 ? a : null);
			Assert.Equal("Player1", GlobalDataManager.I.m_Player.info.name);
			Assert.Equal("standin-token-0001", GlobalDataManager.I.m_Account.token);
		});
	}

	static void Run(System.Action steps)
	{
		TitleScreenTests.ClearScene();
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		string host = "http://127.0.0.1:" + port + "/";
		using GameServer server = new GameServer(host, s => System.Console.WriteLine("[server] " + s));
		server.Start();
		try
		{
			Program.StartCommon(host);
			EngineLoop.RunFrame();
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
			steps();
		}
		finally
		{
			SaveData.DeleteKey(SaveData.Key.Account);
			PlayerPrefs.Save();
			TitleScreenTests.ClearScene();
			Application.sceneLoader = null;
			Resources.prefabBuilder = null;
		}
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	static T Wait<T>(System.Func<T> until) where T : class
	{
		for (int i = 0; i < 1200; i++)
		{
			T found = until();
			if (found != null) return found;
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>().Where(l => l.isActiveAndEnabled && !string.IsNullOrEmpty(l.text)))
			System.Console.WriteLine("shown: " + label.name + ": " + label.text);
		throw new System.TimeoutException(typeof(T).Name);
	}

	// a tap on the button NAME of the screen, as its UIButtonMessage sends it
	static void Tap(Component screen, string method, string name)
	{
		GameObject button = new GameObject(name);
		button.transform.parent = screen.transform;
		screen.gameObject.SendMessage(method, button);
		EngineLoop.RunFrame();
	}
}
