/*
 * Transition scene that destroys the previous SceneManager object, collects garbage, optionally
 * deletes cache files in batches while a label shows progress, then sets the default out-game
 * scene to Title and loads the common scene. Callers set IsClearCache or IsClearOldCache before
 * this scene starts, and each flag is cleared once its deletion begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class EmptyScene : MonoBehaviour {
	/// <summary>
	/// Files deleted before the deletion coroutine yields one frame.
	/// </summary>
	private static readonly int removeFilesPerFrame = 200;
	
	public static bool IsClearCache { get; set; }
	public static bool IsClearOldCache { get; set; }
	
	[SerializeField] private UILabel m_LabelLoading;

	/// <summary>
	/// Stays -1 until a directory has been counted, so the label shows 0 before any deletion
	/// starts.
	/// </summary>
	private int numFiles = -1;
	private int deletedFiles = 0;
	
	private IEnumerator Start() {
		if (SceneManager.IsValid()) {
			DestroyImmediate(SceneManager.I.gameObject);
		}
		if (IsClearCache || IsClearOldCache) {
			// Starts before the flags are cleared, so the label can still read IsClearCache when
			// it picks its message.
			StartCoroutine(UpdateLoadingLabel());
		}
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (IsClearCache) {
			IsClearCache = false;
			while (!Caching.enabled) {
				yield return new WaitForEndOfFrame();
			}
			Caching.CleanCache();
			yield return StartCoroutine(RemoveDirectory(NetworkManager.CacheDirectory));
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}
		if (IsClearOldCache) {
			IsClearOldCache = false;

			yield return StartCoroutine(RemoveDirectory(NetworkManager.OldCacheDirectory));
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		SceneManager.ChangeScene(SceneManager.Scene.Common);
	}

	private IEnumerator RemoveDirectory(string path) {
		if (Directory.Exists(path)) {
			List<string> files = GetFiles(path);
			numFiles = files.Count;
			deletedFiles = 0;
			
			yield return null;
			int cnt = 0;
			// Stops at the first IOException and leaves the remaining files. Otherwise it yields
			// after every 200th deletion, so 450 files yield after the 200th and the 400th.
			foreach (var file_path in files) {
				try {
					var info = new FileInfo(file_path);
					info.Attributes = FileAttributes.Normal;
					
					File.Delete(file_path);
					deletedFiles++;
					cnt++;
				} catch (IOException e) {
					Debug.LogWarning(e.StackTrace);
					yield break;
				}
				if (cnt % removeFilesPerFrame == 0) {
					yield return null;
				}
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Collects paths depth-first, with files from subdirectories listed before the directory's own
	/// files.
	/// </summary>
	private List<string> GetFiles(string path) {
		List<string> ret = new List<string>();
		string[] dirs = Directory.GetDirectories(path);
		foreach (string dir in dirs) {
			var childFiles = GetFiles(dir);
			ret.AddRange(childFiles);
		}
		
		string[] files = Directory.GetFiles(path);
		ret.AddRange(files);
		
		return ret;
	}
	
	private IEnumerator UpdateLoadingLabel() {
		m_LabelLoading.gameObject.SetActive(true);
		string waitingText = IsClearCache ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_ON_DELETING_CACHE) : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_ON_DELETING_OLD_CACHE);
		
		int cnt = 0;
		float timer = 0;
		// Never exits on its own and keeps redrawing while the component runs. With 50 of 200
		// files deleted it shows 25, and the dots cycle through one to three every half second.
		while (true) {
			float progress = 0;
			if (numFiles > 0) {
				progress = (float)deletedFiles / (float)numFiles * 100;
			}
			m_LabelLoading.text = string.Format(waitingText, progress.ToString("F0")) + "...".Substring(0, 1 + cnt % 3);
			timer += Time.deltaTime;
			if (timer >= 0.5f) {
				cnt++;
				timer = 0;
			}
			yield return null;
		}
	}
}
