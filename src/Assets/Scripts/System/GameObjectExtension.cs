/*
 * Null-tolerant GameObject helpers: activation that skips no-op changes, component searches that
 * include inactive descendants, and lookup of the first component implementing an interface.
 */
using UnityEngine;

/// <summary>
/// GameObject の拡張メソッド
/// </summary>
public static class GameObjectExtension
{
	/// <summary>null でなく状態が違う時だけ SetActive する</summary>
	public static void TrySetActive(this GameObject obj, bool active)
	{
		if (obj == null || obj.activeSelf == active) return;
		obj.SetActive(active);
	}

	/// <summary>非アクティブも含め子孫すべてから T を集める</summary>
	public static T[] GetComponentsInChildrenRecursively<T>(this GameObject obj)
	{
		return obj.GetComponentsInChildren<T>(true);
	}

	public static T[] GetComponentsInChildrenRecursively<T>(this Component component)
	{
		return component.gameObject.GetComponentsInChildrenRecursively<T>();
	}

	/// <summary>インターフェース T を実装しているコンポーネントを返す（無ければ null）</summary>
	public static T GetInterface<T>(this GameObject obj) where T : class
	{
		if (obj == null) return null;
		foreach (Component c in obj.GetComponents<Component>()) {
			T t = c as T;
			// Components are checked in GetComponents order, so with several implementers the
			// first one is returned.
			if (t != null) return t;
		}
		return null;
	}

	public static void CheckShader(this GameObject obj)
	{
		CharacterUtility.CheckShader(obj);
	}
}
