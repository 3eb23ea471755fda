/*
 * Copies local scale x and y into the child camera's near and far clip, and scale z into its field
 * of view, divided by the UI manager's active height ratio when a UI manager exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MayaCameraConverterFixFov : MonoBehaviour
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
        if (Singleton<UIManager>.IsValid()) {
            //ここでdefaultPerActiveHeightで割ることで、UIのウィンドウサイズに応じてキャンバスの見える範囲を拡張できる
            m_camera.fieldOfView = transform.localScale.z / Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        }else {
            m_camera.fieldOfView = transform.localScale.z;
        }
	}
}
