/*
 * Sends each view event to every registered controller in turn, and each controller filters by
 * type. Controllers are created once on demand and then reused.
 */
using System;
using System.Collections.Generic;

namespace EquipmentSet
{
	public class ControllerCoordinator : IViewEventObserver
	{
		private List<ControllerBase> m_controllers = new List<ControllerBase>();

		void IViewEventObserver.Raise(IViewEvent ev)
		{
			int i = 0;
			int num = Util.Size(this.m_controllers);
			// The count is read before the loop, so a controller added while an event is being
			// handled does not receive that same event.
			while (i < num)
			{
				this.m_controllers[i].Raise(ev);
				i++;
			}
		}

		public T CreateOrGetController<T>(Manager manager) where T : ControllerBase, new()
		{
			int i = 0;
			int num = Util.Size(this.m_controllers);
			while (i < num)
			{
				// The first controller castable to T is returned, so a subclass instance also
				// satisfies T.
				T t = this.m_controllers[i] as T;
				if (t != null)
				{
					return t;
				}
				i++;
			}
			T t2 = Activator.CreateInstance<T>();
			t2.SetManager(manager);
			this.m_controllers.Add(t2);
			return t2;
		}

		public void Initialize()
		{
			this.m_controllers.Clear();
		}

		private void Add(ControllerBase controller)
		{
			if (this.m_controllers.Contains(controller))
			{
				return;
			}
			this.m_controllers.Add(controller);
		}

		private void Remove(ControllerBase controller)
		{
			this.m_controllers.Remove(controller);
		}
	}
}
