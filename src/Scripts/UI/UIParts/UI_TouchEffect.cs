/*
 * Plays touch feedback effects: a pool of four tap effects loaded from Resources and one swipe
 * particle effect, all parented to this object. Each touch-down reuses the pooled tap effect whose
 * timer is highest. Dragging moves the swipe effect and starts or stops its particles. The
 * handlers are attached to the static Gesture events while the object is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/** タップやスワイプ時のエフェクトを制御 */
public class UI_TouchEffect : MonoBehaviour
{
	/** タップ.エフェクト情報 */
	[Serializable]
	public class TapEffectItem
	{
		/** 表示オブジェクト */
		public GameObject m_EffectObject;

		/** 残り時間 */
		public float m_Timer = 1f;

		public	void	Open( Vector2 tpos )
		{
			m_EffectObject.transform.localPosition = ( Vector3  )tpos;
			m_EffectObject.gameObject.SetActive(false);
			// Toggled off and on so an effect that is already showing is re-enabled at the new
			// position.
			m_EffectObject.gameObject.SetActive(true);
			Action<float> timerFunc = (float v) =>
			{
				m_Timer = v;
			};
			Action doneFunc = () =>
			{
				Close();
			};
			// Stop the previous tween first; the new one runs m_Timer from 0 to 1 over one second
			// and then closes the effect.
			iTween.StopByName(m_EffectObject.gameObject,"open");
			iTween.ValueTo(m_EffectObject.gameObject,iTween.Hash("name","open","from",0,"to",1,"time",1,"onupdate",timerFunc,"oncomplete",doneFunc));
		}

		public	void	Close()
		{
			m_EffectObject.gameObject.SetActive(false);
		}
	}
	/** タップ.エフェクト情報リスト */
	private List<TapEffectItem>	m_TapEffectItems = new List<TapEffectItem>();

	/** スワイプ.エフェクト情報 */
	private GameObject	m_DragEffectObject;
	/** スワイプ.エフェクト情報 */
	private ParticleSystem m_DragEffectParticleSystem = null;

	void Awake()
	{
		//タップ.エフェクト初期化
		const int kInitTapEffectCount = 4;
		for(int i=0;i<kInitTapEffectCount;++i)
		{
			GameObject obj = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("OutGame/Touches/touch_pa")) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			TapEffectItem e = new TapEffectItem();
			e.m_EffectObject = obj;
			e.Close();

			m_TapEffectItems.Add(e);
		}
		//スワイプ.エフェクト初期化
		GameObject swipeEffect = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("OutGame/Touches/swipe_pa")) as GameObject;
		swipeEffect.transform.parent = transform;
		swipeEffect.transform.localScale = Vector3.one;
		swipeEffect.transform.localPosition = Vector3.zero; 
		m_DragEffectParticleSystem = swipeEffect.GetComponentInChildren<ParticleSystem>();
		m_DragEffectObject = swipeEffect;
	}
	void OnDestroy () 
	{
		// Also detach from Gesture here, so no static event keeps this object's handlers after it
		// is destroyed.
		OnDisable();
	}

	void OnEnable()
	{
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onDraggingStartE += OnDragStart;
		Gesture.onDraggingE += OnDrag;
		Gesture.onDraggingEndE += OnDragEnd;

		// Hide any tap effect left visible from before the object was disabled.
		foreach(TapEffectItem i in m_TapEffectItems)
		{
			i.Close();
		}
	}

	void OnDisable()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onDraggingStartE -= OnDragStart;
		Gesture.onDraggingE -= OnDrag;
		Gesture.onDraggingEndE -= OnDragEnd;
	}

	private void OnMouseDown(Vector2 pos)
	{
		OnTouchDown(pos);
	}

	private void OnTouchDown(Vector2 pos)
	{
		if(m_TapEffectItems==null)
			return;

		// The highest m_Timer marks the effect furthest from its last opening: idle items sit at 1
		// and a just-opened one near 0. For timers {0.2, 1, 0.7, 1}, the second item is reused,
		// being the first of the ties.
		var sorted =  m_TapEffectItems.OrderByDescending((i)=>{return i.m_Timer;});
		var item = sorted.FirstOrDefault();

		if(item!=null)
		{
			item.Open(Singleton<UIManager>.I.ScreenToUIPos(pos));
		}
	}

	private void OnDragStart(DragInfo info)
	{
		if(m_DragEffectParticleSystem == null)
		{
			return;
		}

		m_DragEffectParticleSystem.Play();
	}

	private void OnDrag(DragInfo info)
	{
		if(m_DragEffectParticleSystem == null)
			return;

		Vector2 pos = Singleton<UIManager>.I.ScreenToUIPos(info.pos);
		m_DragEffectObject.transform.localPosition = pos;
	}

	private void OnDragEnd(DragInfo info)
	{
		if(m_DragEffectParticleSystem == null)
			return;

		m_DragEffectParticleSystem.Stop();
	}
}
