/*
 * Raycasts each short tap from the UI camera. Only when the hit collider belongs to this object
 * does it send m_FunctionName to m_Target, passing this component, so receivers can read the tap
 * position from m_Pos. The handler attaches to the static Gesture event in Start and detaches in
 * OnDestroy.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction Ex/Button Short Tap Message")]
public class UIButtonShortTapMessage : MonoBehaviour
{
	public GameObject m_Target = null;
	public Vector2 m_Pos;
	public string m_FunctionName = "OnShortTap";

	private void Start()
	{
		Gesture.onShortTapE += OnShortTap;
	}

	private void OnDestroy()
	{
		Gesture.onShortTapE -= OnShortTap;
	}

	private void OnShortTap(Vector2 pos)
	{
		m_Pos = pos;

		// プレイヤーがタップした場所をレイキャストする。
		bool result = RayCast(m_Pos);

		// タップした場所がこのオブジェクトでない場合はターゲットの選択などしない。	
		if (!result) return;

		// An emptied name falls back to OnClickDragArea, not to the field's OnShortTap default. A
		// missing target falls back to this object.
		if (string.IsNullOrEmpty(m_FunctionName))
			m_FunctionName = "OnClickDragArea";

		if (m_Target == null)
			m_Target = this.gameObject;

		m_Target.SendMessage(m_FunctionName, this, SendMessageOptions.DontRequireReceiver);
	}

	private bool RayCast(Vector2 pos)
	{
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
		int ignoreGOLayerMask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float distance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f
			? Singleton<UIManager>.I.UICamera.rangeDistance
			: (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane);
		RaycastHit hit;

		if (!Physics.Raycast(ray, out hit, distance, ignoreGOLayerMask))
			return false;

		return (hit.collider.gameObject == this.gameObject);
	}
}
