/*
 * Fires OnFindPlayer when a living Player enters its trigger box, then deactivates its own
 * GameObject. Enabling spawns the configured danger and search-area effects under the parent, and
 * disabling destroys them. Setup must run before the object is enabled for the effects to appear.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Monster_PlayerSearchArea : MonoBehaviour
{
	/// <summary>
	/// Layer applied to this object and all its children.
	/// </summary>
	private const string LAYER_ENEMY_ACTION = "MonsterAction";
	public const int DANGER_EFFECT_ARG_INDEX = 2;
	public const int SEARCH_AREA_EFFECT_ARG_INDEX = 3;
	/*
		* フィールド.
		*/
	Transform m_parent;
	List<EffectController> m_effectList = new List<EffectController>();
	/// <summary>
	/// -1 means that effect is not created.
	/// </summary>
	int m_dangerousEffectId = -1;
	int m_searchAreaEffectId = -1;

	/*
		* プロパティ.
		*/
	public Action OnFindPlayer;
	public BoxCollider boxCollider;

	void Awake()
	{
		// Boxを貼る
		boxCollider = this.gameObject.AddComponent<BoxCollider>();
		// A trigger collider fires enter events but does not block movement.
		boxCollider.isTrigger = true;
		Util.SetLayerInChildren(this.transform, LAYER_ENEMY_ACTION);
	}

	/// <summary>
	/// ここで実質初期化お願いします.
	/// </summary>
	public void Setup(Transform _parent, int _dangerousEffectId, int _searchAreaEffectId)
	{
		this.m_parent = _parent;
		this.m_dangerousEffectId = _dangerousEffectId;
		this.m_searchAreaEffectId = _searchAreaEffectId;
	}

	protected bool IsValidPlayer(Collider collider)
	{
		// The Player component must be on the collider's own GameObject.
		var player = collider.gameObject.GetComponent<Player>();
		if(player == null || player.IsDead())
		{
			return false;
		}
		return true;
	}

	protected void OnTriggerEnter(Collider collider)
	{
		if(IsValidPlayer(collider))
		{
			// Deactivating right after invoking triggers OnDisable, which removes the effects.
			Util.SafeInvoke(this.OnFindPlayer);
			// disableで戻す
			this.gameObject.SetActive(false);
		}
	}

	#region on off
	protected void OnEnable()
	{
		// Each enable creates new effects, and OnDisable clears the list so they do not pile up.
		if(m_parent != null && m_effectList != null)
		{
			if(m_dangerousEffectId != -1)
			{
				m_effectList.Add(EffectManager.I.Create(m_dangerousEffectId, m_parent));
			}
			if(m_searchAreaEffectId != -1)
			{
				m_effectList.Add(EffectManager.I.Create(m_searchAreaEffectId, m_parent));
			}
			foreach(var effect in m_effectList)
			{
				effect.Parent = m_parent;
				effect.LocalPosition = Vector3.zero;
				effect.LocalRotation = Quaternion.identity;
			}
		}
	}
	protected void OnDisable()
	{
		if(m_effectList != null)
		{
			foreach(var effect in m_effectList)
			{
				EffectManager.I.Destroy(effect, true);
			}
			m_effectList.Clear();
		}
	}
	#endregion
}
