/*
 * Base model that sends events to one IModelEventObserver; SetEventObserver must be called before
 * RaiseEvent, which calls it directly.
 */
namespace EquipmentSet
{
	public class ModelBase
	{
		protected IModelEventObserver m_eventObserver = null;

		#region 通知・購読
		public void SetEventObserver(IModelEventObserver observer)
		{
			m_eventObserver = observer;
		}
		#endregion

		#region イベントの通知
		protected void RaiseEvent(ModelEvent ev)
		{
			m_eventObserver.Raise(ev);
		}
		#endregion
	}
}
