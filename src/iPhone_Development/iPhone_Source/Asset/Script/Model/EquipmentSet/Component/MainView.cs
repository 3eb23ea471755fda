/*
 * Main equipment-set screen with ex-board, weapon and accessory slots. Initialize builds the slot
 * views and wires their clicks into MainViewEvent; ApplyData then subscribes to the set model, so
 * each model change redraws through UpdateViews. Clicks and child events are passed upward through
 * Raise. Model events coming back from the flow open the save or load list, return to this view,
 * or play the slot-release effect.
 */
using System;
using UnityEngine;

namespace EquipmentSet
{
	public class MainView : ViewBase, IModelObserver<SetDataModel>, IViewEventObserver
	{
		[SerializeField]
		private Transform m_exBoardParent;

		[SerializeField]
		private Transform m_weaponParent;

		[SerializeField]
		private Transform[] m_accessoryParents;

		private ExBoardViewComponent m_exBoardComponent;

		private WeaponViewComponent m_weaponComponent;

		private AccessoryViewComponent[] m_accessoryComponents;

		/// <summary>
		/// Show and Hide toggle this object instead of the view's own GameObject.
		/// </summary>
		private GameObject m_visibleSwitchObject;

		/// <summary>
		/// The save and load lists are created on first use and reopened later, so their state
		/// persists between openings.
		/// </summary>
		private SetListView m_saveView;

		private SetListView m_loadView;

		void IModelObserver<SetDataModel>.OnChange(SetDataModel setData)
		{
			this.UpdateViews(setData);
		}

		void IViewEventObserver.Raise(IViewEvent ev)
		{
			this.Raise(ev);
		}

		public void Initialize(GameObject visibleSwitchObject)
		{
			this.m_visibleSwitchObject = visibleSwitchObject;
			this.m_exBoardComponent = ExBoardViewComponent.Create(this.m_exBoardParent);
			this.m_exBoardComponent.Subscribe(this);
			this.m_weaponComponent = WeaponViewComponent.Create(this.m_weaponParent);
			this.m_weaponComponent.Initialize(delegate(UI_WeaponEditListItem item)
			{
				this.RaiseEventTypeOf(MainViewEvent.EventType.WEAPON);
			});
			this.m_weaponComponent.SetButtonEnabled(true, false);
			int accessoryCount = Util.Size(this.m_accessoryParents);
			this.m_accessoryComponents = new AccessoryViewComponent[accessoryCount];
			for (int i = 0; i < accessoryCount; i++)
			{
				AccessoryViewComponent accessoryViewComponent = AccessoryViewComponent.Create(this.m_accessoryParents[i]);
				// The event is declared inside the loop, so each accessory's delegate keeps its
				// own index i in miscNum.
				MainViewEvent ev = new MainViewEvent
				{
					eventType = MainViewEvent.EventType.ACCESSORY,
					miscNum = i
				};
				accessoryViewComponent.Initialize(delegate(UI_AccessoryListItem item)
				{
					this.Raise(ev);
				});
				this.m_accessoryComponents[i] = accessoryViewComponent;
			}
		}

		public void ApplyData(SetDataModel setData, ConfigModel config)
		{
			// When ex boards are not released, their icons are disabled and the unreleased overlay
			// is shown.
			this.m_exBoardComponent.SetButtonsEnabled(config.isExBoardReleased);
			this.m_exBoardComponent.SetExBoardReleased(config.isExBoardReleased);
			// Subscribing before the first draw makes later model changes arrive through OnChange.
			setData.Subscribe(this);
			this.UpdateViews(setData);
		}

		public override void Show(bool isProceed)
		{
			this.m_visibleSwitchObject.SetActive(true);
			// Visible children fetch thumbnails here; AccessoryViewComponent also does this when
			// it is enabled.
			this.m_weaponComponent.RefreshTexture();
			int i = 0;
			int accessoryCount = Util.Size(this.m_accessoryComponents);
			while (i < accessoryCount)
			{
				this.m_accessoryComponents[i].RefreshTexture();
				i++;
			}
		}

		public override void Hide(bool isProceed)
		{
			this.m_visibleSwitchObject.SetActive(false);
		}

		public override string GetTag()
		{
			return "MAIN_VIEW_TAG";
		}

		private void UpdateViews(SetDataModel setData)
		{
			this.m_exBoardComponent.Refresh(setData.ExBoardSet, false);
			this.m_weaponComponent.Refresh(setData.Weapon);
			int i = 0;
			int num = Util.Size(this.m_accessoryComponents);
			while (i < num)
			{
				// Expects AccessorySet.accessories to have at least as many entries as there are
				// accessory parents.
				this.m_accessoryComponents[i].Refresh(setData.AccessorySet.accessories[i], false);
				i++;
			}
			int j = 0;
			int num2 = Util.Size(this.m_accessoryComponents);
			while (j < num2)
			{
				// Only open accessory slots can be clicked.
				bool isEnabled = setData.AccessorySet.accessories[j].isOpen;
				this.m_accessoryComponents[j].SetButtonEnabled(isEnabled, false);
				j++;
			}
		}

		protected override ViewBase.ButtonEvent[] GetButtonEvents()
		{
			return new ViewBase.ButtonEvent[]
			{
				new ViewBase.ButtonEvent
				{
					name = "ButtonSave",
					action = delegate
					{
						this.RaiseEventTypeOf(MainViewEvent.EventType.SAVE_SET);
					}
				},
				new ViewBase.ButtonEvent
				{
					name = "ButtonLoad",
					action = delegate
					{
						this.RaiseEventTypeOf(MainViewEvent.EventType.LOAD_SET);
					}
				},
				new ViewBase.ButtonEvent
				{
					name = "Button Weapon Change",
					action = delegate
					{
						this.RaiseEventTypeOf(MainViewEvent.EventType.WEAPON);
					}
				}
			};
		}

		private void RaiseEventTypeOf(MainViewEvent.EventType targetType)
		{
			MainViewEvent mainViewEvent = new MainViewEvent();
			mainViewEvent.eventType = targetType;
			this.Raise(mainViewEvent);
		}

		public override void HandleModelEvent(ModelEvent ev)
		{
			ModelEvent.EventType eventType = ev.eventType;
			switch (eventType)
			{
			case ModelEvent.EventType.START_LOAD:
				this.OpenLoadListView(ev);
				break;
			case ModelEvent.EventType.START_SAVE:
				this.OpenSaveListView(ev);
				break;
			case ModelEvent.EventType.END_FLOW:
				// Ending a flow returns the coordinator to this view and slides the menus back in
				// if the flow had slid them out.
				this.Coordinator.Next(this);
				if (ev.isVisibleBottomMenu)
				{
					Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1f);
				}
				if (ev.isVisibleTopMenu)
				{
					Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
				}
				break;
			case ModelEvent.EventType.NOTIFY_EX_BOARD_SLOT_RELEASED:
				this.NotifyExBoardSlotReleased(ev);
				break;
			}
		}

		private void OpenSaveListView(ModelEvent ev)
		{
			// The menus that were visible are slid out before the list opens; END_FLOW slides them
			// back in.
			if (ev.isVisibleBottomMenu)
			{
				Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(1f);
			}
			if (ev.isVisibleTopMenu)
			{
				Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1f);
			}
			if (this.m_saveView == null)
			{
				// The save list uses CreateUI's default prefab with name editing off, while the
				// load list uses the LoadSetListView prefab with editing on.
				this.m_saveView = this.Coordinator.CreateUI<SetListView>(this.Coordinator.GetUIParent());
				this.m_saveView.Initialize(ev.setDataList);
				this.m_saveView.SetNameEditEnabled(false);
			}
			else
			{
				this.m_saveView.ReOpenView();
			}
			// The weapon icon is refreshed on every open, so it follows the current set's weapon
			// type.
			this.m_saveView.SetWeaponIcon(ev.currentSet.Weapon.weapon.WeaponType);
			this.Coordinator.Next(this.m_saveView);
		}

		private void OpenLoadListView(ModelEvent ev)
		{
			if (ev.isVisibleBottomMenu)
			{
				Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(1f);
			}
			if (ev.isVisibleTopMenu)
			{
				Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1f);
			}
			if (this.m_loadView == null)
			{
				this.m_loadView = this.Coordinator.CreateUI<SetListView>(this.Coordinator.GetUIParent(), Defines.GetUIPrefabPath("LoadSetListView"));
				this.m_loadView.Initialize(ev.setDataList);
				this.m_loadView.SetNameEditEnabled(true);
			}
			else
			{
				this.m_loadView.ReOpenView();
			}
			this.m_loadView.SetWeaponIcon(ev.currentSet.Weapon.weapon.WeaponType);
			this.Coordinator.Next(this.m_loadView);
		}

		private void NotifyExBoardSlotReleased(ModelEvent ev)
		{
			this.m_exBoardComponent.NotifyExBoardSlotReleased(ev.exBoardSlot);
		}
	}
}
