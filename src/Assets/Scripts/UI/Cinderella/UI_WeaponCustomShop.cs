/*
 * Drives the weapon custom shop's stage by showing and hiding animated objects, effect objects and
 * a camera, and by handing out the anchor objects that callers fill with weapon and sozai models.
 * Each Play method activates an Animation's object and, when a callback is given, runs a coroutine
 * that waits for the clip to stop before calling it. With no Animation assigned, the callback runs
 * at once, so a caller's chain of steps keeps going. Loop clips restart themselves from their own
 * completion callback for as long as their object stays active, so the Stop methods, which
 * deactivate those objects, end the loops. While the skill change clip plays, OnButton cuts it
 * short and loads and spawns an effect; the effect handle and asset path are kept until OnDestroy
 * releases them.
 */
using UnityEngine;
using System.Collections;
using System;

public class UI_WeaponCustomShop : MonoBehaviour
{
	[SerializeField] private Animation m_AnimationItem;
	[SerializeField] private Animation m_AnimationSkillChange;
	[SerializeField] private GameObject m_ParentInputWeapon;
	[SerializeField] private System.Collections.Generic.List<GameObject> m_ObjectInputSozais;
	[SerializeField] private System.Collections.Generic.List<GameObject> m_ObjectInputAccSozais;
	[SerializeField] private GameObject[] m_ObjSkillChangeParent = new GameObject[12];

	[SerializeField] private GameObject m_ObjReleseEffect;
	[SerializeField] private GameObject m_ObjSkillChangeEffect;
	[SerializeField] private GameObject m_ObjGinga;
	[SerializeField] private Camera m_Camera;
	[SerializeField] private Animation m_AnimationChangeCamera;
	[SerializeField] private Animation m_AnimationGinga;
	/// <summary>
	/// Holds the asset path requested in OnButton; a non-empty value tells OnDestroy there is
	/// something to unload.
	/// </summary>
	private string m_EffPath = string.Empty;
	/// <summary>
	/// Effect id passed both to the asset-path lookup and to EffectManager.Create in OnButton.
	/// </summary>
	private int m_SkillChangeEffectId = 6749;
	EffectController m_EffectSkillChange = null;

	/// <summary>
	/// Starts with every animated object, effect object and the camera hidden, so nothing shows
	/// until a Play method turns it on.
	/// </summary>
	private void Awake()
	{
		StopPlayAnimation();
		StopEffect();
		StopSkillChangeCamera();
	}

	/// <summary>
	/// Releases the spawned effect and the loaded asset, each only if its manager singleton is
	/// still valid, since a manager may already be gone during teardown.
	/// </summary>
	private void OnDestroy()
	{
		if(m_EffectSkillChange != null && Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(m_EffectSkillChange, true);
			m_EffectSkillChange = null;
		}

		if(m_EffPath.Length > 0 && Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(m_EffPath, this);
			m_EffPath = string.Empty;
		}
	}

	public GameObject GetInputGameObject { get{ return m_ParentInputWeapon; } }
	/// <summary>
	/// Returns the anchor for the given index, or null when type is past the array's end; with the
	/// default 12 entries, type 12 gives null.
	/// </summary>
	public GameObject GetSkillChangeInputGameObject(int type)
	{ 
		if(type < m_ObjSkillChangeParent.Length)
		{
			return m_ObjSkillChangeParent[type]; 
		}
		return null;
	}

	public void StopPlayAnimation()
	{
		if (m_AnimationItem != null)
		{
			m_AnimationItem.gameObject.SetActive(false);
		}

		if(m_AnimationSkillChange != null)
		{
			m_AnimationSkillChange.gameObject.SetActive(false);
		}
	}

	public void StopSkillChangeCamera()
	{
		if(m_AnimationChangeCamera != null)
		{
			m_AnimationChangeCamera.gameObject.SetActive(false);
		}

		if(m_Camera != null)
		{
			m_Camera.gameObject.SetActive(false);
		}

		if(m_AnimationGinga != null)
		{
			m_AnimationGinga.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Without an Animation, onComplete runs synchronously, so a caller chaining steps is not left
	/// waiting.
	/// </summary>
	public void PlayGouseiStartAnim(Action onComplete)
	{
		if (m_AnimationItem != null)
		{
			m_AnimationItem.gameObject.SetActive(true);
			PlayAnimation(m_AnimationItem, "IN_gousei_create", onComplete);
		}
		else if(onComplete != null)
		{
			onComplete();
		}
	}

	public void PlayGouseiEndAnim(Action onComplete) 
	{
		if (m_AnimationItem != null)
		{
			m_AnimationItem.gameObject.SetActive(true);
			PlayAnimation(m_AnimationItem, "OUT_gousei_create", onComplete);
		}
		else if(onComplete != null)
		{
			onComplete();
		}
	}


	public void PlaySkillChangeStartAnim(Action onComplete)
	{
		if(m_AnimationSkillChange != null)
		{
			m_AnimationSkillChange.gameObject.SetActive(true);
			PlayAnimation(m_AnimationSkillChange, "weapon_skillchange", onComplete);
		}
		else if(onComplete != null)
		{
			onComplete();
		}
	}

	public void PlaySkillChangeOutAnim(Action onComplete)
	{
		if(m_AnimationSkillChange != null)
		{
			m_AnimationSkillChange.gameObject.SetActive(true);
			PlayAnimation(m_AnimationSkillChange, "weapon_out", onComplete);
		}
		else if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Replays the loop clip from its own completion callback; the chain ends once
	/// StopPlayAnimation deactivates the object, because the activeSelf check in the callback then
	/// fails.
	/// </summary>
	public void PlaySkillChangeOutLoopAnim()
	{
		if(m_AnimationSkillChange != null)
		{
			m_AnimationSkillChange.gameObject.SetActive(true);
			PlayAnimation(m_AnimationSkillChange, "weapon_out_loop", () => {
				if(m_AnimationSkillChange != null && m_AnimationSkillChange.gameObject.activeSelf) PlaySkillChangeOutLoopAnim();
			} );
		}
	}

	/// <summary>
	/// The camera is activated even when no camera animation is assigned; StopSkillChangeCamera
	/// hides it again.
	/// </summary>
	public void PlaySkillChangeCameraAnim(Action onComplete)
	{
		if(m_Camera != null)
		{
			m_Camera.gameObject.SetActive(true);
		}

		if(m_AnimationChangeCamera != null)
		{
			m_AnimationChangeCamera.gameObject.SetActive(true);
			PlayAnimation(m_AnimationChangeCamera, "weaponshop_skillchange_cam", onComplete);
		}
		else
		if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// An index past the end of the inspector-set list gives null instead of throwing.
	/// </summary>
	public GameObject GetSozaiGameObject(int i)
	{
		if( i < m_ObjectInputSozais.Count )
		{
			return m_ObjectInputSozais[i];
		}
		return null;
	}

	public GameObject GetSozaiAccGameObject(int i)
	{
		if( i < m_ObjectInputAccSozais.Count )
		{
			return m_ObjectInputAccSozais[i];
		}
		return null;
	}

	/// <summary>
	/// Destroy is deferred until the end of the frame, so childCount stays the same during each
	/// loop and every child is visited; the anchors themselves are kept.
	/// </summary>
	public void DestroySozaiChildren()
	{
		for(int i = 0; i < m_ObjectInputSozais.Count; i++)
		{
			GameObject obj = m_ObjectInputSozais[i];
			if(obj != null)
			{
				for(int j = 0; j < obj.transform.childCount; j++)
				{
					Destroy(obj.transform.GetChild(j).gameObject);
				}
			}
		}

		for(int i = 0; i < m_ObjectInputAccSozais.Count; i++)
		{
			GameObject obj = m_ObjectInputAccSozais[i];
			if(obj != null)
			{
				for(int j = 0; j < obj.transform.childCount; j++)
				{
					Destroy(obj.transform.GetChild(j).gameObject);
				}
			}
		}

		if(m_ParentInputWeapon != null)
		{
			for(int i = 0; i < m_ParentInputWeapon.transform.childCount; i++)
			{
				Destroy(m_ParentInputWeapon.transform.GetChild(i).gameObject);
			}
		}
	}

	public void StopEffect()
	{
		if (m_ObjReleseEffect != null)
		{
			m_ObjReleseEffect.gameObject.SetActive(false);
		}
		if(m_ObjSkillChangeEffect!=null)
		{
			m_ObjSkillChangeEffect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The two effect objects are shown one at a time: opening a slot shows the release effect and
	/// hides the skill change one, and PlaySkillChangeEffect does the reverse.
	/// </summary>
	public void PlaySlotOpenEffect()
	{
		if (m_ObjReleseEffect != null)
		{
			m_ObjReleseEffect.gameObject.SetActive(true);
		}
		if(m_ObjSkillChangeEffect!=null)
		{
			m_ObjSkillChangeEffect.gameObject.SetActive(false);
		}
	}
	
	public void PlaySkillChangeEffect()
	{
		if (m_ObjReleseEffect != null)
		{
			m_ObjReleseEffect.gameObject.SetActive(false);
		}
		if(m_ObjSkillChangeEffect!=null)
		{
			m_ObjSkillChangeEffect.gameObject.SetActive(true);
		}

		if(m_AnimationGinga != null)
		{
			m_AnimationGinga.gameObject.SetActive(true);
			// After the intro clip ends, this switches to the loop clip only if the object is
			// still active, so a StopSkillChangeCamera call in between prevents the loop.
			PlayAnimation(m_AnimationGinga, "weaponshop_skillchange_ginga", () => {if(m_AnimationGinga != null && m_AnimationGinga.gameObject.activeSelf) PlayGingaLoopAnim();} );
		}
	}

	private void PlayGingaLoopAnim()
	{
		if(m_AnimationGinga != null)
		{
			m_AnimationGinga.gameObject.SetActive(true);
			PlayAnimation(m_AnimationGinga, "weaponshop_skillchange_ginga_loop", () => {if(m_AnimationGinga != null && m_AnimationGinga.gameObject.activeSelf) PlayGingaLoopAnim ();} );
		}
	}

	/// <summary>
	/// With no callback, the clip is started directly and no coroutine is created.
	/// </summary>
	private void PlayAnimation(Animation anim, string index, Action onComplete = null)
	{
		if(onComplete != null)
		{
			StartCoroutine(PlayAnimation_Impl(anim, index, onComplete));
		}
		else{anim.Play(index);}
	}

	/// <summary>
	/// Polls once per frame, at the end of the frame, until the clip stops. If the Animation is
	/// destroyed meanwhile, the loop exits and onComplete still runs. If this component's object is
	/// deactivated or destroyed, Unity stops the coroutine and onComplete never runs.
	/// </summary>
	private IEnumerator PlayAnimation_Impl(Animation anim, string index, Action onComplete)
	{
		anim.Play(index);
		while(anim != null && anim.isPlaying){yield return new WaitForEndOfFrame();}

		if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Acts only while the skill change clip is playing: it stops the looping sound, the effects
	/// and the clips, then spawns the finishing effect.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{   
		if(m_AnimationSkillChange!=null && m_AnimationSkillChange.IsPlaying("weapon_skillchange"))
		{
			Singleton<SoundManager>.I.StopSELoop();
			StopEffect();
			m_AnimationSkillChange.Stop();
			if(m_AnimationGinga!=null && m_AnimationGinga.IsPlaying("weaponshop_skillchange_ginga"))
			{
				m_AnimationGinga.Stop();
			}
			// The path is saved before the load starts, so OnDestroy can unload it even if the
			// load callback has not run yet.
			m_EffPath = AssetModel.Effect.GetAssetPath(m_SkillChangeEffectId);
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_EffPath, this
				, ( AssetModel asset ) => 
				{
					// The effect is created only when the load reports no error; otherwise nothing
					// is shown and no handle is kept.
					if(asset != null && asset.Error == App.Network.Error.NONE)
					{
						m_EffectSkillChange = Singleton<EffectManager>.I.Create(m_SkillChangeEffectId, transform);
						if(m_EffectSkillChange != null)
						{
							// Puts the effect and its children on the Default layer, then places
							// it at this object's local origin with unit scale before playing it.
							Util.SetLayerInChildren(m_EffectSkillChange.transform, "Default");
							m_EffectSkillChange.Parent = this.transform;
							m_EffectSkillChange.isDependScale = false;
							m_EffectSkillChange.LocalPosition = Vector3.zero;
							m_EffectSkillChange.LocalScale = Vector3.one;
							m_EffectSkillChange.PlayDefault();
						}
					}
				}
				, true, false, true );
		}
	}
}
