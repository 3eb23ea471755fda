using UnityEngine;


[RequireComponent(typeof(UIWidget))]
public class FullscreenWidget : MonoBehaviour {

	/// <summary>
	/// Resizes the widget to the screen size.
	/// </summary>
	void Awake() {
		// Without a valid UIManager, sizing is skipped and the widget keeps its authored size;
		// Awake runs only once.
		if (Singleton<UIManager>.IsValid() == false) {
			return;
		}

		UIWidget widget = gameObject.GetComponent<UIWidget>();
		widget.width = Singleton<UIManager>.I.ScreenWidth;
		widget.height = Singleton<UIManager>.I.ScreenHeight;
	}

}
