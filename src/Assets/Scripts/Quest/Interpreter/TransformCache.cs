/*
 * Looks up descendant Transforms of one root by name and caches them in a dictionary keyed by the
 * name's string hash. On a miss, or when forced, SearchTransform rescans the whole hierarchy and
 * registers every child it passes, so later lookups of other names often hit the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformCache
{
	private Transform							m_myTransform;
	private Dictionary<int, Transform>			m_transforms = new Dictionary<int, Transform>();
	
	//***********************************************************************
	//! コンストラクタ
	//***********************************************************************
	public TransformCache(Transform transform){
		//---
		m_myTransform = transform;
	}
	//! transformを取得（isForce ならキャッシュを使わず探し直す）
	public Transform SearchTransform(string name, bool includeInactive = false, bool isForce = false)
	{
		// A name that is never found adds no entry, so every lookup for it rescans. isForce drops
		// only this name's entry before the rescan.
		int nameHash = name.GetHashCode();
		//データベースが0
		if(isForce || m_transforms.Count == 0 || !m_transforms.ContainsKey(nameHash)){
			Transform ret = null;
			if(isForce){
				m_transforms.Remove(nameHash);
			}
			//対象の子を探しこみする
			Transform[] all = m_myTransform.GetComponentsInChildren<Transform>(includeInactive);
			foreach(Transform child in all){
				//名前をハッシュ値に変更
				int hashName = child.name.GetHashCode();
				//リストに登録をしていなかったら登録する
				if(m_transforms.ContainsKey(hashName) == false){
					// Children whose names hash alike share one key, and the first one registered
					// is kept.
					m_transforms.Add(hashName, child);
				}
				if(hashName == nameHash){
					ret = child;
				}
			}
			return ret;
		}
		return m_transforms[nameHash];
	}
}
