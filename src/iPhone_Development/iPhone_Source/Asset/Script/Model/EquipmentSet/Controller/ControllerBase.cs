/*
 * Base for controllers that receive every view event and act only on the types they handle; the
 * manager is injected through SetManager.
 */
using System;

namespace EquipmentSet
{
	public abstract class ControllerBase
	{
		private Manager m_manager;

		protected Manager Man
		{
			get
			{
				return this.m_manager;
			}
		}

		public void SetManager(Manager manager)
		{
			this.m_manager = manager;
		}

		public virtual void Raise(IViewEvent ev)
		{
		}

		protected void SafeRaiseViewEvent<T>(IViewEvent ev, Action<T> action) where T : IViewEvent
		{
			// Events of another type are ignored.
			if (!(ev is T))
			{
				return;
			}
			Util.SafeInvoke<T>(action, (T)((object)ev));
		}
	}
}
