/*
 * Button that shows a character type name and passes itself to the callback from Setup when
 * OnButton runs, so the receiver can read its text.
 */
using UnityEngine;
using System;

/// <summary>
/// キャラタイプ(種族)選択ボタン
/// </summary>
public class UI_CharatypeButton : MonoBehaviour {

	[SerializeField]
	private UILabel label;

	private Action<UI_CharatypeButton> onButton;

	// 表示中のキャラタイプ名
	public string text {
		// Reads the label directly, so it reflects the name given to Setup.
		get { return label.text; }
	}

	public void Setup(string typeName, Action<UI_CharatypeButton> onButton) {
		label.text = typeName;
		this.onButton = onButton;
	}

	private void OnButton() {
		if (onButton != null) {
			onButton(this);
		}
	}
}
