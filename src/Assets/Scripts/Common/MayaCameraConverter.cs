/*
 * Copies this transform's local scale x, y and z into the child camera's near clip, far clip and
 * field of view, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MayaCameraConverter : MonoBehaviour
{
    private Camera m_camera;

	protected void Awake()
	{
		m_camera = GetComponentInChildren<Camera>();
	}

	protected void LateUpdate()
	{
        m_camera.nearClipPlane = transform.localScale.x;
        m_camera.farClipPlane = transform.localScale.y;
        m_camera.fieldOfView = transform.localScale.z;
	}
}
