using UnityEngine;

/// <summary>
/// ビルボード回転。
/// </summary>
public class BillBoardRotater : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{	
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!Singleton<CameraManager>.IsValid())
		{
			return;	
		}
		
		if (Singleton<CameraManager>.I.root3D == null)
		{
			return;
		}

		// Faces the 3D camera every frame. It does nothing while there is no camera manager or
		// camera.
		transform.LookAt(Singleton<CameraManager>.I.root3D.transform.position);
	}
}
