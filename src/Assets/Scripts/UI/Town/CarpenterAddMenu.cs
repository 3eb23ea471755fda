using UnityEngine;

public class CarpenterAddMenu : MonoBehaviour {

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


	void Start()
	{
	}

	void Update()
	{
	}

	// 開く
	public void Open()
	{
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ADD_CARPENTER);

		actionButton.collider.enabled = actionButton.isEnabled = true;
		closeButton.collider.enabled = closeButton.isEnabled = true;

		// 表示ONにすることで各イベントハンドラをこの内部で扱う。
		gameObject.SetActive(true);

		UpdateInfo();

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
		dialogObject.transform.localScale = Vector3.one;

		// 表示OFF
		gameObject.SetActive(false);

		bOpen = false;
	}

	public int GetNeedCristal()
	{
		return Singleton<GlobalDataManager>.I.m_Player.town.crystalForCarpenter;
	}

	// ポップアップ内情報を更新
	private void UpdateInfo()
	{
		cristalNum = GetNeedCristal();

		cristalValueLabel.text = cristalNum.ToString();

		msgLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ADD_CARPENTER_MSG), cristalNum);
	}

	// アクションボタン
	void OnClickAction()
	{
		if (!bOpen) {
			return;
		}

		//水晶が足りるか確認
		if(GetNeedCristal() > Singleton<GlobalDataManager>.I.m_Player.status.crystal) {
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

		string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CONSTRUCT_CRYSTAL_CARPENTER), GetNeedCristal());
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (result) => {
			if (result == Dialog.Result.Yes) {
				this.RequestAddCarpenter();
				return;
			}
		}, false);

	}

	private void RequestAddCarpenter()
	{
		actionButton.collider.enabled = actionButton.isEnabled = false;
		closeButton.collider.enabled = closeButton.isEnabled = false;

		Singleton<TownManager>.I.RequestAddCarpenter(() => {
			actionButton.collider.enabled = actionButton.isEnabled = true;
			closeButton.collider.enabled = closeButton.isEnabled = true;

			this.Close();
		});
	}

	void OnClickClose()
	{
		if (!bOpen) {
			return;
		}

		Close();
	}
}
