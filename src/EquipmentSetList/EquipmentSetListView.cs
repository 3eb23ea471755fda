/*
 * Shows equipment sets as pages in a wrapping scroll view, with one page dot per set, and raises
 * SetListViewEvents when the player confirms, closes or renames. Initialize builds a
 * SetContentsView per SetDataModel, subscribes it to its model and subscribes this view to it. A
 * page's EDIT_NAME event therefore comes back here and is re-raised with the current page index.
 * Centring a page updates m_currentPageIndex and the dots. Model events from the coordinator open
 * load or save confirmation views, which are pushed on the same coordinator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network = App.Network;

namespace EquipmentSet {
	public class SetListViewEvent : IViewEvent {
		public enum EventType {
			OK,
			CLOSE,
			EDIT_NAME,
		}

		/// <summary>
		/// Defaults to OK, so the ButtonOK handler only has to set the index.
		/// </summary>
		public EventType eventType = EventType.OK;
		public string text;
		public int index = 0;
	}

	public class SetListView :  ViewBase, IViewEventObserver {
		public enum ViewType {
			TOTAL,
			WEAPON,
			ACCESSORY,
			EX_BOARD
		}

		[SerializeField] private UIScrollView				m_scrollView		= null;
		[SerializeField] private UIWrapContent				m_wrapContent		= null;
		[SerializeField] private UICenterOnChild			m_centerOnChild		= null;
		[SerializeField] private UIGridCustom				m_gridForPage		= null;
		[SerializeField] private UISprite					m_spriteTitleBase	= null;
		[SerializeField] private UISprite					m_spriteWeaponIcon	= null;

		private SetContentsView[] m_contents = null;
		private PageDotComponent[] m_dots = null;
		/// <summary>
		/// Index into m_contents of the centred page; OnUpdateCenterItem changes it and ReOpenView
		/// resets it to 0.
		/// </summary>
		private int m_currentPageIndex = 0;
		private EditStringView m_editView = null;

		/// <summary>
		/// Only EDIT_NAME from a page is relayed, and its index comes from the centred page, not
		/// from the event.
		/// </summary>
		void IViewEventObserver.Raise( IViewEvent ev ) {
			var eventView = ( ev as SetContentsViewEvent );
			switch ( eventView.eventType ) {
				case SetContentsViewEvent.EventType.EDIT_NAME: {
					var nextEvent = new SetListViewEvent();
					nextEvent.eventType = SetListViewEvent.EventType.EDIT_NAME;
					nextEvent.index = m_currentPageIndex;
					nextEvent.text = eventView.text;
					Raise( nextEvent );
				}
				break;
			}
		}

		public void Initialize( List<SetDataModel> dataList ) {
			int dataNum = Util.Size( dataList );
			m_contents = new SetContentsView[dataNum];
			m_dots = new PageDotComponent[dataNum];

			for ( int i = 0; i < dataNum; ++i ) {
				var view = SetContentsView.Create( m_wrapContent.transform );
				// Pages get this view's coordinator, so they reach the same view stack.
				view.SetCoordinator( this.Coordinator );

				var setData = dataList[i];
				setData.Subscribe( view );
				view.Initialize( setData, true );
				view.SetEquipmentStatus( SetContentsView.EquipmentStatus.NONE );

				view.SetNameEditEnabled( true );
				view.SetNameVisible( true );

				m_contents[i] = view;
				m_contents[i].Subscribe( this );

				var pageDot = PageDotComponent.Create();
				pageDot.transform.SetParentAndReset( m_gridForPage.transform );
				// Only the first dot starts lit, matching m_currentPageIndex 0.
				pageDot.Set( i == 0 );
				m_dots[i] = pageDot;
			}

			m_gridForPage.enabled = false;
			m_gridForPage.Reposition();
			m_wrapContent.onUpdateCenterItem = OnUpdateCenterItem;
		}
		
		public void SetNameEditEnabled( bool isEnabled ) {
			int size = Util.Size( m_contents );
			for ( int i = 0; i < size; ++i ) {
				m_contents[i].SetNameEditEnabled( isEnabled );
			}
		}

		// 武器タイプをセットし、スプライトを反映させる
		public void SetWeaponIcon( Refer.WeaponType weaponType ) {
			m_spriteWeaponIcon.spriteName = WeaponModel.Param.GetSpriteElmName( weaponType );
		}

		public void ReOpenView() {
			m_currentPageIndex = 0;
			m_centerOnChild.CenterOnImmediate( m_contents[m_currentPageIndex].transform, true );
		}

		
		private void OnUpdateCenterItem( Transform tr ) {
			int dataNum = Util.Size( m_contents );
			// Finds which page the wrap content centred by comparing transforms; a transform that
			// is not one of the pages leaves the index and dots unchanged.
			int index = Array.FindIndex( m_contents, 0, dataNum, c => c.transform == tr );
			if ( index < 0 ) { return; }

			m_currentPageIndex = index;

			UpdatePageDots( index );
		}

		private void UpdatePageDots( int index ) {
			int dataNum = Util.Size( m_dots );
			for ( int i = 0; i < dataNum; ++i ) {
				m_dots[i].Set( i == index );
			}
		}

		public override void Show( bool isProceed ) {
			base.Show( isProceed );
			m_centerOnChild.CenterOnImmediate( m_contents[m_currentPageIndex].transform, true );
			int dataNum = Util.Size( m_contents );
			// 現在表示している画像とその認接の左右の画像をテクスチャを読み込み直してリフレッシュする
			m_contents[m_currentPageIndex].RefreshTextures();
			// Indices wrap around: with 3 pages and page 0 centred, pages 0, 1 and (0 - 1 + 3) % 3
			// = 2 are refreshed.
			m_contents[( m_currentPageIndex + 1 ) % dataNum].RefreshTextures();
			m_contents[( m_currentPageIndex - 1 + dataNum ) % dataNum].RefreshTextures();
		}

		/// <summary>
		/// Names must match the button GameObjects' names, because ViewBase.OnButton looks actions
		/// up by name.
		/// </summary>
		protected override ButtonEvent[] GetButtonEvents() {
			return new []{
				new ButtonEvent {
					name = "ButtonOK",
					action = () => {
						var data = new SetListViewEvent();
						data.index = m_currentPageIndex;
						Raise( data );
					}
				},

				new ButtonEvent {
					name = "ButtonClose",
					action = () => {
						var data = new SetListViewEvent();
						data.eventType = SetListViewEvent.EventType.CLOSE;
						Raise( data );
					}
				},

				new ButtonEvent {
					name = "ButtonChangeInfo",
					action = HandleButtonChangeInfo
				},

				new ButtonEvent {
					name = "RightArrow",
					action = () => CenterOn( ( m_currentPageIndex + 1 ) % Util.Size( m_contents ) )
				},

				new ButtonEvent {
					name = "LeftArrow",
					action = () => CenterOn( ( m_currentPageIndex - 1 + Util.Size( m_contents ) ) % Util.Size( m_contents ) )
				}
			};
		}

		/// <summary>
		/// The arrows wrap: on the last of 4 pages, RightArrow gives (3 + 1) % 4 = 0. An index
		/// outside m_contents is ignored here.
		/// </summary>
		private void CenterOn( int index ) {
			if ( !Util.Within( m_contents, index ) ) { return; } 

			m_centerOnChild.CenterOn( m_contents[index].transform );
		}

		/// <summary>
		/// Calls ChangeView on every page, not only the centred one.
		/// </summary>
		private void HandleButtonChangeInfo() {
			int size = Util.Size( m_contents );
			for ( int i = 0; i < size; ++i ) {
				m_contents[i].ChangeView();
			}
		}

		public override void HandleModelEvent( ModelEvent ev ) {
			if ( !gameObject.activeInHierarchy ) { return; } // 自分が表示されていなければ通知を受け取らない

			// The coordinator sends model events to every stacked view, so the active check keeps
			// a covered list from reacting.
			switch ( ev.eventType ) {
				case ModelEvent.EventType.FINISH_EDIT_NAME: {
					int size = Util.Size( m_contents );
					for ( int i = 0; i < size; ++i ) {
						m_contents[i].CloseEditNameView();
					}
				}
				break;

				case ModelEvent.EventType.LOAD_CONFIRM: {
					OpenLoadConfirmView( ev );
				}
				break;

				case ModelEvent.EventType.SAVE_CONFIRM: {
					OpenSaveConfirmView( ev );
				}
				break;
			}
		}

		private void OpenLoadConfirmView( ModelEvent ev ) {
			// The confirmation view is created and initialised only the first time; after that it
			// is taken from the coordinator's list, refreshed and pushed on top.
			var view = Coordinator.GetView<LoadConfirmView>();
			if ( view == null ) {
				view = Coordinator.CreateUI<LoadConfirmView>( Coordinator.GetUIParent() );
				view.Initialize( ev.currentSet, ev.targetSet );
			}

			view.RefreshView( ev.currentSet, ev.targetSet, ev.hasWeaponDifference );
			Coordinator.Next( view );
		}

		private void OpenSaveConfirmView( ModelEvent ev ) {
			var view = Coordinator.GetView<SaveConfirmView>();

			if ( view == null ) {
				view = Coordinator.CreateUI<SaveConfirmView>( Coordinator.GetUIParent());
				view.Initialize( ev.targetSet, ev.currentSet );
			}

			view.RefreshCurrentView( ev.targetSet );
			view.RefreshAfterView( ev.currentSet );

			Coordinator.Next( view );
		}

	}
}
