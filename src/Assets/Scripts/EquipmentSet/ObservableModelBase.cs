/*
 * Adds per-model change observers on top of ModelBase. A model derives with itself as T, so Notify
 * passes the concrete instance to each IModelObserver<T>. SetModel is a plain ModelBase that
 * exposes its list of set data.
 */
using System.Collections.Generic;

namespace EquipmentSet
{
	public abstract class ObservableModelBase<T> : ModelBase where T : ObservableModelBase<T>
	{
		List<IModelObserver<T>> m_observers = new List<IModelObserver<T>>();

		protected ObservableModelBase() { }

		#region 通知・購読
		/// <summary>
		/// モデルの更新を通知する。
		/// </summary>
		public void Notify()
		{
			// The self-referential constraint makes this cast yield the derived model.
			var self = this as T;
			for (int i = 0, imax = Util.Size(m_observers); i < imax; i++)
			{
				m_observers[i].OnChange(self);
			}
		}

		/// <summary>
		/// モデルの変更を購読する。
		/// </summary>
		/// <param name="observer">購読者</param>
		public void Subscribe(IModelObserver<T> observer)
		{
			// A duplicate subscription is ignored.
			if (m_observers.Contains(observer)) { return; }
			m_observers.Add(observer);
		}

		/// <summary>
		/// モデルの購読を解除する
		/// </summary>
		/// <param name="observer">購読解除する購読者</param>
		public void Unsubscribe(IModelObserver<T> observer)
		{
			m_observers.Remove(observer);
		}
		#endregion
	}

	public class SetModel : ModelBase
	{
		/// <summary>
		/// The getter returns this list itself, so callers modify it directly.
		/// </summary>
		List<SetDataModel> m_setDataList = new List<SetDataModel>();

		/// <summary>
		/// セットデータの一覧を取得する。
		/// </summary>
		public List<SetDataModel> SetDataList { get { return m_setDataList; } }
	}
}
