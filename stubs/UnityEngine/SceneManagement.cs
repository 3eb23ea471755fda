// A stand-in for the Unity engine (not Unity itself): UnityEngine.SceneManagement, scene loading by name
// through the same Application.sceneLoader as Application.LoadLevel.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Application.Load(sceneName, mode == LoadSceneMode.Additive); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Application.Load(sceneName, false); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Application.Load(sceneName, mode == LoadSceneMode.Additive); }
	}
}
