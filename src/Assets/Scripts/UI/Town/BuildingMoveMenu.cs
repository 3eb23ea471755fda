using UnityEngine;

public class BuildingMoveMenu : MonoBehaviour {
	public enum SelectType {
		Decide,
		Cancel,
	}
	[SerializeField]
	private GameObject buttons;
	[SerializeField]
	private GameObject constructButtons;
	[SerializeField]
	private GameObject moveButtons;
	[SerializeField]
	private GameObject constructBackKeyButton;
	[SerializeField]
	private GameObject moveBackKeyButton;

	[SerializeField]
	private UIButton decisionButton;

	// 現在選択されている建物
	private Building targetBuilding;

	public SelectType selectType = SelectType.Cancel;

	private void LateUpdate()
	{
		if(null == targetBuilding)
			return;

		// メソッド呼び出し間隔が狭いのでここでselectTypeリセット
		selectType = SelectType.Cancel;

		// 決定可・不可のボタン切り替え
		{
			if(decisionButton.isEnabled != Singleton<TownManager>.I.IsEnablePlacement(this.targetBuilding)) {
				bool isEnabled = Singleton<TownManager>.I.IsEnablePlacement(this.targetBuilding);
				decisionButton.collider.enabled = isEnabled;
				decisionButton.isEnabled = isEnabled;
			}
		}

		// 拡大率を常に一定に
		{
			TownCamera town = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
			var camPos      = town.GetCurrentModePolar();
			if(TownCamera.kMaxDistance / 2f < camPos.d) {
				var scale       = TownCamera.kMaxDistance / 2f / camPos.d;
				buttons.transform.localScale 
					= new Vector3(scale, scale);
			} else {
				buttons.transform.localScale = Vector3.one;
			}
		}

		// 座標を上に
		{
			var pos        = this.targetBuilding.transform.position;
			var pivAdjustX = this.targetBuilding.GridX * 2 * 0.5f;
			var pivAdjustZ = this.targetBuilding.GridX * 2 * 0.5f;
			var worldPos	= pos; 
			worldPos.x += pivAdjustX;
			worldPos.y += 2 * 2;
			worldPos.z += pivAdjustZ;
			Vector3 screenPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
			screenPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(screenPos);
			screenPos.z = 0f;
			buttons.transform.position = screenPos;
		}

	}

	public void Open(Building build)
	{
		this.targetBuilding = build;
		this.gameObject.SetActive(true);

		this.buttons.SetActive(true);

		if (build.MoveStateMode == Building.MoveMode.BuildingMove)
		{
			this.constructButtons.SetActive(false);
			this.moveButtons.SetActive(true);
			this.constructBackKeyButton.SetActive(false);
			this.moveBackKeyButton.SetActive(true);
		}
		else
		{
			this.constructButtons.SetActive(true);
			this.moveButtons.SetActive(false);
			this.constructBackKeyButton.SetActive(true);
			this.moveBackKeyButton.SetActive(false);
		}
	}

	public void Close()
	{
		this.targetBuilding = null;
		this.gameObject.SetActive(false);
	}

	private void OnClickCancel()
	{
		if(this.targetBuilding.MoveStateMode == Building.MoveMode.StorageMove) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CANCEL_BUILDING), (result) => {
				if (result == Dialog.Result.Yes) {
					// 保管箱状態で建設カーソル中にキャンセルした場合は保管箱ごと削除する
					selectType = SelectType.Cancel;
					Singleton<TownManager>.I.DestroyBuilding(this.targetBuilding);
					this.Close();
				}
			}, false);
		}else {
			selectType = SelectType.Cancel;
			this.targetBuilding.OnMovingEnd();
			this.Close();
		}
	}

	private void OnClickDecide()
	{
		// 水晶不足時にチェック
		BuildingModel.BuildingInfo info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find( o => o.bLevel == targetBuilding.Level);
		if (info.crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), (result) => {
				if (result == Dialog.Result.Yes) {
					GameObject purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
					purchaseObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					purchaseObj.transform.localScale = Vector3.one;
					purchaseObj.transform.localPosition = Vector3.zero;
					UI_Purchase purchase = purchaseObj.GetComponent<UI_Purchase>();
					purchase.m_OnClose = (bool bPurchased) => {
						Destroy(purchase.gameObject);
					};
				}
			}, false);
			return;
		}

		if (targetBuilding.MoveStateMode != Building.MoveMode.StorageMove && Singleton<TownManager>.I.GetDefaultUseCarpenterNum(info) >= 1 && !Singleton<TownManager>.I.CheckCarpentersFree())
			return;

		//建材不足時にチェック
		if(targetBuilding.MoveStateMode != Building.MoveMode.StorageMove && !Singleton<TownManager>.I.CheckBuildingMaterial(targetBuilding.Data, targetBuilding.Level))
			return;

		selectType = SelectType.Decide;

		this.targetBuilding.OnMovingEnd();

		this.Close();
	}
}
