/*
 * Each LateUpdate, gives the object the camera's forward and up directions, using Camera.main when
 * no camera is assigned; with no camera, nothing happens.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
	public Camera m_Camera;

	void Start()
	{
		if( m_Camera == null )
			m_Camera = Camera.main;
	}

	void LateUpdate()
	{
        if (m_Camera == null)
        {
            return;
        }

		transform.LookAt( transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up );
	}
}
