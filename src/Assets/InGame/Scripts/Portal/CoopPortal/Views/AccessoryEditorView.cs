/*
 * Accessory editing screen for one unit inside the coop portal. Setup creates a
 * UI_AccessoryEquipList under the UI camera and keeps it hidden. Show activates it, attaches the
 * player model and registers for out-game scene changes; PreHide and OnDestroy remove that
 * registration. When the list closes or asks to switch weapons, the chosen accessory ids go to the
 * controllers as an UpdateUnitAccessoryViewEvent, and the result goes out through the callbacks
 * given to AddListener. A pending scene change is held until that update finishes, then released.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using CoopPortal;



namespace CoopPortal{

	/// <summary>
	/// アクセサリエディター画面.
	/// </summary>
	public class AccessoryEditorView : MonoBehaviour, IView{
		public const string AssetPath = "UI/Prefabs/Coop/AccessoryEditorView";
		/// <summary>
		/// ビューマネージャー.
		/// </summary>
		ViewManager m_Manager;
		/// <summary>
		/// アクセサリーリストUI.
		/// </summary>
		UI_AccessoryEquipList m_AccessoryEditList;
		/// <summary>
		/// シーン遷移イベント.
		/// </summary>
		SceneChangeListener.OnComplete m_OnChangeSceneHookAction;

		/// <summary>
		/// 画面終了イベント.
		/// </summary>
		Action<bool, ulong> m_OnClose;
		/// <summary>
		/// 画面停止時イベント.
		/// </summary>
		Action m_OnSuspend;

		/// <summary>
		/// Sets the view manager.
		/// </summary>
		/// <param name="viewManager">View manager.</param>
		public void SetViewManager(ViewManager viewManager){
			m_Manager = viewManager;
		}

		/// <summary>
		/// ビューイベントを受取る
		/// </summary>
		public void RecvModelEvent(ModelEventBase evBase){
		}

		public void AddListener(Action<bool, ulong> onClose, Action onSuspend) {
			// Each call replaces the earlier callbacks rather than adding to them.
			m_OnClose = onClose;
			m_OnSuspend = onSuspend;
		}


		public void Setup(global::UnitModel.Param unit, Camera playerCamera, int accessoryIndex){
			m_AccessoryEditList = UI_AccessoryEquipList.Create(Singleton<UIManager>.I.UICamera.transform, null);
			// Callbacks are wired before the list's Setup, and they capture unit so a later weapon
			// switch can write the accessory ids back into it.
			SetCallback(unit);
			m_AccessoryEditList.m_CameraPlayer = playerCamera;
			m_AccessoryEditList.Setup(unit, accessoryIndex);

			//アクセサリ編集リストはModel情報なので一旦非表示
			m_AccessoryEditList.gameObject.SetActive(false);
		}

		/// <summary>
		/// Show the specified player.
		/// </summary>
		/// <param name="player">Player.</param>
		public void Show(Player player){
			m_AccessoryEditList.gameObject.SetActive(true);
			m_AccessoryEditList.SetModelParent(player, WeaponEditorView.ModelPosition);
			m_AccessoryEditList.Resume();
			// Registered only while shown, so a scene change during that time first cancels this
			// screen through OnOutGameChangeScene.
			m_Manager.SceneChangeListener.Add(OnOutGameChangeScene);
		}

		/// <summary>
		/// Prehides this instance.
		/// </summary>
		public void PreHide(){
			m_Manager.SceneChangeListener.Remove(OnOutGameChangeScene);
		}

		/// <summary>
		/// Hide this instance.
		/// </summary>
		public void Hide(){
			m_AccessoryEditList.gameObject.SetActive(false);
		}

		/// <summary>
		/// コールバック設定.
		/// </summary>
		void SetCallback(global::UnitModel.Param unit){
			m_AccessoryEditList.m_OnClose = OnCloseAccessoryEdit;
			m_AccessoryEditList.m_OnUpdateAccessory = (accessories =>	OnUpdateWeaponForSwitchWeapon(accessories, unit));
			m_AccessoryEditList.m_OnSwitchWeapon = OnSwitchWeapon;
		}
		
		/// <summary>
		/// 破棄時イベント.
		/// </summary>
		void OnDestroy() {
			if (m_AccessoryEditList != null) {
				Destroy(m_AccessoryEditList.gameObject);
			}
			if (m_OnChangeSceneHookAction != null) {
				// A scene change still waiting on the update is released here so it is not left
				// pending when the view is destroyed.
				m_OnChangeSceneHookAction();
				m_OnChangeSceneHookAction = null;
			}
			m_Manager.SceneChangeListener.Remove(OnOutGameChangeScene);
		}
		
		/// <summary>
		/// アクセサリー編集を閉じた時の処理
		/// </summary>
		/// <param name="accessories">accessories</param>
		void OnCloseAccessoryEdit(List<global::AccessoryModel.Param> accessories) {
			// The frontal collider stays on from here until OnCompleteUpdateModel, while the
			// update event is in flight.
			m_Manager.SetFrontalCollider(true);
			UpdateModel(accessories, OnCompleteUpdateModel);
		}
		
		/// <summary>
		/// モデルデータを更新した時の処理
		/// </summary>
		/// <remarks>
		/// タイトルへ戻るなどで既に存在しないモデルの可能性を考慮して、nullチェックを行うこと
		/// </remarks>
		void OnCompleteUpdateModel(bool isSuccess, ulong ucid) {
			m_Manager.SetFrontalCollider(false);
			// A held scene change is released at most once, before the close callback runs.
			if (m_OnChangeSceneHookAction != null) {
				m_OnChangeSceneHookAction();
				m_OnChangeSceneHookAction = null;
			}
			Util.SafeInvoke(m_OnClose, isSuccess, ucid);
		}

		/// <summary>
		/// モデル情報の更新を行う.
		/// </summary>
		/// <param name="accessories">アクセサリー装備情報</param>
		/// <param name="onComplete">完了コールバック</param>
		void UpdateModel(List<global::AccessoryModel.Param> accessories, Action<bool, ulong> onComplete) {
			// The third argument tells the controller whether a scene change is waiting on this
			// update.
			m_Manager.SendViewEvent(new UpdateUnitAccessoryViewEvent(
				m_AccessoryEditList.UcId, 
				accessories.Select(a => a.uaId).ToArray(),  
				m_OnChangeSceneHookAction != null,
				onComplete),
			                        ControllerFilter.CoopType); //モデル更新後に自動で呼び出される複製処理は行いたくないのでCoopModeの場合を外す
		}
		
		void OnSwitchWeapon() {
			Util.SafeInvoke(m_OnSuspend);
		}

		/// <summary>
		/// 武器入れ替え用のコールバック.
		/// </summary>
		/// <param name="accessories">アクセサリー配列</param>
		/// <param name="unit">ユニット.</param>
		void OnUpdateWeaponForSwitchWeapon(List<global::AccessoryModel.Param> accessories, global::UnitModel.Param unit) {
			m_Manager.SetFrontalCollider(true);
			UpdateModel(accessories, (success, ucid) => {
				m_Manager.SetFrontalCollider(false);
				if (!success) {
					// On failure the close callback gets the failed result and no weapon switch
					// follows.
					Util.SafeInvoke(m_OnClose, success, ucid);
				} else {
					//念の為Index指定の設定で代入しているが、
					//順番が違ってもIndex番の場所にはしっかり格納されるかを気にして書いています
					int count = Util.Size(accessories);
					// Slots past the list length get "0": two accessories fill uaId and uaId2 and
					// set uaId3 to uaId5 to "0". Entries beyond the fifth are not copied.
					unit.uaId  = count < 1 ? "0" : accessories[0].uaId;
					unit.uaId2 = count < 2 ? "0" : accessories[1].uaId;
					unit.uaId3 = count < 3 ? "0" : accessories[2].uaId;
					unit.uaId4 = count < 4 ? "0" : accessories[3].uaId;
					unit.uaId5 = count < 5 ? "0" : accessories[4].uaId;
					unit.RefreshAccessoriesCache(accessories);
					OnSwitchWeapon();
				}
			});
		}

		/// <summary>
		/// OutGameシーン切り替え時のイベント.
		/// </summary>
		/// <param name="onComplete">On complete.</param>
		void OnOutGameChangeScene(SceneChangeListener.OnComplete onComplete) {
			// With no list there is nothing to cancel, so the scene change goes on at once.
			if (m_AccessoryEditList == null) {
				if (onComplete != null) {
					onComplete();
				}
				return;
			}
			// The callback is kept until the model update completes or the view is destroyed.
			m_OnChangeSceneHookAction = onComplete;
			m_AccessoryEditList.CancelEvent(true);	//この画面を戻る
		}
	}
}
