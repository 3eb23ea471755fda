/*
 * Every frame, edit mode included, sets manualHeight to m_ManualWidth scaled by the screen's
 * height-to-width ratio.
 */
using UnityEngine;

/// <summary>
/// UIRootを画面サイズに合わせて更新
/// </summary>
[ExecuteInEditMode]
public class UIRootStretch : MonoBehaviour
{
	[SerializeField]
	private UIRoot m_UIRoot = null;
	[SerializeField]
	private float m_ManualWidth = 0;

	private void Update()
	{
		float scale = (float)Screen.height / (float)Screen.width;
		// Example: 720 on a 1080x1920 screen gives 720 * 1.777… = 1280.
		m_UIRoot.manualHeight = (int)(m_ManualWidth * scale);
	}
}
