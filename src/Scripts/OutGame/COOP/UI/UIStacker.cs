/*
 * Keeps a stack of IStackableUI views and runs one queued request at a time: Change, OpenModal and
 * CloseModal only enqueue, and Update starts the matching coroutine when none is running. Each
 * coroutine calls the pre, middle and post hooks that subclasses override around the view's Hide,
 * Suspend, Show or Resume. It then runs the caller's callback and clears m_Coroutine so the next
 * request can start. Views are loaded from Resources and instantiated under this object. They are
 * destroyed through DestroyUI when popped or when this component is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// UIのモーダル管理用クラス.
	/// </summary>
	public class UIStacker : MonoBehaviour
	{
		private struct Request
		{
			public enum Type
			{
				Change,
				OpenModal,
				CloseModal,
			}

			public Type type;
			public System.Type uiType;
			public string prefabPath;
			public object param;
			public Action onComplete;

			public Request(Type type, System.Type uiType, string prefabPath, object param, Action onComplete)
			{
				this.type = type;
				this.uiType = uiType;
				this.prefabPath = prefabPath;
				this.param = param;
				this.onComplete = onComplete;
			}
		}

		protected Stack<IStackableUI> m_UIStack = new Stack<IStackableUI>();
		/// <summary>
		/// Non-null while a request coroutine runs; Update starts nothing else until the coroutine
		/// clears it at its end.
		/// </summary>
		private Coroutine m_Coroutine;
		private Queue<Request> m_RequestQueue = new Queue<Request>();

		private void Update()
		{
			if (this.m_Coroutine != null)
			{
				// 処理中
				return;
			}
			var count = this.m_RequestQueue.Count;
			if (count <= 0)
			{
				return;
			}
			var request = this.m_RequestQueue.Dequeue();

			// A Change or OpenModal for the type already on top is dropped, callback included;
			// CloseModal has no type and always proceeds.
			var isAdded = IsToSameUI(request.uiType);
			if (isAdded)
			{
				// モーダル準備中に同じものが開かれた
				return;
			}

			switch (request.type)
			{
				case Request.Type.Change:
					this.m_Coroutine = StartCoroutine(
						this._Change(request.uiType, this.GetPrefab(request.prefabPath), request.param, request.onComplete));
					break;
				case Request.Type.OpenModal:
					this.m_Coroutine = StartCoroutine(
						this._OpenModal(request.uiType, this.GetPrefab(request.prefabPath), request.param, request.onComplete));
					break;
				case Request.Type.CloseModal:
					this.m_Coroutine = StartCoroutine(
						this._CloseModal(request.onComplete));
					break;
				default:
					// ここにはこない.
					break;
			}
		}

		private bool IsToSameUI(Type nextType)
		{
			var curType = this.PeekType();
			var isSame = nextType != null && curType == nextType;
			if(isSame)
			{
				// 重複許可チェック
				var attribute = Attribute.GetCustomAttribute(nextType, typeof(StackableViewBase.StackableAttribute));
				var isAllowDupe = attribute != null;
				if(isAllowDupe)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public static T Create<T>(Transform parent) where T : UIStacker
		{
			var obj = new GameObject(typeof(T).ToString());
			// Passing false keeps the local transform rather than the world position.
			obj.transform.SetParent(parent, false);

			var comp = obj.AddComponent<T>();
			return comp;
		}

		public void Change<T>(string prefabPath, object param, Action onComplete = null)
		{
			this.m_RequestQueue.Enqueue(new Request(Request.Type.Change, typeof(T), prefabPath, param, onComplete));
		}

		private IEnumerator _Change(Type type, UnityEngine.Object prefab, object param, Action onComplete)
		{
			yield return StartCoroutine(this.OnPreChange());

			if (this.m_UIStack.Count > 0)
			{
				var ui = this.m_UIStack.Peek();
				yield return StartCoroutine(ui.Hide());
			}

			yield return StartCoroutine(this.OnChangeTo());

			{
				// If the view is already in the stack, everything above it is destroyed and the
				// existing instance is shown again; otherwise a new one is pushed above the hidden
				// previous view.
				var ui = this.PeekOrPush(type, prefab);
				// A missing prefab, or a type that is not IStackableUI, gives null, and the change
				// finishes without showing anything.
				if (ui != null)
				{
					yield return StartCoroutine(ui.Show(param));
				}
			}

			yield return StartCoroutine(this.OnPostChange());

			Util.SafeInvoke(onComplete);
			this.m_Coroutine = null;
		}

		protected virtual IEnumerator OnPreChange()
		{
			yield break;
		}
		protected virtual IEnumerator OnChangeTo()
		{
			yield break;
		}
		protected virtual IEnumerator OnPostChange()
		{
			yield break;
		}

		public void OpenModal<T>(string prefabPath, object param, Action onComplete = null)
		{
			this.m_RequestQueue.Enqueue(new Request(Request.Type.OpenModal, typeof(T), prefabPath, param, onComplete));
		}

		private IEnumerator _OpenModal(Type type, UnityEngine.Object prefab, object param, Action onComplete)
		{
			yield return StartCoroutine(this.OnPreOpenModal());

			if (this.m_UIStack.Count > 0)
			{
				var ui = this.m_UIStack.Peek();
				yield return StartCoroutine(ui.Suspend());
			}

			yield return StartCoroutine(this.OnOpenToModal());

			var next = this.InstantiatePush(type, prefab);
			if (next != null)
			{
				yield return StartCoroutine(next.Show(param));
			}

			yield return StartCoroutine(this.OnPostOpenModal());

			Util.SafeInvoke(onComplete);
			this.m_Coroutine = null;
		}

		protected virtual IEnumerator OnPreOpenModal()
		{
			yield break;
		}
		protected virtual IEnumerator OnOpenToModal()
		{
			yield break;
		}
		protected virtual IEnumerator OnPostOpenModal()
		{
			yield break;
		}

		public void CloseModal(Action onComplete = null)
		{
			this.m_RequestQueue.Enqueue(new Request(Request.Type.CloseModal, null, null, null, onComplete));
		}

		private IEnumerator _CloseModal(Action onComplete)
		{
			yield return StartCoroutine(this.OnPreCloseModal());

			// The top view is hidden before it is popped and destroyed; closing with an empty
			// stack just runs the hooks and the callback.
			if (this.m_UIStack.Count > 0)
			{
				var ui = this.m_UIStack.Peek();
				yield return StartCoroutine(ui.Hide());
				this.m_UIStack.Pop();
				this.DestroyUI(ui);
			}

			yield return StartCoroutine(this.OnCloseToModal());

			if (this.m_UIStack.Count > 0)
			{
				var ui = this.m_UIStack.Peek();
				yield return StartCoroutine(ui.Resume());
			}

			yield return StartCoroutine(this.OnPostCloseModal());

			Util.SafeInvoke(onComplete);
			this.m_Coroutine = null;
		}

		protected virtual IEnumerator OnPreCloseModal()
		{
			yield break;
		}
		protected virtual IEnumerator OnCloseToModal()
		{
			yield break;
		}
		protected virtual IEnumerator OnPostCloseModal()
		{
			yield break;
		}

		private UnityEngine.Object GetPrefab(string prefabPath)
		{
			var obj = Resources.Load(prefabPath);
			if (obj == null)
			{
				return null;
			}

			return obj;
		}

		private IStackableUI PeekOrPush(Type type, UnityEngine.Object prefab)
		{
			// Matches on exact type plus a name prefix, because Unity names instances after their
			// prefab with a (Clone) suffix.
			var isStacked = this.IsStacked(type, prefab != null ? prefab.name : null);
			if (!isStacked)
			{
				return this.InstantiatePush(type, prefab);
			}
			else
			{
				// PopTo compares type only, so it stops at the first view of that type from the
				// top even if its prefab differs.
				return this.PopTo(type);
			}
		}

		public bool IsStacked(Type type, string prefabName = null)
		{
			return this.m_UIStack.ToArray().Any(u => (u.GetType() == type && (prefabName == null || u.name.StartsWith(prefabName))));
		}

		private IStackableUI InstantiatePush(Type type, UnityEngine.Object prefab)
		{
			if (prefab == null)
			{
				return null;
			}

			// The type is rejected before instantiating, so no stray object is created for a wrong
			// type.
			if (!(typeof(IStackableUI).IsAssignableFrom(type)))
			{
				return null;
			}

			var obj = (GameObject)GameObject.Instantiate(prefab);
			obj.transform.SetParent(this.transform, false);

			var comp = obj.GetComponent(type);
			if (comp == null)
			{
				comp = obj.AddComponent(type);
			}
			var stackable = (IStackableUI)comp;
			// OnCreate runs before the push and OnCreateUI after it, so the subclass hook sees the
			// view already on the stack.
			stackable.OnCreate(this);
			this.m_UIStack.Push(stackable);
			this.OnCreateUI(stackable);

			return stackable;
		}

		protected virtual void OnCreateUI(IStackableUI ui)
		{

		}

		private IStackableUI PopTo(Type type)
		{
			while (this.m_UIStack.Count > 0)
			{
				var ui = this.m_UIStack.Peek();
				if (ui.GetType() == type)
				{
					return ui;
				}
				// With no match, the whole stack is emptied and null is returned.
				this.m_UIStack.Pop();

				this.DestroyUI(ui);
			}

			return null;
		}

		/// <summary>
		/// Pops only the top view, without calling Hide, and outside the request queue.
		/// </summary>
		public bool TryPopAndDestroy(Type type)
		{
			if (this.m_UIStack.Count <= 0)
			{
				return false;
			}

			// 今開かれているUIが指定したtypeでなければ、ポップしない
			var ui = this.m_UIStack.Peek();
			if (ui.GetType() != type)
			{
				return false;
			}

			this.m_UIStack.Pop();
			this.DestroyUI(ui);
			return true;
		}

		public Type PeekType()
		{
			if (this.m_UIStack.Count <= 0)
			{
				return null;
			}

			var ui = this.m_UIStack.Peek();
			return ui.GetType();
		}

		private void DestroyUI(IStackableUI ui)
		{
			var component = ui as Component;
			if (component == null)
			{
				return;
			}

			// The view's own Destroy and the subclass hook run before Unity destroys the
			// GameObject, which happens at the end of the frame.
			ui.Destroy();
			this.OnDestroyUI(ui);
			GameObject.Destroy(component.gameObject);
		}

		protected virtual void OnDestroyUI(IStackableUI ui)
		{

		}

		private void OnDestroy()
		{
			while (this.m_UIStack.Count > 0)
			{
				var ui = this.m_UIStack.Pop();
				this.DestroyUI(ui);
			}
		}
		
	}
}
