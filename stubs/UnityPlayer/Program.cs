// A stand-in for the Unity player (not Unity itself): boots the game's assembly on the engine stand-in, builds each scene's root managers by name and runs the frames.
// Usage: UnityPlayer [frames=600] [--host=http://127.0.0.1:8080/] [--img-host=<same as --host>]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Program
{
	// シーン名 -> ルートのオブジェクトごとに、そこへ付くゲームのクラス（src/ から割り出したもの）。
	// Register: 起動シーン (BootSceneChecker.m_StartScene)。Splash が SceneManager の無いとき Common を追加で読む。
	// Common: SceneManager の Awake が DontDestroyOnLoad(gameObject) するので、常駐マネージャは同じオブジェクトに付ける
	//   (EmptyScene はこのオブジェクトを消して Common を読み直す)。NetworkManager は GlobalDataManager.Awake より先。
	//   RegisterManager は登録確認のあと SceneManager.ChangeOutGame(Title) で OutGame へ移るので常駐させない。
	// OutGame: OutGameManager（Awake で camera を触る）。InGame: インゲームのマネージャと InGameManager。
	static readonly Dictionary<string, string[][]> s_Scenes = new Dictionary<string, string[][]>
	{
		{ "Register", new[] { new[] { "BootSceneChecker" }, new[] { "Splash" } } },
		{ "Common", new[] {
			new[] { "SceneManager", "NetworkManager", "GlobalDataManager", "MessageManager", "TimeManager", "ResourceManager",
				"SoundManager", "GraphicsManager", "CameraManager", "UIManager", "NotificationManager", "TransitionManager",
				"EffectManager", "ProjectileWeaponManager", "CachedObjectManager", "CacheManager", "CharaIconManager",
				"ExtendAtlasManager", "StampManager", "ValnetixWebSocket", "NativeReceiver", "ShopReceiver" },
			new[] { "RegisterManager" } } },
		{ "EmptyScene", new[] { new[] { "EmptyScene" } } },
		{ "OutGame", new[] { new[] { "Camera", "OutGameManager" } } },
		{ "InGame", new[] { new[] { "InGameEventObserver", "AttackTableManager", "PathFindingManager", "CharacterManager",
			"StageManager", "CoopManager", "CutSceneManager", "LWTweenManager", "InGameManager" } } },
	};

	static Assembly s_Game;
	static string s_AppHost = "http://127.0.0.1:8080/", s_ImgHost;
	static readonly List<Component> s_Made = new List<Component>();

	static int Main(string[] args)
	{
		int frames = 600;
		foreach (string a in args)
		{
			if (a.StartsWith("--host=")) s_AppHost = a.Substring(7);
			else if (a.StartsWith("--img-host=")) s_ImgHost = a.Substring(11);
			else if (!int.TryParse(a, out frames)) { Console.Error.WriteLine("usage: UnityPlayer [frames] [--host=URL] [--img-host=URL]"); return 2; }
		}
		if (!s_AppHost.EndsWith("/")) s_AppHost += "/";	// 末尾は/
		s_ImgHost = s_ImgHost ?? s_AppHost;
		if (!s_ImgHost.EndsWith("/")) s_ImgHost += "/";

		s_Game = Assembly.Load("Assembly-CSharp");
		Screen.width = 720;
		Screen.height = 1280;
		Application.sceneLoader = LoadScene;

		// 起動シーン: BootSceneChecker.m_StartScene（無ければ Register）
		string first = "Register";
		FieldInfo start = Find("BootSceneChecker")?.GetField("m_StartScene", BindingFlags.Public | BindingFlags.Static);
		if (start != null) first = start.GetValue(null).ToString();
		Log("boot: scene '" + first + "', " + frames + " frames, API host " + s_AppHost + ", asset host " + s_ImgHost);
		Application.LoadLevel(first);
		EngineLoop.RunFrames(frames);

		List<string> up = s_Made.Where(c => c != null).Select(c => c.GetType().Name).Distinct().ToList();
		Log("end after " + frames + " frames (" + Time.time.ToString("F1") + " s): scene '" + Application.loadedLevelName + "'; up: " + string.Join(", ", up));
		return 0;
	}

	static void Log(string text) { Console.WriteLine("[player] " + text); }

	static Type Find(string name)
	{
		Type t = s_Game.GetType(name);
		if (t == null)
		{
			Type[] all;
			try { all = s_Game.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
			t = all.FirstOrDefault(x => x != null && x.Name == name && typeof(MonoBehaviour).IsAssignableFrom(x));
		}
		if (t == null) t = typeof(Component).Assembly.GetType("UnityEngine." + name);	// エンジンの部品（Camera など）
		return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
	}

	// シーンを組む: ルートごとに非アクティブで部品を付け、シーンの持つ参照を埋めてからアクティブにする（Awake は値が入ってから）
	static void LoadScene(string scene, bool additive)
	{
		if (!s_Scenes.TryGetValue(scene, out string[][] roots)) { Log("scene '" + scene + "': not in the table, empty"); return; }
		List<string> made = new List<string>(), missing = new List<string>();
		foreach (string[] names in roots)
		{
			GameObject go = new GameObject(names[0]);
			go.SetActive(false);
			foreach (string name in names)
			{
				Type t = Find(name);
				if (t == null) { missing.Add(name); continue; }
				Component c;
				try { c = go.AddComponent(t); }
				catch (Exception e) { Log(name + ": " + (e.InnerException ?? e).Message); continue; }
				s_Made.Add(c);
				made.Add(name);
				FillReferences(c);
				if (name == "NetworkManager") SetHosts(c);
			}
			go.SetActive(true);
		}
		Log("scene '" + scene + "'" + (additive ? " (additive)" : "") + ": up " + (made.Count > 0 ? string.Join(", ", made) : "nothing")
			+ (missing.Count > 0 ? "; not in the build: " + string.Join(", ", missing) : ""));
	}

	// シーンに置かれたときの参照（空の GameObject / 部品）を子オブジェクトで用意する
	static void FillReferences(Component owner)
	{
		for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true);
				Type ft = f.FieldType;
				if (!serialized || f.IsInitOnly || ft.IsAbstract || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) continue;
				if (f.GetValue(owner) is UnityEngine.Object o && o != null) continue;
				try
				{
					GameObject child = new GameObject(f.Name);
					child.transform.parent = owner.transform;
					f.SetValue(owner, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft));
				}
				catch (Exception e) { Log(owner.GetType().Name + "." + f.Name + ": " + (e.InnerException ?? e).Message); }
			}
	}

	// API・アセットのサーバーはこのマシンを指す（src/ に固定のアドレスは無く、シーンの m_AppHost / m_ImgHost から取る）
	static void SetHosts(Component network)
	{
		foreach (var (field, value) in new[] { ("m_AppHost", s_AppHost), ("m_ImgHost", s_ImgHost) })
			network.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(network, value);
	}
}
