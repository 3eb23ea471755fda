/*
 * Drives a stack of Unity UI views. Each ViewBase caches its button table in Awake, dispatches
 * clicks by GameObject name and raises IViewEvents to its observers. ViewCoordinator creates views
 * and keeps each one in a list for later lookup and destruction. It pushes and pops views on a
 * stack, hiding the old top and showing the new one. While a view is on the stack, the coordinator
 * subscribes to it and forwards its events to its own observers, and it fans model events out to
 * every stacked view.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Network = App.Network;

namespace EquipmentSet {
	public interface IViewEvent {
	}

	public abstract class ViewBase : MonoBehaviour {
		protected class ButtonEvent {
			public string name;
			public Action action;
		}
		/// <summary>
		/// Filled once in Awake from GetButtonEvents, so a derived table must not depend on state
		/// set after Awake; m_buttonEventsNum holds the count Util.Size reports for it.
		/// </summary>
		private ButtonEvent[] m_buttonEvents;
		private int m_buttonEventsNum;

		private ViewCoordinator m_coordinator = null;
		protected ViewCoordinator Coordinator { // 直接の呼び出しは禁止
			get { return m_coordinator; }
		}
		/// <summary>
		/// ViewCoordinator.CreateUI calls this right after the view is created; until then
		/// Coordinator is null and Back cannot work.
		/// </summary>
		public void SetCoordinator( ViewCoordinator vc ) {
			m_coordinator = vc;
		}

		private List<IViewEventObserver> m_observers = new List<IViewEventObserver>();
		
		// 起動時にボタンイベントをキャッシュしておく
		private void Awake() {
			m_buttonEvents = GetButtonEvents();
			m_buttonEventsNum = Util.Size( m_buttonEvents );
		}

		public void Subscribe( IViewEventObserver subscriber ) {
			if ( m_observers.Contains( subscriber ) ) { return; }

			m_observers.Add( subscriber );
		}
		public void Unsubscribe( IViewEventObserver subscriber ) {
			if ( !m_observers.Contains( subscriber ) ) { return; }

			m_observers.Remove( subscriber );
		}

		protected void Raise( IViewEvent ev ) {
			var observers = m_observers.ToArray(); // コールバックの中でSubscribeやUnsubscribeが行われるとエラーになるので配列にコピーしている
			int num = Util.Size( observers );

			for ( int i = 0; i < num; ++i ) {
				observers[i].Raise( ev );
			}
		}

		// 表示する
		public virtual void Show( bool isProceed ) {
			// isProceed is true when ViewCoordinator.Next shows a view and false when Back
			// uncovers it again; the base ignores it and only toggles the GameObject.
			gameObject.SetActive( true );
		}

		// 非表示にする
		public virtual void Hide( bool isProceed ) {
			gameObject.SetActive( false );
		}

		// 戻る
		protected void Back() {
			Coordinator.Back();
		}

		/// <summary>
		/// An empty tag makes ViewCoordinator.PopToSameTag do nothing, so untagged views are always
		/// pushed on top of the stack.
		/// </summary>
		public virtual string GetTag() {
			return string.Empty;
		}

		public virtual void HandleModelEvent( ModelEvent ev ) {
			// 派生先でオーバーライド
		}
		
		protected virtual ButtonEvent[] GetButtonEvents() {
			// 派生先でオーバーライド
			return null;
		}

		private void OnButton( GameObject obj ) {
			// ボタンイベント
			string name = obj.name;
			for ( int i = 0; i < m_buttonEventsNum; ++i ) {
				if ( m_buttonEvents[i].name != name ) { continue; }
				Util.SafeInvoke( m_buttonEvents[i].action );
				return;
			}

			// どのボタンにもヒットしなかったら派生先のボタンイベントを呼ぶ
			OnAnyButton( name );
		}

		protected virtual void OnAnyButton( string name ) {
			// 派生先でオーバーライド
		}
	}

	public class ViewCoordinator : IViewEventObserver {
		// viewをスタックで管理する
		private class ViewData {
			public string tag;
			public ViewBase view = null;
		}

		private Transform m_viewBase = null;
		private List<ViewBase> m_viewList = new List<ViewBase>();
		private Stack<ViewData> m_viewStack = new Stack<ViewData>();

		private List<IViewEventObserver> m_observers = new List<IViewEventObserver>();

		/// <summary>
		/// Events raised by any subscribed view bubble up here and reach the coordinator's own
		/// observers.
		/// </summary>
		void IViewEventObserver.Raise( IViewEvent ev ) {
			// 受け取ったイベントをそのまま通知する
			int size = Util.Size( m_observers );
			for ( int i = 0; i < size; ++i ) {
				m_observers[i].Raise( ev );
			}
		}

		public void Initialize( Transform uiParent ) {
			m_viewBase = uiParent;
		}

		public Transform GetUIParent() {
			return m_viewBase.transform;
		}

		public ViewBase GetCurrentView() {
			return m_viewStack.Count <= 0 ? null : m_viewStack.Peek().view;
		}

		public void RaiseModelEvent( ModelEvent ev ) {
			if ( m_viewStack.Count == 0 ) { return; }

			// Stack.ToArray lists entries from top to bottom, so the visible view handles the
			// event first and covered views follow.
			var viewDataArr = m_viewStack.ToArray();
			int num = Util.Size( viewDataArr );
			for ( int i = 0; i < num; ++i ) {
				viewDataArr[i].view.HandleModelEvent( ev );
			}
		}

		// activeなUIを次のUIにする
		public void Next( ViewBase _view ) {
			var prevView = GetCurrentView();

			if ( prevView ) {
				prevView.Hide( true );
			}

			var tag = _view.GetTag();
			PopToSameTag( tag ); // 同じタグが登録されていた場合、下のビューまでスタックをポップさせる(最後に登録されたタグを保有するビューをアクティブにする)
			// Example: with A(tag "x"), B and C on the stack and C on top, pushing D tagged "x"
			// pops C, B and A, then pushes D. Popped views are unsubscribed, but apart from the
			// old top they are not hidden.
			_view.Subscribe( this );
			m_viewStack.Push( new ViewData{ tag = tag, view = _view } ); // Uiのスタックを管理するやつにPush
			_view.Show( true );
		}

		// activeなUIを消して一つ前のUIを表示する
		public void Back() {
			// With an empty stack nothing is popped; the view left on top, if any, is shown with
			// isProceed false.
			if ( m_viewStack.Count > 0 ) {
				var lastViewData = m_viewStack.Pop();
				var lastView = lastViewData.view;
				lastView.Unsubscribe( this ); // UI破棄される前にUnscribeさせておく
				lastView.Hide( false );
			}

			var backView = GetCurrentView();
			if ( backView ) {
				backView.Show( false );
			}
		}

		public T CreateUI<T>( Transform parent ) where T : ViewBase {
			return CreateUI<T>( parent, Defines.GetUIPrefabPath( typeof( T ).Name ) );
		}

		public T CreateUI<T>( Transform parent, string uiPrefabPath ) where T : ViewBase {
			var view = UI_Util.CreateUI<T>( parent, uiPrefabPath );
			view.SetCoordinator( this );
			AddToList( view );

			return view; 
		}
		
		private void AddToList( ViewBase view ) {
			if ( m_viewList.Contains( view ) ) { return; } // 2度目の登録を防ぐ

			m_viewList.Add( view );
		}

		public void Subscribe( IViewEventObserver observer ) {
			if ( m_observers.Contains( observer ) ) { return; } // 2度目の登録を防ぐ
			m_observers.Add( observer );
		}

		public void Unsubscribe( IViewEventObserver observer ) {
			m_observers.Remove( observer );
		}

		/// <summary>
		/// Clears the stack without unsubscribing, then destroys every view CreateUI made, so
		/// GetView and GetCurrentView return null afterwards.
		/// </summary>
		public void DestroyAll() {
			m_viewStack.Clear();
			int size = Util.Size( m_viewList );
			for ( int i = 0; i < size; ++i ) {
				UnityEngine.Object.Destroy( m_viewList[i].gameObject );
			}
			m_viewList.Clear();
			m_viewBase = null;
		}

		// 受け取ったtagのviewが見つかるまでポップしてtagファインダーから破棄する(powerpointのバックする時のように)
		// tagが空白の場合は何もせずreturn
		private void PopToSameTag( string tag ) {
			if ( string.IsNullOrEmpty( tag ) ) { return; }

			// ポップ前にtagが見つからなければこの処理を終了させる
			bool isExistTag = false;
			foreach ( var viewData in m_viewStack ) {
				if ( viewData.tag == tag ) {
					isExistTag = true;
					break;
				}
			}
			if ( !isExistTag ) { return; }

			// The tag was found above, so the loop stops at the topmost entry with that tag before
			// the stack can run empty.
			while ( true ) {
				var lastViewData = m_viewStack.Pop();
				lastViewData.view.Unsubscribe( this );
				if ( lastViewData.tag == tag ) {
					break;
				}
			}
		}

		/// <summary>
		/// Returns the earliest created view assignable to T, including derived types, or null if
		/// there is none.
		/// </summary>
		public T GetView<T>() where T : ViewBase {
			int size = Util.Size( m_viewList );
			for ( int i = 0; i < size; ++i ) {
				var target = m_viewList[i] as T;
				if ( target != null ) {
					return target;
				}
			}
			return null;
		}
	}
}
