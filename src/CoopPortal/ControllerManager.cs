/*
 * Queues events raised by views and hands them, one per frame, to the controllers this component
 * creates and owns. OnRecvViewEvent only enqueues the event and raises the frontal collider.
 * Update dequeues the oldest request only when no controller reports busy, then ExecuteViewEvent
 * passes it to every controller whose CanRecive accepts the filter. SetManager has to run before
 * controllers are created, because CreateController hands m_ModelManager to each new controller.
 * Every SetFrontalCollider call uses the collider that StartPortal creates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CoopPortal {
	public class ControllerManager : MonoBehaviour {
       
		private ModelManager				m_ModelManager;
		private PortalFrontalCollider		m_FrontalCollider;
		/// <summary>
		/// Add returns false for an instance already in the set, and CreateController uses that to
		/// discard the new controller.
		/// </summary>
		private HashSet<ControllerBase>		m_ControllerSet = new HashSet<ControllerBase>();
		/// <summary>
		/// FIFO of pending events; Update removes at most one per frame.
		/// </summary>
		private Queue<EventRequest>			m_ViewEventQueue = new Queue<EventRequest>();

		/// <summary>
		/// ViewEventのQueueに溜める構造体
		/// </summary>
		private struct EventRequest {
			public ViewEventBase		ev;
			public ControllerFilter		filter;

			public EventRequest(ViewEventBase ev, ControllerFilter filter) {
				this.ev		= ev;
				this.filter	= filter;
			}
		}

		/// <summary>
		/// 初回時内部で使う初期化処理
		/// ModleManager作成前に行う
		/// </summary>
		public void SetManager(ModelManager modelMng) {
			m_ModelManager = modelMng;
		}

		/// <summary>
		/// タッチ予約を一時期的に無効にする
		/// 主にController間を遷移時にボタン連打対策で使う
		/// </summary>
		public void SetFrontalCollider(bool isActive) {
			m_FrontalCollider.SetActive(isActive);
		}

		/// <summary>
		/// 控室生成後に行う初期化処理
		/// ＝＞外部へ初期化準備OKを伝えることが可能
		/// </summary>
		public void StartPortal(Action<bool> onCompleteStartPortal) {
			m_FrontalCollider = PortalFrontalCollider.Create();
			var portalController = CreateController<PortalController>();
			portalController.SetStartPortalCallback(onCompleteStartPortal);
			CreateController<EquipController>();
            CreateController<Coop4EquipController>();
            CreateController<Coop2EquipController>();
			CreateController<RoomController>();
		}

		/// <summary>
		/// ViewからのEventInterface
		/// 受け取った情報を各Controllerへ伝達する
		///  - Event情報, 伝達する前にすでにIdleかどうか
		///  - 伝達対象先のフィルター
		/// </summary>
		public void OnRecvViewEvent(ViewEventBase ev, ControllerFilter filetr = ControllerFilter.All) {
			m_ViewEventQueue.Enqueue(new EventRequest(ev, filetr));
			//一時的にViewEventのQueueに入れた段階でView側の操作は無効に
			SetFrontalCollider(isActive: true);
		}

		/// <summary>
		/// Updateで1フレームずつ確認して処理を行う
		/// </summary>
		private void Update() {
			this.UpdateFrontalCollider();
			this.DebugUpdate();

			if(m_ViewEventQueue.Count <= 0) {
				return;
			}
			//リクエストが存在する場合は全ての処理が終わるまで待機する
			if(this.IsIdle() == false) {
				return;
			}

			// Reached only when every controller is idle, so an event waiting behind a busy
			// controller stays at the head of the queue.
			var request = m_ViewEventQueue.Dequeue();
			this.ExecuteViewEvent(request);
		}

		private void ExecuteViewEvent(EventRequest request) {
			this.SaveDebugEventList(request.ev);
			//Viewからの処理をControllerに通知する
			foreach (var controller in m_ControllerSet) {
				if (controller.CanRecive(request.filter)) {
					controller.OnRecvViewEvent(request.ev);
				}
			}
		}

		private void UpdateFrontalCollider() {
			// An empty queue turns the collider off each frame, which undoes the activation made
			// in OnRecvViewEvent once the last event has been dispatched.
			if (m_ViewEventQueue.Count <= 0) {
				SetFrontalCollider(isActive: false);
				return;
			}

			// Exact type match: a SendPlayerMoveViewEvent at the head leaves touch enabled, while
			// any other event at the head, including a subclass of it, blocks touch until it is
			// dispatched.
			if (m_ViewEventQueue.Peek().ev.GetType() == typeof(SendPlayerMoveViewEvent)) {
				SetFrontalCollider(isActive: false);
				return;
			}

			SetFrontalCollider(isActive: true);
		}

		private bool IsIdle() {
			//まずControllerがIdle状態であることを確認する
			foreach (var controller in m_ControllerSet) {
				// One busy controller is enough to hold back the whole queue.
				if (controller.IsBusy()) {
					return false;
				}
			}

			return true;
		}

		public T CreateController<T>() where T : ControllerBase {
			// GameObject作成
			GameObject go = new GameObject(typeof(T).ToString());
			// Each controller gets its own child GameObject named after its type, so OnDestroy can
			// remove them all through the set.
			go.transform.SetParent(transform, false);
			// Controllerコンポーネント取得・設定
			T controller	= go.AddComponent<T>();
			controller.SetManager(this, m_ModelManager);

			// 重複した場合は削除
			if (!m_ControllerSet.Add(controller)) {
				// On a duplicate the new GameObject is destroyed and the caller receives null
				// instead of a controller.
				Destroy(controller.gameObject);
				return null;
			}

			return controller;
		}

		private void OnDestroy() {
			if (m_FrontalCollider != null) {
				m_FrontalCollider.Destroy();
			}

			// Controllerの削除
			foreach (var controller in m_ControllerSet) {
				Destroy(controller.gameObject);
			}
			// Cleared after destroying so the set holds no references to destroyed components.
			m_ControllerSet.Clear();
		}

		//=========================================================================================
		// 各洞窟Controller用の公開メソッド
		//=========================================================================================

		/// <summary>ルームに入っているか</summary>
		public bool IsJoinRoom() {
			// Returns false instead of throwing while the model manager or portal model does not
			// exist yet.
			if (m_ModelManager == null) {
				return false;
			}

			if(m_ModelManager.Portal == null) {
				return false;
			}

			return m_ModelManager.Portal.CurrentStateId == CoopStateId.JoinRoom;
		}

		/// <summary>招待コードを送信しているか</summary>
		public bool HasInviteCode() {
			if (m_ModelManager == null) {
				return false;
			}

			if(m_ModelManager.Portal == null) {
				return false;
			}

			return m_ModelManager.Portal.HasInviteCode;
		}

		//=========================================================================================
		// デバッグメソッド
		//=========================================================================================

		private void DebugUpdate() {

		}

		private void SaveDebugEventList(ViewEventBase ev) {
			
		}
	}
}
