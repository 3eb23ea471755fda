/*
 * Every frame, flags the widget's current draw call to reset and rebuild its material. If no
 * widget is assigned, one on this object is looked up on enable.
 */
using UnityEngine;

/// <summary>
/// シェーダーのパラメータの設定後に強制的に再構築する
/// UIWidget.ReBuildMaterialを呼び出した以降だと、NGUIのってるレンダラーが行進されるので
/// シェーダーパラメータを使っているUIはマテリアル消失する事象が発生してしまう。
/// 無駄な負荷がかかってしまうので、本使用する際にはインスペクタから非表示に変更
/// </summary>
public class UIWidgetForceRebuildMaterial : MonoBehaviour
{
	public UIWidget m_UIWidget;

	void OnEnable()
	{
		if (m_UIWidget == null)
			m_UIWidget = this.GetComponent<UIWidget>();
	}

	void Update()
	{
		if (m_UIWidget != null && m_UIWidget.drawCall != null)
		{
			m_UIWidget.drawCall.mReset = m_UIWidget.drawCall.mRebuildMat = true;
		}
	}
}
