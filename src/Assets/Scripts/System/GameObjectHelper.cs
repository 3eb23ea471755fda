/*
 * Recursively sets the layer on an object and every descendant, including inactive ones; null does
 * nothing.
 */
using UnityEngine;

/// <summary>
/// GameObject の補助処理
/// </summary>
public static class GameObjectHelper
{
	/// <summary>子孫すべてのレイヤーを変える</summary>
	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		if (obj == null) return;
		obj.layer = layer;
		foreach (Transform child in obj.transform) SetLayerRecursively(child.gameObject, layer);
	}
}
