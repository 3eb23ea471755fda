/*
 * Shows or hides this help button and slides its helpObject child between the local origin and an
 * off-screen offset with iTween. Clicking it opens the gallery help notification unless the town
 * is in screenshot mode.
 */
using UnityEngine;

/// <summary>
/// ギャラリー(地下)表示中に出すヘルプボタン
/// </summary>
public class GalleryHelpItem : MonoBehaviour {
	// 画面外へ出すときの位置
	private static readonly Vector3 OutPosition = new Vector3(300, 0);

	[SerializeField]
	private GameObject helpObject;

	// 開く
	public void Open()
	{
		this.gameObject.SetActive(true);
	}

	// 閉じる
	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	public void ScreenIn(float time = 1f)
	{
		// A time of 0 snaps straight into place. Otherwise the object is first placed at the
		// opposite end, so the tween always covers the full distance; ScreenOut mirrors this.
		if (0f == time) {
			helpObject.transform.localPosition = Vector3.zero;
		} else {
			helpObject.transform.localPosition = OutPosition;
			iTween.MoveTo(helpObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
		}
	}

	public void ScreenOut(float time = 1f)
	{
		if (0f == time) {
			helpObject.transform.localPosition = OutPosition;
		} else {
			helpObject.transform.localPosition = Vector3.zero;
			iTween.MoveTo(helpObject, iTween.Hash("position", OutPosition, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
		}
	}

	// ヘルプボタン OnClick
	private void OnButtonHelp()
	{
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
			return;

		Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_GalleryHelp, null);
	}
}
