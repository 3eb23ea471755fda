/*
 * Keeps stored town buildings alive but hidden by reparenting them under this object. A null or
 * already held building is ignored, so each building is held at most once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 町のオブジェクトの置き場
/// 収納した建物は壊さずに非表示にして、この下に預かる
/// </summary>
public class TownObjectRecycle : Singleton<TownObjectRecycle>
{
	private List<Building> m_Buildings = new List<Building>();	// 預かっている建物

	/// <summary>建物を預かる（町から外して非表示にする）</summary>
	public void RelayBuilding(Building target)
	{
		if (target == null || m_Buildings.Contains(target))
		{
			return;
		}
		target.gameObject.SetActive(false);
		target.transform.parent = transform;
		m_Buildings.Add(target);
	}
}
