/*
 * Sizes the attached NGUI widget to the screen size from UI_Util.GetScreenSize plus a serialized
 * offset, once at Start and again whenever Resize is called.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class UIFullScreenWidget : MonoBehaviour {
	public enum Mode {
		None,
		WidthOnly,
		HeightOnly,
		FullScreen,
	}

	[SerializeField]
	private Mode m_Mode;
	[SerializeField]
	private Vector2 m_Offset;

	private UIWidget m_Widget;

	//=========================================================================================
	// Properties
	//=========================================================================================
	public UIWidget Widget {
		get {
			if (m_Widget == null) {
				m_Widget = GetComponent<UIWidget>();
			}
			return m_Widget;
		}
	}

	//=========================================================================================
	public void Start() {
		this.Resize();
	}

	//=========================================================================================
	public void Resize() {
		var size = UI_Util.GetScreenSize();
		// Each axis adds its offset after both values are truncated to int, so a screen 720.6 wide
		// with offset -20.4 gives width 700. None leaves the widget untouched.
		switch (m_Mode) {
			case Mode.FullScreen:
				Widget.width  = (int)size.x + (int)m_Offset.x;
				Widget.height = (int)size.y + (int)m_Offset.y;
				break;
			case Mode.HeightOnly:
				Widget.height = (int)size.y + (int)m_Offset.y;
				break;
			case Mode.WidthOnly:
				Widget.width = (int)size.x + (int)m_Offset.x;
				break;
		}
	}
}
