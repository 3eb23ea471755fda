/*
 * Runs the equipment-set screen. It owns the work model, a view coordinator and a controller
 * coordinator, and subscribes the controller coordinator to the view coordinator. Through
 * IModelEventObserver it receives model events and relays them to the views. Setup must run first:
 * it initializes both coordinators and the work model, passing itself as the event observer, then
 * loads the current set's assets before invoking the callback. Open then builds the main
 * controller and main view. Weapon change, accessory change, set-loaded and ex-board close notices
 * are broadcast to the subscribed IManagerObserver instances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

namespace EquipmentSet
{
	public class Manager : IModelEventObserver
	{
		GameObject m_resourcesOwner = null;
		WorkModel m_work = new WorkModel();
		ViewCoordinator m_viewCoordinator = new ViewCoordinator();
		ControllerCoordinator m_controllerCoordinator = new ControllerCoordinator();
		List<IManagerObserver> m_observerList = new List<IManagerObserver>();
		/// <summary>
		/// Paths already loaded through LoadAssetsAsync, used to skip repeat requests.
		/// </summary>
		List<string> m_resourcePathList = new List<string>();

		public Manager()
		{
			m_viewCoordinator.Subscribe(m_controllerCoordinator);
		}

		#region IModelEventObserverの実装
		void IModelEventObserver.Raise(ModelEvent ev)
		{
			m_viewCoordinator.RaiseModelEvent(ev);
		}
		#endregion

		public void Setup(InitializeParameter initParam, System.Action onSetupEnd)
		{
			m_controllerCoordinator.Initialize();
			m_viewCoordinator.Initialize(initParam.uiParent);
			m_work.Initialize(initParam, this);

			m_resourcesOwner = initParam.resourcesOwner;

			LoadAssetsAsync(m_work.currentSet.CreateAssetPathList(), onSetupEnd);
		}

		public void LoadAssetsAsync(List<string> path, System.Action onComplete)
		{
			// Drops paths that are already loaded. For example, if A and B are requested and A was
			// loaded earlier, only B is requested.
			List<string> targetPathList = path.Where(p => !m_resourcePathList.Contains(p)).ToList();
			// When nothing is left to load, the callback runs at once and the frontal collider is
			// not touched.
			if (Util.Empty(targetPathList)) { Util.SafeInvoke(onComplete); return; }

			// Turns the common UI's frontal collider on for the load; the completion lambda turns
			// it off again.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<ResourceManager>.I.LoadAsyncRequest(targetPathList, m_resourcesOwner, asset =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				// Paths are recorded only when the load completes, so a call made while a load is
				// still running requests them again.
				m_resourcePathList.AddRange(targetPathList);
				Util.SafeInvoke(onComplete);
			}, true, false, true);
		}

		public void Open(Transform mainViewParent, GameObject switchVisibleObject)
		{
			// Creates the main controller, or reuses it if it already exists.
			CreateOrGetController<MainController>();
			var mainView = m_viewCoordinator.GetView<MainView>();
			// The main view is created and initialized only on the first Open; later calls reuse
			// it, but data is reapplied on every call.
			if (mainView == null)
			{
				mainView = m_viewCoordinator.CreateUI<MainView>(mainViewParent);
				mainView.Initialize(switchVisibleObject);
			}

			// 初回データ反映
			mainView.ApplyData(m_work.currentSet, m_work.config);

			m_viewCoordinator.Next(mainView);
		}

		public void Close()
		{
			m_viewCoordinator.Back();
		}

		public void Subscribe(IManagerObserver observer)
		{
			// Duplicates are ignored, so each observer receives one call per broadcast.
			if (m_observerList.Contains(observer)) { return; }
			m_observerList.Add(observer);
		}

		public void Unsubscribe(IManagerObserver observer)
		{
			m_observerList.Remove(observer);
		}

		public T CreateOrGetController<T>() where T : ControllerBase, new()
		{
			return m_controllerCoordinator.CreateOrGetController<T>(this);
		}

		public WorkModel GetWork()
		{
			return m_work;
		}

		public void OpenWeaponChange()
		{
			for (int i = 0, imax = Util.Size(m_observerList); i < imax; i++)
			{
				m_observerList[i].OnClickWeaponChange();
			}
		}

		public void OpenAccessoryChange(int index)
		{
			for (int i = 0, imax = Util.Size(m_observerList); i < imax; i++)
			{
				m_observerList[i].OnClickAccessoryChange(index);
			}
		}

		public void OnEquipmentSetLoaded(UnitModel.Param unit)
		{
			for (int i = 0, imax = Util.Size(m_observerList); i < imax; i++)
			{
				m_observerList[i].OnLoadEquipmentSet(unit);
			}
		}

		public void OpenExBoard(int slotIndex)
		{
			// Both slot numbers are passed one-based: slotIndex 0 becomes 1, and the value from
			// UI_ExBoard.GetSetSlotIndex is also incremented by one.
			Singleton<OutGameManager>.I.Menu.OpenExBoard(m_work.unit, slotIndex + 1, UI_ExBoard.GetSetSlotIndex(m_work.unit.ExBoard, slotIndex) + 1, OnCloseExBoardList);
		}

		public void ReleaseExBoard(System.Action onComplete)
		{
			const int boardMax = 4;
			int slot = 0;
			// Finds the first of slots 0 to 3 for which GetOpenExBoardSlot returns false. For
			// example, if slots 0 and 1 are open, slot ends at 2.
			while (slot < boardMax && m_work.unit.Card.GetOpenExBoardSlot(slot))
			{
				slot += 1;
			}

			// When all four slots are open, it returns without calling onComplete.
			if (slot == boardMax) { return; }

			Singleton<OutGameManager>.I.Menu.ReleaseExBoard(m_work.unit, slot, () =>
			{
				// The work model is notified of the released slot before the caller's callback
				// runs.
				m_work.NotifyExBoardSlotReleased(slot);
				Util.SafeInvoke(onComplete);
			});
		}

		void OnCloseExBoardList(UI_ExBoard.CloseType closeType, int slot, ExBoardModel.Param exBoard, ExBoardTreeListModel.Board board )
		{
			// Any close type other than None rebuilds the current set before the observers below
			// are notified.
			if (closeType != UI_ExBoard.CloseType.None)
			{
				m_work.RebuildCurrentSet();
			}

			for (int i = 0, imax = Util.Size(m_observerList); i < imax; i++)
			{
				m_observerList[i].OnExBoardClose(closeType, slot, exBoard, board);
			}
		}
	}
}
