/*
 * Sits between the co-op portal views and their controllers. Views send events out through
 * SendViewEvent to every receiver bound with Bind, along with a filter. Model events arrive
 * through RecvModelEvent and are queued. Update then hands them out one per frame to every
 * registered view. CreateView instantiates a prefab, finds or adds the view component, links it
 * back to this manager and registers it. StartPortal creates the frontal collider and the base
 * portal view and stores the scene-change listener.
 */
namespace CoopPortal
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class ViewManager : MonoBehaviour
	{
		OnRecvViewEvent						m_Reciver;
		PortalFrontalCollider				m_FrontalCollider;
		SceneChangeListener					m_SceneChangeListener;

		/// <summary>
		/// Updated from ChangeConfig events before they are dispatched, so views that handle that
		/// event already see the new value.
		/// </summary>
		public ConfigModel Config { get; private set; }

		/// <summary>
		/// A set, so registering the same view twice has no effect.
		/// </summary>
		HashSet<IView>						m_ViewSet = new HashSet<IView>();
		Queue<ModelEventBase>				m_ModelEventQueue = new Queue<ModelEventBase>();

		public SceneChangeListener SceneChangeListener
		{
			get{ return m_SceneChangeListener; }
		}

		public void SetFrontalCollider(bool isActive)
		{
			m_FrontalCollider.SetActive (isActive);
		}

		public void StartPortal(SceneChangeListener listener)
		{
			m_FrontalCollider = PortalFrontalCollider.Create ();
			m_SceneChangeListener = listener;
			const string assetPath = "UI/Prefabs/Coop/PortalBaseView";
			var baseViewPrefab = Resources.Load (assetPath);
			if (baseViewPrefab == null)
				return;
			// If the base prefab is missing, the portal starts without it, but the collider and
			// listener are still set.
			this.CreateView<PortalBaseView> (baseViewPrefab, this.transform);
		}

		public void Bind(OnRecvViewEvent reciver)
		{
			// Receivers are combined into one multicast delegate, so each bound receiver gets
			// every view event together with its filter.
			m_Reciver += reciver;
		}

		public void SendViewEvent(ViewEventBase ev, ControllerFilter filetr = ControllerFilter.All)
		{
			if (m_Reciver != null)
			{
				m_Reciver (ev, filetr);
			}
		}

		public void RecvModelEvent(ModelEventBase ev)
		{
			m_ModelEventQueue.Enqueue (ev);
		}

		void Update()
		{
			DebugUpdate ();
			// Only one model event is handled per frame; for example, three events queued in one
			// frame reach the views over the next three frames.
			if (m_ModelEventQueue.Count <= 0) return;

			var ev = m_ModelEventQueue.Dequeue ();
			ExecuteModelEvent (ev);
		}

		void ExecuteModelEvent(ModelEventBase ev)
		{
			if (ev.GetEventId () == ModelEventId.ChangeConfig) {
				Config = ((ChangeConfigEvent)ev).Config;
			}
			// Dispatching from a copy lets views register or unregister, such as editors created
			// during a lock event, without changing the set while it is being looped over.
			var viewQueue = new Queue<IView>(m_ViewSet);
			while (viewQueue.Count > 0) 
			{
				var view = viewQueue.Dequeue ();
				if (view != null)
				{
					view.RecvModelEvent (ev);
				}
			}
		}
		
		public T CreateView<T>(string prefabPath, Transform parent) where T : MonoBehaviour
	    {
			var prefab = Resources.Load(prefabPath);
			if (prefab == null)
			    return null;
			
			return (T)CreateView(typeof(T), prefab, parent);
		}

		public T CreateView<T>(Object prefab, Transform parent) where T : MonoBehaviour
		{
			return (T)CreateView(typeof(T), prefab, parent);
		}

		public IView CreateView(System.Type type, Object prefab, Transform parent)
		{
			if (prefab == null)
				return null;

			var obj = (GameObject)GameObject.Instantiate(prefab);
			var view = (IView)obj.GetComponent(type);
			if (view == null)
			{
				// When the instance has no component of the type, one is added and then linked and
				// registered through SetupView.
				return AddViewComponent(type, obj);
			}
			SetupView(view);
			if (parent != null) {
				// The false argument keeps the prefab's local transform instead of preserving its
				// world position.
				obj.transform.SetParent(parent, false);
			}
			return view;
		}

		public IView AddViewComponent(System.Type type, GameObject obj)
		{
			if (obj == null)
				return null;
		    var view = (IView)obj.AddComponent(type);
		    return SetupView(view);
		}
		
		public IView SetupView(IView view)
		{
			view.SetViewManager(this);
			Register (view);
			return view;
		}

		public void Register(IView view)
		{
			m_ViewSet.Add (view);
		}

		public void Unregister(IView view)
		{
			if (m_ViewSet.Contains (view)) {
				m_ViewSet.Remove (view);
			}
		}

		public T GetView<T>() where T : IView
		{
			// Returns the first match in the set's enumeration order, which is not defined for
			// HashSet, so it assumes at most one view of each type.
			foreach (var view in m_ViewSet) 
			{
				if (view is T)
				{
					return (T)view;
				}
			}
			return default(T);
		}

		public bool HasView<T>() where T : IView
		{
			return GetView<T>() != null;
		}

		void OnDestroy ()
		{
			if (m_FrontalCollider != null) {
				m_FrontalCollider.Destroy ();
			}
		}
		
		public void DebugUpdate()
		{
		}
    }
}
