// A stand-in for the NGUI UI library (not NGUI itself): NGUITools, helpers for activating objects, depths and sound.
using UnityEngine;

public static class NGUITools
{
	static float mGlobalVolume = 1f;

	/// <summary>Volume of the UI sounds (0..1).</summary>
	public static float soundVolume
	{
		get { return mGlobalVolume; }
		set { mGlobalVolume = Mathf.Clamp01(value); }
	}

	/// <summary>Activates or deactivates the object (and so its children).</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		go.SetActive(state);
	}

	/// <summary>Whether the object is active in the scene.</summary>
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>Adds the amount to the depth of every widget and panel under the object; returns 1 for panels, 2 for widgets, 0 for nothing.</summary>
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return 0;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null)
		{
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth = p.depth + adjustment;
			return 1;
		}
		UIWidget[] ws = go.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget w in ws) w.depth = w.depth + adjustment;
		return ws.Length > 0 ? 2 : 0;
	}

	static AudioSource mSource;

	/// <summary>Plays the clip once on the UI's own audio source (made when first needed).</summary>
	internal static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		if (mSource == null)
		{
			GameObject host = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(host);
			mSource = host.AddComponent<AudioSource>();
		}
		mSource.pitch = pitch;
		mSource.PlayOneShot(clip, volume);
		return mSource;
	}

	internal static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
