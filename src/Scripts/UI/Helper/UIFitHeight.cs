/*
 * On each enable, sets the UIWidget's height to UIRoot.manualHeight. When scaleWidth is on, it
 * scales the width by the same ratio.
 */
using UnityEngine;

/// <summary>
/// 高さを画面サイズに追従させる
/// </summary>
public class UIFitHeight : MonoBehaviour {
	/// <summary> 対象ウィジット </summary>
	private UIWidget targetWidget = null;
	/// <summary> 横にスケール追従 </summary>
	[SerializeField]
	private bool scaleWidth = true;

	private void OnEnable() {
		Fit();
	}

	private void Fit() {
		if (targetWidget == null) {
			targetWidget = GetComponent<UIWidget>();
		}
		if (targetWidget != null) {
			// 比率を高さに合わせる
			int oldH = targetWidget.height;
			int newH = Singleton<UIManager>.I.UIRoot.manualHeight;
			targetWidget.height = newH;
			if (scaleWidth) {
				// Example: height 100, width 200 and manualHeight 150 give ceil(1.5 * 200) = 300.
				int newW = Mathf.CeilToInt((float)newH / (float)oldH * targetWidget.width);
				targetWidget.width = newW;
			}
		}
	}
}
