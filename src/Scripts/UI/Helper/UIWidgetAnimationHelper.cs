/*
 * Captures the widget's alpha on enable and writes it back every frame, in edit mode too. Any
 * other change to alpha lasts only until the next Update unless ResetValue captures it again.
 */
using UnityEngine;

/// <summary>
/// Color&Alphaをアニメーションに使用している場合、値が0に戻らないバグの対応
/// </summary>
[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class UIWidgetAnimationHelper : MonoBehaviour
{
	[SerializeField]
	UIWidget m_targetWidget;

	[HideInInspector]
	[SerializeField]
	float m_alpha;

	private void OnEnable()
	{
		ResetValue();
	}

	private void Update()
	{
		// なんかOnDisableのタイミングで正常な値が設定されてしまうので、保存しておいた値を毎フレーム入れる
		m_targetWidget.alpha = m_alpha;
	}

	public void ResetValue()
	{
		m_alpha = m_targetWidget.alpha;
	}
}
