/*
 * Tracks and switches Unity scenes. Current and previous scenes are static, so they survive the
 * loads this class starts, and the object itself is kept across loads with DontDestroyOnLoad.
 * ChangeScene records the old scene before loading the new one by its enum name. ChangeOutGame and
 * ChangeDungeonScene ask a live OutGameManager to switch screens, or otherwise set its default
 * screen and load the OutGame scene.
 */
using UnityEngine;

/// <summary>
/// Unityシーンの切り替え管理クラス（Commonシーンに置かれ、シーンを跨いで残る）
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
	/// <summary>Unityのシーン（名前はシーンファイル名）</summary>
	public enum Scene
	{
		/// <summary>
		/// Scenes are loaded by enum name, so each name must match a scene file.
		/// </summary>
		Register,
		Common,
		EmptyScene,
		OutGame,
		InGame,
		StageEditor,
	}

	/// <summary>
	/// Starts from BootSceneChecker.m_StartScene when the class is first used.
	/// </summary>
	private static Scene s_CurrentScene = BootSceneChecker.m_StartScene;

	/// <summary>ひとつ前のシーン</summary>
	public static Scene OldScene { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>現在のシーンか</summary>
	public bool IsTargetScene(Scene scene)
	{
		return s_CurrentScene == scene;
	}

	/// <summary>ひとつ前のシーンか</summary>
	public bool IsTargetOldScene(Scene scene)
	{
		return OldScene == scene;
	}

	/// <summary>シーンを切り替える</summary>
	public void ChangeSceneEx(Scene scene)
	{
		ChangeScene(scene);
	}

	/// <summary>シーンを切り替える</summary>
	public static void ChangeScene(Scene scene)
	{
		// Both fields change before the load begins, so they already name the new scene while it
		// loads.
		OldScene = s_CurrentScene;
		s_CurrentScene = scene;
		Application.LoadLevel(scene.ToString());
	}

	/// <summary>アウトゲームの画面へ切り替える（アウトゲーム外からはOutGameシーンを読み込んでその画面を開く）</summary>
	public static void ChangeOutGame(OutGameManager.Scene scene)
	{
		if (OutGameManager.IsValid())
		{
			OutGameManager.I.ChangeScene(scene);
			return;
		}
		// The default screen is set before loading so the OutGame scene opens on it.
		OutGameManager.m_DefaultScene = scene;
		ChangeScene(Scene.OutGame);
	}

	/// <summary>現在のロケーションに応じたダンジョン画面へ切り替える</summary>
	public static void ChangeDungeonScene()
	{
		if (OutGameManager.IsValid())
		{
			OutGameManager.I.ChangeDungeonScene();
			return;
		}
		LocationModel.Param currentLocation = GlobalDataManager.I.m_CurrentLocation;
		// InfinitePortal is used when there is no location or neither flag is set; the challenge
		// check comes before the summon check.
		OutGameManager.Scene nextScene = OutGameManager.Scene.InfinitePortal;
		if (currentLocation != null)
		{
			if (currentLocation.IsChallengeDungeon)
			{
				nextScene = OutGameManager.Scene.PartyFixDungeon;
			}
			else if (currentLocation.IsSummonBattle)
			{
				nextScene = OutGameManager.Scene.SummonBattle;
			}
		}
		ChangeOutGame(nextScene);
	}
}
