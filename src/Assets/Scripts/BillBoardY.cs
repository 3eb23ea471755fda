/*
 * Each Update turns the object toward the CameraManager 3D root, using a direction flattened to
 * the object's own height.
 */
using UnityEngine;

public class BillBoardY : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
		Vector3 dest = Singleton<CameraManager>.I.root3D.transform.position;
		dest.y = this.transform.position.y;
		this.transform.rotation = Util.LookRotation( dest - this.transform.position );
	}
}
