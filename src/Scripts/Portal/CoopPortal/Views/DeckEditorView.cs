/*
 * Deck editing screen stacked inside the coop portal. Show asks the controllers for a deck edit,
 * and the model answers with ChangeDeckLock: unlocked builds the unit edit list and menu, locked
 * closes the modal. Soul board, weapon and accessory editors open as further modals, and their
 * close callbacks are held until this view resumes. Weapon changes reload models asynchronously,
 * and a pending-reload counter plus a resume flag decide when the weapon-edit callback may run. A
 * failed deck edit leaves the room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CoopPortal;

namespace CoopPortal {

/// <summary>
/// デッキ編集画面.
/// </summary>
public class DeckEditorView : StackableViewBase{
	public const string AssetPath = "UI/Prefabs/Coop/DeckEditorView";
	const string UnitEditListAssetPath = "UI/Prefabs/UI_UnitEditList";
	/// <summary>
	/// ユニットリストUI.
	/// </summary>
	UI_UnitEditList m_UnitEditList;
	/// <summary>
	/// ユニットメニューUI.
	/// </summary>
	UI_UnitMenu m_UnitMenu;
	/// <summary>
	/// シーン遷移イベント.
	/// </summary>
	SceneChangeListener.OnComplete m_OnChangeSceneHookAction;
	/// <summary>
	/// 武器編集画面から戻る時のイベント.
	/// </summary>
	System.Action m_OnResumeFromWeaponEdit;
	/// <summary>
	/// ソウルボード編集画面から戻る時のイベント
	/// </summary>
	System.Action m_OnResumeFromSoulBorad;

	/// <summary>
	/// 武器切替リロード回数.
	/// </summary>
	int m_WeaponReloadCount = 0;
	/// <summary>
	/// 再開したか.
	/// </summary>
	bool m_IsResume;

	/// <summary>
	/// ソウルボード編集を開いているか.
	/// </summary>
	/// <value><c>true</c> if is open soul board; otherwise, <c>false</c>.</value>
	bool IsOpenSoulBorad { get{ return m_OnResumeFromSoulBorad != null;}}
	
	// VIEWイベント
	public override void RecvModelEvent(ModelEventBase evBase){
		switch(evBase.GetEventId()){
		case ModelEventId.ChangeUnitEquipWeapon:
			ChangeUnitEquipWeaponEvent ev = (ChangeUnitEquipWeaponEvent)evBase;
			// The old weapon model is unloaded and the new one loaded before the list is updated.
			ReloadWeapon(ev.Unit, ev.Weapon, ev.PrevWeapon);
			break;
		case ModelEventId.ChangeDeckLock:
			ChangeDeckLockEvent ch = (ChangeDeckLockEvent)evBase;
			if(!ch.IsLock) {
				Open(ch.UnitList, ch.IsInRoom, ch.IsCoop2p);
			} else {
				m_UIStacker.CloseModal(null);
			}
			break;
		case ModelEventId.InvokeMatchEvent:
			// The list is closed only when it exists and is active and enabled.
			if(m_UnitEditList != null && m_UnitEditList.isActiveAndEnabled){
				m_UnitEditList.Close(false);
			}
			break;
		}
	}

	public override IEnumerator Show(object param){
		m_Manager.SceneChangeListener.Add(OnOutGameChangeScene);
		m_UIStacker.CommonActivator.SetHeaderEnable(false);
		// The list is not built here; it is built when the model replies with an unlocked
		// ChangeDeckLock event.
		m_Manager.SendViewEvent(new RequestEditDeckViewEvent(),
		                        ControllerFilter.All);
		yield break;
	}

	public override IEnumerator Hide(){
		m_Manager.SceneChangeListener.Remove(OnOutGameChangeScene);
		m_UIStacker.CommonActivator.SetHeaderEnable(true);
		DestroyUnitEditList();

		if (m_UnitMenu != null) {
			Destroy(m_UnitMenu.gameObject);
		}
		yield break;
	}

	public override IEnumerator Resume(){
		m_UIStacker.CommonActivator.SetHeaderEnable(false);
		// The resume flag lets ResumeFromWeaponEdit run the stored callback now, or later when the
		// last pending reload finishes.
		m_IsResume = true;
		ResumeFromWeaponEdit();
		// The soul board callback runs once and is cleared, so a later resume does not call it
		// again.
		Util.SafeInvoke(m_OnResumeFromSoulBorad);
		m_OnResumeFromSoulBorad = null;
		yield break;
	}

	/// <summary>
	/// 画面表示
	/// </summary>
	/// <param name="unitList">ユニットリスト</param>
	/// <param name="isInRoom">ルーム内.</param>
	/// <param name="isInCoop2p">CO-OP2p.</param>
	void Open(UnitModelList unitList, bool isInRoom, bool isInCoop2p){
		m_UnitEditList = CreateUnitEditList();
		m_UnitMenu = UI_Util.CreateUI<UI_UnitMenu>(Singleton<UIManager>.I.UICamera.transform);
		m_UnitEditList.SetUnitMenu(m_UnitMenu);
		m_UnitMenu.gameObject.SetActive(false);
		m_UnitMenu.SetCloseEquipmentSet(isInCoop2p);

		m_UnitEditList.m_OpenSoulTree = OnOpenEnhanceTree;
		m_UnitEditList.m_OpenWeaponEdit = OnOpenWeaponEditList;
		m_UnitEditList.m_OnCompleteChangeCostume = ResumeCostumeChange;
		m_UnitEditList.m_OpenAccessoryEdit = OnOpenAccessoryEditList;
		m_UnitEditList.m_OnCompleteLoadEquipmentSet = LoadEquipmentSet;

		m_UnitEditList.Open(unitList.ParamList, isInRoom, OnCloseUnitEditList, false);
	}

	/// <summary>
	/// ユニット編集リストUI生成
	/// </summary>
	UI_UnitEditList CreateUnitEditList(){
		GameObject original = Resources.Load(UnitEditListAssetPath) as GameObject;
		GameObject temp = Instantiate(original) as GameObject;
		// The copy is set to unit scale and zero local position after being parented under the UI
		// camera.
		temp.transform.parent   = Singleton<UIManager>.I.UICamera.transform;
		temp.transform.localScale    = Vector3.one;
		temp.transform.localPosition = Vector3.zero;
		return temp.GetComponent<UI_UnitEditList>();
	}

	/// <summary>
	/// ユニットリスト削除
	/// </summary>
	void DestroyUnitEditList() {
		if (m_UnitEditList != null) {
			Destroy(m_UnitEditList.gameObject);
		}
	}

	/// <summary>
	/// ユニットリストを閉じた時
	/// </summary>
	/// <param name="based">ユニットデータ</param>
	/// <param name="units">ユニットリスト</param>
	void OnCloseUnitEditList(global::UnitModel.Param based, global::UnitModel.Param[] units) {
		// A held scene change is released before the completion event is sent.
		if (m_OnChangeSceneHookAction != null) {
			m_OnChangeSceneHookAction();
			m_OnChangeSceneHookAction = null;
		}
		
		m_Manager.SendViewEvent(new CompleteEditDeckViewEvent(OnCompleteDeckEdit),
		                        ControllerFilter.All);
	}

	/// <summary>
	/// デッキ編集完了
	/// </summary>
	void OnCompleteDeckEdit(bool isSuccess) {
		if (isSuccess == false) {
			// A failed deck edit asks the controllers to leave the room and closes this modal.
			m_Manager.SendViewEvent(new RequestLeaveRoomEvent(), ControllerFilter.All);
			m_UIStacker.CloseModal(null);
		}
	}

	/// <summary>
	/// OutGameシーン切り替え時のイベント
	/// </summary>
	/// <param name="onComplete">完了コールバック</param>
	void OnOutGameChangeScene(SceneChangeListener.OnComplete onComplete) {
		if (m_UnitEditList != null) {
			// The callback is held until OnCloseUnitEditList releases it; without a list the scene
			// change goes on at once.
			m_OnChangeSceneHookAction = onComplete;
			m_UnitEditList.OnCancelEvent(true);	//このUIを戻る
		} else {
			if (onComplete != null) onComplete();
		}
	}

	/// <summary>
	/// ソウルツリー編集画面を開く
	/// </summary>
	/// <param name="unit">ユニット</param>
	/// <param name="onClose">画面を閉じたとき(戻る時も含む)のコールバック</param>
	void OnOpenEnhanceTree(global::UnitModel.Param unit, System.Action onClose) {
		m_OnResumeFromSoulBorad = onClose;
		m_UIStacker.OpenModal<UnitSoulBoradView>("UI/Prefabs/Coop/UnitSoulBoradView", unit.UcId, null);
	}

	/// <summary>
	/// Opens the weapon edit list.
	/// </summary>
	/// <param name="unit">指定ユニット</param>
	/// <param name="onClose">Action.</param>
	void OnOpenWeaponEditList(global::UnitModel.Param unit, System.Action onClose){
		m_OnResumeFromWeaponEdit = onClose;
		m_UIStacker.OpenModal<UnitEquipmentEditorView>("UI/Prefabs/Coop/UnitEquipmentEditorView", 
			new UnitEquipmentEditorView.Argument
		{
			ucid = unit.UcId,
			onClose = isSuccess =>
			{
				if (isSuccess == false)
				{
					m_UIStacker.CloseModal(null);
				}
			}
		}, null);
	}

	/// <summary>
	/// アクセサリー編集画面を開く.
	/// </summary>
	/// <param name="unit">ユニット.</param>
	/// <param name="onClose">On close.</param>
	/// <param name="index">編集index.</param>
	void OnOpenAccessoryEditList(global::UnitModel.Param unit, System.Action onClose, int index){
		// Accessory editing shares the weapon-edit resume slot, so opening either one again before
		// a resume replaces the stored callback.
		m_OnResumeFromWeaponEdit = onClose;

		// Index 0 selects EditType.WEAPON and any other index selects ACCESSORY1, so index 3 also
		// gives ACCESSORY1.
		m_UIStacker.OpenModal<UnitEquipmentEditorView>(
			"UI/Prefabs/Coop/UnitEquipmentEditorView",
			new UnitEquipmentEditorView.Argument
			{
				ucid = unit.UcId,
				editType = index == 0
					? UnitEquipmentEditorView.EditType.WEAPON
					: UnitEquipmentEditorView.EditType.ACCESSORY1,
				onClose = isSuccess =>
				{
					if (isSuccess == false)
					{
						m_UIStacker.CloseModal(null);
					}
				}
			}, null);
	}
	
	/// <summary>
	/// 武器編集への改装.
	/// </summary>
	void ResumeFromWeaponEdit()
	{
		// Runs only after a resume and once no reloads are pending. A resume during one reload
		// sees a count of 1 and waits; when that reload finishes, the count drops to 0 and this
		// call runs the callback.
		if (m_WeaponReloadCount <= 0 && m_IsResume)
		{
			Util.SafeInvoke(m_OnResumeFromWeaponEdit);
			m_OnResumeFromWeaponEdit = null;
			m_IsResume = false;
			m_WeaponReloadCount = 0;
		}
	}

	void ResumeCostumeChange(){
		m_Manager.SendViewEvent(new CompleteChangeCostumeViewEvent(null),
			ControllerFilter.All);
	}

	/// <summary>
	/// ユニット編成のロード終了
	/// </summary>
	/// <param name="unit">Unit.</param>
	void LoadEquipmentSet(global::UnitModel.Param unit){
		m_Manager.SendViewEvent(new CompleteEquipmentSetLoadEvent(unit.UcId),
			ControllerFilter.All);
	}

	/// <summary>
	/// 武器リロード
	/// </summary>
	void ReloadWeapon(UnitModel unit, WeaponModel weapon, WeaponModel prevWeapon) {
		StartCoroutine(_ReloadWeapon(unit, weapon, prevWeapon));
	}

	/// <summary>
	/// 武器リロードルーチン.
	/// </summary>
	/// <returns>The weapon.</returns>
	/// <param name="unit">ユニット.</param>
	/// <param name="weapon">武器.</param>
	IEnumerator _ReloadWeapon(UnitModel unit, WeaponModel weapon, WeaponModel prevWeapon) {
		// Counting the reload before the first yield keeps ResumeFromWeaponEdit from firing while
		// this load is pending.
		++m_WeaponReloadCount;
		{ // 前の武器のアンロード
			List<string> paths = new List<string>();
			// A double sword has a second model path, built with the true flag, so both paths are
			// unloaded.
			paths.Add(global::WeaponModel.GetModelPath(prevWeapon.Param.appearanceId, false));
			if (prevWeapon.WeaponType == Refer.WeaponType.DoubleSword) {
				paths.Add(global::WeaponModel.GetModelPath(prevWeapon.Param.appearanceId, true));
			}
			Singleton<ResourceManager>.I.Unload(paths, this);
		}
		List<string> path = new List<string>();
		path.Add(global::WeaponModel.GetModelPath(weapon.Param.appearanceId, false));
		if( weapon.WeaponType == Refer.WeaponType.DoubleSword) {
			path.Add(global::WeaponModel.GetModelPath(weapon.Param.appearanceId, true));
		}
		AssetsModel assets = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (AssetsModel a) => { assets = a; }, true, false, true, false));
		if(assets.Error != App.Network.Error.None) {
			// ロードに失敗
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) => {
				if(sel == Dialog.Result.Yes) {
					// The count is lowered before retrying because ReloadWeapon starts a new
					// routine that raises it again, leaving one pending reload.
					--m_WeaponReloadCount;
					ReloadWeapon(unit, weapon, prevWeapon);
				} else {
					// 強制退出
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			yield break;
		}
		m_UnitEditList.SetupWeapon(unit.Param, weapon.Param);

		--m_WeaponReloadCount;
		// Runs the stored weapon-edit callback if the view has already resumed and this was the
		// last pending reload.
		ResumeFromWeaponEdit();

	}

	void OnDestroy() {
		if(Singleton<ResourceManager>.IsValid()) {
			// Releases everything held by this view and by CharacterManager as owners.
			Singleton<ResourceManager>.I.Unload(this);
			Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
		}
	}
}

}
