using UnityEngine;

public class BuildingSkipMenu : MonoBehaviour {

	[SerializeField]
	private GameObject dialogObject;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel msgLabel;
	[SerializeField]
	private UIButton actionButton;
	[SerializeField]
	private UIButton closeButton;
	[SerializeField]
	private UILabel cristalValueLabel;

	private bool bOpen;

	private int cristalNum;

	// 現在選択されている建物
	private Building targetBuilding;

	private System.Action<bool, int> completeCallback;

	private bool bOpenDialog = false;

	void Start()
	{

	}

	void Update()
	{
		if (!bOpen)
			return;
		
		int needCristal = GetNeedCristal();
		if(0L >= GetConstructionRemainingTime().Ticks || 0 >= needCristal) {
			Close();
			return;
		}

		if(cristalNum != needCristal) {
			UpdateInfo();
		}
	}

	// 開く
	public void Open(Building target, System.Action<bool, int> onComplete = null)
	{
		if(null == target) {
			throw new System.Exception();
		}

		targetBuilding = target;
		completeCallback = onComplete;

		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SKIP_COMPLETE);

		UpdateInfo();

		actionButton.collider.enabled = actionButton.isEnabled = true;
		closeButton.collider.enabled = closeButton.isEnabled = true;

		// 表示ONにすることで各イベントハンドラをこの内部で扱う。
		gameObject.SetActive(true);
		bOpen = true;

		// ポップアップスケールアニメーション
		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear,
			"oncomplete", (System.Action)(() => {
				UIPanel[] panels = dialogObject.GetComponentsInChildren<UIPanel>();
				foreach (UIPanel p in panels) {
					p.Refresh();
				}
		})));

	}

	// 閉じる
	public void Close()
	{
		if (!bOpen)
			return;

		if(bOpenDialog)
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);

		bOpenDialog = false;
		bOpen = false;
		gameObject.SetActive(false);

		if (null != completeCallback)
		    completeCallback(false, 0);
		
		completeCallback = null;
	}

	// 工事残り時間を返す関数
	private System.TimeSpan GetConstructionRemainingTime()
	{
		if(null == targetBuilding)
			return System.TimeSpan.Zero;

		if (null == targetBuilding.Info) {
			//取得できない
			return System.TimeSpan.Zero;
		}

		if (string.IsNullOrEmpty(targetBuilding.Info.buildRestTime)) {
			//残り時間がない
			return System.TimeSpan.Zero;
		}

		// 工事残り時間
		var restTime = System.TimeSpan.Parse(targetBuilding.Info.buildRestTime);
		// 現在の時刻
		var now = System.DateTime.Now;
		// 工事開始からの経過時刻
		var passed = new System.TimeSpan(now.Ticks - targetBuilding.ConstructStartTime.Ticks);
		var span = restTime - passed;

		return span;
	}

	public int GetNeedCristal()
	{
		if (null == targetBuilding)
			return 0;
		
		// 切り上げ
		return (int)System.Math.Ceiling(this.GetConstructionRemainingTime().TotalSeconds 
			/ Singleton<GlobalDataManager>.I.townMaster.skipCrystalPerSecond);
	}

	// ポップアップ内情報を更新
	private void UpdateInfo()
	{
		cristalNum = GetNeedCristal();

		cristalValueLabel.text = cristalNum.ToString();

		msgLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SKIP_COMPLETE_MSG), cristalNum);

		actionButton.collider.enabled = actionButton.isEnabled = cristalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
	}

	// アクションボタン
	void OnClickAction()
	{
		if (!bOpen)
			return;

		bOpenDialog = true;

		string buildinName = targetBuilding.Data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + targetBuilding.Info.bLevel.ToString() + ")";
		string message2 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CONSTRUCT_CRYSTAL_SKIP), buildinName, GetNeedCristal());

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message2, (r) => {
			bOpenDialog = false;

			if (r == Dialog.Result.Yes) {
				//水晶が足りるか確認
				if (GetNeedCristal() > Singleton<GlobalDataManager>.I.m_Player.status.crystal) {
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
				} else {
					this.gameObject.SetActive(false);

					if (null != completeCallback)
						completeCallback(true, GetNeedCristal());
				}
			}
		}, false);
	}

	void OnClickClose()
	{
		if (!bOpen)
			return;

		Close();
		return;
	}

}
