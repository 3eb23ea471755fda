/*
 * Describes a special action on a map location and turns its stored names into prefab, icon and
 * sound paths, plus a placed effect instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ロケーションの特殊アクション
public class SpecialLocationActionParam
{
	public SoundManager.DirectActionSe actSe;
	public int locationId;
	public Vector3 otherLocationEffectPosition;
	public string prevLocationIconName;

	// 対象ロケーションの位置に演出を出す
	public GameObject DoEffect(GameObject owner, GameObject effectPrefab)
	{
		// Returns null and instantiates nothing when either argument is missing.
		if (owner == null || effectPrefab == null) return null;
		var effect = (GameObject)UnityEngine.Object.Instantiate(effectPrefab);
		// Passing false keeps the prefab's local values, so the position set next is relative to
		// owner.
		effect.transform.SetParent(owner.transform, false);
		effect.transform.localPosition = otherLocationEffectPosition;
		return effect;
	}

	public string actPrefab;
	public string actSeName;
	public string locationIconName;
	public float iconChangeWaitTime;
	public string GetActPrefabPath() { return string.Format("Area/Effect/{0}.prefab", actPrefab); }

	public float GetIconChangeWaitTime() { return iconChangeWaitTime; }

	public string GetLocationIconPath(int areaId, string areaFolderSuffix)
	{
		// With areaId 5, suffix "_b" and icon name "loc01" this gives Area/5_b/Location/loc01.png.
		return string.Format("Area/{0}{1}/Location/{2}.png", areaId, areaFolderSuffix, locationIconName);
	}

	public string GetSePath() { return string.Format("Sound/SE/{0}.ogg", actSeName); }
}
