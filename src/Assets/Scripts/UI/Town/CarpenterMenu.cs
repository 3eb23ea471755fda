using UnityEngine;

public class CarpenterMenu : MonoBehaviour {
	[SerializeField]
	private GameObject carpenterObject;

	[SerializeField]
	private UIButton addCarpenterButton;

	[SerializeField]
	private UILabel carpenterValueLabel;

	[SerializeField]
	private CarpenterAddMenu carpenterAddMenu;

	// 開く
	public void Open()
	{
		this.gameObject.SetActive(true);
		this.carpenterAddMenu.gameObject.SetActive(false);

	}

	// 閉じる
	public void Close()
	{
		this.gameObject.SetActive(false);
		this.carpenterAddMenu.gameObject.SetActive(false);
	}

	public void ScreenIn(float time = 1f)
	{
		if (0f == time) {
			carpenterObject.transform.localPosition = Vector3.zero;
		} else {
			carpenterObject.transform.localPosition = new Vector3(-300, 0);
			iTween.MoveTo(carpenterObject.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo,
				"oncomplete", (System.Action)(() => {
				UIPanel[] panels = carpenterObject.gameObject.GetComponentsInChildren<UIPanel>();
				foreach (UIPanel p in panels) {
					p.Refresh();
				}
			})));
		}
	}

	public void ScreenOut(float time = 1f)
	{
		if (0f == time) {
			carpenterObject.transform.localPosition = new Vector3(-300, 0);
		} else {
			carpenterObject.transform.localPosition = Vector3.zero;
			iTween.MoveTo(carpenterObject.gameObject, iTween.Hash("position", new Vector3(-300, 0), "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
		}
	}

	public void Refresh()
	{
		// 大工の数を追加できるかどうか
		if (Singleton<GlobalDataManager>.I.townMaster.carpenterNumMax > Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum) {
			addCarpenterButton.collider.enabled = addCarpenterButton.isEnabled = true;
		} else {
			addCarpenterButton.collider.enabled = addCarpenterButton.isEnabled = false;
		}
		// 大工の数表示
		carpenterValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum - Singleton<TownManager>.I.GetWorkCarpenters()) + "/" + Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum;
	}

	// 大工の数を増やすボタン OnClick
	private void OnButtonCarpenter()
	{
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
			return;

		this.carpenterAddMenu.Open();
	}
}
