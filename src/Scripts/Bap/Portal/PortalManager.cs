/*
 * A view receives model events and is handed a ViewManager through SetViewManager.
 */
using UnityEngine;

namespace CoopPortal
{
	public interface IView
	{
		void RecvModelEvent(ModelEventBase ev);

		void SetViewManager(ViewManager viewManager);
	}
}
