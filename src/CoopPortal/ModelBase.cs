/*
 * Base for portal models: keeps the owning manager and forwards view events through it, dropping
 * them when there is no owner.
 */
namespace CoopPortal
{
	// モデルのベース
	public class ModelBase
	{
		protected ModelManager m_Owner;

		public ModelBase(ModelManager owner)
		{
			m_Owner = owner;
		}

		// オーナー経由でViewへイベントを送る
		public virtual void SendEventToView(ModelEventBase ev)
		{
			if (m_Owner == null)
			{
				return;
			}
			m_Owner.SendEventToView(ev);
		}

		public virtual void Update()
		{
		}
	}
}
