// A stand-in for the Unity engine (not Unity itself): Application, the app's platform, paths and scene loading.
// Stand-in only: a start program registers Application.sceneLoader to build a scene by its name.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Stand-in only: builds the named scene (additive: keep the objects already there).</summary>
		public static Action<string, bool> sceneLoader;

		static string s_persistent;
		static LogCallback s_logCallback;

		public static string loadedLevelName { get; private set; } = "";
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform it is actually
		/// running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability
		{
			// Reports local-area reachability whenever any network interface is up and never
			// reports carrier data, unlike Unity, which tells the two apart.
			get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static string persistentDataPath
		{
			get
			{
				if (s_persistent == null)
				{
					// 端末のアプリの保存先: UNITY_STANDIN_DATA（プレイヤーの --data=）、無ければ実行ファイルの横
					s_persistent = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA") ?? Path.Combine(AppContext.BaseDirectory, "persistent");
					Directory.CreateDirectory(s_persistent);
				}
				return s_persistent;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static void LoadLevel(string name) { Load(name, false); }
		public static void LoadLevelAdditive(string name) { Load(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Load(name, false); }

		// 次のフレームの頭でシーンを差し替える
		internal static AsyncOperation Load(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.NextFrame(() =>
			{
				if (!additive) EngineLoop.UnloadScene();
				loadedLevelName = name;
				try
				{
					if (sceneLoader != null) sceneLoader(name, additive);
					else Debug.LogWarning("Application.sceneLoader is not set: scene '" + name + "' has nothing to build");
				}
				finally { op.Complete(); }
			});
			return op;
		}

		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
		static bool s_reporting;
		internal static void Report(string condition, string stackTrace, LogType type)
		{
			if (s_logCallback == null || s_reporting) return;
			s_reporting = true;
			try { s_logCallback(condition, stackTrace, type); } finally { s_reporting = false; }
		}

		/// <summary>
		/// Only logs the URL in this stub, whereas Unity opens it in the platform's browser or
		/// handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		// 許可を求める: 端末が無いので許可されない
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum UserAuthorization { WebCam = 1, Microphone = 2 }
}
