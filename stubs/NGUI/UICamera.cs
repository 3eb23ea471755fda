// A stand-in for the NGUI UI library (not NGUI itself): UICamera, the event system of a UI camera. It keeps the
// last touch / hit / hovered object; the events themselves reach widgets as messages (OnPress, OnClick, ...).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>What the last touch hit.</summary>
	public static RaycastHit lastHit;
	/// <summary>The object under the mouse or finger.</summary>
	public static GameObject hoveredObject;
	/// <summary>Screen position of the last touch.</summary>
	public static Vector2 lastTouchPosition = Vector2.zero;

	/// <summary>Layers that receive events from this camera.</summary>
	public LayerMask eventReceiverMask = -1;
	/// <summary>How far events are sought; below 0 means the camera's own range.</summary>
	public float rangeDistance = -1f;
}
