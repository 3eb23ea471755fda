/*
 * Pans the rendered view by putting a translation in front of the projection matrix instead of
 * moving the transform, easing each frame toward the target set by MoveTo. Setup must run before
 * Update, since Update reads the frustum values it fills.
 */
using UnityEngine;

public class MonsterBookCamera : MonoBehaviour
{
public enum Priority {
Low = -1,
Neutral = 0,
High = 5,
}

[SerializeField]
private Camera m_UnityCamera;

/// <summary>
/// Holds the half-width and half-height of the view at distance transform.position.z, then their
/// reciprocals, which turn world offsets into device units.
/// </summary>
private Vector4 m_ViewFrustum;
private Matrix4x4 m_TranslateMatrix;
private Matrix4x4 m_ProjectionMatrix;
private Vector2 m_MoveTo;
private Vector2 m_Position;

public void Setup()
{
m_UnityCamera.ResetProjectionMatrix();
m_TranslateMatrix = Matrix4x4.identity;
m_ProjectionMatrix = m_UnityCamera.projectionMatrix;
float fovY = m_UnityCamera.fieldOfView * Mathf.Deg2Rad;
float aspect = (float)Screen.width / (float)Screen.height;
m_ViewFrustum.y = m_UnityCamera.transform.position.z * Mathf.Tan(fovY / 2f);
m_ViewFrustum.x = m_ViewFrustum.y * aspect;
m_ViewFrustum.z = 1f / m_ViewFrustum.x;
m_ViewFrustum.w = 1f / m_ViewFrustum.y;
}

public void SetPriority(Priority priority)
{
m_UnityCamera.depth = (float)priority;
}

public void MoveTo(Vector2 devicePos, bool immediate = false)
{
m_MoveTo = devicePos;
if (immediate) SetPosition(devicePos);
}

public Vector2 GetPosition()
{
// Reverses SetPosition by taking away the transform's offset in device units.
return new Vector2(
m_TranslateMatrix[0, 3] - m_UnityCamera.transform.position.x * m_ViewFrustum.z,
m_TranslateMatrix[1, 3] - m_UnityCamera.transform.position.y * m_ViewFrustum.w
);
}

private void SetPosition(Vector2 devicePos)
{
m_TranslateMatrix[0, 3] = devicePos.x + m_UnityCamera.transform.position.x * m_ViewFrustum.z;
m_TranslateMatrix[1, 3] = devicePos.y + m_UnityCamera.transform.position.y * m_ViewFrustum.w;
// The translation shifts clip coordinates by their w, so the image moves by devicePos after the
// perspective divide.
m_UnityCamera.projectionMatrix = m_TranslateMatrix * m_ProjectionMatrix;
}

void Update()
{
// Covers a fifth of the remaining distance each frame: from 0 toward 1 it goes 0.2, then 0.36.
SetPosition(Vector2.Lerp(GetPosition(), m_MoveTo, 0.2f));
}
}
