/*
 * Forwards drags that begin on this object's collider to a target as SendMessage calls. At drag
 * start, a raycast from the UI camera arms m_RecvDragEvent only when it hits this object. After
 * that, each drag event updates Direction and LastPos and notifies the target, until drag end
 * disarms it. The handlers subscribe to the static Gesture events in Start and unsubscribe in
 * OnDestroy.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction Ex/Button Drag Message")]
public class UIButtonDragMessage : MonoBehaviour
{
	public GameObject m_Target = null;
	public string m_FunctionName = "OnDrag";

	private bool m_RecvDragEvent = false;
	public Vector2 LastPos { get; private set; }
	public Vector2 Direction { get; private set; }

	private void Start()
	{
		Gesture.onDraggingE += OnDragging;
		Gesture.onDraggingStartE += OnDraggingStart;
		Gesture.onDraggingEndE += OnDraggingEnd;
	}

	private void OnDestroy()
	{
		Gesture.onDraggingE -= OnDragging;
		Gesture.onDraggingStartE -= OnDraggingStart;
		Gesture.onDraggingEndE -= OnDraggingEnd;
	}

	private void OnDragging(DragInfo info)
	{
		if (!m_RecvDragEvent)
			return;

		// Direction is the movement since the previous event: LastPos (100,50) and pos (110,45)
		// give (10,-5). It is set before the message so receivers, which get this component, read
		// the current delta. LastPos advances only afterwards.
		Direction = info.pos - LastPos;

		if (string.IsNullOrEmpty(m_FunctionName))
			m_FunctionName = "OnDrag";

		if (m_Target == null)
			m_Target = this.gameObject;

		m_Target.SendMessage(m_FunctionName, this, SendMessageOptions.DontRequireReceiver);

		LastPos = info.pos;
	}

	private void OnDraggingStart(DragInfo info)
	{
		// プレイヤーがタップした場所をレイキャストする。
		bool result = RayCast(info.pos);

		// タップした場所がこのオブジェクトでない	
		if (!result) return;

		LastPos = info.pos;
		m_RecvDragEvent = true;
	}

	private void OnDraggingEnd(DragInfo info)
	{
		m_RecvDragEvent = false;
	}

	private bool RayCast(Vector2 pos)
	{
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
		// Only layers that the UI camera both draws and accepts as event receivers can be hit.
		// When rangeDistance is not positive, the ray spans the camera's near-to-far clip range.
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
