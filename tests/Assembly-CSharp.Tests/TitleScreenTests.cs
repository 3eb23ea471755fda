using System.Reflection;
using UnityEngine;
using Xunit;

// Title screen: opened the way the game opens it, its background telling it the intro animation ended, the Game Center sign-in and its time-out.
public class TitleScreenTests
{
	[Fact]
	public void TitleOpensThroughTheOutGameManagerWithItsButtonsAndVersion()
	{
		UI_Common common = OpenOutGame(OutGameManager.Scene.Title, () => Object.FindObjectOfType<UI_Title>() is UI_Title t && Get<UILabel>(t, "m_LabelVersion").gameObject.activeSelf);
		try
		{
			UI_Title title = Object.FindObjectOfType<UI_Title>();
			Assert.NotNull(title);
			Assert.Same(title, OutGameManager.I.CurrentGroup);
			Assert.Equal(OutGameManager.Scene.Title, OutGameManager.I.GetCurrentScene());
			Assert.Same(UIManager.I.UIParent.transform, title.transform.parent);
			Assert.Equal("Version " + NetworkNative.getNativeVersionName(), Get<UILabel>(title, "m_LabelVersion").text);
			Assert.True(Get<UITexture>(title, "m_SpriteButtonStart").gameObject.activeSelf);	// shown once its background's animation ended
			Assert.True(Get<UIButton>(title, "m_ButtonCacheClear").gameObject.activeSelf);
			Assert.True(Get<UIButton>(title, "m_ButtonAdvanced").gameObject.activeSelf);		// not registered yet: the account take-over
			Assert.False(common.IsOpenDialog());
		}
		finally { CloseOutGame(); }
	}

	static readonly System.Collections.Generic.List<string> s_Cached = new System.Collections.Generic.List<string>();

	// The resident managers of Common built by the start (stubs/UnityPlayer), then the screen opened as the game does
	// (SceneManager.ChangeOutGame -> OutGame scene -> OutGameManager). No server: the masters, the effect table, the
	// action tables and the out-game effects count as loaded before (in the game's asset cache: the action tables the
	// server stand-in's bundle, the others empty). Runs frames until `until` or 600.
	internal static UI_Common OpenOutGame(OutGameManager.Scene scene, System.Func<bool> until)
	{
		// ClearScene comes before StartCommon, so that call builds the resident managers into an
		// empty scene.
		ClearScene();	// what other tests left behind
		Program.StartCommon();
		EngineLoop.RunFrame();
		// No server is involved, so these masters are marked as loaded without their data.
		GlobalDataManager.I.m_PassiveSkillGroupMaster.initilaized = true;
		GlobalDataManager.I.m_RaceNameMaster.initilaized = true;
		System.IO.Directory.CreateDirectory(NetworkManager.CacheDirectory);
		// Every id of both effect enums is turned into its bundle, together with the Effect bytes
		// and Action. Each file is written where the cache looks for its version, so nothing is
		// downloaded.
		var effects = new System.Collections.Generic.List<int>((int[])System.Enum.GetValues(typeof(EffectManager.OutGameEffect)));
		effects.AddRange((int[])System.Enum.GetValues(typeof(EffectManager.Effect)));
		var cached = new System.Collections.Generic.List<string>(EffectManager.EffectIdsToBundles(effects.ToArray())) { AssetModel.Data.GetBytesAssetPath("Effect"), "Action" };
		foreach (string path in cached)
		{
			// The return value is ignored. The call is made only for the file path of this path's
			// version.
			NetworkManager.IsVersionCached(NetworkManager.GetRequestURL(path), NetworkManager.GetAssetVersion(path), out string file);
			// Action comes from the test's own Assets folder. Every other file is empty.
			if (path == "Action") System.IO.File.Copy(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets", "Action"), file, true);
			else System.IO.File.WriteAllBytes(file, new byte[0]);
			// Files are kept in s_Cached so that CloseOutGame deletes them again.
			s_Cached.Add(file);
		}
		SceneManager.ChangeOutGame(scene);
		// There is no assertion at 600 frames. The caller checks what was opened.
		for (int i = 0; i < 600 && !until(); i++)
		{
			EngineLoop.RunFrame();
		}
		return UIManager.I.CommonUI;
	}

	internal static void CloseOutGame()
	{
		s_Cached.ForEach(System.IO.File.Delete);
		s_Cached.Clear();
		ClearScene();
		Application.sceneLoader = null;
		Resources.prefabBuilder = null;
	}

	// every object of the scene destroyed, as a new scene load does; again while the frames after build new ones: a scene load
	// left pending (Application.LoadLevel loads on the next frame: the InGame a quest's answer asked for as the test ended, or
	// the Fatal its failing loads ask for then) would otherwise run on into the next test and open its OutGame on Fatal, not the Title
	internal static void ClearScene()
	{
		// At most 5 passes. It stops early once no root object is left.
		for (int pass = 0; pass < 5; pass++)
		{
			foreach (Transform t in Object.FindObjectsOfType<Transform>())
			{
				// Only roots are destroyed, since their children go with them.
				if (t.parent == null) Object.Destroy(t.gameObject);
			}
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();	// a load asked for in the last frame of the destroyed
			if (!System.Array.Exists(Object.FindObjectsOfType<Transform>(), t => t.parent == null)) break;
		}
	}

	internal static T Get<T>(object target, string field)
	{
		// GetField on the runtime type does not find a private field declared in a base class. A
		// wrong name gives null, and the call then throws.
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	[Fact]
	public void BackgroundReportsTheEndOfItsAnimationOnce()
	{
		GameObject back = new GameObject("Titleback");
		Animation bg = back.AddComponent<Animation>();
		Animator logo = back.AddComponent<Animator>();
		// The clip lasts 1 s: 30 frames fall short of its end and 70 run past it.
		AnimationClip clip = new AnimationClip { name = "in", length = 1f };
		bg.clip = clip;
		UI_TitleBack title = back.AddComponent<UI_TitleBack>();
		Set(title, "m_AnimationBG", bg);	// as the prefab holds them
		Set(title, "m_AnimatorLogo", logo);
		int ended = 0;
		title.m_OnAnimationEnd = () => ended++;
		bg.Play();

		EngineLoop.RunFrames(30);
		Assert.Equal(0, ended);		// still playing
		EngineLoop.RunFrames(40);
		Assert.Equal(1, ended);
		// Five more frames without a second report: the end is reported once.
		EngineLoop.RunFrames(5);
		Assert.Equal(1, ended);
		Object.Destroy(back);
		EngineLoop.RunFrame();
	}

	[Fact]
	public void SignInAnswerCancelsTheTimeOutDialog()
	{
		GameObject screen = new GameObject("UI_Title");
		UI_Title title = screen.AddComponent<UI_Title>();
		int answers = 0, errors = 0;
		// Counts only exceptions from UI_Title. The callback is removed again before the asserts.
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception && text.Contains("UI_Title")) errors++; });
		title.RequestLocalSigninToGameCenterWrap((success, sendParam) => { answers++; Assert.False(success); });
		// The frame time is saved and restored so later tests run at their own rate. 60 frames ×
		// 0.7 s = 42 s, which is past the 30 s time-out.
		float frame = EngineLoop.frameTime;
		EngineLoop.frameTime = 0.7f;
		EngineLoop.RunFrames(60);	// past the 30 s time-out: no dialog asked for (there is no UI to show one)
		EngineLoop.frameTime = frame;
		Application.RegisterLogCallback(null);
		Assert.Equal(1, answers);
		Assert.Equal(0, errors);
		// The destroy runs its frame here, so the next test does not find this object.
		Object.Destroy(screen);
		EngineLoop.RunFrame();
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
