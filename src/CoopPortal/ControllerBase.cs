/*
 * Base component for the controllers a ControllerManager creates: it holds the two managers passed
 * to SetManager, accepts every filter, never reports busy and ignores view events unless a
 * subclass overrides these.
 */
using UnityEngine;

namespace CoopPortal {
	public class ControllerBase : MonoBehaviour {
		protected ControllerManager m_Owner;
		protected ModelManager m_ModelManager;

		public void SetManager(ControllerManager mng, ModelManager modelMng) {
			m_Owner		= mng;
			m_ModelManager = modelMng;
		}

		public virtual bool CanRecive(ControllerFilter filetr) {
			return true;
		}

		public virtual bool IsBusy() {
			return false;
		}

		public virtual void OnRecvViewEvent(ViewEventBase ev) {

		}
	}
}
