/*
 * Pools clones of prefabs, keyed by the prefab they were copied from, so objects are reused
 * instead of being instantiated again. Create makes a clone, parents it under this manager,
 * deactivates it and records its Original. BorrowObject takes a free clone from that prefab's
 * stack, or creates one if none is left, then activates it and calls Init. ReturnObject
 * deactivates the clone and pushes it back under its Original. IsUsing marks a clone as lent out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 使い回すオブジェクトのプール
/// </summary>
public class CachedObjectManager : Singleton<CachedObjectManager>
{
	/// <summary>複製元ごとの空きオブジェクト</summary>
	private Dictionary<GameObject, Stack<CachedObject>> m_Pool = new Dictionary<GameObject, Stack<CachedObject>>();

	/// <summary>num個になるまで作り置きする</summary>
	public void PreCacheObject(GameObject original, int num)
	{
		Stack<CachedObject> pool = GetPool(original);
		while (pool.Count < num)
		{
			pool.Push(Create(original));
		}
	}

	/// <summary>借りる（空きが無ければ作る）</summary>
	public CachedObject BorrowObject(GameObject original)
	{
		Stack<CachedObject> pool = GetPool(original);
		CachedObject obj = null;
		// Unity objects that have been destroyed compare equal to null, so stale entries are
		// popped and dropped until a live clone turns up or the stack runs out.
		while (obj == null && pool.Count > 0)
		{
			obj = pool.Pop();	// 破棄されていたら次へ
		}
		if (obj == null)
		{
			obj = Create(original);
		}
		obj.IsUsing = true;
		obj.gameObject.SetActive(true);
		obj.Init();
		return obj;
	}

	/// <summary>返す</summary>
	public void ReturnObject(CachedObject obj)
	{
		// Without this check, a second return would push the same clone twice, and two later
		// borrowers would share it.
		if (!obj.IsUsing)
		{
			return;
		}
		obj.IsUsing = false;
		obj.gameObject.SetActive(false);
		obj.transform.parent = transform;
		GetPool(obj.Original).Push(obj);
	}

	private Stack<CachedObject> GetPool(GameObject original)
	{
		Stack<CachedObject> pool;
		if (!m_Pool.TryGetValue(original, out pool))
		{
			pool = new Stack<CachedObject>();
			m_Pool.Add(original, pool);
		}
		return pool;
	}

	private CachedObject Create(GameObject original)
	{
		GameObject go = (GameObject)Instantiate(original);
		go.name = original.name;
		go.transform.parent = transform;
		go.SetActive(false);
		CachedObject obj = go.GetComponent<CachedObject>();
		if (obj == null)
		{
			obj = go.AddComponent<CachedObject>();
		}
		// ReturnObject uses Original as the key, so a clone always goes back to the stack it was
		// made for.
		obj.Original = original;
		return obj;
	}
}
