/*
 * Base class for views that UIStacker instantiates and stacks: every lifecycle coroutine finishes
 * at once unless a subclass overrides it, and SetViewManager and OnCreate give the view its
 * manager and its PortalUIStacker.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// View基底クラス
	/// </summary>
	public class StackableViewBase : MonoBehaviour, IView, IStackableUI
	{
		protected ViewManager m_Manager;
		protected PortalUIStacker m_UIStacker;

		/// <summary>
		/// Putting this on a view type lets UIStacker open that type on top of itself; without it,
		/// such a request is dropped.
		/// </summary>
		public class StackableAttribute : Attribute
		{
			public StackableAttribute()
			{
			}
		}

		string IStackableUI.name
		{
			get
			{
				return base.name;
			}
		}

		/// <summary>
		/// 親となるViewManagerを設定
		/// </summary>
		/// <param name="viewManager">Resourcesから読み込まれたViewManagerをInstantiateしたもの</param>
		public virtual void SetViewManager(ViewManager viewManager)
		{
			this.m_Manager = viewManager;
		}

		/// <summary>
		/// 親ViewManagerからのイベントを受け取る
		/// </summary>
		/// <param name="evBase">子ViewManagerから送出されたイベント</param>
		public virtual void RecvModelEvent(ModelEventBase evBase)
		{
		}

		public virtual IEnumerator Show(object param)
		{
			yield break;
		}

		public virtual IEnumerator Hide()
		{
			yield break;
		}

		public virtual IEnumerator Suspend()
		{
			yield break;
		}

		public virtual IEnumerator Resume()
		{
			yield break;
		}

		public void OnCreate(UIStacker stacker)
		{
			// The cast throws if the stacker is not a PortalUIStacker.
			this.m_UIStacker = (PortalUIStacker)stacker;
		}

		public virtual void Destroy()
		{
		}
	}
}
